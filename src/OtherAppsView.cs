/*
 * Opens the store pages of other apps when their buttons are tapped.
 */
using UnityEngine;

public class OtherAppsView : AbstractUIView
{	
	public override void Init(object[] p)
	{
	}

	public override void Show ()
	{
		gameObject.SetActive (true);
	}
	
	public override void Hide ()
	{
		gameObject.SetActive (false);
	}
	
	public override void UpdateView ()
	{
		
	}
	
	public void OnClickApp(GameObject appButton)
	{
		// The button's GameObject name must be an integer, since int.Parse throws on anything
		// else; 0 to 3 pick an app page, and any other number opens the developer page.
		var index = int.Parse (appButton.name);
		var link = GetLinkByIndex (index);
		OpenLink (link);

		print (appButton.name + " " + link);
	}

	private void OpenLink(string link)
	{
		Application.OpenURL(link);
	}

	private string GetLinkByIndex(int index)
	{
		switch (index) {
		case 0: return "https://play.google.com/store/apps/details?id=org.example.appone";
		case 1: return "https://play.google.com/store/apps/details?id=com.example.apptwo";
		case 2: return "https://play.google.com/store/apps/details?id=org.example.appthree";
		case 3: return "https://play.google.com/store/apps/details?id=org.example.appfour";
		default: return "https://play.google.com/store/apps/developer?id=Example+Studio";
		}
	}
}
