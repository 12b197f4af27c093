using UnityEngine;
using UnityEngine.UI;

public class SPausePopup : OPopupScene
{

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public override void OnButtonUp(OButton button)
    {
        if (button.m_buttonId == "btn_resume")
        {
            Singleton<OGameMgr>.Instance.SetPaused(false);
            Singleton<OGameMgr>.Instance.HidePopup();
        }
    }
}
