/*
 * Awake gives the object its own AudioSource, loads the win and lose clips from Resources when
 * none are set in the inspector, and restores the listener volume saved in PlayerPrefs; a slider
 * bound by SetTheVolumeSlider writes each change back to the listener and to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the game's volume (remembered between runs) and plays the win and lose clips.
/// </summary>
public class AudioManager : SA_Singleton<AudioManager>
{
    /// <summary>
    /// The PlayerPrefs key of the saved volume; when the key is missing, Awake uses 1, which is
    /// full volume.
    /// </summary>
    private const string VOLUME = "Volume";

    [SerializeField]
    private AudioClip _winClip;
    [SerializeField]
    private AudioClip _loseClip;

    private AudioSource _audioSource;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _audioSource = gameObject.AddComponent<AudioSource>();
        if (_winClip == null)
        {
            _winClip = Resources.Load<AudioClip>("WinClip");
        }
        if (_loseClip == null)
        {
            _loseClip = Resources.Load<AudioClip>("LoseClip");
        }
        AudioListener.volume = PlayerPrefs.GetFloat(VOLUME, 1f);
    }

    public void SetTheVolumeSlider(Slider slider)
    {
        // The value is set before the listener is added, so showing the current volume does not
        // write it back to PlayerPrefs.
        slider.value = AudioListener.volume;
        slider.onValueChanged.AddListener(OnVolumeChanged);
    }

    public void PlayWinClip()
    {
        _audioSource.PlayOneShot(_winClip);
    }

    public void PlayLoseClip()
    {
        _audioSource.PlayOneShot(_loseClip);
    }

    private void OnVolumeChanged(float volume)
    {
        AudioListener.volume = volume;
        PlayerPrefs.SetFloat(VOLUME, volume);
    }
}
