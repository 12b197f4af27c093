/*
 * Runs the home popup's intro. On each enable it hides a list of UI sprites, shows the currency,
 * then reveals the sprites one at a time, with each tween's completion calling AnimateUI again for
 * the next index. The first enable on an instance also sets both sound toggles from the saved BGM
 * flag, starts the music and applies the toggles to the audio manager. Buttons start the game
 * after a short delay, open other popups, or apply and save sound settings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SHomePopup : OPopupScene
{
    public AudioClip m_sampleBGM;
    public OSpriteToggleButton m_toggleBGM;
    public OSpriteToggleButton m_toggleSFX;
    public SGridObject m_objectPlay;
    public List<GameObject> m_listUIAnimate;
    public AudioClip m_audioAnimate;
    public AudioClip m_audioAnimateFinish;
    public OLabel m_labelCurrency;

    private int m_currentUIIndex;
    /// <summary>
    /// Set after the first enable, so music start and toggle setup from saved data happen once per
    /// instance and not each time the popup reopens.
    /// </summary>
    bool hasPlayed = false;
	// Use this for initialization

	public override void OnEnable ()
    {
        base.OnEnable();

        // Hides every animated sprite first, so each one appears only when the reveal chain
        // reaches it.
        StartHome();
        m_labelCurrency.UpdateLabel(OG.db.Game.Currency);
        if (!hasPlayed) {
			bool isBgmOn = OG.db.Game.IsBgmEnable; // Is BGM On
			m_toggleBGM.Toggle(isBgmOn);
			// Both toggles start from the same saved BGM flag.
			m_toggleSFX.Toggle(isBgmOn);

			Singleton<OAudioMgr>.Instance.PlayBGM(m_sampleBGM, true);
			Singleton<OAudioMgr>.Instance.SetEnabledBGM(m_toggleBGM.m_isToggled);
			Singleton<OAudioMgr>.Instance.SetEnabledSFX(m_toggleSFX.m_isToggled);
            Debug.LogError("Has Played");
            hasPlayed = true;
		}

        GameManager.Instance.Start();
        StartCoroutine(AnimateUIRoutine());

        // This runs before the coroutine's 0.1 s wait ends, so the first AnimateUI call always
        // starts at index 0.
        m_currentUIIndex = 0;
    }

    void StartHome() {
        foreach (var element in m_listUIAnimate) {
            element.GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    IEnumerator AnimateUIRoutine() {
        yield return new WaitForSeconds(0.1f);
        AnimateUI();
    }

    /// <summary>
    /// Each call reveals one sprite and starts its tween, whose completion calls this method again;
    /// the chain stops once the index passes the end of the list.
    /// </summary>
    void AnimateUI() {
        if (m_currentUIIndex >= m_listUIAnimate.Count)
            return;

        m_listUIAnimate[m_currentUIIndex].gameObject.GetComponent<SpriteRenderer>().enabled = true;

        // Index 2 is shifted 2 units left and eased back to its original x over 0.2 s; index 1
        // mirrors this from the right, e.g. x 3 starts at 5 and eases back to 3.
        if (m_currentUIIndex == 2)
        {
            var inObject = m_listUIAnimate[m_currentUIIndex].gameObject;
            inObject.transform.localPosition = inObject.transform.localPosition - new Vector3(2, 0, 0);
            LeanTween.moveLocalX(inObject, inObject.transform.localPosition.x + 2, 0.2f).setOnComplete(AnimateUI).setEase(LeanTweenType.easeOutCubic);
        }
        else if (m_currentUIIndex == 1)
        {
            var inObject = m_listUIAnimate[m_currentUIIndex].gameObject;
            inObject.transform.localPosition = inObject.transform.localPosition + new Vector3(2, 0, 0);
            LeanTween.moveLocalX(inObject, inObject.transform.localPosition.x - 2, 0.2f).setOnComplete(AnimateUI).setEase(LeanTweenType.easeOutCubic);
        }
        else if (m_currentUIIndex == 0)
        {
            m_listUIAnimate[m_currentUIIndex].gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            LeanTween.scale(m_listUIAnimate[m_currentUIIndex].gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.4f).setOnComplete(AnimateUI).setEase(LeanTweenType.easeOutCubic);
        }
        else
        {
            // pop animation
            m_listUIAnimate[m_currentUIIndex].gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            LeanTween.scale(m_listUIAnimate[m_currentUIIndex].gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.3f).setOnComplete(AnimateUI).setEase(LeanTweenType.easeSpring);
        }

        m_currentUIIndex++;

        // True right after the last sprite's tween starts; that tween's completion calls AnimateUI
        // once more, which returns at the top check.
        if (m_currentUIIndex == m_listUIAnimate.Count)
        {
            m_objectPlay.SetScale(new Vector3(0.8f, 0.8f, 0.8f));
            m_objectPlay.Pulsate();

            Singleton<OAudioMgr>.Instance.PlaySFX(m_audioAnimateFinish);
        }
        else
        {
            Singleton<OAudioMgr>.Instance.PlaySFX(m_audioAnimate);
        }
    }

    /// <summary>
    /// The 0.5 s wait follows m_objectPlay.Score() in OnButtonUp and delays both the popup close
    /// and the game start.
    /// </summary>
    IEnumerator OnButtonUpRoutine() {
        yield return new WaitForSeconds(0.5f);
        Singleton<OGameMgr>.Instance.HidePopup();
        GameManager.Instance.StartGame();

        m_objectPlay.Reset();
    }

    public override void OnButtonUp(OButton button)
    {
        if (button.m_buttonId == "btn_play")
        {
            m_objectPlay.Score();
            StartCoroutine(OnButtonUpRoutine());
            Debug.Log("SHomePopup OnButtonUp btn_play");
        }
        else if (button.m_buttonId == "btn_bgm")
        {
            // Applies the toggle's current state to the music, stores it as the saved BGM flag and
            // writes all models to disk.
            Singleton<OAudioMgr>.Instance.SetEnabledBGM(m_toggleBGM.m_isToggled);
            OG.db.Game.IsBgmEnable = m_toggleBGM.m_isToggled;
            Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
        }
        else if (button.m_buttonId == "btn_shop")
        {
            Singleton<OGameMgr>.Instance.ShowPopup("SShopPopup");
        }
        else if (button.m_buttonId == "btn_sfx")
        {
            Singleton<OAudioMgr>.Instance.SetEnabledSFX(m_toggleSFX.m_isToggled);
            OG.db.Game.IsBgmEnable = m_toggleBGM.m_isToggled;
            Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);
        }
        else if (button.m_buttonId == "btn_aboutScreen")
        {
            Singleton<OGameMgr>.Instance.ShowPopup("SAboutPopup");
        }
        else if (button.m_buttonId == "btn_debug")
        {
            Singleton<OGameMgr>.Instance.ShowPopup("SDebugPopup");
        }
    }
}
