/*
 * Forwards mouse down and up to the first OPopupScene or OGameScene found by walking from the
 * button up through its parents. At each level a popup is checked before a game scene. A button
 * with neither above it does nothing.
 */
using UnityEngine;
using Bellavik;

/// <summary>
/// Reports presses to the nearest OPopupScene or OGameScene above it.
/// </summary>
public class OButton : MonoBehaviour
{
    public string m_buttonId;

    protected virtual void OnMouseDown()
    {
        MonoBehaviour scene = FindScene();
        if (scene is OPopupScene popup) popup.OnButtonDown(this);
        else if (scene is OGameScene gameScene) gameScene.OnButtonDown(this);
    }

    protected virtual void OnMouseUp()
    {
        MonoBehaviour scene = FindScene();
        if (scene is OPopupScene popup) popup.OnButtonUp(this);
        else if (scene is OGameScene gameScene) gameScene.OnButtonUp(this);
    }

    MonoBehaviour FindScene()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            MonoBehaviour scene = t.GetComponent<OPopupScene>();
            if (scene == null) scene = t.GetComponent<OGameScene>();
            if (scene != null) return scene;
        }
        return null;
    }
}
