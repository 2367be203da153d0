/*
 * Static notice panel whose Show and Hide only toggle its GameObject.
 */
using UnityEngine;

public class ServerUnavailableView : AbstractUIView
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
}
