/*
 * Coin pickup: when an object tagged Player enters and the character is not dead, it adds
 * m_currentCoinValue (set to 1, 2 or 3 by CLevelIntersection.Reset) to the currency and hides the
 * coin.
 */
using UnityEngine;

public class CCoinChecker : MonoBehaviour {
	
    public int m_currentCoinValue = 1;
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {

	}

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            if (Character.Instance.m_eState == CGAME_STATE.DIE)
            {
                return;
            }
            Character.Instance.AddCurrency(m_currentCoinValue);
            
            gameObject.SetActive(false);
        }
    }
}
