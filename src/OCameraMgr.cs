/*
 * Starts a coroutine that, each frame until Time.time passes start plus duration, moves the camera
 * to a random offset of up to amount on x and y from its starting local position. When the time is
 * up, it puts the camera back at that position.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes a camera around where it stands, then puts it back.
/// </summary>
public class OCameraMgr : Singleton<OCameraMgr>
{
    public void CameraShake(float duration, float amount, Camera camera)
    {
        StartCoroutine(CameraShakeRoutine(duration, amount, camera));
    }

    IEnumerator CameraShakeRoutine(float duration, float amount, Camera camera)
    {
        Vector3 origin = camera.transform.localPosition;
        float endTime = Time.time + duration;
        while (Time.time < endTime)
        {
            camera.transform.localPosition = origin + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
            yield return null;
        }
        camera.transform.localPosition = origin;
    }
}
