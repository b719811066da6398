/*
 * Runs the daily bonus popup, which offers either 50 coins or 2 undos depending on the stored
 * BonusIndex; a rewarded video doubles that to 100 coins or 4 undos. Enabling the popup shows the
 * matching reward and logs an impression. Collect and a successful video both grant the reward and
 * then go through OnClickCloseButton, which logs a close click, records today's date through
 * DailyDate and closes the panel via PanelManager. Every handler reads BonusIndex afresh, so the
 * value must not change while the popup is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusManager : MonoBehaviour
{
    public CoinManager coinManager;
    public Button doubleRVButton;
    public GameObject coinBonus;
    public GameObject undoBonus;

    /// <summary>
    /// Looked up in Start on the object named Canvas, so the handlers that use them must run after
    /// Start.
    /// </summary>
    Purchaser purchaser;
    PanelManager panelManager;
    DailyDate dailyDate;

    private void Start()
    {
        purchaser = GameObject.Find("Canvas").GetComponent<Purchaser>();
        panelManager = GameObject.Find("Canvas").GetComponent<PanelManager>();
        dailyDate = GameObject.Find("Canvas").GetComponent<DailyDate>();
    }

    private void OnEnable()
    {
        // BonusIndex 0 means coins and any other value means undos. DailyDate writes 0 or 1 when a
        // new day starts, and a missing key reads as 0.
        if (PlayerPrefs.GetInt("BonusIndex", 0) == 0)
        {
            coinBonus.SetActive(true);
        }
        else
        {
            undoBonus.SetActive(true);
        }

        LogRvImpressionEvent();
    }

    void LogRvImpressionEvent()
    {
        Dictionary<string, object> rvImpressionparams = new Dictionary<string, object>();
        // rvOrigin is always the home screen; userLevel carries the best score and userXP the game
        // count.
        rvImpressionparams.Add("rvOrigin", DDNAConstants.ScreenHome);
        rvImpressionparams.Add("rvType", GetRvType());
        rvImpressionparams.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        rvImpressionparams.Add("softCurrencyBalance", coinManager.Coin);
        rvImpressionparams.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        rvImpressionparams.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        rvImpressionparams.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("rvImpression", rvImpressionparams);
    }

    public void OnClickCloseButton()
    {
        Dictionary<string, object> uiInteractionparams = new Dictionary<string, object>();
        uiInteractionparams.Add("UIAction", DDNAConstants.UIActionClick);
        uiInteractionparams.Add("UILocation", DDNAConstants.PopupDailyBonus);
        if (PlayerPrefs.GetInt("BonusIndex", 0) == 0)
        {
            uiInteractionparams.Add("UIName", DDNAConstants.DailyBonus50Coins);
        }
        else
        {
            uiInteractionparams.Add("UIName", DDNAConstants.DailyBonus2Undo);
        }
        uiInteractionparams.Add("UIType", DDNAConstants.ButtonClose);
        uiInteractionparams.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        uiInteractionparams.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        uiInteractionparams.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        uiInteractionparams.Add("userXP", DontDestroyOnloadObject.GameCount);
        
        PublishingService.Instance.LogEvent("uiInteraction", uiInteractionparams);

        // The Close button, Collect and a successful video all end here; Escape calls Close
        // directly, without logging.
        Close();
    }

    void Close()
    {
        // Saving today's date here restarts DailyDate's day count from today.
        dailyDate.SetDate();
        panelManager.CloseDailyBonusPanel();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes this popup only when PanelMngr reports it as the most recently opened
            // popup.
            if (GameManager.Instance.PanelMngr.IsLastOpenedPopup(gameObject))
            {
                Close();
            }
        }
    }

    public void OnClickCollectButton()
    {
        Dictionary<string, object> uiInteractionparams = new Dictionary<string, object>();
        uiInteractionparams.Add("UIAction", DDNAConstants.UIActionClick);
        uiInteractionparams.Add("UILocation", DDNAConstants.PopupDailyBonus);
        if (PlayerPrefs.GetInt("BonusIndex", 0) == 0)
        {
            uiInteractionparams.Add("UIName", DDNAConstants.DailyBonus50Coins);

            // The reward is granted, the close event is logged and the popup is closed before this
            // method logs its own collect event, so the close event is recorded first.
            CollectCoin(50);
        }
        else
        {
            uiInteractionparams.Add("UIName", DDNAConstants.DailyBonus2Undo);

            CollectUndo(2);
        }
        uiInteractionparams.Add("UIType", DDNAConstants.ButtonCollect);
        uiInteractionparams.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        uiInteractionparams.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        uiInteractionparams.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        uiInteractionparams.Add("userXP", DontDestroyOnloadObject.GameCount);

        PublishingService.Instance.LogEvent("uiInteraction", uiInteractionparams);
    }

    private string GetRvType()
    {
        if (PlayerPrefs.GetInt("BonusIndex", 0) == 0)
        {
            return DDNAConstants.DailyBonus50Coins;
        }
        else
        {
            return DDNAConstants.DailyBonus2Undo;
        }
    }

    public void OnClickDoubleButton()
    {
        // Disabled at once so repeated taps cannot start a second video; every outcome below turns
        // it back on.
        doubleRVButton.interactable = false;

        Dictionary<string, object> uiInteractionparams = new Dictionary<string, object>();
        uiInteractionparams.Add("UIAction", DDNAConstants.UIActionClick);
        uiInteractionparams.Add("UILocation", DDNAConstants.PopupDailyBonus);
        if (PlayerPrefs.GetInt("BonusIndex", 0) == 0)
        {
            uiInteractionparams.Add("UIName", DDNAConstants.DailyBonus50Coins);
        }
        else
        {
            uiInteractionparams.Add("UIName", DDNAConstants.DailyBonus2Undo);
        }
        uiInteractionparams.Add("UIType", DDNAConstants.ButtonDouble);
        uiInteractionparams.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        uiInteractionparams.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        uiInteractionparams.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        uiInteractionparams.Add("userXP", DontDestroyOnloadObject.GameCount);

        PublishingService.Instance.LogEvent("uiInteraction", uiInteractionparams);

        IPublishingService service = PublishingService.Instance;
        // When no video is ready, nothing is granted and the popup stays open.
        if (service.IsRewardedVideoAvailable())
        {
            Dictionary<string, object> rvClickedparams = new Dictionary<string, object>();
            rvClickedparams.Add("reviveSecondsLeft", 0);
            rvClickedparams.Add("rvOrigin", DDNAConstants.ScreenHome);
            rvClickedparams.Add("rvType", GetRvType());
            rvClickedparams.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
            rvClickedparams.Add("softCurrencyBalance", coinManager.Coin);
            rvClickedparams.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
            rvClickedparams.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
            rvClickedparams.Add("userXP", DontDestroyOnloadObject.GameCount);
            // rvClicked and rvWatched are both logged before the video is shown, so neither
            // depends on how the video ends.
            PublishingService.Instance.LogEvent("rvClicked", rvClickedparams);

            Dictionary<string, object> rvWatchedClickedparams = new Dictionary<string, object>();
            rvWatchedClickedparams.Add("rvOrigin", DDNAConstants.ScreenHome);
            rvWatchedClickedparams.Add("rvType", GetRvType());
            rvWatchedClickedparams.Add("reviveSecondsLeft", 0);
            rvWatchedClickedparams.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
            rvWatchedClickedparams.Add("softCurrencyBalance", coinManager.Coin);
            rvWatchedClickedparams.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
            rvWatchedClickedparams.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
            rvWatchedClickedparams.Add("userXP", DontDestroyOnloadObject.GameCount);
            PublishingService.Instance.LogEvent("rvWatched", rvWatchedClickedparams);

            service.ShowRewardedVideo((bool isSuccess) =>
            {
                // Re-enabled whatever isSuccess is.
                doubleRVButton.interactable = true;

                if (isSuccess)
                {
                    if (PlayerPrefs.GetInt("BonusIndex", 0) == 0)
                    {
                        // Success grants double the base reward in one go, 100 coins instead of 50
                        // or 4 undos instead of 2, and then closes the way Collect does.
                        CollectCoin(100);
                    }
                    else
                    {
                        CollectUndo(4);
                    }
                }
            });
        }
        else
        {
            doubleRVButton.interactable = true;
        }
    }

    void CollectCoin(int coin)
    {
        coinManager.Coin += coin;
        OnClickCloseButton();
    }

    void CollectUndo(int undo)
    {
        // The undo count lives only in PlayerPrefs under undo; a missing key reads as 0, so adding
        // 2 to nothing stores 2.
        int totalUndo = PlayerPrefs.GetInt("undo") + undo;
        PlayerPrefs.SetInt("undo", totalUndo);
        OnClickCloseButton();
    }
}
