/*
 * Handles the pause popup's buttons: each click first logs a "uiInteraction" analytics event
 * carrying the button's name, the selected skin, the best score, the last score and the game
 * count, and then acts. Home and Replay save the best score and abandon the mission before going
 * to the main menu or retrying. Settings opens the settings panel on top of this popup. Close,
 * Resume and the Escape key all unpause.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : MonoBehaviour
{
    public void OnClickHomeButton()
    {
        // In this payload "userLevel" holds the best score and "userXP" holds the game count, so
        // the key names do not match the values they carry.
        var dicEvent = new Dictionary<string, object>();
        dicEvent.Add("UIAction", "Click");
        dicEvent.Add("UILocation", "PausePopup");
        dicEvent.Add("UIName", "HomeButton");
        dicEvent.Add("UIType", "Button");
        dicEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        dicEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        dicEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        dicEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", dicEvent);

        // The best score is stored before MissionAbandon and the menu call, so a run quit from
        // pause can still become the record. StoreBestScore only writes it, and reports it to the
        // leaderboard, when the current score beats the saved best.
        GameManager.Instance.ScoreMngr.StoreBestScore();
        GameManager.Instance.MissionAbandon();
        GameManager.Instance.CallBackToMainMenuLocation();
    }

    public void OnClickReplayButton()
    {
        var dicEvent = new Dictionary<string, object>();
        dicEvent.Add("UIAction", "Click");
        dicEvent.Add("UILocation", "PausePopup");
        dicEvent.Add("UIName", "ReplayButton");
        dicEvent.Add("UIType", "Button");
        dicEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        dicEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        dicEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        dicEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", dicEvent);

        // Same order as the Home button (save best, abandon), then Retry(true) starts a new run.
        GameManager.Instance.ScoreMngr.StoreBestScore();
        GameManager.Instance.MissionAbandon();
        GameManager.Instance.Retry(true);
    }

    public void OnClikSettingsButton()
    {
        var dicEvent = new Dictionary<string, object>();
        dicEvent.Add("UIAction", "Click");
        dicEvent.Add("UILocation", "PausePopup");
        dicEvent.Add("UIName", "SettingsButton");
        dicEvent.Add("UIType", "Button");
        dicEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        dicEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        dicEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        dicEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", dicEvent);

        // The pause popup stays open underneath. Because the settings panel's Escape check looks
        // for the topmost popup, Escape closes settings first and only then this popup.
        GameManager.Instance.PanelMngr.ShowSettingsPanel();
    }

    public void OnClikCloseButton()
    {
        var dicEvent = new Dictionary<string, object>();
        dicEvent.Add("UIAction", "Click");
        dicEvent.Add("UILocation", "PausePopup");
        dicEvent.Add("UIName", "CloseButton");
        dicEvent.Add("UIType", "Button");
        dicEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        dicEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        dicEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        dicEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", dicEvent);

        // Close and Resume behave the same way. They differ only in the UIName that is logged.
        GameManager.Instance.Unpause();
    }

    public void OnClikResumeButton()
    {
        var dicEvent = new Dictionary<string, object>();
        dicEvent.Add("UIAction", "Click");
        dicEvent.Add("UILocation", "PausePopup");
        dicEvent.Add("UIName", "ResumeButton");
        dicEvent.Add("UIType", "Button");
        dicEvent.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        dicEvent.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        dicEvent.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        dicEvent.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", dicEvent);

        GameManager.Instance.Unpause();
    }

    private void Update()
    {
        // Escape acts only when this popup is the topmost one open, so it does nothing while
        // settings is shown over it. Unlike the buttons, this path logs no event.
        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.PanelMngr.IsLastOpenedPopup(gameObject))
        {
            GameManager.Instance.Unpause();
        }
    }
}
