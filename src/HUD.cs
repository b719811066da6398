/*
 * In-game overlay handlers: each enable logs a mainScreen event with coin balance, skin, best and
 * last score and game count, and the buttons open the shop, switch skin or pause, logging a
 * uiInteraction event first except for the coin button.
 */
using System.Collections.Generic;
using UnityEngine;

public class HUD : MonoBehaviour
{
    private void OnEnable()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("softCurrencyBalance", GameManager.Instance.coinManager.Coin);
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("mainScreen", vParameters);
    }

    public void OnClickCoinButton()
    {
        // The two strings label the shop's origin; no analytics event is sent from here.
        GameManager.Instance.PanelMngr.ShowShopPanel("MainScreen", "AddCoinButton");
    }

    public void OnClickChangeSkinButton()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("UIAction", "Click");
        vParameters.Add("UILocation", "MainScreen");
        // UIName holds NotSelectedSkinData's skin name instead of a button label; both names are
        // read before ChangeSkin runs.
        vParameters.Add("UIName", SkinManager.Instance.NotSelectedSkinData.skinName);
        vParameters.Add("UIType", "Button");
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", vParameters);

        // ChangeSkin is called on the SkinManager attached to Camera.main, which needs a camera
        // tagged MainCamera, rather than through SkinManager.Instance.
        Camera.main.GetComponent<SkinManager>().ChangeSkin();
    }

    public void OnClickPauseButton()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("UIAction", "Click");
        vParameters.Add("UILocation", "MainScreen");
        vParameters.Add("UIName", "PauseButton");
        vParameters.Add("UIType", "Button");
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", vParameters);

        // Pause(true) is called after logging, so the event records the state before pausing.
        GameManager.Instance.Pause(true);
    }
}
