/*
 * Flips either the music mute or the sound mute on the SoundManager found on the Canvas, chosen by
 * isMusic, and shows the matching on or off image.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundToggle : MonoBehaviour
{
    public GameObject soundOnImage;
    public GameObject soundOffImage;

    public bool isMusic;

    private SoundManager soundManager;

    private void Awake()
    {
        soundManager = GameObject.Find("Canvas").GetComponent<SoundManager>();
    }

    // Use this for initialization
    private void Start()
    {
        // Runs in Start rather than Awake, so SoundManager's Awake has already loaded the saved
        // flags.
        Refresh();
    }

    public void OnValueChanged()
    {
        // Inverts the stored flag instead of reading the UI control's value, so the icons always
        // follow SoundManager.
        if (isMusic)
            soundManager.MusicMute = !soundManager.MusicMute;
        else
            soundManager.SoundMute = !soundManager.SoundMute;

        Refresh();
    }

    private void Refresh()
    {
        if (isMusic)
        {
            soundOnImage.SetActive(!soundManager.MusicMute);
            soundOffImage.SetActive(soundManager.MusicMute);
        }
        else
        {
            soundOnImage.SetActive(!soundManager.SoundMute);
            soundOffImage.SetActive(soundManager.SoundMute);
        }
    }
}
