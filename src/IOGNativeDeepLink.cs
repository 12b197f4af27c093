/// <summary>
/// Declares detecting another app, which returns a bool, and opening it by iOS deep link or Android
/// package name.
/// </summary>
public interface IOGNativeDeepLink{
	bool DetectApp(string iOSDeepLink, string androidPackageName);
	void OpenApp(string iOSDeepLink, string androidPackageName);
}
