/*
 * Drives a download progress bar. It first plays a scripted fill and then follows real progress,
 * hiding itself and calling the completion callback once the fill reaches 1. Initialize must run
 * before StartSmartProgressBar. UpdateProgress only accumulates values until the scripted phase
 * ends. The scripted fill adds 0.1 after a 0.25 s delay, then 0.65 after a further 2 s, for a
 * total of 0.75.
 */
using Vuforia;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CollectionViewDownloading : MonoBehaviour
{
	[SerializeField]
	private Image _imageProgressFill;

	private float _currentProgress;

	private bool _smartProgressIsFinished;

	private Action _onCompleted;

	#region Public Methods
	public void SetVisible(bool isVisible)
	{
		this.gameObject.SetActive(isVisible);
	}

	public void Initialize(Action onCompleted)
	{
		_onCompleted = onCompleted;
		_currentProgress = 0;
		_smartProgressIsFinished = false;
		_imageProgressFill.fillAmount = 0;
	}

	public void UpdateProgress(float amount)
	{
		// Progress added before the scripted fill ends is applied when it ends.
		_currentProgress += amount * 0.25f;

		if (!_smartProgressIsFinished)
			return;

		// Kills the running fill tween so the new target replaces it instead of two tweens
		// competing for fillAmount.
		_imageProgressFill.DOKill();

		_imageProgressFill.DOFillAmount(_currentProgress, 1.5f).Play().OnComplete(delegate
		{
			// Approximately covers a tween that ends a hair below 1. For example, the scripted
			// 0.75 plus updates summing to 1.0 (scaled to 0.25) reaches exactly 1.
			if (_imageProgressFill.fillAmount >= 1 || Mathf.Approximately(_imageProgressFill.fillAmount, 1))
			{
				SetVisible(false);
				if (_onCompleted != null)
					_onCompleted();
			}
		});
	}

	public void StartSmartProgressBar()
	{
		_currentProgress += 0.1f;

		_imageProgressFill.DOFillAmount(_currentProgress, 1.5f).SetDelay(0.25f).Play().OnComplete(delegate
		{
			_currentProgress += 0.65f;

			_imageProgressFill.DOFillAmount(_currentProgress, 3).SetDelay(2).Play().OnComplete(delegate
				{
					_smartProgressIsFinished = true;
					// Passing 0 flushes progress buffered during the scripted phase, and completes
					// at once if it already sums to 1.
					UpdateProgress(0);
				});
		});

	}
	#endregion
}
