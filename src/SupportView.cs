/*
 * Support form that posts an email address and a message to a server. OnSend checks the address
 * first, then requires a message of at least 10 characters. It shows the matching error marker and
 * stops at the first failure. OnDisable clears both fields, hides all markers and releases the
 * send lock, so each opening starts blank.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SupportView : AbstractUIView
{
	[SerializeField] private InputField emailField;
	[SerializeField] private InputField messageField;
	[SerializeField][Space(10)] private Image 		wrongEmailIcon;
	[SerializeField] private Text 		wrongEmailLabel;
	[SerializeField] private Text 		wrongMessageSizeLabel;
	[Space(10)] public Color wrongEmailColor;
	
	/// <summary>
	/// True while a request is pending, so further taps are ignored until a response arrives or the
	/// view is disabled.
	/// </summary>
	private bool _blockEmailSender = false;
	
	private Color rigthEmailColor;

	void Awake()
	{
		rigthEmailColor = emailField.textComponent.color;
	}

	void OnDisable()
	{
		wrongEmailIcon.enabled = false;
		wrongEmailLabel.enabled = false;
		wrongMessageSizeLabel.enabled = false;
		
		emailField.text = string.Empty;
		messageField.text = string.Empty;
		
		_blockEmailSender = false;
	}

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
	
	//EVENT METHODS
	public void OnSend()
	{
		if (_blockEmailSender == false)
		{
			if (Extensions.IsEmail(emailField.text) == false)
			{
				emailField.textComponent.color = wrongEmailColor;
				wrongEmailIcon.enabled = true;
				wrongEmailLabel.enabled = true;
				wrongMessageSizeLabel.enabled = false;
				
				return;
			}
			
			wrongEmailIcon.enabled = false;
			wrongEmailLabel.enabled = false;
			
			emailField.textComponent.color = rigthEmailColor;
			
			// For example, "Hi there" has 8 characters and is rejected.
			if(messageField.text.Length < 10)
			{
				wrongMessageSizeLabel.enabled = true;
			}
			else
			{
				wrongMessageSizeLabel.enabled = false;
				SendEmail ();
			}
		}
	}
	
	//SERVICE METHODS
	private void SendEmail()
	{
		_blockEmailSender = true;
		
		var  request = new BestHTTP.HTTPRequest(new Uri("https://admin.example/technical_support/create"), BestHTTP.HTTPMethods.Post, (originalRequest, response) =>
		{
			// A response that did not finish or did not succeed shows the no-connection notice and
			// keeps the typed text.
			if (originalRequest.State == BestHTTP.HTTPRequestStates.Finished && response.IsSuccess == true)
			{
				DialogFactory.CreateNotificationEmailSended(transform.parent).Show();
				emailField.text = string.Empty;
				messageField.text = string.Empty;
				
				// Hiding triggers OnDisable, which also resets the markers and fields.
				Hide();
			}
			else
			{
				DialogFactory.CreateNotificationNoInternetConnection(transform.parent).Show();
			}
			
			_blockEmailSender = false;
		});

		request.AddField ("email",emailField.text);
		request.AddField ("message",messageField.text);
		request.AddField ("application_id", Config.APP_ID.ToString());
		request.AddField ("api_token", "YOUR_API_TOKEN");
		request.ConnectTimeout = TimeSpan.FromSeconds(5);
		
		request.Send ();
	}
}
