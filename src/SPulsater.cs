/*
 * Pulses its own GameObject endlessly while enabled: it scales to 1 and then to 0.8, 0.3 s each,
 * and every tween's completion starts the other. Enabling cancels earlier tweens first.
 */
using UnityEngine;

public class SPulsater : MonoBehaviour
{
	// Use this for initialization
	void OnEnable () {
        LeanTween.cancel(gameObject);
        Pulsate();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Pulsate()
    { 
        LeanTween.scale (gameObject, new Vector3 (1.0f, 1.0f, 1.0f), 0.3f).setOnComplete(PulsateRestart).setEase (LeanTweenType.easeOutCubic);
    }

    void PulsateRestart()
    {
        LeanTween.scale(gameObject, new Vector3(0.8f, 0.8f, 0.8f), 0.3f).setOnComplete(Pulsate).setEase(LeanTweenType.easeInCubic);
    }
}
