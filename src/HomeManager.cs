/*
 * Runs the home screen. Each time it is enabled it may open the starter pack panel, then refreshes
 * the starter pack button, best score, coin count and rewarded-video button, and logs an
 * rvImpression event. It subscribes to rewarded-video availability changes in Awake and
 * unsubscribes in OnDestroy. Button handlers log analytics events before opening the shop or the
 * starter pack panel, playing a rewarded video for 25 coins, or starting the remove-ads purchase.
 * Update hides the starter pack button once its countdown reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeManager : MonoBehaviour
{
    ScoreManager scoreManager;
    public Text bestScoreText;

    public Text coin;
    public CoinManager coinManager;
    public Button coinRVButton;

    public GameObject starterPackButton;
    Countdown countDown;

    Purchaser purchaser;
    DailyDate dailyDate;
    SessionCalculator sessionCalculator;

    void Awake()
    {
        // These come from parent objects, so this component must sit under objects holding
        // ScoreManager, Purchaser, DailyDate and SessionCalculator.
        scoreManager = GetComponentInParent<ScoreManager>();
        purchaser = GetComponentInParent<Purchaser>();
        dailyDate = GetComponentInParent<DailyDate>();
        sessionCalculator = GetComponentInParent<SessionCalculator>();

        countDown = starterPackButton.GetComponentInChildren<Countdown>();
        // Subscribed in Awake rather than OnEnable, so changes arrive even while the screen is
        // inactive; the handler checks activeSelf before logging.
        PublishingService.Instance.OnRewardedVideoAvailabilityChanged += OnRewardedVideoAvailabilityChanged;
    }

    void Start()
    {
        if(dailyDate.CheckRangeOfDates())
        {
            GameManager.Instance.PanelMngr.ShowDailyBonusPanel();
        }
    }

    void Update()
    {
        // Polled every frame, so the button disappears as soon as the countdown ends.
        if (countDown.CheckZeroTime())
        {
            starterPackButton.SetActive(false);
        }
    }

    void OnDestroy()
    {
        PublishingService.Instance.OnRewardedVideoAvailabilityChanged -= OnRewardedVideoAvailabilityChanged;
    }

    void OnEnable()
    {
        // The panel opens automatically only if the pack is not purchased, at least one game has
        // been played, the session check passes and the countdown has not expired.
        if (PlayerPrefs.GetInt("purchasedStarterPack", 0) == 0 && DontDestroyOnloadObject.GameCount > 0 &&
            sessionCalculator.CheckSessionStarted() && !countDown.CheckZeroTime())
        {
            GameManager.Instance.PanelMngr.ShowStarterPackPanel();
        }

        CheckStarterPackButton();

        bestScoreText.text = "Best score: " + scoreManager.GetBestScore().ToString();

        coin.text = coinManager.Coin.ToString();
        LogRvImpressionEvent();
        UpdateRvButton();
    }

    public void CheckStarterPackButton()
    {
        // The button shows only after starterPackCloseCounter is nonzero. The bounce plays once,
        // when the counter is 1, and the bouncedAnimation flag then blocks it for good. If neither
        // branch applies and the pack is not purchased, the button keeps its current state.
        if (DontDestroyOnloadObject.GameCount > 0 && !countDown.CheckZeroTime() && PlayerPrefs.GetInt("starterPackCloseCounter", 0) != 0 
            && PlayerPrefs.GetInt("purchasedStarterPack", 0) == 0)
        {
            starterPackButton.SetActive(true);

            if (PlayerPrefs.GetInt("starterPackCloseCounter", 0) == 1 && PlayerPrefs.GetInt("bouncedAnimation", 0) == 0)
            {
                starterPackButton.GetComponent<Animator>().SetBool("zoom", true);
                PlayerPrefs.SetInt("bouncedAnimation", 1);
            }
        }
        else if(PlayerPrefs.GetInt("purchasedStarterPack", 0) == 1)
        {
            starterPackButton.SetActive(false);
        }
    }

    public void OnClickCoinButton()
    {
        GameManager.Instance.PanelMngr.ShowShopPanel("HomeScreen", "AddCoinButton");
    }

    // rewarded videos
    void OnRewardedVideoAvailabilityChanged(bool isRvAvailable)
    {
        UpdateRvButton();

        // Availability changes always refresh the button, but an impression is logged only when a
        // video is available and this object is active.
        if (isRvAvailable && gameObject.activeSelf)
        {
            LogRvImpressionEvent();
        }
    }

    /// <summary>
    /// Analytics maps userLevel to the best score, userScore to the last score and userXP to the
    /// game count.
    /// </summary>
    void LogRvImpressionEvent()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("rvOrigin", "HomeScreen");
        parameters.Add("rvType", "25Coins");

        parameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        parameters.Add("softCurrencyBalance", coinManager.Coin);
        parameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        parameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        parameters.Add("userXP", DontDestroyOnloadObject.GameCount);

        PublishingService.Instance.LogEvent("rvImpression", parameters);
    }

    void UpdateRvButton()
    {
        coinRVButton.interactable = PublishingService.Instance.IsRewardedVideoAvailable();
    }

    public void OnClickGetCoinRVButton()
    {
        // The button is disabled during the request to stop repeat taps. It is re-enabled in the
        // callback, or right away when no video is available.
        coinRVButton.interactable = false;

        IPublishingService publishingService = PublishingService.Instance;
        if(publishingService.IsRewardedVideoAvailable())
        {
            Dictionary<string, object> clickedParameters = new Dictionary<string, object>();
            clickedParameters.Add("reviveSecondsLeft", 0);
            clickedParameters.Add("rvOrigin", "HomeScreen");
            clickedParameters.Add("rvType", "25Coins");

            clickedParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
            clickedParameters.Add("softCurrencyBalance", coinManager.Coin);
            clickedParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
            clickedParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
            clickedParameters.Add("userXP", DontDestroyOnloadObject.GameCount);

            // rvClicked is logged before ShowRewardedVideo is called, rvWatched once it succeeds.
            PublishingService.Instance.LogEvent("rvClicked", clickedParameters);

            Dictionary<string, object> watchedParameters = new Dictionary<string, object>();
            watchedParameters.Add("rvOrigin", "HomeScreen");
            watchedParameters.Add("rvType", "25Coins");
            watchedParameters.Add("reviveSecondsLeft", 0);

            watchedParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
            watchedParameters.Add("softCurrencyBalance", coinManager.Coin);
            watchedParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
            watchedParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
            watchedParameters.Add("userXP", DontDestroyOnloadObject.GameCount);

            publishingService.ShowRewardedVideo((bool isSuccess) =>
            {
                coinRVButton.interactable = true;
                if (isSuccess)
                {
                    // Coins are added only when the callback reports success.
                    coinManager.Coin += 25;
                    PublishingService.Instance.LogEvent("rvWatched", watchedParameters);
                }
            });
        }
        else
        {
            coinRVButton.interactable = true;
        }
    }

    public void OnClickStarterPack()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("UIAction", "Click");
        parameters.Add("UILocation", "HomeScreen");
        parameters.Add("UIName", "StarterPackButton");
        parameters.Add("UIType", "Button");

        parameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        parameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        parameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        parameters.Add("userXP", DontDestroyOnloadObject.GameCount);

        PublishingService.Instance.LogEvent("uiInteraction", parameters);

        GameManager.Instance.PanelMngr.ShowStarterPackPanel();
    }

    public void OnClickRemoveAds()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("UIAction", "Click");
        parameters.Add("UILocation", "HomeScreen");
        parameters.Add("UIName", "NoAdsButton");
        parameters.Add("UIType", "Button");

        parameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        parameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        parameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        parameters.Add("userXP", DontDestroyOnloadObject.GameCount);

        PublishingService.Instance.LogEvent("uiInteraction", parameters);

        // The origin and button names are passed on to the purchase.
        purchaser.BuyRemoveAds("HomeScreen", "NoAdsButton");
    }
}
