using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools inactive copies of prefabs loaded from Resources and hands them out in turn by name.
/// </summary>
public class OObjectMgr : Singleton<OObjectMgr>
{
    private Dictionary<string, List<GameObject>> m_pools = new Dictionary<string, List<GameObject>>();
    private Dictionary<string, int> m_nextIndex = new Dictionary<string, int>();

    public void AddNewObject(string objectName, uint count, GameObject parent)
    {
        GameObject prefab = Resources.Load(objectName) as GameObject;
        if (!m_pools.ContainsKey(objectName))
        {
            m_pools[objectName] = new List<GameObject>();
            m_nextIndex[objectName] = 0;
        }

        for (uint i = 0; i < count; i++)
        {
            GameObject copy = Instantiate(prefab);
            copy.name = objectName;
            copy.transform.parent = parent.transform;
            copy.SetActive(false);
            m_pools[objectName].Add(copy);
        }
    }

    /// <summary>
    /// Activates the next copy of that name at the position; a copy still in use is restarted.
    /// </summary>
    public GameObject Spawn2D(string objectName, Vector2 position)
    {
        List<GameObject> pool = m_pools[objectName];
        GameObject copy = pool[m_nextIndex[objectName]];
        m_nextIndex[objectName] = (m_nextIndex[objectName] + 1) % pool.Count;

        copy.SetActive(false);
        copy.transform.position = position;
        copy.SetActive(true);
        return copy;
    }

    public void ResetAll()
    {
        foreach (List<GameObject> pool in m_pools.Values)
        {
            foreach (GameObject copy in pool)
            {
                copy.SetActive(false);
            }
        }
    }
}
