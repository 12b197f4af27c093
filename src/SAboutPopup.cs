/*
 * Settings popup in which one toggle switches both music and sound effects. The choice is saved as
 * IsBgmEnable and applied again each time the popup opens.
 */
using UnityEngine;

public class SAboutPopup : OPopupScene {

	public OSpriteToggleButton m_toggleBGM;

	private int m_clickCount;

	public override void OnEnable() {
		base.OnEnable();

		bool bgmValue = OG.db.Game.IsBgmEnable;
		m_toggleBGM.Toggle(bgmValue);

		// The same toggle value drives both channels.
		Singleton<OAudioMgr>.Instance.SetEnabledBGM(m_toggleBGM.m_isToggled);
		Singleton<OAudioMgr>.Instance.SetEnabledSFX(m_toggleBGM.m_isToggled);
	}

	void Update() {
		
		

	}

	public override void OnButtonUp (OButton button) {
		if(button.m_buttonId == "btn_back") {
			Singleton<OGameMgr>.Instance.ShowPopup ("SResultsPopup");
		} else if(button.m_buttonId == "btn_bgm") {
			Singleton<OAudioMgr>.Instance.SetEnabledBGM(m_toggleBGM.m_isToggled);
			Singleton<OAudioMgr>.Instance.SetEnabledSFX(m_toggleBGM.m_isToggled);

			OG.db.Game.IsBgmEnable = m_toggleBGM.m_isToggled;
			Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
		} else if(button.m_buttonId == "SpeedyCarTitle") {
			// Only logs; the message appears from the sixth click on.
			m_clickCount ++ ;
			if(m_clickCount > 5) {
				Debug.Log("Show Backdoor");
			}
			
			Debug.Log("Show Backdoor m_clickCount " + m_clickCount);
		}
	}

	/// <summary>
	/// Escape leaves this popup and opens the results popup.
	/// </summary>
	public override void OnKeycodeEscape() {
		Singleton<OGameMgr>.Instance.HidePopup();

		Singleton<OGameMgr>.Instance.ShowPopup("SResultsPopup");
	
	}
}
