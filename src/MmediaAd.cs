/*
 * A lazily created singleton that wraps the Android ad plugin. The first Instance() call runs the
 * private constructor, which hands a JNI helper to MmediaAdAndroid. Every public method then
 * forwards to MmediaAdAndroid.Instance() and passes enums as their int values. The helper owns the
 * Java plugin object and can call it by name, by name with a typed return, or by an explicit JNI
 * signature with one argument and no returned value.
 */
using UnityEngine;

public class MmediaAd
{
		
	/// <summary>
	/// SetSDKLogLevel forwards the int value of each level, not its name, so renumbering changes
	/// the level the native side receives.
	/// </summary>
	public enum SDKLogLevel {
		LOG_LEVEL_NORMAL = 0,
		LOG_LEVEL_DEBUG = 1,
		LOG_LEVEL_VERBOSE = 2
	}

	//Specify the banner type constants
	public enum BannerAdType {
		/// <summary>
		/// LoadBannerAd passes these numbers as ints, and AdLayout below works the same way, so
		/// reordering or renumbering either enum changes what is requested.
		/// </summary>
		Universal_SmartBanner = 0, 
		Universal_Banner_320x50 = 1, 
		Tablets_IAB_MRect_300x250 = 2,
		Tablets_IAB_Banner_468x60 = 3, 
		Tablets_IAB_LeaderBoard_728x90 = 4,
		Tablets_IAB_SkyScraper_120x600 = 5
	}

	//Specify the ad Layout
	public enum AdLayout {
		Top_Centered = 0, 
		Top_Left = 1,  
		Top_Right = 2,  
		Bottom_Centered = 3, 
		Bottom_Left = 4,  
		Bottom_Right = 5, 
		Middle_Centered = 6, 
		Middle_Left = 7, 
		Middle_Right = 8 
	}

	/// <summary>
	/// Holds one Java object. _plugin stays null until CreateInstance runs, so any Call made before
	/// then throws a NullReferenceException.
	/// </summary>
	private class MmediaAdNativeHelper : IMmediaAdNativeHelper {
		AndroidJavaObject _plugin = null;
				
		public MmediaAdNativeHelper() {
		}

		/// <summary>
		/// Gets the Java object from a static method of the named class rather than a constructor;
		/// calling this again replaces the held object.
		/// </summary>
		public void CreateInstance(string className, string instanceMethod) {
			AndroidJavaClass jc = new AndroidJavaClass(className);
			_plugin = jc.CallStatic<AndroidJavaObject>(instanceMethod);
		}

		public void Call(string methodName, params object[] args) {
			_plugin.Call (methodName, args);
		}

		/// <summary>
		/// Looks up the method ID by its explicit JNI signature, wraps the single argument in a
		/// jvalue array and calls it as an object-returning method. Afterward it frees both the
		/// converted arguments and the returned local reference, so repeated calls do not pile up
		/// JNI local references; the result is discarded.
		/// </summary>
		public void Call(string methodName, string signature, object arg) {
			System.IntPtr methodId = AndroidJNI.GetMethodID (_plugin.GetRawClass (), methodName, signature);
			object[] args = new object[]{ arg };
			jvalue[] jniArgs = AndroidJNIHelper.CreateJNIArgArray(args);
			System.IntPtr result = AndroidJNI.CallObjectMethod(_plugin.GetRawObject(), methodId, jniArgs);
			AndroidJNIHelper.DeleteJNIArgArray(args, jniArgs);
			AndroidJNI.DeleteLocalRef(result);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) {
			return _plugin.Call<ReturnType> (methodName, args);
		}
	}

	//Singleton
	static MmediaAd _instance = null;
	/// <summary>
	/// The first call creates the instance, and only then does the constructor install the native
	/// helper.
	/// </summary>
	public static MmediaAd Instance()
	{
		if (_instance==null)
		{
			_instance = new MmediaAd();
		}
		
		return _instance;
	}

	//Private Constructor for singleton
	private MmediaAd() {
		MmediaAdAndroid.Instance().SetNativeHelper(new MmediaAdNativeHelper());
	}

	//MmediaAd SDK methods
	public void Init(string bannerApId, string rectangleApId, string interstitialApId)
	{
		MmediaAdAndroid.Instance().Init(bannerApId, rectangleApId, interstitialApId);
	}

	public void SetBannerApId(string apId)
	{
		MmediaAdAndroid.Instance().SetBannerApId (apId);
	}

	public void SetRectangleApId(string apId)
	{
		MmediaAdAndroid.Instance().SetRectangleApId (apId);
	}

	public void SetInterstitialApId(string apId)
	{
		MmediaAdAndroid.Instance().SetInterstitialApId(apId);
	}

	/// <summary>
	/// The layout-based overloads pass zero offsets and, unless told otherwise, hide false.
	/// </summary>
	public void LoadBannerAd (BannerAdType adType, AdLayout layout) {
		MmediaAdAndroid.Instance().LoadBannerAd ((int)adType, (int)layout, 0, 0, false);
	}
	
	public void LoadBannerAd (BannerAdType adType, AdLayout layout, bool hide) {
		MmediaAdAndroid.Instance().LoadBannerAd((int)adType, (int)layout, 0, 0, hide);
	}

	public void LoadBannerAd (BannerAdType adType, AdLayout layout, int offsetX, int offsetY, bool hide) {
		MmediaAdAndroid.Instance().LoadBannerAd((int)adType, (int)layout, offsetX, offsetY, hide);
	}
	
	/// <summary>
	/// These overloads call the four-argument MmediaAdAndroid.LoadBannerAd with explicit top and
	/// left values instead of a layout constant.
	/// </summary>
	public void LoadBannerAd (BannerAdType adType, int top, int left) {
		MmediaAdAndroid.Instance().LoadBannerAd((int)adType, top, left, false);
	}
	
	public void LoadBannerAd (BannerAdType adType, int top, int left, bool hide) {
		MmediaAdAndroid.Instance().LoadBannerAd((int)adType, top, left, hide);
	}

	public void RefreshBannerAd()
	{
		MmediaAdAndroid.Instance().RefreshBannerAd();
	}

	public void ShowBannerAd()
	{
		MmediaAdAndroid.Instance().ShowBannerAd();
	}

	public void HideBannerAd()
	{
		MmediaAdAndroid.Instance().HideBannerAd();
	}

	//Change the position of banner after it was loaded
	public void RepositionBannerAd(AdLayout layout)
	{
		MmediaAdAndroid.Instance().RepositionBannerAd((int)layout, 0, 0);
	}

	//Change the position and apply offset after banner was loaded
	public void RepositionBannerAd(AdLayout layout, int offsetX, int offsetY)
	{
		MmediaAdAndroid.Instance().RepositionBannerAd((int)layout, offsetX, offsetY);
	}

	public void DestroyBannerAd()
	{
		MmediaAdAndroid.Instance().DestroyBannerAd();
	}

	public void LoadInterstitialAd()
	{		
		MmediaAdAndroid.Instance().LoadInterstitialAd(false);
	}

	public void LoadInterstitialAd(bool hide)
	{		
		MmediaAdAndroid.Instance().LoadInterstitialAd(hide);
	}

	public void ShowInterstitialAd()
	{
		MmediaAdAndroid.Instance().ShowInterstitialAd();
	}

	public string GetDeviceId()
	{
		string deviceId = string.Empty;
		deviceId = MmediaAdAndroid.Instance().GetDeviceId();
		
		return deviceId;
	}

	public void SetSDKLogLevel(SDKLogLevel logLevel)
	{
		MmediaAdAndroid.Instance().SetSDKLogLevel((int)logLevel);
	}
}
