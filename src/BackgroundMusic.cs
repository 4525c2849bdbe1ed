/*
 * Plays background music through the AudioSource on one persistent object, reached through the
 * static Instance. Awake fetches the AudioSource that the other methods use, and
 * PlayBackgroundMusic checks PersonalInfo.MusicIsOn before loading a clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BackgroundMusic : MonoBehaviour
{
    public static BackgroundMusic Instance;
    private AudioSource audioSource;

    /// <summary>
    /// The first instance becomes Instance and survives scene loads, so music carries across
    /// scenes; one that a scene load brings again is destroyed.
    /// </summary>
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        audioSource = GetComponent<AudioSource>();
        DontDestroyOnLoad(gameObject);
    }

    //背景音乐开关
    public void AudioManager_OnMusicStatusChangedEvent(bool status)
    {
        if (status)
        {
            audioSource.Play();
        }
        else
        {
            audioSource.Stop();
        }
    }

    public void PlayBackgroundMusic(string clip)
    {
        if (HNSingleton<PersonalInfo>.Instance.MusicIsOn)
        {
            // Reloads only when the name differs. If "Menu" is playing, a call with "Menu" leaves
            // it running instead of restarting it.
            if (audioSource.clip == null || clip != audioSource.clip.name)
            {
                audioSource.clip = HNSingleton<ResourceLoader>.Instance.LoadAudioClip("Audio/" + clip);
                audioSource.Play();             
            }
        }
        else
        {
            // With music off, the source stops and the requested clip is not loaded.
            audioSource.Stop();
        }
    }

    public void SetAudioSound(float sound)
    {
        // A duplicate destroyed in Awake returns before audioSource is set, so the check covers
        // that case.
        if(audioSource!=null)
        audioSource.volume = sound;
    }
}
