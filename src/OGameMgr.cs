using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the scene's popups and shows one at a time by its GameObject's name; Escape goes to the
/// shown popup.
/// </summary>
public class OGameMgr : Singleton<OGameMgr>
{
    public List<OPopupScene> m_listPopups;

    private OPopupScene m_shownPopup;

    public OPopupScene shownPopup
    {
        get { return m_shownPopup; }
    }

    public void ShowPopup(string popupName)
    {
        HidePopup();
        foreach (OPopupScene popup in m_listPopups)
        {
            if (popup.gameObject.name == popupName)
            {
                m_shownPopup = popup;
                popup.gameObject.SetActive(true);
                return;
            }
        }
        Debug.LogError("OGameMgr.ShowPopup() :: no popup named " + popupName);
    }

    public void HidePopup()
    {
        if (m_shownPopup != null)
        {
            OPopupScene popup = m_shownPopup;
            m_shownPopup = null;
            popup.gameObject.SetActive(false);
        }
    }

    public void SetPaused(bool isPaused)
    {
        Time.timeScale = isPaused ? 0 : 1;
    }

    /// <summary>
    /// Going to the background during play pauses the game behind the pause popup.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && m_shownPopup == null)
        {
            SetPaused(true);
            ShowPopup("SPausePopup");
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && m_shownPopup != null)
        {
            m_shownPopup.OnKeycodeEscape();
        }
    }
}
