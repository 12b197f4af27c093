/*
 * Drives a stop light and sounds from the train's local x. Each phase advances once: past -30
 * bells ring and the light turns red, past -10 the train sound plays, and past 10 the light turns
 * green. Dropping back below -30 rearms phase 0, and OnEnable also restarts at 0. Each transition
 * returns, so at most one happens per frame.
 */
using UnityEngine;

public class CTrain : MonoBehaviour {

    public AudioClip m_audioBells;
    public AudioClip m_audioTrain;
    public SpriteRenderer m_stopLight;

    public Sprite m_redLight;
    public Sprite m_greenLight;

    int m_currentPhase;
	// Use this for initialization
	void OnEnable () {
        m_currentPhase = 0;
	}
	
	// Update is called once per frame
	void Update () {
        if(m_currentPhase == 0)
        {
            if(transform.localPosition.x > -30)
            {
                
                Singleton<OAudioMgr>.Instance.PlaySFX(m_audioBells, false);
                m_stopLight.sprite = m_redLight;
                m_currentPhase = 1;
                return;
            }
        }

        if (m_currentPhase == 1)
        {
            if (transform.localPosition.x > -10)
            {

                Singleton<OAudioMgr>.Instance.PlaySFX(m_audioTrain, false);
                m_stopLight.sprite = m_redLight;
                m_currentPhase = 2;
                return;
            }
        }

        if (m_currentPhase == 2)
        {
            if (transform.localPosition.x > 10)
            {
                m_stopLight.sprite = m_greenLight;
                m_currentPhase = 3;
                return;
            }
        }
        if (m_currentPhase == 3)
        {
            if (transform.localPosition.x < -30)
            {
                m_currentPhase = 0;
            }
        }
	}
}
