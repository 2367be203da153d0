/*
 * Language picker. Init turns on the toggle whose GameObject name matches the current language and
 * listens to every toggle. On any change, the first toggle that is on switches the language by its
 * name, and the panel is hidden and reshown. If no toggle is on, the current language's toggle is
 * switched back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguagesViwe : AbstractUIView
{

	public ToggleGroup toggleGroup;

	Toggle[] toggles;

	public override void Init(object[] args = null)
	{
		// Listeners are added on every Init call, so calling Init twice makes each change run
		// twice.
		toggles = toggleGroup.GetComponentsInChildren<Toggle>();
		for(int i = 0; i < toggles.Length; i++ )
		{
			if(toggles[i].gameObject.name == Language.CurrentLanguage().ToString())
			{
				toggles[i].isOn = true;
			}
			toggles[i].onValueChanged.AddListener(OnToggleBtn);
		}
		Debug.LogError("lol");
	}

	public override void Hide()
	{
		gameObject.SetActive(false);
	}

	public override void Show()
	{
		gameObject.SetActive(true);
	}

	void OnToggleBtn(bool p)
	{
		for (int i = 0; i < toggles.Length;i++ )
		{
			if(toggles[i].isOn)
			{
				Language.SwitchLanguage(toggles[i].name);
				Hide();
				Show();
				return;
			}
		}
		for (int i = 0; i < toggles.Length; i++)
		{
			if (toggles[i].gameObject.name == Language.CurrentLanguage().ToString())
			{
				toggles[i].isOn = true;
			}
		}
		Debug.LogError(Language.CurrentLanguage());
	}

	public override void UpdateView()
	{
	}
}
