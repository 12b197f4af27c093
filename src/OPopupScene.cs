using UnityEngine;

/// <summary>
/// A popup that OGameMgr shows and hides by its GameObject's name; its buttons report to it.
/// </summary>
public class OPopupScene : MonoBehaviour
{
    public virtual void OnEnable()
    {
    }

    public virtual void OnButtonDown(OButton button)
    {
    }

    public virtual void OnButtonUp(OButton button)
    {
    }

    public virtual void OnKeycodeEscape()
    {
    }
}
