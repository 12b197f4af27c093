using UnityEngine;

/// <summary>
/// OGNativeAppStore.cs (Singleton)
/// - Opens the app store page of an app on the device
/// - Notifies when the app resumes after the app store was opened
/// </summary>
public class OGNativeAppStore : Singleton<OGNativeAppStore>, IOGNativeAppStore
{
    public delegate void OnAppStoreCloseDelegate();

    /// <summary>
    /// Remember to set this or won't be notified of close action.
    /// </summary>
    public OnAppStoreCloseDelegate onAppStoreCloseDelegate = null;

    static AndroidJavaObject jo;

    private bool isAppStoreOpened = false;

    void Awake()
    {
        #if UNITY_ANDROID && !UNITY_EDITOR
        jo = new AndroidJavaObject("com.rentelor.plugins.OGNativeAppStore");
        #endif
    }

    /// <summary>
    /// Opens the app store page of androidPackageName through the device.
    /// </summary>
    public void OpenDeviceAppStore(string appleAppId, string androidPackageName)
    {
        isAppStoreOpened = true;

        #if UNITY_ANDROID && !UNITY_EDITOR
        Application.OpenURL("market://details?id=" + androidPackageName);
        #endif
    }

    /// <summary>
    /// Opens the app store page of androidPackageName through the native plugin.
    /// </summary> 
    public void OpenInAppAppStore(string appleAppId, string androidPackageName)
    {        
        isAppStoreOpened = true;

        #if UNITY_ANDROID && !UNITY_EDITOR
        jo.Call("OpenInAppStore", "market://details?id=" + androidPackageName);
        #endif
    }

    /// <summary>
    /// Notifies the close delegate once after the app store was opened.
    /// </summary>
    /// <param name="message">Message.</param>
    void OnAppStoreClose(string message)
    {
        if (isAppStoreOpened)
        {
            isAppStoreOpened = false;

            if (onAppStoreCloseDelegate != null)
            {
                onAppStoreCloseDelegate();
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // if pauseStatus false, app has resumed 
        if (!pauseStatus)
        {
            OnAppStoreClose(null);
        }
    }
}
