/*
 * Routes the Escape key, which Unity reports for the Android back button, to the sibling Button's
 * click. Only the most recently enabled handler that is still active reacts, so stacked panels
 * close from the top down.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AndroidBackButtonHandler : MonoBehaviour
{

	Button _button;
	/// <summary>
	/// Shared by all instances. Enable order decides which handler is last in the list and
	/// therefore on top.
	/// </summary>
	static List<AndroidBackButtonHandler> _handlers = new List<AndroidBackButtonHandler>();

	void Awake()
	{
		_button = GetComponent<Button>();
	}

	void OnEnable()
	{
		_handlers.Add(this);
	}

	void OnDisable()
	{
		_handlers.Remove(this);
	}

	void Update()
	{
		if (_button != null &&
			_handlers[_handlers.Count - 1] == this &&
			Input.GetKeyDown(KeyCode.Escape))
		{
			_button.onClick.Invoke();
		}
	}

}
