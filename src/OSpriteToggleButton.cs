/// <summary>
/// An on/off button: a press flips m_isToggled before its scene hears of the press.
/// </summary>
public class OSpriteToggleButton : OSpriteButton
{
    public bool m_isToggled = true;

    public void Toggle(bool isToggled)
    {
        m_isToggled = isToggled;
    }

    protected override void OnMouseUp()
    {
        if (m_isDisabled) return;
        m_isToggled = !m_isToggled;
        base.OnMouseUp();
    }
}
