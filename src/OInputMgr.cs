using UnityEngine;

/// <summary>
/// Touches, with the mouse standing in for one touch in the editor.
/// </summary>
public class OInputMgr : Singleton<OInputMgr>
{
    public int getTouchCount()
    {
        if (Application.isEditor)
        {
            return Input.GetMouseButton(0) ? 1 : 0;
        }
        return Input.touchCount;
    }

    /// <summary>
    /// Position from the centre of the screen, so x is negative on the left half.
    /// </summary>
    public Vector2 getTouchPos(int index)
    {
        Vector2 position = Application.isEditor ? (Vector2)Input.mousePosition : Input.GetTouch(index).position;
        return new Vector2(position.x - Screen.width / 2f, position.y - Screen.height / 2f);
    }
}
