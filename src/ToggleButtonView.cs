using UnityEngine;

/// <summary>
/// On or off look of a switch: the on-state object is shown only while Value is true.
/// </summary>
public class ToggleButtonView : MonoBehaviour
{
	[SerializeField] private GameObject _onState;

	public bool Value
	{
		get { return _onState.activeSelf; }
		set { _onState.SetActive(value); }
	}
}
