/*
 * Fades the object's renderer out and back in every 0.5 seconds with chained LeanTween fades
 * while it is enabled, and stops when it is disabled.
 */
using UnityEngine;

public class FJBlinker : MonoBehaviour
{
    void OnEnable()
    {
        FadeOut();
    }

    void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }

    void FadeOut()
    {
        LeanTween.alpha(gameObject, 0, 0.5f).setOnComplete(FadeIn);
    }

    void FadeIn()
    {
        LeanTween.alpha(gameObject, 1, 0.5f).setOnComplete(FadeOut);
    }
}
