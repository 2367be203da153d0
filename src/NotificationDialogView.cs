/*
 * Popup with an OK button: Init takes an optional callback in p[0], Show pops the panel up from
 * 70% scale, and OnOk runs the callback before hiding.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class NotificationDialogView : AbstractUIView
{
	public GameObject panel;
	[SerializeField] private LocalizeUIText _localize;

	private Action _callBack;
	
	public override void Init(object[] p)
	{
		_callBack = (Action)p [0];
	}
	
	public override void Show ()
	{
		panel.transform.localScale = Vector3.one * 0.7f;
		panel.transform.DOScale(Vector3.one,0.2f); 
		
		gameObject.SetActive (true);
	}
	
	public override void Hide ()
	{
		gameObject.SetActive (false);
	}
	
	public override void UpdateView ()
	{
		
	}

	public void OnOk()
	{
		if (_callBack != null)
		{
			_callBack();
		}
		
		Hide ();
	}
}
