/*
 * Loading screen that starts background music and shows an optional percentage label.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoaderView : AbstractUIView
{
	[SerializeField] private Text _textLoading;

	private bool _isLoadingTextVisible;

	private void Start()
	{
		SoundManager.instance.PlayBackgroundMusic (eSounds.Music, 1);
	}

	public void SetLoadingTextVisible(bool isVisible)
	{
		// Skips redundant SetActive calls; the flag starts false, so a first call with false
		// changes nothing.
		if (_isLoadingTextVisible == isVisible) 
			return;
		
		_isLoadingTextVisible = isVisible;
		_textLoading.gameObject.SetActive (_isLoadingTextVisible);
	}
	
	public void SetLoadingText(string text)
	{
		// For example, "42" shows "42%".
		_textLoading.text = text + "%";
	}
	
	private void SetViewVisible(bool isVisible)
	{
		gameObject.SetActive(isVisible);
	}

	public override void Init(object[] p)
	{
	}
	
	public override void Show ()
	{
		SetViewVisible (true);
	}
	
	public override void Hide ()
	{
		SetViewVisible (false);
	}
	
	public override void UpdateView ()
	{
		
	}
}
