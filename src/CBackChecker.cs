/*
 * Trigger script that tells the CDimensionHandler which object tagged Obstacle it overlaps, so
 * depth can be taken from that object. Enter records the object and exit clears it. Both are
 * ignored while the character is in the DIE state.
 */
using UnityEngine;

public class CBackChecker : MonoBehaviour {
	
	public CDimensionHandler dimensionHandler;
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Obstacle")
        {
            if (Character.Instance.m_eState == CGAME_STATE.DIE)
            {
                return;
            }
            dimensionHandler.collidedObject = other.gameObject;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag == "Obstacle")
        {
            if (Character.Instance.m_eState == CGAME_STATE.DIE)
            {
                return;
            }
            // Comparing with the recorded object means that when a second obstacle has been
            // recorded since, the first one leaving does not clear it.
            if (dimensionHandler.collidedObject == other.gameObject)
            {
                dimensionHandler.collidedObject = null;
            }
        }
    }
}
