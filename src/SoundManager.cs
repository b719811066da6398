/*
 * Keeps sound and music mute flags in PlayerPrefs and applies them. Sound mute sets the global
 * AudioListener volume to zero, and music mute mutes the background AudioSource on the persistent
 * object. PublishingService mute events silence all audio for a while without changing the stored
 * flags. The unmute event reapplies those flags through SetVolume.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    private const string SoundMuteKey = "SoundMute";
    private const string MusicMuteKey = "MusicMute";

    private AudioSource bgMusic;
    private Toggle toggle;

    private bool soundMute;
    private bool musicMute;

    private void Awake()
    {
        // Expects a GameObject with exactly this name that carries the music AudioSource; if none
        // exists, Find returns null and Awake throws before the flags are read.
        bgMusic = GameObject.Find("DontDestroyOnloadObject").GetComponent<AudioSource>();

        soundMute = PlayerPrefs.GetInt(SoundMuteKey, 0) == 1;
        musicMute = PlayerPrefs.GetInt(MusicMuteKey, 0) == 1;

        SetVolume();

        PublishingService.Instance.OnMuteSound += DisableSound;
        PublishingService.Instance.OnUnmuteSound += EnableSound;
    }

    private void OnDestroy()
    {
        PublishingService.Instance.OnMuteSound -= DisableSound;
        PublishingService.Instance.OnUnmuteSound -= EnableSound;
    }

    private void SetVolume()
    {
        // Sound mute is global: a listener volume of 0 also silences the music source, whatever
        // musicMute says.
        AudioListener.volume = soundMute ? 0 : 1;
        bgMusic.mute = musicMute;
    }

    public bool SoundMute
    {
        get
        {
            return soundMute;
        }
        set
        {
            PlayerPrefs.SetInt(SoundMuteKey, value ? 1 : 0);
            soundMute = value;
            SetVolume();
        }
    }

    public bool MusicMute
    {
        get
        {
            return musicMute;
        }
        set
        {
            PlayerPrefs.SetInt(MusicMuteKey, value ? 1 : 0);
            musicMute = value;
            SetVolume();
        }
    }

    public bool MusicPause
    {
        // Pausing and unpausing are not saved and do not change musicMute.
        set
        {
            if (value)
                bgMusic.Pause();
            else
                bgMusic.UnPause();
        }
    }

    /// <summary>
    /// Leaves soundMute unchanged, so EnableSound restores the user's saved choice instead of
    /// forcing sound back on.
    /// </summary>
    public void DisableSound()
    {
        AudioListener.volume = 0;
    }

    public void EnableSound()
    {
        SetVolume();
    }
}
