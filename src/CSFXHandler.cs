/*
 * Plays its clips in turn through OAudioMgr, one per PlaySFX call, and wraps to the first after
 * the last. An empty list makes the indexing throw.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CSFXHandler {
    
    public List<AudioClip> m_listAudio;
    int m_currentAudio;
    public CSFXHandler() {
        
    }
    public void PlaySFX()
    {
        Singleton<OAudioMgr>.Instance.PlaySFX(m_listAudio[m_currentAudio], false);
        m_currentAudio++;
        if (m_currentAudio >= m_listAudio.Count)
        {
            m_currentAudio = 0;
        }
    }
	
}
