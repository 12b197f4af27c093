/// <summary>
/// Declares two store-opening calls, in-app and device-wide, each keyed by an Apple app ID and an
/// Android package name.
/// </summary>
public interface IOGNativeAppStore{
	void OpenInAppAppStore(string appleAppId, string androidPackageName);
	void OpenDeviceAppStore(string appleAppId, string androidPackageName);
}
