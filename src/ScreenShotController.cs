/*
 * Captures a photo of the AR view by rendering a second camera into an offscreen texture at the
 * end of the frame. The PNG is saved directly into the DCIM folder when that exists, or through
 * the capture component otherwise, and the gallery is then asked to refresh that path.
 * TakeScreenShot also plays a white flash that fades over 0.7 s and fades the label after 1 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using SampleClasses;
using System.Collections;
using DG.Tweening;

public class ScreenShotController : MonoBehaviour
{

	public Camera _screenCamera;
	public Camera _arCamera;
	/// <summary>
	/// Screen size is read once when the component is created, so later rotation or resizing does
	/// not change the capture size.
	/// </summary>
	private int _screenWidth = Screen.width;
	private int _screenHeight = Screen.height;
	private float _borderSize = 0.2f;

	[Space(10f)]
	public Image fadeImage;
	public Image watermark;
	[Space(10f)]
	public Text label;
	public Color fadeOutColor;

	[SerializeField]
	[Space(10f)]
	private CaptureAndSave _capture;

	private static string ANDROID_GALLERY_PATH = "/storage/emulated/0/DCIM";

	private static string ScreenShotName(int width, int height)
	{
		return string.Format("/LivePhoto_{0}.png",
							  System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}

	public void TakeScreenShot()
	{
		StopAllCoroutines();
		StartCoroutine(CaptureScreenShot());

		fadeImage.color = Color.white;
		// KillAll stops every running tween in the app, not only this component's, before the
		// flash tweens start.
		DOTween.KillAll();




		label.color = Color.white;
		label.DOColor(fadeOutColor, 2).SetDelay(1).Play();
		fadeImage.DOFade(0, 0.7f).Play();
	}

	private IEnumerator CaptureScreenShot()
	{
		// A field of view _borderSize degrees narrower makes the capture zoom in slightly on the
		// AR framing.
		_screenCamera.fieldOfView = _arCamera.fieldOfView - _borderSize;

		// Waits until rendering is done so the capture reflects the completed frame.
		yield return new WaitForEndOfFrame();

		RenderTexture rt = new RenderTexture(_screenWidth, _screenHeight, 24);

		_screenCamera.targetTexture = rt;
		Texture2D screenShot = new Texture2D(_screenCamera.targetTexture.width, _screenCamera.targetTexture.height, TextureFormat.ARGB32, false);

		_screenCamera.Render();

		RenderTexture.active = rt;

		// ReadPixels reads from RenderTexture.active, which is why rt is made active first.
		screenShot.ReadPixels(new Rect(0, 0, _screenCamera.targetTexture.width, _screenCamera.targetTexture.height), 0, 0);
		screenShot.Apply();

		// Clearing targetTexture returns the camera to rendering on screen before rt is destroyed.
		_screenCamera.targetTexture = null;
		RenderTexture.active = null;

		Destroy(rt);

		byte[] bytes = screenShot.EncodeToPNG();
		string filename = ScreenShotName(_screenWidth, _screenHeight);

		if (!System.IO.Directory.Exists(ANDROID_GALLERY_PATH))
		{
			_capture.SaveTextureToGallery(screenShot);
		}
		else
		{
			System.IO.File.WriteAllBytes(ANDROID_GALLERY_PATH + filename, bytes);
		}
		Destroy(screenShot);

		_capture.refreshGalleryPrefab.GetComponent<RefreshGalleryWrapper>().RefreshGallery(ANDROID_GALLERY_PATH + filename);

		yield return null;
	}


	private void VuforiaController_Initialized()
	{
		Debug.Log(_arCamera.fieldOfView);
		_screenCamera.fieldOfView = _arCamera.fieldOfView;
	}
}
