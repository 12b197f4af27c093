using UnityEngine;

public class CDieChecker : MonoBehaviour {
	
	// Use this for initialization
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
            other.GetComponent<CLevelIntersectionCar>().SetSortingOrder(8);
        }
    }
}
