/*
 * Drives a tappable animated model. While layer 0 of the animator plays the clip "Take 002", the
 * model pulses and shows the shared hint panel. A click in that state plays a sound and fires the
 * next numbered Action trigger. _isHintVisible records the last state sent to the panel, so Update
 * calls the panel only when that state changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InteractiveActivator : MonoBehaviour
{
    public Animator animator;
    public GameObject target;

    public List<string> animations;
    public int _currentAnimationIndex;

    public AudioSource audioSource;
    public List<AudioClip> audioClips;
    
    private Pulsation _pulsation;
    private Animation _animation;
    private PanelInteractiveHint _panelHint;

    private bool _isHintVisible;
    private bool _isObjectTracked;
    
    private void Awake()
    {
        _currentAnimationIndex = 0;
        // target must be assigned, and the scene needs a PanelInteractiveHint, or every hint call
        // throws. audioSource is replaced by this object's own component.
        _animation = target.GetComponent<Animation>();
        _pulsation = GetComponent<Pulsation>();
        audioSource = GetComponent<AudioSource>();
        _panelHint = FindObjectOfType<PanelInteractiveHint>();

    }

    private void Update()
    {
        if (this.animator.GetCurrentAnimatorClipInfo(0).Length > 0 && this.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "Take 002")
        {
            _pulsation.enabled = true;

            if (_isHintVisible)
            {
                return;
            }

            SetPanelHintVisible(true);
            _isHintVisible = true;
        }

        else
        {
            _pulsation.enabled = false;

            if (!_isHintVisible)
            {
                return;
            }

            _isHintVisible = false;
            SetPanelHintVisible(false);
        }
    }

	/// <summary>
	/// Unity calls this only when the object has a Collider.
	/// </summary>
	private void OnMouseDown()
	{
		// As in Update, the clip array can be empty during transitions.
		if (this.animator.GetCurrentAnimatorClipInfo(0).Length > 0 && this.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "Take 002")
		{
			// The index is raised before the trigger, so with three animations, clicks fire
			// Action1, Action2 and Action3, then the index wraps to 0. audioClips needs at least
			// animations.Count entries.
			audioSource.PlayOneShot(audioClips[_currentAnimationIndex]);
			_currentAnimationIndex++;
			this.animator.SetTrigger("Action" + _currentAnimationIndex);
			if(_currentAnimationIndex > animations.Count-1) _currentAnimationIndex = 0;
			SetPanelHintVisible(false);
            _isHintVisible = false;
        }
	}

    private void SetPanelHintVisible(bool isVisible)
    {
        _panelHint.SetPanelVisible(isVisible);
    }

    public void SetEffectTrack(bool isTracked)
    {
        _isObjectTracked = isTracked;
        SetPanelHintVisible(_isObjectTracked);
    }

    private void OnDisable()
    {
        SetPanelHintVisible(false);
    }
}
