/*
 * Confirmation popup: Show scales its panel from 70% to full size over 0.2 seconds, and Hide
 * destroys the whole object.
 */
using UnityEngine;
using DG.Tweening;

public class EmailSendedView : AbstractUIView
{
	public GameObject panel;

	public override void Init(object[] p)
	{
		
	}
	
	public override void Show ()
	{
		panel.transform.localScale = Vector3.one * 0.7f;
		panel.transform.DOScale(Vector3.one,0.2f); 
		
		gameObject.SetActive (true);
	}
	
	public override void Hide ()
	{
		Destroy (gameObject);
	}
	
	public override void UpdateView ()
	{
		
	}
}
