using UnityEngine;

/// <summary>
/// Sound effects, played one-shot from Resources/Audio while PersonalInfo.SoundIsOn. Made on first
/// use and kept across scenes.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;
    public static AudioManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                go.AddComponent<AudioSource>();
                _instance = go.AddComponent<AudioManager>();
            }
            return _instance;
        }
    }

    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.mute = !HNSingleton<PersonalInfo>.Instance.SoundIsOn;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayOneShotClip(string clip)
    {
        if (!HNSingleton<PersonalInfo>.Instance.SoundIsOn)
        {
            return;
        }
        audioSource.PlayOneShot(HNSingleton<ResourceLoader>.Instance.LoadAudioClip("Audio/" + clip));
    }

    public void PlayButtonClickSound()
    {
        PlayOneShotClip("Click");
    }

    /// <summary>
    /// Called after the setting changed; muting also silences an effect still playing.
    /// </summary>
    public void ToggleSoundStatus(bool isOn)
    {
        audioSource.mute = !isOn;
    }
}
