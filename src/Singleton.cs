using UnityEngine;

/// <summary>
/// Instance returns the scene's T, and only when there is none creates one on a new GameObject.
/// A T that is still waking up is found too, so its own Awake may ask for Instance.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = (T)FindObjectOfType(typeof(T));
                if (m_instance == null)
                {
                    m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return m_instance;
        }
    }
}
