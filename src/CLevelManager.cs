/*
 * Builds the road upward from pooled road pieces. Start registers pool sizes and calls Reset,
 * which rewinds height and index, places two main-road pieces below the start and spawns ten
 * pieces. InstantiateLevel spawns each piece at m_currentHeight with its type taken from the
 * current difficulty list by m_currentIndex. It gives the piece a speed and lane factors, then
 * advances the height, the index and the LEVEL label. Every 20 pieces a new difficulty list is
 * drawn from a range that rises with the index and with tries.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One step of a difficulty pattern. lanetype, cast to int, indexes m_listToSpawn, and lanespeed
/// holds the per-lane factors passed to CLevelIntersection.Reset.
/// </summary>
[System.Serializable]
public class SDifficulty
{
    public LaneType lanetype;
    public List<float> lanespeed;
}
public class CLevelManager : MonoBehaviour {
    public static CLevelManager Instance;
    public List<GameObject> m_listToSpawn;

    public List<SDifficulty> m_listDifficulty;
    public List<SDifficulty> m_listDifficulty2;
    public List<SDifficulty> m_listDifficulty3;
    public List<SDifficulty> m_listDifficulty4;
    public List<SDifficulty> m_listDifficulty5;
    public List<SDifficulty> m_listDifficulty6;
    public List<SDifficulty> m_listDifficulty7;
    public List<SDifficulty> m_listDifficulty8;
    public List<SDifficulty> m_listDifficulty9;
    public List<SDifficulty> m_listDifficulty10;
    public List<SDifficulty> m_listDifficulty11;
    public List<SDifficulty> m_listDifficulty12;
    public List<SDifficulty> m_listDifficulty13;
    public List<SDifficulty> m_listDifficulty14;
    public List<SDifficulty> m_listDifficulty15;
    public List<SDifficulty> m_listDifficulty16;
    public List<SDifficulty> m_listDifficulty17;
    public List<SDifficulty> m_listDifficulty18;
    public List<SDifficulty> m_listDifficulty19;
    public List<SDifficulty> m_listDifficulty20;

    float m_currentHeight;
    public int m_currentIndex;
    uint LEVELCOUNT = 9;

    /// <summary>
    /// Counts Resets made while BestScore is above 90, wrapping from 5 to 0. Values of 3 and 4
    /// widen the difficulty draw.
    /// </summary>
    int tries = 0;
    public OLabel m_labelLevel;
    int m_currentLevel;

    int m_currentPattern = 0;

    /// <summary>
    /// Assigned only when m_currentIndex is a multiple of 20. Reset zeroes the index, so the first
    /// spawn always assigns it.
    /// </summary>
    List<SDifficulty> listDifficulty;
	// Use this for initialization
	void Awake () {
        Instance = this;
    }
	void Start () {
		
        // Train_1 is pooled at 3, Mainroad_1 at LEVELCOUNT * 2 = 18, and other pieces at
        // LEVELCOUNT = 9.
        Singleton<OObjectMgr>.Instance.AddNewObject(m_listToSpawn[0].name, LEVELCOUNT, gameObject);
        foreach (GameObject t in m_listToSpawn)
        {
            if (t.name == "Train_1")
            {
                Singleton<OObjectMgr>.Instance.AddNewObject(t.name, 3, gameObject);
            }
            else if (t.name == "Mainroad_1")
            {
                Singleton<OObjectMgr>.Instance.AddNewObject(t.name, LEVELCOUNT * 2, gameObject);
            } else
            {
                Singleton<OObjectMgr>.Instance.AddNewObject(t.name, LEVELCOUNT, gameObject);
            }
        }
       
        Reset();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Reset()
    {
        m_currentHeight = -20;
        m_currentIndex = 0;

        m_currentLevel = 1;
        m_labelLevel.UpdateLabel("LEVEL " + m_currentLevel);
        // The label sits 9.2 units above the current build height.
        m_labelLevel.gameObject.transform.localPosition = new Vector3(m_labelLevel.gameObject.transform.localPosition.x, m_currentHeight + 9.2f, m_labelLevel.gameObject.transform.localPosition.z);
        
        

        // These two pieces fill the space below the first built piece at -20.
        Singleton<OObjectMgr>.Instance.Spawn2D("Mainroad_1", new Vector2(0, -25.03f));
        Singleton<OObjectMgr>.Instance.Spawn2D("Mainroad_1", new Vector2(0, -30.03f));

        InstantiateLevel(10);

        // This runs after the first ten pieces are built, so the draw at index 0 used the old
        // tries value and later draws use the new one.
        if(OG.db.Game.BestScore > 90)
        {
            tries++;
			if(tries >= 5){
				tries = 0;
			}
        }
    }
    public void InstantiateLevel(int count)
    {
        int score = OG.db.Game.BestScore;
       for (int x = 0; x < count; x++)
        {
			// Index 0 and every 20th piece after it draw a new difficulty list.
			if (m_currentIndex % 20 == 0)
            {
                // extrarand grows by 4 per draw (index 0 gives 0, 20 gives 4, 40 gives 8). Each
                // branch caps it so rand never exceeds 20.
                int extrarand = m_currentIndex / 5;

                int newscore = score;
                
                if(newscore >= 5)
                {
                    newscore = 5;
                }
                int rand;
					
				// Int Random.Range excludes its upper bound, so tries of 4 gives 6+e to 9+e, tries
				// of 3 gives 1+e to 6+e, and any other value gives 1+e or 2+e. With tries 0 at
				// index 40, e is 8 and rand is 9 or 10.
				if(tries>=4){
                        if(extrarand >= 10)
                        {
                            extrarand = 10;
                        }
						rand = Random.Range(6 + extrarand, 10+extrarand);
						Debug.LogError("FULL RANDOM at " + tries);
				}
                else
                if(tries==3){
                        if (extrarand >= 14)
                        {
                            extrarand = 14;
                        }
                        rand = Random.Range(1 + extrarand, 7 + extrarand);
                        Debug.LogError("FULL RANDOM at " + tries);
                    }
                else
                {
                        if (extrarand >= 18)
                        {
                            extrarand = 18;
                        }
                        rand = Random.Range(1 + extrarand, 3 + extrarand);
				}
				
                // Case numbers do not follow the field numbering; for example, 1 picks
                // m_listDifficulty6.
                switch (rand)
                {
                    case 1:
                        listDifficulty = m_listDifficulty6;
                        break;
                    case 2:
                        listDifficulty = m_listDifficulty7;
                        break;
                    case 3:
                        listDifficulty = m_listDifficulty;
                        break;
                    case 4:
                        listDifficulty = m_listDifficulty2;
                        break;
                    case 5:
                        listDifficulty = m_listDifficulty8;
                        break;
                    case 6:
                        listDifficulty = m_listDifficulty4;
                        break;
                    case 7:
                        listDifficulty = m_listDifficulty9;
                        break;
                    case 8:
                        listDifficulty = m_listDifficulty3;
                        break;
                    case 9:
                        listDifficulty = m_listDifficulty10;
                        break;
                    case 10:
                        listDifficulty = m_listDifficulty5;
                        break;

                    case 11:
                        listDifficulty = m_listDifficulty11;
                        break;
                    case 12:
                        listDifficulty = m_listDifficulty14;
                        break;
                    case 13:
                        listDifficulty = m_listDifficulty12;
                        break;
                    case 14:
                        listDifficulty = m_listDifficulty13;
                        break;
                    case 15:
                        listDifficulty = m_listDifficulty15;
                        break;
                    case 16:
                        listDifficulty = m_listDifficulty18;
                        break;
                    case 17:
                        listDifficulty = m_listDifficulty16;
                        break;
                    case 18:
                        listDifficulty = m_listDifficulty19;
                        break;
                    case 19:
                        listDifficulty = m_listDifficulty20;
                        break;
                    case 20:
                        listDifficulty = m_listDifficulty17;
                        break;
                   

                    default:
                        listDifficulty = m_listDifficulty;
                        break;
                }
            }

            int count1 = 0;
            int count2 = 0;
            int count3 = 0;
            int count4 = 0;
            int count5 = 0;
            int count6 = 0;
            foreach (SDifficulty a in listDifficulty)
            {
                switch (a.lanetype)
                {
                    case LaneType.MAIN_ROAD:
                        count1 += 1;
                        break;
                    case LaneType.ONE_LANE:
                        count2 += 1;
                        break;
                    case LaneType.TWO_LANE:
                        count3 += 1;
                        break;
                    case LaneType.TRAIN:
                        count4 += 1;
                        break;
                    case LaneType.THREE_LANE:
                        count5 += 1;
                        break;
                    case LaneType.FIVE_LANE:
                        count6 += 1;
                        break;
                }
            }
            int spawnIndex = 0;
            
            
            
            
             // The pattern cycles through the list by index: with 10 entries, index 23 uses entry
             // 3.
             spawnIndex = (int)listDifficulty[m_currentIndex % listDifficulty.Count].lanetype;
            

            GameObject spawnedPiece;
            // Every 20th piece after index 10 (20, 40, ...) is m_listToSpawn[6] instead of the
            // pattern piece.
            if(m_currentIndex > 10 && m_currentIndex % 20 == 0)
            {
                spawnedPiece = Singleton<OObjectMgr>.Instance.Spawn2D(m_listToSpawn[6].name, new Vector2(0, m_currentHeight));
            }
            else {
                spawnedPiece = Singleton<OObjectMgr>.Instance.Spawn2D(m_listToSpawn[spawnIndex].name, new Vector2(0, m_currentHeight));
            }

            // Integer division raises speed by 0.08 per full pass through the list. With 10
            // entries, index 25 gives 0.16, so Reset gets 0.96.
            float speed = Mathf.FloorToInt(m_currentIndex / listDifficulty.Count) * 0.08f;
            CLevelIntersection target = spawnedPiece.GetComponent<CLevelIntersection>();
            // x comes from the piece's own m_width, and the piece is then turned 30° about z.
            spawnedPiece.transform.position = 
                 new Vector2(
                    target.m_width
                    , m_currentHeight
                );



            spawnedPiece.transform.eulerAngles = new Vector3(0, 0, 30);
            target.Reset(0.8f + speed, listDifficulty[m_currentIndex % listDifficulty.Count].lanespeed);



            // Each piece's m_height moves the build line up, so pieces stack in spawn order.
            m_currentHeight += target.m_height;
            m_currentIndex++;
            // The level is floor(index / list size) + 1 and rises by at most one per piece. With
            // 10 entries it reaches 2 once the index hits 10. The size comes from the current
            // list, so a list change moves that boundary.
            if (m_currentLevel < (Mathf.FloorToInt(m_currentIndex / listDifficulty.Count) + 1))
            {
                m_currentLevel++;
                m_labelLevel.UpdateLabel("LEVEL " + m_currentLevel);
                m_labelLevel.gameObject.transform.localPosition = new Vector3(m_labelLevel.gameObject.transform.localPosition.x, m_currentHeight + 9.2f, m_labelLevel.gameObject.transform.localPosition.z);
            }
        }
    }
}
