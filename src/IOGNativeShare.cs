/// <summary>
/// Declares screenshot capture and sharing of a message and link with the last screenshot, a fresh
/// one, or a named image file.
/// </summary>
public interface IOGNativeShare{
	void TakeScreenshot();
	void ShareWithLastScreenshot(string msg, string link);
	void TakeScreenshotAndShare(string msg, string link);
	void ShareCustomImage(string msg, string link, string photoFilename);
}
