using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent singleton audio player. Volumes are saved in PlayerPrefs under "SfxVolume" and
/// "MusicVolume".
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioSource efxSource;                   //Drag a reference to the audio source which will play the sound effects.
    public AudioSource musicSource;                 //Drag a reference to the audio source which will play the music.
    public static SoundManager instance = null;     //Allows other scripts to call functions from SoundManager.             
    [SerializeField]
    List<AudioClip> _clips;
    public float lowPitchRange = .95f;              //The lowest a sound effect will be randomly pitched.
    public float highPitchRange = 1.05f;            //The highest a sound effect will be randomly pitched.

    private float _sfxVolume = 1.0f;                //The volume for sfx
    /// <summary>
    /// Each assignment saves the value to PlayerPrefs and applies it to the source immediately.
    /// </summary>
    public float SfxVolume
    {
        set
        {
            _sfxVolume = value;
            PlayerPrefs.SetFloat("SfxVolume", value);
            efxSource.volume = value;
        }
        get
        {
            return _sfxVolume;
        }
    }

    private float _musicVolume = 1.0f;                  //The volume for music
    public float MusicVolume
    {
        set
        {
            _musicVolume = value;
            PlayerPrefs.SetFloat("MusicVolume", value);
            musicSource.volume = value;
        }
        get
        {
            return _musicVolume;
        }
    }

    /// <summary>
    /// A duplicate destroys its GameObject and returns before DontDestroyOnLoad and volume loading,
    /// so only the first instance applies the saved volumes.
    /// </summary>
    void Awake()
    {
        //Check if instance already exists
        if (instance == null)
            //if not, set instance to this
            instance = this;

        //If instance already exists and it's not this:
        else if (instance != this)
        {
            //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GameManager.
            Destroy(gameObject);
            return;
        }
        //Sets this to not be destroyed when reloading scene
        DontDestroyOnLoad(gameObject);
        if (_clips == null)
            _clips = new List<AudioClip>();

        // Saved values go through the setters. Without a saved key, the 1.0 defaults stay and the
        // source volumes are left as they are.
        if (PlayerPrefs.HasKey("SfxVolume")) 
        {
            SfxVolume = PlayerPrefs.GetFloat("SfxVolume");
        }
        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume");
        }
    }

    public void PlaySingle(eSounds sound)
    {
        // Invalid plays nothing and logs nothing.
        if (sound == eSounds.Invalid) return;
        AudioClip clip = null;

        // The inspector list is searched by enum name first, then Resources/Sound/<name>. If names
        // repeat, the first match wins.
        List<AudioClip> foundClips = _clips.Where(x => x.name == sound.ToString()).ToList();
        if (foundClips.Count > 0)
        {
            clip = foundClips[0];
        }
        else
        {
            clip = Resources.Load<AudioClip>("Sound/" + sound);
        }

        if (clip != null)
        {
            efxSource.clip = clip;
            efxSource.Play();
            efxSource.volume = _sfxVolume;
            efxSource.loop = false;
        }
        else
        {
            Debug.LogError("Audio clip " + sound.ToString() + " not found!");
        }
    }
    public void PlayBackgroundMusic(eSounds sound, float duration = 1.0f)
    {
        AudioClip clip = null;

        List<AudioClip> foundClips = _clips.Where(x => x.name == sound.ToString()).ToList();
        if (foundClips.Count > 0)
        {
            clip = foundClips[0];
        }
        else
        {
            clip = Resources.Load<AudioClip>("Sound/" + sound);
        }

        if (clip != null)
        {
            musicSource.clip = clip;
            musicSource.Play();
            // Tweens from the source's current volume to _musicVolume. After StopBackgroundMusic
            // that starts at 0, so the new track fades in.
            musicSource.DOFade(_musicVolume, duration).SetEase(Ease.Linear).Play();
            musicSource.loop = true;
        }
        else
        {
            Debug.LogError("Audio clip " + sound.ToString() + " not found!");
        }
    }
    /// <summary>
    /// Fades to zero without stopping the source, so the clip keeps playing silently.
    /// </summary>
    public void StopBackgroundMusic(float duration = 1.0f)
    {
        musicSource.DOFade(0.0f, duration).SetEase(Ease.Linear).Play();
    }

    /// <summary>
    /// clips must be non-empty. The int Range excludes its max, so the index is 0..Length-1. The
    /// pitch set here also applies to later PlaySingle calls, which do not change it.
    /// </summary>
    public void RandomizeSfx(params AudioClip[] clips)
    {
        int randomIndex = Random.Range(0, clips.Length);
        float randomPitch = Random.Range(lowPitchRange, highPitchRange);

        efxSource.pitch = randomPitch;
        efxSource.clip = clips[randomIndex];
        efxSource.Play();
    }
}
