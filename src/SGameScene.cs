/*
 * Game scene that tags the "Home" screen on start. It sends button presses to Character, and
 * button releases to Character first and then GameManager.
 */
using UnityEngine;
using Bellavik;

public class SGameScene : OGameScene {
	public SpriteRenderer m_spriteCross;

	void Start () {
		Singleton<OGAnalytics>.Instance.TagScreen("Home");

	}

	// Update is called once per frame
	void Update () {
		
	}
	
	void InitCrossSell() {
	}
	
	void ShowCrossAssets() {
	}
	
	void MillennialMedia() {
		
	}

	void ShowBanner() {
	
	}
	void HideBanner() {
	}

	public override void OnButtonDown (OButton button) {
		Character.Instance.OnButtonDown(button);
	}

	public override void OnButtonUp (OButton button) {
		Character.Instance.OnButtonUp(button);
		GameManager.Instance.OnButtonUp(button);
	}
}
