/*
 * Runs the surprise box reward popup. Each time the popup is enabled, it resets to the offer view
 * and calls GameManager's Pause. ClickRVideo plays a rewarded video through the publishing
 * service; on success, SucceedSurpriseBoxOpen rolls and saves a random coin or undo prize and
 * switches to the prize view. ClickGet starts the prize card animation. ClickClose, which Escape
 * and ClosePopUp also reach, hides the panel and unpauses. Only after a successful video does
 * ClickClose tell SurpriseBoxController to restart the fill from the current score, with
 * isSuccessVideo carrying that result from the video callback to the close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SurpriseBoxPanel : MonoBehaviour
{

    public Button rVideoButton, getButton;
    public SurpriseBoxController surpriseBoxController;
    public GameObject prizePanel, winAPrizePanel;
    
    public GameObject cardCoin, cardUndo;
    public UndoController undoController;
    
    public GameObject boxOpened, boxOpenedWithCard;
    public Image prizeCard, popUpImage, surpriseBoxPanelImage;
    public PrizeCardController prizeCardController;
        
    /// <summary>
    /// Found by object name in Start, so a scene object named "Coin" with a CoinManager must exist
    /// before ClickRVideo reads its balance for analytics.
    /// </summary>
    private CoinManager coinManager;

    /// <summary>
    /// Set only in the video callback and cleared on every close.
    /// </summary>
    private bool isSuccessVideo;

    public RectTransform prizeCardRect;
    /// <summary>
    /// The prize card's resting anchored position, restored each time the panel is enabled because
    /// ClickGet moves the card away from it.
    /// </summary>
    private Vector2 firstPosition = new Vector2(0, 65f);
    
    // Start is called before the first frame update
    void Start()
    {
        coinManager = GameObject.Find("Coin").GetComponent<CoinManager>();
        isSuccessVideo = false;
        prizeCardRect.anchoredPosition = firstPosition;
    }

    private void OnEnable()
    {
        // Each opening starts on the offer view with the prize view hidden and both card
        // containers visible, undoing whatever state the previous prize left behind.
        winAPrizePanel.SetActive(true);
        prizePanel.SetActive(false);
        prizeCardRect.anchoredPosition = firstPosition;
        prizeCardRect.localScale = new Vector3(1, 1, 1);
        cardCoin.transform.parent.gameObject.SetActive(true);
        cardUndo.transform.parent.gameObject.SetActive(true);
        GameManager.Instance.Pause(false);
    }

    public void ClickRVideo()
    {
        // Stays disabled until the video reports back, so repeated taps cannot request a second
        // video; every path below re-enables it.
        rVideoButton.interactable = false;
        
        IPublishingService publishingService = PublishingService.Instance;

        if (publishingService.IsRewardedVideoAvailable())
        {
            Dictionary<string, object> paramDictionary = new Dictionary<string, object>();
            paramDictionary.Add("reviveSecondsLeft", 0);
            paramDictionary.Add("rvOrigin", "MainScreen");
            paramDictionary.Add("rvType", "SurpriseBox");
            paramDictionary.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
            paramDictionary.Add("softCurrencyBalance", coinManager.Coin);
            paramDictionary.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
            paramDictionary.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
            paramDictionary.Add("userXP", DontDestroyOnloadObject.GameCount);
            PublishingService.Instance.LogEvent("rvClicked", paramDictionary);
            
            // The callback runs once the video ends, and rvWatched is logged whether or not the
            // reward was earned.
            publishingService.ShowRewardedVideo((bool isSuccess) =>
            {
                rVideoButton.interactable = true;

                if (isSuccess)
                {
                    SucceedSurpriseBoxOpen();
                    isSuccessVideo = true;
                }
                else
                {
                    isSuccessVideo = false;
                }

                Dictionary<string, object> watchedParamDictionary = new Dictionary<string, object>();
                watchedParamDictionary.Add("rvOrigin", "MainScreen");
                watchedParamDictionary.Add("rvType", "SurpriseBox");
                watchedParamDictionary.Add("reviveSecondsLeft", 0);
                watchedParamDictionary.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
                watchedParamDictionary.Add("softCurrencyBalance", coinManager.Coin);
                watchedParamDictionary.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
                watchedParamDictionary.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
                watchedParamDictionary.Add("userXP", DontDestroyOnloadObject.GameCount);
                PublishingService.Instance.LogEvent("rvWatched", watchedParamDictionary);
            });
        }
        else
        {
            rVideoButton.interactable = true;
        }
        
    }

    private void SucceedSurpriseBoxOpen()
    {
        boxOpenedWithCard.SetActive(true);
        boxOpened.SetActive(false);
        prizeCard.enabled = false;
        
        winAPrizePanel.SetActive(false);
        prizePanel.SetActive(true);
        
        // Random.Range with ints excludes the upper bound, so undo is 1 to 5 and coin is 20, 40,
        // 60, 80 or 100.
        var undo = Random.Range(1, 6);
        var coin = Random.Range(1, 6) * 20;
        
        // Both labels are filled, but only one of the two cards is shown below.
        cardCoin.transform.GetChild(0).GetComponent<Text>().text = coin.ToString();
        cardUndo.transform.GetChild(0).GetComponent<Text>().text = undo.ToString();
        
        cardCoin.SetActive(false);
        cardUndo.SetActive(false);
        
        // Get prize card undo or coin
        switch (Random.Range(0, 2))
        {
            // Random.Range(0, 2) returns only 0 or 1, so each prize has an even chance and the
            // default branch is never taken. The amount is added to the total stored in
            // PlayerPrefs rather than replacing it.
            case 0:
                PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin", 0) + coin);
                cardCoin.SetActive(true);
                break;
            case 1:
                PlayerPrefs.SetInt("undo", PlayerPrefs.GetInt("undo", 0) + undo);
                cardUndo.SetActive(true);
                break;
            default:
                break;
        }
    }
    
    public void ClickClose()
    {
        // Re-enables the get button that ClickGet disabled, so the next opening starts
        // interactive.
        getButton.interactable = true;
        gameObject.SetActive(false);
        
        if (isSuccessVideo)
        {
            // Moves the box baseline to the current score, which empties the gauge; without a
            // successful video the box stays full and can be opened again.
            surpriseBoxController.SucceedSurpriseBox(GameManager.Instance.ScoreMngr.Score);
        }
        
        isSuccessVideo = false;
        GameManager.Instance.Unpause();
    }

    // Update is called once per frame
    void Update()
    {
        // Escape (the Android back button) closes the panel the same way the close button does.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClickClose();
        }
    }

    public void ClickGet()
    {
        // Stays disabled until ClickClose, so the card animation cannot be restarted while the
        // card is moving.
        getButton.interactable = false;
        
        boxOpenedWithCard.SetActive(false);
        boxOpened.SetActive(true);
        prizeCard.enabled = true;
        
        prizeCardController.MoveToNextPosition();
    }

    public void ClosePopUp()
    {
        // Moves the card out from under this panel before the panel is deactivated, because
        // deactivating a parent also hides its children.
        prizeCard.transform.SetParent(transform.parent);
        
        ClickClose();
    }
    
}
