/*
 * Lets the user pick the UI language from a toggle group. The two switch methods map button
 * indices 0 to 8 to language codes and back. The toggle whose GameObject name equals the current
 * index is switched on.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageView : AbstractUIView
{
	[SerializeField] private ToggleGroup _group;
	public Button[] btns;
	
	public override void Init(object[] p = null)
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

	void OnEnable()
	{
		UpdateLanguage ();
	}
	
	public void SwitchLanguage(int i)
	{
		Language.SwitchLanguage (GetLangCodeByIndex (i));
		// Sent by name to this object and its ancestors, so any parent with a ChangedLanguage
		// method can refresh its text.
		SendMessageUpwards ("ChangedLanguage", Language.CurrentLanguage ());
		Hide();
		UpdateLanguage ();
	}
	
	private void UpdateLanguage()
	{
		var langIndex = GetIndexByLangCode (Language.CurrentLanguage());
		var toggleBtnList = _group.GetComponentsInChildren<ToggleButtonView>();
		
		for (int i = 0; i < toggleBtnList.Length; i++)
		{
			// Toggle objects must be named with their index digits, for example "1" for RU.
			if(toggleBtnList[i].name == langIndex.ToString())
			{
				toggleBtnList[i].Value = true;
			}
			else
			{
				toggleBtnList[i].Value = false;
			}
		}
	}
	
	/// <summary>
	/// Both switches must keep the same order; unknown values fall back to English and index 0.
	/// </summary>
	private int GetIndexByLangCode(LanguageCode code)
	{
		switch (code) 
		{
		case LanguageCode.EN: return 0;
		case LanguageCode.RU: return 1;
		case LanguageCode.ID: return 2;
		case LanguageCode.UK: return 3;
		case LanguageCode.RO: return 4;
		case LanguageCode.ZH: return 5;
		case LanguageCode.ES: return 6;
		case LanguageCode.ZH_TW: return 7;
		case LanguageCode.JA: return 8;
		default: return 0;
		}
	}
	
	private LanguageCode GetLangCodeByIndex(int index)
	{
		switch (index) 
		{
		case 0: return LanguageCode.EN;
		case 1: return LanguageCode.RU;
		case 2: return LanguageCode.ID;
		case 3: return LanguageCode.UK;
		case 4: return LanguageCode.RO;
		case 5: return LanguageCode.ZH;
		case 6: return LanguageCode.ES;
		case 7: return LanguageCode.ZH_TW;
		case 8: return LanguageCode.JA;
		default: return LanguageCode.EN;
		}
	}
}
