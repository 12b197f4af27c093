/*
 * Sets this object's z every frame for depth ordering. While CBackChecker has recorded an
 * obstacle, z is that obstacle's z plus 0.05. Otherwise z is (-2.8x + 1.6y) * 0.1, so x = 1, y = 5
 * gives 0.52.
 */
using UnityEngine;

public class CDimensionHandler : MonoBehaviour {
	
    public GameObject collidedObject;
    public float m_zHack = -32000;
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        
        if (collidedObject != null)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, collidedObject.transform.position.z + .05f);
        }
        else
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, (-(transform.position.x * 2.8f) + transform.position.y * 1.6f) * 0.1f);
        }
      
	}

}
