/// <summary>
/// Declares the ad provider contract. Init takes separate iOS and Android IDs for banner, rectangle
/// and interstitial placements, with auto-refresh on by default every 45 seconds. Banners get load,
/// show, hide and timed refresh calls, and the interstitial show call reports a bool.
/// </summary>
public interface IOGMmediaAd{
	void Init (string iOSBannerApId,
	           string iOSRectangleApId,
	           string iOSInterstitialApId,
	           string androidBannerApId,
	           string androidRectangleApId,
	           string androidInterstitialApId, 
	           bool enableAutoRefresh = true, 
	           int autoRefreshRateInSecs = 45);

	void LoadBannerAd (MmediaAd.AdLayout adLayout);
	void ShowBannerAd ();
	void HideBannerAd ();
	void RefreshBannerAdIfLongerThan (int intervalInSeconds = 0);

	void LoadInterstitialAd();
	bool ShowInterstitialAdIfLongerThan(int intervalInSeconds = 0);

	void EnableLogging(bool enableLogging = true);
}
