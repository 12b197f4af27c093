using UnityEngine;
using System.Runtime.InteropServices;

public class OGNativeDeepLink : Singleton<OGNativeDeepLink>, IOGNativeDeepLink
{	
	private static AndroidJavaObject androidJavaObject;
	
	void Awake()
	{
		#if UNITY_ANDROID && !UNITY_EDITOR
		androidJavaObject = new AndroidJavaObject("com.rentelor.OGDeepLink.OGDeepLink");
		#endif
	}

	public bool DetectApp(string iOSDeepLink, string androidPackageName)
	{
		bool isDetected = false;

        if (Application.isEditor)
        {
            Debug.Log("In OGDeepLink.DetectGame() :: Unable to detect game in Unity Editor. Returning False.");
            return isDetected;
        }

		#if UNITY_ANDROID
		isDetected = androidJavaObject.Call<bool>("DetectGame", androidPackageName);
		#endif

		return isDetected;
	}

	public void OpenApp(string iOSDeepLink, string androidPackageName)
	{
        if (Application.isEditor)
        {
            Debug.Log("In OGDeepLink.OpenGame() :: Unable to open game in Unity Editor. Returning False.");
            return;
        }
        
		#if UNITY_ANDROID
		androidJavaObject.Call("OpenGame", androidPackageName);
		#endif	
	}
}
