/*
 * Handles the resume and replay buttons of the welcome-back panel. Each shows an interstitial with
 * the music paused, and Escape counts as resume.
 */
using UnityEngine;

public class WelcomeBack : MonoBehaviour
{
    public void OnClickResumeButton()
    {
        GameManager.Instance.SoundMngr.MusicPause = true;
        // Music resumes and the panel closes only in the completion callback, after the ad.
        PublishingService.Instance.ShowInterstitial(InterstitialLocation.IN_SCENE, () =>
        {
            GameManager.Instance.SoundMngr.MusicPause = false;
            GameManager.Instance.PanelMngr.CloseWelcomeBack();
        });


    }

    /// <summary>
    /// Replay abandons the current mission and then calls Retry(false), both after the ad.
    /// </summary>
    public void OnClickReplayButton()
    {
        GameManager.Instance.SoundMngr.MusicPause = true;
        PublishingService.Instance.ShowInterstitial(InterstitialLocation.IN_SCENE, () =>
        {
            GameManager.Instance.SoundMngr.MusicPause = false;
            GameManager.Instance.MissionAbandon();
            GameManager.Instance.Retry(false);


        });

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickResumeButton();
        }
    }
}
