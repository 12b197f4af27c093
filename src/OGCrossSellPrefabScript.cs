/*
 * Hands the ad canvas and image to the OGCrossSell singleton and hides the canvas until that
 * singleton shows it, then shifts the two buttons sideways so they stay near the screen edges on
 * screens wider or narrower than the reference layout. The open button reports a click once and
 * hides the canvas 1.5 seconds later. The close button reports and hides at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OGCrossSellPrefabScript : MonoBehaviour
{
	public GameObject   adCanvas;
	public GameObject	adImage;
	public GameObject	closeBtn;
	public GameObject   openBtn;

	private bool		isCanvasClosing;

	private void Awake()
	{
		// set canvas and image for OGCrossSell handling
		Singleton<OGCrossSell>.Instance.SetAdCanvasAndImage(adCanvas, adImage);
		
		// de-activateadCanvas and let OGCrossSell.ShowFullPageAd() handle 
		// activation later.
		adCanvas.SetActive(false);

		EventSystem es = EventSystem.current;
		if (es == null) {
			Debug.LogError("You need to have an EventSystem (GameObject) added in your scene for touches in CrossSellFullPageAdPrefab to work.Please add a EventSystem from [ Menu > GameObject > UI > Event System ] before proceeding.");
		}

		// adjust the button positions of canvas to work with other aspect ratios
		Vector2 canvasResolution = adCanvas.GetComponent<CanvasScaler>().referenceResolution;
		// Screen width in canvas units when the canvas height equals the reference height; e.g.
		// reference 1920x1080 on a 2340x1080 screen gives 2340, so widthToAdd is (2340-1920)/2 =
		// 210, moving close right and open left by 210.
		float referenceWidth = (canvasResolution.y / Screen.height) * Screen.width;
		Vector2 closeBtnAnchors = closeBtn.GetComponent<RectTransform>().anchoredPosition;
		Vector2 openBtnAnchors = openBtn.GetComponent<RectTransform>().anchoredPosition;
		float widthToAdd = (referenceWidth - canvasResolution.x) / 2;
		closeBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(closeBtnAnchors.x +  widthToAdd, closeBtnAnchors.y);
		openBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(openBtnAnchors.x - widthToAdd, openBtnAnchors.y);
	}

	public void OpenButtonClicked()
	{
		// The flag ignores further taps until the delayed hide finishes, so one tap sends one
		// click report and starts one coroutine.
		if (isCanvasClosing == false) {
			isCanvasClosing = true;
			Singleton<OGCrossSell>.Instance.FullAdClicked();
			StartCoroutine(WaitAndCloseCanvas(1.5f));
		}
	}

	IEnumerator WaitAndCloseCanvas(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		adCanvas.SetActive(false);
		isCanvasClosing = false;
	}

	public void CloseButtonClicked()
	{
		Singleton<OGCrossSell>.Instance.FullAdClosed();
		adCanvas.SetActive(false);
	}
}
