/*
 * Plays the configured sound through SoundManager whenever the Button on the same object is
 * clicked. The listener is added on enable and removed on disable, so re-enabling never stacks a
 * second listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SoundButton : MonoBehaviour
{
    [SerializeField]
    private eSounds _sound;

    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
    }

    private void OnEnable()
    {
        if (_button != null)
        {
            _button.onClick.AddListener(PlaySound);
        }
    }

    private void OnDisable()
    {
        if (_button != null)
        {
            _button.onClick.RemoveListener(PlaySound);
        }
    }

    public void PlaySound()
    {
        SoundManager.instance.PlaySingle(_sound);
    }
}
