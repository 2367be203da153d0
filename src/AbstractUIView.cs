/*
 * Base for UI panels that are initialized with optional arguments, shown, hidden and refreshed.
 */
using UnityEngine;

public abstract class AbstractUIView : MonoBehaviour
{
	public abstract void Init(object[] p = null);
	public abstract void Show();
	public abstract void Hide();
	public abstract void UpdateView();
}
