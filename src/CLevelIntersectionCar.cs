/*
 * Moving obstacle in a lane. It drives diagonally at m_direction * SPEED, wraps between
 * m_minPosition and m_maxPosition on local x, and stops being driven after colliding with the
 * player or another obstacle. CLevelIntersection.Reset sets m_direction and then calls Reset,
 * which restores the start position and picks a sprite by direction.
 */
using UnityEngine;

public class CLevelIntersectionCar : MonoBehaviour {
    public float SPEED;
	public float m_maxPosition = 16.0f;
	public float m_minPosition = -12.0f;

    public Sprite frontSprite;
	public Sprite backSprite;
    public Sprite frontFastSprite;
    public Sprite backFastSprite;

    public float m_direction = 1;


    bool m_isDead;
    float m_currentY;
    public int m_defaultSortingLayer;
    Vector3 m_positionInitial;
	
    void Awake()
    {
        m_currentY = transform.localPosition.y;
        m_positionInitial = Vector3.zero;
    }
	void Update () {

        if (!m_isDead)
        {
            // The 0.52 / 0.9 ratio is about tan 30°, matching the 30° rotation the manager gives
            // each piece.
            GetComponent<Rigidbody2D>().velocity = new Vector3(m_direction * SPEED* .9f, m_direction * SPEED * .52f, 0);
            
            if (transform.localPosition.x > m_maxPosition)
            {
                // Wrapping restores the y recorded in Awake, so drift in y does not build up
                // across loops.
                transform.localPosition = new Vector3(m_minPosition, m_currentY, 0);
            }
            if (transform.localPosition.x < m_minPosition)
            {
                transform.localPosition = new Vector3(m_maxPosition, m_currentY, 0);
            }
            
           
        }
	}

    public void SetSortingOrder(int sortingorder)
    {
        GetComponent<SpriteRenderer>().sortingOrder = sortingorder;
    }

    public void SetValues(int sortingorder, float direction)
    {
        m_defaultSortingLayer = sortingorder;
    }

    public void Reset()
    {
        // Awake zeroes m_positionInitial, so the first Reset captures the starting local position
        // and later Resets return to it.
        if(m_positionInitial == Vector3.zero)
        {
            m_positionInitial = transform.localPosition;
        }
        m_isDead = false;
        GetComponent<Rigidbody2D>().isKinematic = false;
        transform.localPosition = m_positionInitial;
        
		// Example: m_direction -4 with backFastSprite set picks the fast back sprite, -1 picks
		// backSprite, and 0 or 1.5 picks frontSprite.
		if (frontFastSprite != null && m_direction > 2)
        {
            GetComponent<SpriteRenderer>().sprite = frontFastSprite;
        }
		else if (backFastSprite != null && m_direction < -2)
        {
            GetComponent<SpriteRenderer>().sprite = backFastSprite;
		}
        else if (backSprite != null && m_direction < 0)
        {
            GetComponent<SpriteRenderer>().sprite = backSprite;
        }
        else if (frontSprite != null)
        {
            GetComponent<SpriteRenderer>().sprite = frontSprite;
        }


    }
    void ResetRoutine()
    {
        transform.localPosition = m_positionInitial;
    }

    public void Die()
    {
        if (m_isDead)
        {
            return;
        }
        m_isDead = true;
        // Update stops setting the velocity and the body becomes kinematic until the next Reset
        // clears both.
        GetComponent<Rigidbody2D>().isKinematic = true;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.tag == "Player" || collision.gameObject.tag == "Obstacle")
        {
            Die();
            Character.Instance.Bump();
        }
    }
}
