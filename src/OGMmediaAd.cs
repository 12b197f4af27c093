using System;
using System.Collections;
using UnityEngine;

public class OGMmediaAd : Singleton<OGMmediaAd>, IOGMmediaAd {
    private const int InterstitialFailReloadTimeIntervalInSecs = 40; // try to reload after after this amount of time if the fail was about inventory not available or something

    private bool enableLogging = false;
    private bool loadBannerSuccessAtLeastOnce = false; // makes a difference if the default rectancle to show before the load complete for the 1st time
    private bool canShowBannerAd = false; // this will be set to false after HideBannerAd();

    private DateTime lastRefreshBannerDT = DateTime.MinValue;
    private DateTime lastShowInterstitialDT = DateTime.MinValue;
    private MmediaAd.AdLayout bannerAdLayout;

    private bool isWaiting = false;

    /// <summary>
    /// You should call this and provide the ad ids for both iOS and Android if you plan to use this OGMmediaAd class.
    /// </summary>
    /// <param name="iOSBannerApId">iOS only: Banner ID</param>
    /// <param name="iOSRectangleApId">iOS only: Rectangle ID</param>
    /// <param name="iOSInterstitialApId">iOS only: Interstitial ID</param>
    /// <param name="androidBannerApId">Android only: Banner ID.</param>
    /// <param name="androidRectangleApId">Android only: Rectangle ID.</param>
    /// <param name="androidInterstitialApId">Android only: Interstitial ID.</param>
    /// <param name="enableAutoRefresh">If set to true, it will refresh the banner ad automatically based on the autoRefreshRateInSecs you send in. To control the refresh rate per your action, set to false and call RefreshBannerAdIfLongerThan().</param>
    /// <param name="autoRefreshRateInSecs">Default to 45 seconds, this is the refresh rate for banner ad. To make this effective, 'enableAutoRefresh' needs to be true.</param>
    public void Init(string iOSBannerApId, string iOSRectangleApId, string iOSInterstitialApId, string androidBannerApId, string androidRectangleApId, string androidInterstitialApId, bool enableAutoRefresh = true, int autoRefreshRateInSecs = 45) {

        MmediaAdAndroid.Instance().Init(androidBannerApId, androidRectangleApId, androidInterstitialApId);

        // OPTIONAL 1: We want to refresh banner ad every 45 seconds.. change this if you want to #1) turn off auto-refresh: enableAutoRefresh = false 2) to change the rate, change param: autoRefreshRateInSecs
        if (enableAutoRefresh) {
            StartCoroutine(AutoRefreshBannerAdCoroutine(autoRefreshRateInSecs));
        }

        // OPTIONAL 2: Mmedia's plugin by default waits 60 seconds before reloading when ads couldn't be served.. these events allow the
        // interstitial to be reloaded sooner after a fail and after a show.
        MmediaAdAgent.OnReceiveAd += OnReceiveAd;
        MmediaAdAgent.OnPresentScreenInterstitial += OnPresentScreenInterstitial;
        MmediaAdAgent.OnFailedToReceiveAdInterstitial += OnFailedToReceiveAdInterstitial;
        if (enableLogging) {
            Debug.LogFormat("-->>>>>>>> Init() called\n\niOSBannerApId=[ {0} ]\niOSInterstitialApId=[ {1} ]\nandroidBannerApId=[ {2} ]\nandroidInterstitialApId=[ {3} ]\nenableAutoRefresh=[ {4} ]\nScreen=[ {5} x {6} ]px",
                iOSBannerApId, iOSInterstitialApId,
                androidBannerApId, androidInterstitialApId,
                enableAutoRefresh,
                UnityEngine.Screen.width, UnityEngine.Screen.height);
        }
    }

    public void EnableLogging(bool enableLogging = true) {
        this.enableLogging = enableLogging;

        if(enableLogging) {
            MmediaAd.Instance().SetSDKLogLevel(MmediaAd.SDKLogLevel.LOG_LEVEL_VERBOSE);
            Singleton<MmediaAdListener>.Instance.Enable();
        } else {
            MmediaAd.Instance().SetSDKLogLevel(MmediaAd.SDKLogLevel.LOG_LEVEL_NORMAL);
            Singleton<MmediaAdListener>.Instance.Disable();
        }
    }

    /// <summary>
    /// Loads a 320x50 banner ad at the given layout, hidden until ShowBannerAd() is called.
    /// 
    /// NOTE: Android: Is controlled by Mmedia's GUI only. The screen size doesn't matter. As no ad would be served if the banner size
    ///   you pass in doesn't match the one you had designed for on mmedia GUI website. 
    /// </summary>
    public void LoadBannerAd(MmediaAd.AdLayout adLayout) {
        // the response will come back as events 
        MmediaAd.Instance().LoadBannerAd(MmediaAd.BannerAdType.Universal_Banner_320x50, adLayout, true);
        this.bannerAdLayout = adLayout;
        if (enableLogging) {
            Debug.Log("-->>>>>>>> LoadBannerAd() called");
        }
    }

    private void OnReceiveAd() {
        loadBannerSuccessAtLeastOnce = true;
        if(this.canShowBannerAd) {
            ShowBannerAd();
        }
    }

    /// <summary>
    /// This would call LoadBannerAd() for you if no banner was loaded successfully yet.
    /// </summary>
    public void ShowBannerAd() {
        if (enableLogging) {
            Debug.Log("ShowBannerAd() called -->>>>>>>>");
        }
        this.canShowBannerAd = true;

        if(this.loadBannerSuccessAtLeastOnce) {
            StartCoroutine(ShowBannerAdLater());
        } else {
            // not show.. force reload .. kind of missing a Load opportunity..
            LoadBannerAd(this.bannerAdLayout);
        }
    }

    private IEnumerator ShowBannerAdLater() {
        // just so there isn't that white loaderboard default show if you were to show it right away.
        yield return new WaitForSeconds(0.5f);

        MmediaAd.Instance().ShowBannerAd();
    }

    /// <summary>
    /// Refresh a. manually or b. auto by calling LoadBannerAd()... which would fetch new banner ad.. as the result, you banner would be refreshed as well.
    /// </summary>
    public void RefreshBannerAdIfLongerThan(int intervalInSeconds = 0) {
        if(DateTime.Now < this.lastRefreshBannerDT.AddSeconds(intervalInSeconds)) {            
            int offsetInSecs = Convert.ToInt32(DateTime.Now.Subtract(this.lastRefreshBannerDT).TotalSeconds);
            if (enableLogging) {
                Debug.LogFormat("In OGMmediaAd.RefreshBannerAdIfLongerThan() :: You will have to wait for {0} seconds before you can call for next ad refresh.", intervalInSeconds - offsetInSecs);
            }
        } else {
            this.lastRefreshBannerDT = DateTime.Now;
            RefreshBannerAd();
        }
    }

    private IEnumerator AutoRefreshBannerAdCoroutine(int intervalInSeconds) {
        while(true) {
            yield return new WaitForSeconds(intervalInSeconds);
            RefreshBannerAd();
        }
    }

    private void RefreshBannerAd() {
        LoadBannerAd(this.bannerAdLayout);
        if (enableLogging) {
            Debug.Log("RefreshBannerAd() called -->>>>>>>> ");
        }
    }

    public void HideBannerAd() {
        MmediaAd.Instance().HideBannerAd();
        this.canShowBannerAd = false;
        if (enableLogging) {
            Debug.Log("HideBannerAd() called -->>>>>>>> ");
        }
    }

    /// <summary>
    /// LoadInterstitialAd would always update the ad in queue for next use to show.
    /// Mmedia has a 60 seconds hard coded delay to reload, which means if on the 1st miss to get an ad, you won't be able to
    /// get an ad for the next 60 seconds.. bottom line is try to call load interstitial as early as you can.
    /// 
    /// BEST PRACTICE EXAMPLE: 
    /// 1) Preload the second interstitial immediatly after one is dismissed.
    /// 2) Preload an interstitial at the start of the game.
    /// 
    /// </summary>
    public void LoadInterstitialAd() {
        MmediaAd.Instance().LoadInterstitialAd(true);
        if (enableLogging) {
            Debug.Log("LoadInterstitialAd() called -->>>>>>>> ");
        }
    }

    /// <summary>
    /// Show it only if has more than intervalInSeconds in DateTime.now and the internet is reachable.
    /// </summary>
    /// <param name="intervalInSeconds">Intervals in seconds.</param>
    public bool ShowInterstitialAdIfLongerThan(int intervalInSeconds = 0) {
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            if (enableLogging) {
                Debug.Log("OGMmediaAd.ShowInterstitialAdIfLongerThan() :: No internet connection available.");
            }
            return false;
        } else if(DateTime.Now < this.lastShowInterstitialDT.AddSeconds(intervalInSeconds)) {
            int offsetInSecs = Convert.ToInt32(DateTime.Now.Subtract(this.lastShowInterstitialDT).TotalSeconds);
            if (enableLogging) {
                Debug.LogFormat("In OGMmediaAd.ShowInterstitialAdIfLongerThan() :: You will have to wait for {0} seconds before you can call for next ShowInterstitialAd.", intervalInSeconds - offsetInSecs);
            }
            return false;
        } 

        this.lastShowInterstitialDT = DateTime.Now;
        ShowInterstitialAd();
        return true;
    }


    private void ShowInterstitialAd() {
        if (enableLogging) {
            Debug.LogFormat("ShowInterstitialAd() called -->>>>>>>>");
        }
        MmediaAd.Instance().ShowInterstitialAd();
        LoadInterstitialAd();
    }

    /// <summary>
    /// Retries loading the interstitial later unless the fail was because an ad is already cached or being fetched.
    /// </summary>
    void OnFailedToReceiveAdInterstitial(string err) {        
        if(!err.Contains("Interstitial ad already cached") &&
            !err.Contains("Currently fetching an ad") &&
            !err.Contains("Previously fetched ad exists in the playback queue")) {
            StartCoroutine(LoadInterstitialAdAfter(InterstitialFailReloadTimeIntervalInSecs));
        }
    }

    /// <summary>
    /// As Mmedia waits 60 seconds after a fail before retry.. this helps to retry sooner to help get more ads served.. Note,
    /// Mmedia's SDK won't retry periodically.. it needs yet another call of LoadInterstitialAd() on fail.
    /// </summary>
    IEnumerator LoadInterstitialAdAfter(int waitTimeInSeconds) {
        if (isWaiting)
            yield break;

        this.isWaiting = true;
        yield return new WaitForSeconds(waitTimeInSeconds);
        LoadInterstitialAd();
        this.isWaiting = false;
    }

    void OnPresentScreenInterstitial() {
        LoadInterstitialAd();
    }

    public string GetDeviceId() {
        return MmediaAd.Instance().GetDeviceId();
    }

}
