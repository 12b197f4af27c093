using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OGNativeShare : Singleton<OGNativeShare>, IOGNativeShare
{
    static AndroidJavaObject jo;
    string screenshotFilePath { get { return Application.persistentDataPath + "/Screenshot.png"; } }

    void Awake()
    {
        //Android Shared
        #if UNITY_ANDROID
        if (!Application.isEditor)
        {
            jo = new AndroidJavaObject("com.rentelor.plugins.OGNativeShare");
        }
        #endif
    }

    public void TakeScreenshot()
    {
        StartCoroutine(TakeScreenshotCoroutine());        
    }

    public void ShareWithLastScreenshot(string msg, string link)
    {
        StartCoroutine(ShareWithLastScreenshotCoroutine(msg, link));
    }

    public void TakeScreenshotAndShare(string msg, string link)
    {
        StartCoroutine(TakeScreenshotAndShareCoroutine(msg, link));
    }

    public void ShareCustomImage(string msg, string link, string imageFilePath)
    {
        if (!System.IO.File.Exists(imageFilePath))
        {
            Debug.LogError("Image file not found: " + imageFilePath + ", Share Terminated");
            return;
        }
        else if (msg == null)
        {
            Debug.LogError("No message found,  Share Terminated");
            return;
        }

        StartCoroutine(ShareCustomImageCoroutine(msg, link, imageFilePath));
    }

    IEnumerator TakeScreenshotCoroutine() 
    {
        yield return new WaitForEndOfFrame();
        TakeScreenshotImplement();
           
    }

    IEnumerator ShareWithLastScreenshotCoroutine(string msg, string link)
    {
        yield return new WaitForEndOfFrame();

        if (!System.IO.File.Exists(screenshotFilePath))
        {
            TakeScreenshotImplement();
        }
        ShareCustomImage(msg, link, screenshotFilePath);
    }

    IEnumerator TakeScreenshotAndShareCoroutine(string msg, string link)
    {
        yield return new WaitForEndOfFrame();

        TakeScreenshotImplement();
        ShareCustomImage(msg, link, screenshotFilePath);
    }

    IEnumerator ShareCustomImageCoroutine(string msg, string link, string imageFilePath)
    {
        yield return new WaitForEndOfFrame();

        ShareCustomImageImplement(msg, link, imageFilePath);
    }

    void TakeScreenshotImplement()
    {
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG();
        Destroy(screenTexture);
        System.IO.File.WriteAllBytes(screenshotFilePath, dataToSave);

        Debug.Log("capture screenshot at path: " + screenshotFilePath);
    }

    void ShareCustomImageImplement(string msg, string link, string imageFilePath)
    {
        #if UNITY_ANDROID
        if (!Application.isEditor)
        {
            string messageLink = msg + "\n"  + link;            
            jo.Call("shareMsgAndPhoto", messageLink, imageFilePath);
        }
        #endif
    }
}
