/*
 * Shows and hides the panels under the Canvas and keeps the order in which the popups were opened,
 * so that an Escape handler can tell whether its popup is the newest one still open.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelManager : MonoBehaviour
{
    public GameObject homePanel;
    public GameObject hudPanel;
    public GameObject gameOverPanel;
    public GameObject shopPanel;
    public GameObject starterPackPanel;
    public GameObject dailyBonusPanel;
    public GameObject settingsPanel;
    public GameObject pausePanel;
    public GameObject warningPanel;
    public GameObject welcomeBackPanel;

    /// <summary>
    /// Oldest first; a popup closed by other means (SetActive) is dropped when it is next looked at.
    /// </summary>
    List<GameObject> openedPopups = new List<GameObject>();

    void ShowPopup(GameObject popup)
    {
        openedPopups.Remove(popup);
        openedPopups.Add(popup);
        popup.SetActive(true);
    }

    void ClosePopup(GameObject popup)
    {
        openedPopups.Remove(popup);
        popup.SetActive(false);
    }

    public bool IsLastOpenedPopup(GameObject popup)
    {
        openedPopups.RemoveAll(p => !p.activeSelf);
        return openedPopups.Count > 0 && openedPopups[openedPopups.Count - 1] == popup;
    }

    public void ShowHome(bool show)
    {
        homePanel.SetActive(show);
    }

    public void ShowHUD()
    {
        hudPanel.SetActive(true);
    }

    public void ShowGameOverPanel()
    {
        gameOverPanel.SetActive(true);
    }

    /// <summary>
    /// Shop reads the source when it is enabled, so both are handed over before it is shown.
    /// </summary>
    public void ShowShopPanel(string shopSource, string shopSourceType)
    {
        Shop shop = shopPanel.GetComponent<Shop>();
        shop.shopSource = shopSource;
        shop.shopSourceType = shopSourceType;
        ShowPopup(shopPanel);
    }

    public void CloseShopPanel()
    {
        ClosePopup(shopPanel);
    }

    public void ShowStarterPackPanel()
    {
        ShowPopup(starterPackPanel);
    }

    public void CloseStarterPackPanel()
    {
        ClosePopup(starterPackPanel);
    }

    public void ShowDailyBonusPanel()
    {
        ShowPopup(dailyBonusPanel);
    }

    public void CloseDailyBonusPanel()
    {
        ClosePopup(dailyBonusPanel);
    }

    public void ShowSettingsPanel()
    {
        ShowPopup(settingsPanel);
    }

    public void CloseSettingsPanel()
    {
        ClosePopup(settingsPanel);
    }

    public void ShowPausePanel()
    {
        ShowPopup(pausePanel);
    }

    public void ClosePausePanel()
    {
        ClosePopup(pausePanel);
    }

    public void ShowWarningPanel(WarningTypes warningType)
    {
        ShowPopup(warningPanel);
        warningPanel.GetComponent<WarningPanel>().Setup(warningType);
    }

    public void CloseWarningPanel()
    {
        ClosePopup(warningPanel);
    }

    public void ShowWelcomeBack()
    {
        ShowPopup(welcomeBackPanel);
    }

    public void CloseWelcomeBack()
    {
        ClosePopup(welcomeBackPanel);
    }
}
