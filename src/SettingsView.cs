/*
 * Settings screen that keeps the music and sound toggles in step with SoundManager volumes. It
 * also opens the language and support views, restores purchases and manages the cache of
 * downloaded effects. Clearing asks through a confirm dialog, then deletes each effect folder. The
 * localized cache size label is rebuilt whenever the screen is enabled, the cache is cleared or
 * the language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;

public class SettingsView : AbstractUIView
{
	[SerializeField] private ToggleButtonView 	musicToggle;
	[SerializeField] private ToggleButtonView 	soundToggle;

	[SerializeField] private AbstractUIView     languageView;

	[SerializeField] private AbstractUIView		supportView;

	[SerializeField] private GameObject			clearCacheDialog;
    public Text                                 cachaSizeTextLabel;

	void OnEnable()
	{
		// Any non-zero volume counts as on; both the custom view and the underlying Toggle are set
		// so their states agree.
		musicToggle.Value = Convert.ToBoolean (SoundManager.instance.MusicVolume);
		musicToggle.GetComponent<Toggle> ().isOn = Convert.ToBoolean (SoundManager.instance.MusicVolume);

		soundToggle.Value = Convert.ToBoolean (SoundManager.instance.SfxVolume);
		soundToggle.GetComponent<Toggle> ().isOn = Convert.ToBoolean (SoundManager.instance.SfxVolume);

        cachaSizeTextLabel.text = string.Format(Language.Get("title.cache.size"), CalculateCacheSize());

    }

	public override void Init(object[] p = null)
	{
		languageView.Init (null);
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

	//EVENT METHODS
	public void OnRestorePurchase()
	{
		AppController.Instance.RestorePurchases ();
	}
	
	public void OnSoundSwitch(bool value)
	{
		// Reads the Toggle rather than the argument; true becomes volume 1 and false becomes 0.
		SoundManager.instance.SfxVolume = Convert.ToSingle(soundToggle.GetComponent<Toggle> ().isOn);
		
		soundToggle.Value = soundToggle.GetComponent<Toggle> ().isOn;
	}
	
	public void OnMusicSwitch(bool value)
	{
		SoundManager.instance.MusicVolume = Convert.ToSingle(musicToggle.GetComponent<Toggle> ().isOn);
		
		musicToggle.Value = musicToggle.GetComponent<Toggle> ().isOn;
	}
	
	public void OnLanguage()
	{
		languageView.Show ();
	}

	public void OnSupport()
	{
		supportView.Show ();
	}
	
	public void OnClearCache()
	{
		clearCacheDialog.SetActive (true);
	}
	
	public void OnYesClearCache()
	{
		ClearCache ();
		clearCacheDialog.SetActive (false);

	}
	
	public void OnNoClearCache()
	{
		clearCacheDialog.SetActive (false);
	}
	
	//SERVICE METHODS
	public void ClearCache()
	{
		var collections = AppController.Instance.GetCollectionsList();

		foreach (var collection in collections) 
		{
			// Marking data invalid makes CollectionView show the inactive play button, so a tap
			// downloads again; only effect subfolders are deleted, not the collection folder
			// itself.
			collection.isValid = false;
			
			var effects = AppController.Instance.GetEffectsByCollectionId(collection.id);
			foreach (var effect in effects)
			{
				effect.isDownloaded = false;
				if(Directory.Exists(Config.COLLECTIONS_PATH + "/" + collection.id + "/" + effect.id))
					Directory.Delete(Config.COLLECTIONS_PATH + "/" + collection.id + "/" + effect.id, true);
			}
		}
        cachaSizeTextLabel.text = string.Format(Language.Get("title.cache.size"), CalculateCacheSize());
    }
	
	private float CalculateCacheSize()
	{
		var  size = 0L;
		
		var collections = AppController.Instance.GetCollectionsList();
		foreach (var collection in collections) 
		{
			var effects = AppController.Instance.GetEffectsByCollectionId(collection.id);
			foreach (var effect in effects)
			{
				if(Directory.Exists(Config.COLLECTIONS_PATH + "/" + collection.id + "/" + effect.id))
					size += Extensions.DirectorySize(new DirectoryInfo(Config.COLLECTIONS_PATH + "/" + collection.id + "/" + effect.id));
			}
		}

		// Converts bytes to kilobytes, rounded to two places with decimal's default
		// midpoint-to-even rule; for example 2000 bytes give 1.95.
		return (float)System.Math.Round(new decimal(size) / new decimal(1024), 2);
	}

	/// <summary>
	/// Called by name through Unity messaging when a ChangedLanguage message arrives, such as the
	/// one LanguageView sends upwards, so the name must stay as it is.
	/// </summary>
	private void ChangedLanguage(LanguageCode currentLanguage)
	{
		cachaSizeTextLabel.text = string.Format(Language.Get("title.cache.size"), CalculateCacheSize());
	}
}
