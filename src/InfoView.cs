/*
 * Pages through info panels by swipe. Panels are laid out side by side, one container width apart,
 * and each frame the container eases toward the selected page. A left swipe moves to the next page
 * and a right swipe to the previous one, clamped at both ends. A row of toggles marks the current
 * page.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class InfoView : AbstractUIView
{
	public List<RectTransform> containers;
	public List<Toggle> toggles;
	public SwipeDetector       swipeDetector;

	public GameObject container;
	public GameObject toggleBtnGroup;
	
	public Image       _imageLogo;
	public Sprite      _spriteLogoRu;
	public Sprite      _spriteLogoEn;

	private float       _swipeDistance;
	private int         _index;
	
	private void Start()
	{
		_swipeDistance = container.GetComponent<RectTransform> ().rect.width;
		for (var i = 0; i < containers.Count; i++) 
		{
			containers[i].sizeDelta = container.GetComponent<RectTransform>().sizeDelta;
			containers[i].localPosition = new Vector3(_swipeDistance  * i,
			                                          containers[i].localPosition.y,
			                                          containers[i].localPosition.z);

		}
	}
	
	public void SetIndex(int index)
	{
		_index = index;
	}
	
	/// <summary>
	/// Enabling always returns to the first page; OnDisable removes the handlers again, so repeated
	/// enables do not stack subscriptions.
	/// </summary>
	private void OnEnable()
	{

		SetToggleIndex (0);
		swipeDetector.OnHorizontalSwipeLeft += OnHorizontalSwipeLeft;
		swipeDetector.OnHorizontalSwipeRight += OnHorizontalSwipeRight;
		
		_index = 0;
		container.transform.localPosition = Vector3.zero;
		toggleBtnGroup.SetActive (true);
	}

	private void OnDisable()
	{
		swipeDetector.OnHorizontalSwipeLeft -= OnHorizontalSwipeLeft;
		swipeDetector.OnHorizontalSwipeRight -= OnHorizontalSwipeRight;
	}
	
	private void OnHorizontalSwipeRight()
	{
		if (_index > 0) 
		{
			_index--;
			SoundManager.instance.PlaySingle(eSounds.Paper);
		}
		SetToggleIndex (_index);
	}

	private void OnHorizontalSwipeLeft()
	{
		if (_index < containers.Count - 1) 
		{
			_index++;
			SoundManager.instance.PlaySingle(eSounds.Paper);
		}
		SetToggleIndex (_index);
	}

	private void SetToggleIndex(int i)
	{
		DisableAllToggleButtons ();
		// toggles needs at least as many entries as containers, because the page index is used
		// directly as a toggle index.
		toggles [i].isOn = true;
	}
	
	private void DisableAllToggleButtons()
	{
		foreach (var item in toggles) 
		{
			item.isOn = false;
		}
	}

	private void Update()
	{
		// The target x is minus width times index, so width 720 at index 2 gives -1440; the factor
		// deltaTime*10 closes part of the gap each frame, so the motion slows near the end.
		container.transform.localPosition = Vector3.Lerp (container.transform.localPosition, 
		                                            new Vector3(((-1) * (_swipeDistance * _index)), 0,0), Time.deltaTime * 10);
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
}
