/// <summary>
/// Anchor enums whose default is None at zero, plus cross-sell and Mmedia ad intervals in seconds.
/// </summary>
public enum AnchorX {
    None,
    Center,
    Left,
    Right
}
public enum AnchorY {
    None,
    Center,
    Top,
    Bottom
}

public static class OGConstant
{
    public const int CrossSellFullAdIntervalInSecs = 180;
    public const int MMediaSecondsBeforeNextBannerRefresh = 45;
    public const int MMediaSecondsBeforeNextInterstitial = 90;
}
