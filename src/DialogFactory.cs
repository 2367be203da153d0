/*
 * Creates each dialog at most once. It loads the prefab from Resources, parents it under the given
 * transform and stretches it over that parent. The view is cached in a static field and returned
 * on later calls, so each field is both the cache and the shared handle to its dialog.
 */
using System;
using UnityEngine;

public class DialogFactory {

	public static AbstractUIView EmailSendedView;
	public static AbstractUIView NoInternetView;
	public static AbstractUIView AppReviewView;
	public static AbstractUIView VuforiaErrorView;
	public static AbstractUIView ServerUnavailableView;

	public DialogFactory () {}

	public static AbstractUIView CreateNotificationEmailSended(Transform parent)
	{
		// UnityEngine.Object's bool conversion is false for a destroyed view as well as for null,
		// so a destroyed dialog is instantiated again.
		if (EmailSendedView) {
			return EmailSendedView;
		}

		// If the prefab is missing, Resources.Load yields null and Instantiate throws.
		GameObject gO = UnityEngine.Object.Instantiate(Resources.Load("Dialogs/EmailSendedView"), Vector3.zero, Quaternion.identity) as GameObject;
		EmailSendedView = gO.GetComponent<AbstractUIView>();
		// Setting transform.parent keeps the world transform, so the local scale is reset to one
		// afterwards.
		EmailSendedView.transform.parent = parent;
		EmailSendedView.GetComponent<RectTransform>().localScale = Vector3.one;
		RectTransform rt = EmailSendedView.GetComponent<RectTransform>();
		// Zero offsets make the rect match its anchors, which fills the parent when the prefab's
		// anchors stretch.
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;
		
		return EmailSendedView;
	}
	
	public static AbstractUIView CreateNotificationNoInternetConnection(Transform parent)
	{
		if (NoInternetView) {
			return NoInternetView;
		}

		GameObject gO = UnityEngine.Object.Instantiate(Resources.Load("Dialogs/NoInternetView"), Vector3.zero, Quaternion.identity) as GameObject;
		NoInternetView = gO.GetComponent<AbstractUIView>();
		NoInternetView.transform.parent = parent;
		// This dialog and the Vuforia one are pushed to world z -5. The others keep world z 0 from
		// instantiation.
		NoInternetView.transform.position = new Vector3(0, 0, -5);
		NoInternetView.GetComponent<RectTransform>().localScale = Vector3.one;
		RectTransform rt = NoInternetView.GetComponent<RectTransform>();
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;
		
		return NoInternetView;
	}

	public static AbstractUIView CreateVuforiaErrorDialog(Transform parent)
	{
		if (VuforiaErrorView) {
			return VuforiaErrorView;
		}

		GameObject gO = UnityEngine.Object.Instantiate(Resources.Load("Dialogs/VuforiaErrorsView"), Vector3.zero, Quaternion.identity) as GameObject;
		VuforiaErrorView = gO.GetComponent<AbstractUIView>();
		VuforiaErrorView.transform.parent = parent;
		VuforiaErrorView.transform.position = new Vector3(0, 0, -5);
		VuforiaErrorView.GetComponent<RectTransform>().localScale = Vector3.one;
		RectTransform rt = VuforiaErrorView.GetComponent<RectTransform>();
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;
		
		return VuforiaErrorView;
	}

	public static AbstractUIView CreateAppReview(Transform parent)
	{
		if (AppReviewView) {
			return AppReviewView;
		}

		GameObject gO = UnityEngine.Object.Instantiate(Resources.Load("Dialogs/AppReviewView"), Vector3.zero, Quaternion.identity) as GameObject;
		AppReviewView = gO.GetComponent<AbstractUIView>();
		AppReviewView.transform.parent = parent;
		RectTransform rt = AppReviewView.GetComponent<RectTransform>();
		rt.localScale = Vector3.one;
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;
		// Only this dialog is shown here, and only on first creation; a cached view is returned
		// without calling Show.
		AppReviewView.Show ();
		return AppReviewView;
	}

	public static AbstractUIView CreateServerUnavailable(Transform parent)
	{
		if (ServerUnavailableView) {
			return ServerUnavailableView;
		}

		GameObject gO = UnityEngine.Object.Instantiate(Resources.Load("Dialogs/ServerUnavailableView"), Vector3.zero, Quaternion.identity) as GameObject;
		ServerUnavailableView = gO.GetComponent<AbstractUIView>();
		ServerUnavailableView.transform.parent = parent;
		RectTransform rt = ServerUnavailableView.GetComponent<RectTransform>();
		rt.localScale = Vector3.one;
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;
		
		return ServerUnavailableView;
	}
}
