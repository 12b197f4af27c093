/// <summary>
/// Four status values with fixed numbers, zero through three.
/// </summary>
public enum CsAppStatus
{
    PreparingAd = 0,
    ReadyToServe = 1,
    LimitReached = 2,
    Installed = 3
};
