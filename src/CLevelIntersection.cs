/*
 * Handles one spawned road piece: lanes of moving cars plus coins and barricades.
 * CLevelManager.InstantiateLevel calls Reset with a base speed and per-lane speed factors. Reset
 * gives each car its direction and sorting order and resets it, then sets coin visibility and coin
 * value from the manager's m_currentIndex. When the player enters the trigger, the manager spawns
 * one more piece and this object is deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// direction is multiplied with the base speed and the per-lane factor to give each car's
/// m_direction.
/// </summary>
[System.Serializable]
public class SLane
{
    public float direction;
    public List<CLevelIntersectionCar> m_listObject;
}
public class CLevelIntersection : MonoBehaviour {

    public List<SLane> m_listLanes;
    public List<GameObject> m_listCoins;
    public List<GameObject> m_listCoinCollection;
    public List<GameObject> m_listBarricade;

    public Sprite m_spriteCoin1;
    public Sprite m_spriteCoin2;
    public Sprite m_spriteCoin3;

    public float m_height;
	public float m_width;
    private int m_sortingLayer;

	void Start () {
        
	}
	
	void Update () {

	}

    /// <summary>
    /// m_speedList is indexed in lane order. Lanes past its end keep a factor of 1, and an entry of
    /// 0 means a random direction.
    /// </summary>
    public void Reset(float speed, List<float> m_speedList)
    {
        m_sortingLayer = -4;
        int i = 0;
        foreach (SLane l in m_listLanes)
        {
            // The sorting order starts at -2 for the first lane and rises by 2 per lane (-2, 0, 2,
            // ...).
            m_sortingLayer += 2;
            float SPEED_DIR = 1;
            if (i <= m_speedList.Count - 1)
            {
                if (m_speedList[i] == 0)
                {
                    // Range(0, 50) on ints gives 0 to 49, so each direction has an even chance.
                    int value = UnityEngine.Random.Range(0, 50);
                    if (value < 25)
                    {
                        SPEED_DIR = 1;
                    }
                    else
                    {
                        SPEED_DIR = -1;
                    }
                }
                else
                {
                    SPEED_DIR = m_speedList[i];
                }
            }

            

            int rand = UnityEngine.Random.Range(0, 20);

            foreach (GameObject tra in m_listBarricade)
            {
                tra.SetActive(false);
            }

            foreach (CLevelIntersectionCar r in l.m_listObject)
            {

                float currentDirection = r.m_direction;
                // Non-train cars whose current m_direction is at most 20 are capped to a magnitude
                // of 4: lane 1, speed 0.96 and factor 5 give 4.8, which is stored as 4. Trains
                // take the full product.
                if (r.GetComponent<CTrain>() == null)
                {
                    if (currentDirection <= 20 && l.direction * speed * SPEED_DIR >= 4)
                    {
                        r.m_direction = 4;
                    } else if (currentDirection <= 20 && l.direction * speed * SPEED_DIR <= -4)
                    {
                        r.m_direction = -4;
                    }
                    else
                    {
                        r.m_direction = l.direction * speed * SPEED_DIR;
                    }
                }else
                {
                    r.m_direction = l.direction * speed * SPEED_DIR;
                }

                // Reset picks the car's sprite from m_direction, so it must run after the
                // direction is assigned above.
                r.SetValues(m_sortingLayer, l.direction * speed);
                r.Reset();

            }
            i++;
        }
        

        // m_currentIndex is this piece's own index, because the manager increments it only after
        // calling Reset. Above index 20 coins appear half the time, from 6 to 20 always, and at 5
        // or below never.
        if (CLevelManager.Instance.m_currentIndex > 20)
        {
            int rand = UnityEngine.Random.Range(0, 100);

            if (rand < 50)
            {
                foreach (GameObject tra in m_listCoins)
                {
                    tra.SetActive(true);
                }

                // One entry of m_listCoinCollection is picked uniformly and shown, and the rest
                // are hidden; Range's upper bound is exclusive.
                int rand2 = UnityEngine.Random.Range(0, m_listCoinCollection.Count);
                int count = 0;
                foreach (GameObject tra in m_listCoinCollection)
                {
                    if (count == rand2)
                    {
                        tra.SetActive(true);
                    }
                    else
                    {
                        tra.SetActive(false);
                    }
                    count++;
                }

                foreach (GameObject tra in m_listBarricade)
                {
                    tra.SetActive(false);
                }
            } else
            {
                int rand3 = UnityEngine.Random.Range(0, 20);
                int count = 0;
                
                foreach (GameObject tra in m_listBarricade)
                {
                    tra.SetActive(false);
                    count++;
                }

                foreach (GameObject tra in m_listCoins)
                {
                    tra.SetActive(false);
                }
            }

            
        } else if (CLevelManager.Instance.m_currentIndex > 5)
        {
            foreach (GameObject tra in m_listCoins)
            {
                tra.SetActive(true);
            }

            int rand = UnityEngine.Random.Range(0, m_listCoinCollection.Count);
            int count = 0;
            foreach (GameObject tra in m_listCoinCollection)
            {
                if (count == rand)
                {
                    tra.SetActive(true);
                }
                else
                {
                    tra.SetActive(false);
                }
                count++;
            }

            foreach (GameObject tra in m_listBarricade)
            {
                tra.SetActive(false);
            }
        } else
        {
            foreach (GameObject tra in m_listCoins)
            {
                tra.SetActive(false);
            }
            foreach (GameObject tra in m_listBarricade)
            {
                tra.SetActive(false);
            }
        }

        // Coin value follows the index: above 40 a coin is worth 3, from 21 to 40 it is worth 2,
        // otherwise 1, each with its matching sprite. This runs even when the coins are hidden.
        foreach (GameObject tra in m_listCoins)
        {
            if (CLevelManager.Instance.m_currentIndex > 40)
            {
                
                tra.GetComponent<SpriteRenderer>().sprite = m_spriteCoin3;
                tra.GetComponent<CCoinChecker>().m_currentCoinValue = 3;
            }
            else if (CLevelManager.Instance.m_currentIndex > 20)
            {
                tra.GetComponent<SpriteRenderer>().sprite = m_spriteCoin2;
                tra.GetComponent<CCoinChecker>().m_currentCoinValue = 2;
            } else
            {
                tra.GetComponent<SpriteRenderer>().sprite = m_spriteCoin1;
                tra.GetComponent<CCoinChecker>().m_currentCoinValue = 1;
            }
        }
    }

    /// <summary>
    /// Each entry extends the road by one piece. Deactivating the object stops this trigger from
    /// firing again.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            CLevelManager.Instance.InstantiateLevel(1);
            gameObject.SetActive(false);
        }
    }
}
