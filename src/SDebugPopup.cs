/*
 * Debug popup whose buttons show a banner ad, show an interstitial with a threshold of 0, send a
 * test analytics event, or go back to the home popup.
 */
using UnityEngine;

public class SDebugPopup : OPopupScene {

	void Start() {
		
	}
	
	void Update() {
		
	}


	public override void OnButtonUp (OButton button) {
		if(button.m_buttonId == "btn_back") {
			Singleton<OGameMgr>.Instance.ShowPopup("SHomePopup");
		} else if(button.m_buttonId == "btn_banner") {
			Singleton<OGMmediaAd>.Instance.ShowBannerAd();
		} else if(button.m_buttonId == "btn_interstitial") {
			Singleton<OGMmediaAd>.Instance.ShowInterstitialAdIfLongerThan(0);
		} else if(button.m_buttonId == "btn_sendevent") {
			Singleton<OGAnalytics>.Instance.TagEvent("Debug Event");
		}
	}
}
