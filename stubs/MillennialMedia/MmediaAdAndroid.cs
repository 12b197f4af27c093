/*
 * Stand-in for the Millennial Media ad SDK's Unity plugin (MmediaAdAndroid, MmediaAdAgent,
 * IMmediaAdNativeHelper). No ad network is reached: each call is logged, a load reports success
 * through the matching MmediaAdAgent event, showing raises the shown events and hiding the
 * hidden one. The native helper is kept but never called.
 */
using System;
using UnityEngine;

public interface IMmediaAdNativeHelper
{
    void CreateInstance(string className, string instanceMethod);
    void Call(string methodName, params object[] args);
    void Call(string methodName, string signature, object arg);
    ReturnType Call<ReturnType>(string methodName, params object[] args);
}

public static class MmediaAdAgent
{
    public static event Action OnReceiveAd;
    public static event Action<string> OnFailedToReceiveAd;
    public static event Action OnPresentScreen;
    public static event Action OnDismissScreen;
    public static event Action OnLeaveApplication;

    public static event Action OnReceiveAdInterstitial;
    public static event Action<string> OnFailedToReceiveAdInterstitial;
    public static event Action OnPresentScreenInterstitial;
    public static event Action OnDismissScreenInterstitial;
    public static event Action OnLeaveApplicationInterstitial;

    public static event Action OnReceiveAdPrestitial;
    public static event Action<string> OnFailedToReceiveAdPrestitial;
    public static event Action OnPresentScreenPrestitial;
    public static event Action OnDismissScreenPrestitial;
    public static event Action OnLeaveApplicationPrestitial;

    public static event Action OnAdShown;
    public static event Action OnAdHidden;

    internal static void ReceiveAd() { OnReceiveAd?.Invoke(); }
    internal static void ReceiveAdInterstitial() { OnReceiveAdInterstitial?.Invoke(); }
    internal static void PresentScreenInterstitial() { OnPresentScreenInterstitial?.Invoke(); }
    internal static void AdShown() { OnAdShown?.Invoke(); }
    internal static void AdHidden() { OnAdHidden?.Invoke(); }
}

public class MmediaAdAndroid
{
    static MmediaAdAndroid s_instance;
    IMmediaAdNativeHelper m_helper;

    public static MmediaAdAndroid Instance()
    {
        if (s_instance == null) { s_instance = new MmediaAdAndroid(); }
        return s_instance;
    }

    static void Log(string call) { Debug.Log("[MMedia] " + call); }

    public void SetNativeHelper(IMmediaAdNativeHelper helper) { m_helper = helper; }

    public void Init(string bannerApId, string rectangleApId, string interstitialApId) { Log("Init " + bannerApId + " " + rectangleApId + " " + interstitialApId); }
    public void SetBannerApId(string apId) { Log("SetBannerApId " + apId); }
    public void SetRectangleApId(string apId) { Log("SetRectangleApId " + apId); }
    public void SetInterstitialApId(string apId) { Log("SetInterstitialApId " + apId); }
    public void SetSDKLogLevel(int logLevel) { Log("SetSDKLogLevel " + logLevel); }
    /// <summary>
    /// A fixed value, where the SDK returns the device's own identifier.
    /// </summary>
    public string GetDeviceId() { return "editor"; }

    public void LoadBannerAd(int adType, int layout, int offsetX, int offsetY, bool hide)
    {
        Log("LoadBannerAd type " + adType + " layout " + layout);
        // Success is reported at once, before the call returns, and the failure events are never
        // raised. The real SDK reports through these events only once the ad network has answered,
        // and that answer can be a failure.
        MmediaAdAgent.ReceiveAd();
    }

    public void LoadBannerAd(int adType, int top, int left, bool hide)
    {
        Log("LoadBannerAd type " + adType + " at " + top + "," + left);
        MmediaAdAgent.ReceiveAd();
    }

    public void RefreshBannerAd()
    {
        Log("RefreshBannerAd");
        MmediaAdAgent.ReceiveAd();
    }

    public void ShowBannerAd()
    {
        Log("ShowBannerAd");
        MmediaAdAgent.AdShown();
    }

    public void HideBannerAd()
    {
        Log("HideBannerAd");
        MmediaAdAgent.AdHidden();
    }

    public void RepositionBannerAd(int layout, int offsetX, int offsetY) { Log("RepositionBannerAd " + layout); }
    public void DestroyBannerAd() { Log("DestroyBannerAd"); }

    public void LoadInterstitialAd(bool hide)
    {
        Log("LoadInterstitialAd");
        MmediaAdAgent.ReceiveAdInterstitial();
    }

    public void ShowInterstitialAd()
    {
        Log("ShowInterstitialAd");
        MmediaAdAgent.PresentScreenInterstitial();
    }
}
