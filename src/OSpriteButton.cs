/// <summary>
/// A button that can be told to ignore presses without changing its sprite.
/// </summary>
public class OSpriteButton : OButton
{
    protected bool m_isDisabled;

    public void DisableNoSprite(bool disable)
    {
        m_isDisabled = disable;
    }

    protected override void OnMouseDown()
    {
        if (m_isDisabled) return;
        base.OnMouseDown();
    }

    protected override void OnMouseUp()
    {
        if (m_isDisabled) return;
        base.OnMouseUp();
    }
}
