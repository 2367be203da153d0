/*
 * Checks an email address, then posts it as a form to a server endpoint together with the app id,
 * the current language and a token.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GiftView : AbstractUIView {
	[SerializeField] private InputField emailField;
	[SerializeField] private Image 		wrongEmailIcon;
	[Space(20)] public Color wrongEmailColor;

	public Color rigthEmailColor;
	
	/// <summary>
	/// Set while a request is in flight so repeated Send taps do not post twice; it is cleared when
	/// the response arrives or when the view hides.
	/// </summary>
	private bool _blockEmailSender = false;

	void Awake()
	{
		// Keeps the field's starting text colour so it can be restored after a bad address was
		// flagged.
		rigthEmailColor = emailField.textComponent.color;
	}
	
	public override void Init(object[] p = null)
	{
	}
	
	public override void Show ()
	{
		gameObject.SetActive (true);
	}
	
	public override void Hide ()
	{
		gameObject.SetActive (false);
		_blockEmailSender = false;
	}
	
	public override void UpdateView ()
	{
		
	}
	
	//EVENT METHODS
	public void OnSend()
	{
		if (_blockEmailSender == false)
		{
			if (Extensions.IsEmail(emailField.text) == false)
			{
				emailField.textComponent.color = wrongEmailColor;
				wrongEmailIcon.enabled = true;
				return;
			}
			
			SendEmail ();
			
			emailField.textComponent.color = rigthEmailColor;
			wrongEmailIcon.enabled = false;
		}
	}
	
	//SERVICE METHODS
	private void SendEmail()
	{
		_blockEmailSender = true;
		
		var  request = new BestHTTP.HTTPRequest(new Uri("https://admin.example/api/v1/send_email/create"), BestHTTP.HTTPMethods.Post, (originalRequest, response) =>
		                              {
			// Any state other than Finished, or a response that is not a success, is reported as a
			// missing connection.
			if (originalRequest.State == BestHTTP.HTTPRequestStates.Finished && response.IsSuccess == true)
			{
				DialogFactory.CreateNotificationEmailSended(transform.parent).Show();
				emailField.text = string.Empty;
				
				Hide();
			}
			else
			{
				DialogFactory.CreateNotificationNoInternetConnection(transform.parent).Show();
			}
			
			_blockEmailSender = false;
		});
		
		request.AddField ("email",emailField.text);
		request.AddField ("application_id", Config.APP_ID.ToString());
		// The enum name in upper case, for example LanguageCode.RU gives "RU".
		request.AddField ("lang",Language.CurrentLanguage().ToString().ToUpper());
		request.AddField ("api_token", "YOUR_API_TOKEN");
		request.ConnectTimeout = TimeSpan.FromSeconds(1);
		
		request.Send ();
	}
}
