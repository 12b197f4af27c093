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
			
		} else if(button.m_buttonId == "btn_interstitial") {
			
		} else if(button.m_buttonId == "btn_sendevent") {
			
		}
	}
}
