using UnityEngine;

/// <summary>
/// Writes text to the TextMesh on its GameObject.
/// </summary>
public class OLabel : MonoBehaviour
{
    public void UpdateLabel(string text)
    {
        GetComponent<TextMesh>().text = text;
    }

    public void UpdateLabel(int value)
    {
        UpdateLabel(value.ToString());
    }
}
