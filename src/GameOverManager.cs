/*
 * Drives the end-of-round overlay: on each enable it counts the score up from zero, stores and
 * shows a new best, chooses the revive or plain animation, logs the failure to analytics and
 * starts a five-second revive countdown. Each button handler logs a uiInteraction event with the
 * same player fields, then hands off to GameManager, Purchaser or SocialManager. The revive
 * handler passes the remaining countdown to GameManager.Revive and hides the overlay. Parent
 * components are cached in Awake, which Unity runs before the first OnEnable, so they are ready
 * for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverManager : MonoBehaviour
{
    public Text bestScoreText;
    public Text scoreText;
    public GameObject tapToContinueButton;
    public GameObject reviveText;
    public GameObject reviveButton;
    public GameObject retryButton;

    /// <summary>
    /// Found in Awake on this object or its parents; if one is missing the field stays null and the
    /// calls that use it throw.
    /// </summary>
    private Purchaser purchaser;
    private PanelManager panelManager;
    private ScoreManager scoreManager;
    private SocialManager socialManager;

    /// <summary>
    /// Assigned in the Inspector, not looked up like the four private references above.
    /// </summary>
    public CoinManager coinManager;
    public SurpriseBoxController surpriseBoxController;

    private void Awake()
    {
        purchaser = GetComponentInParent<Purchaser>();
        panelManager = GetComponentInParent<PanelManager>();
        scoreManager = GetComponentInParent<ScoreManager>();
        socialManager = GetComponentInParent<SocialManager>();
    }

    private void OnEnable()
    {
        // Runs alongside the rest of OnEnable; the score counts up over the next frames while the
        // best score below is set at once.
        StartCoroutine(counterSt());

        // The check runs before StoreBestScore so it compares against the previous best; a tie is
        // not a new best.
        if (scoreManager.Score > scoreManager.GetBestScore())
        {
            scoreManager.StoreBestScore();
            bestScoreText.text = "Best Score " + scoreManager.Score.ToString();

            Dictionary<string, object> vParameters = new Dictionary<string, object>();
            vParameters.Add("levelUpName", "newHighScore");
            vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
            // The levelUp event reports LastScore from GameManager's ScoreMngr, while the text
            // above uses this object's scoreManager.Score.
            vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
            PublishingService.Instance.LogEvent("levelUp", vParameters);
        }
        else
        {
            bestScoreText.text = "Best Score " + scoreManager.GetBestScore().ToString();
        }

        // Filled with the revive outcome first and the shared player fields after, then sent as
        // missionFailed below.
        Dictionary<string, object> missionFailedParameters = new Dictionary<string, object>();

        // Revive is offered only when isReviveRequested is false and a rewarded video is ready;
        // the trigger picks which animation the Animator plays.
        if (!GameManager.Instance.isReviveRequested && PublishingService.Instance.IsRewardedVideoAvailable())
        {
            GetComponent<Animator>().SetTrigger("GameOverRevive");

            Dictionary<string, object> rvImpressionParameters = new Dictionary<string, object>();
            rvImpressionParameters.Add("rvOrigin", "GameOverScreen");
            rvImpressionParameters.Add("rvType", "Revive");
            rvImpressionParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
            rvImpressionParameters.Add("softCurrencyBalance", coinManager.Coin);
            rvImpressionParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
            rvImpressionParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
            rvImpressionParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
            // rvImpression is logged here because the revive offer is being shown, not when it is
            // clicked.
            PublishingService.Instance.LogEvent("rvImpression", rvImpressionParameters);

            missionFailedParameters.Add("failType", "revive");
        }
        else
        {
            GetComponent<Animator>().SetTrigger("GameOver");
            missionFailedParameters.Add("failType", "noRevive");
        }

        missionFailedParameters.Add("isTutorial", DontDestroyOnloadObject.isMissionTutorial);
        // The int cast truncates the duration, e.g. 12.9 becomes 12.
        missionFailedParameters.Add("missionDuration", (int)GameManager.Instance.MissionDuration);
        // missionID and missionName both carry the game count as a string, while userXP sends it
        // as a number.
        missionFailedParameters.Add("missionID", DontDestroyOnloadObject.GameCount.ToString());
        missionFailedParameters.Add("missionName", DontDestroyOnloadObject.GameCount.ToString());
        missionFailedParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        missionFailedParameters.Add("softCurrencyBalance", coinManager.Coin);
        missionFailedParameters.Add("undoBalance", UndoController.UndoQty());
        // Fill percent is computed from the current Score, not LastScore.
        missionFailedParameters.Add("surpriseBoxStatus", surpriseBoxController.GetFillPercent(GameManager.Instance.ScoreMngr.Score));
        missionFailedParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        missionFailedParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        missionFailedParameters.Add("userXP", DontDestroyOnloadObject.GameCount);

        // When isReviveClosed is set, missionFailed is skipped even though its data was built.
        if (!GameManager.Instance.isReviveClosed)
        {
            PublishingService.Instance.LogEvent("missionFailed", missionFailedParameters);
        }

        // Ticks reviveSecondsLeft down once per real second from 5; its value at click time is
        // what the revive button passes on.
        reviveSecondsLeft = 5;
        StartCoroutine(CountRevive());

        // A game count of zero also opens the starter pack panel.
        if (DontDestroyOnloadObject.GameCount == 0)
        {
            panelManager.ShowStarterPackPanel();
        }
    }

    public void OnClickTapToContinueButton()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("UIAction", "Click");
        vParameters.Add("UILocation", "GameOverScreen");
        vParameters.Add("UIName", "TapToContinueButton");
        vParameters.Add("UIType", "Button");
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", vParameters);

        // The Animator is disabled first so it stops driving this screen and the buttons keep the
        // states set below; retry is the only button left shown.
        GetComponent<Animator>().enabled = false;
        tapToContinueButton.SetActive(false);
        reviveText.SetActive(false);
        reviveButton.SetActive(false);
        retryButton.SetActive(true);
    }

    public void OnClickRetryButton()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("UIAction", "Click");
        vParameters.Add("UILocation", "GameOverScreen");
        vParameters.Add("UIName", "RetryButton");
        vParameters.Add("UIType", "Button");
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", vParameters);

        // Hands off to GameManager.Retry with false; this handler does not hide the overlay
        // itself.
        GameManager.Instance.Retry(false);
    }

    /// <summary>
    /// Set to 5 and counted down by each OnEnable; OnClickReviveButton reads the value.
    /// </summary>
    int reviveSecondsLeft = 5;
    IEnumerator CountRevive()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the countdown runs even while game
        // time is paused; after 5 waits it ends at 0.
        while (reviveSecondsLeft > 0)
        {
            yield return new WaitForSecondsRealtime(1f);
            reviveSecondsLeft--;
        }
    }

    public void OnClickReviveButton()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("UIAction", "Click");
        vParameters.Add("UILocation", "GameOverScreen");
        vParameters.Add("UIName", "ReviveButton");
        vParameters.Add("UIType", "Button");
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", vParameters);

        // Without a connection only the warning panel is shown and the overlay stays open.
        if (InternetChecker.Status())
        {
            // This check only gates the rvClicked event; Revive below runs whenever the connection
            // check passes.
            if (PublishingService.Instance.IsRewardedVideoAvailable())
            {
                Dictionary<string, object> rvClickedParameters = new Dictionary<string, object>();
                rvClickedParameters.Add("reviveSecondsLeft", reviveSecondsLeft);
                rvClickedParameters.Add("rvOrigin", "GameOverScreen");
                rvClickedParameters.Add("rvType", "Revive");
                rvClickedParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
                rvClickedParameters.Add("softCurrencyBalance", coinManager.Coin);
                rvClickedParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
                rvClickedParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
                rvClickedParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
                PublishingService.Instance.LogEvent("rvClicked", rvClickedParameters);
            }

            // Passes the seconds still left, e.g. a tap two seconds after enable gives 3;
            // disabling the object then stops both coroutines.
            GameManager.Instance.Revive(reviveSecondsLeft);
            gameObject.SetActive(false);
        }
        else
        {
            GameManager.Instance.PanelMngr.ShowWarningPanel(WarningTypes.NoInternet);
        }
    }

    public void OnClickRemoveAds()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("UIAction", "Click");
        vParameters.Add("UILocation", "GameOverScreen");
        vParameters.Add("UIName", "NoAdsButton");
        vParameters.Add("UIType", "Button");
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", vParameters);

        // Both strings label where the purchase came from, matching the UILocation and UIName
        // logged above.
        purchaser.BuyRemoveAds("GameOverScreen", "NoAdsButton");
    }

    public void OnClickLeaderboardButton()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("UIAction", "Click");
        vParameters.Add("UILocation", "GameOverScreen");
        vParameters.Add("UIName", "LeaderboardButton");
        vParameters.Add("UIType", "Button");
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", vParameters);

        socialManager.ShowLeaderboard();
    }

    public void OnClickShareButton()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("UIAction", "Click");
        vParameters.Add("UILocation", "GameOverScreen");
        vParameters.Add("UIName", "ShareButton");
        vParameters.Add("UIType", "Button");
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", vParameters);

        socialManager.Share();
    }

    public void OnClickRateButton()
    {
        Dictionary<string, object> vParameters = new Dictionary<string, object>();
        vParameters.Add("UIAction", "Click");
        vParameters.Add("UILocation", "GameOverScreen");
        vParameters.Add("UIName", "RateButton");
        vParameters.Add("UIType", "Button");
        vParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        vParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        vParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        vParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", vParameters);

        socialManager.Rate();
    }

    IEnumerator counterSt()
    {
        // t goes from 0 to 1 at twice the frame time, so the count-up lasts about half a second:
        // at 60 fps each frame adds about 0.033, about 30 frames.
        float t = 0.0f;
        while (t < 1.0f)
        {
            t += 2.0f * Time.deltaTime;
            // Lerp clamps t to 1, so the last frame, where t may overshoot, shows the full score.
            scoreText.text = Mathf.RoundToInt(Mathf.Lerp(0f, scoreManager.Score, t)).ToString();
            yield return null;
        }
    }
}
