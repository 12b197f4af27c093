/*
 * Camera that follows the target upward only. It recentres on the target with SmoothDamp while it
 * is at or below the target and keeps x at 0. In the STOP state it drifts up on its own and kills
 * the character once it is too far ahead.
 */
using UnityEngine;

public class CFollowCamera : MonoBehaviour {

    public Transform target;
	
	public float dampTime = 0.15f;
	private Vector3 velocity = Vector3.zero;
	// Use this for initialization
	void Start () {
        float ratio = (OResolutionHandler.screenHeight() / OResolutionHandler.screenWidth());
        // Screens less than 1.5 times as tall as wide get orthographic size 11 instead of the
        // scene value.
        if (ratio < 1.5f)
        {
            GetComponent<Camera>().orthographicSize = 11;
        }
	}
	
    void Update()
    {
        if (Character.Instance.m_eState == CGAME_STATE.STOP)
        {
            // A stopped character whose vertical speed is at most 0.1 falls behind a drift of 0.2
            // units per second. Past 50.15 units of local distance Die is called. The return skips
            // normal following.
            if (Character.Instance.GetComponent<Rigidbody2D>().velocity.y <= 0.1f)
            {
                transform.position += new Vector3(0, 0.2f,  0) * Time.deltaTime;
                if (Vector3.Distance(transform.localPosition, target.transform.localPosition) > 50.15f)
                {
                    Character.Instance.Die();
                }
                return;
            }
        }

        
        if (target)
        {
            if (transform.position.y <= target.transform.position.y)
            {
                Vector3 point = GetComponent<Camera>().WorldToViewportPoint(target.position);

                Vector3 delta = target.position - GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0.5f, 0.5f, point.z));
                Vector3 destination = transform.position + delta;
                transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, dampTime);
                transform.position = new Vector3(0,transform.position.y, transform.position.z);
            }
        }
    }

}
