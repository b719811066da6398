/*
 * Drives the starter pack popup and logs a uiInteraction analytics event when it is shown, when
 * its close button is pressed and when purchase is pressed. Each event carries the current skin
 * name, best score, last score and game count. Closing, by the button or by Escape while this
 * popup is the topmost, raises a saved close counter, asks HomeManager to recheck its starter pack
 * button and closes the panel. A purchase is handed to the Purchaser on the Canvas together with
 * the screen and button labels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StarterPackManager : MonoBehaviour
{
    private Purchaser purchaser;

    public HomeManager homeManager;

    private void Awake()
    {
        purchaser = GameObject.Find("Canvas").GetComponent<Purchaser>();
        // Fetches HomeManager through the inspector-assigned reference's own object, so that field
        // must be set in the scene before Awake runs.
        homeManager = homeManager.GetComponent<HomeManager>();
    }

    /// <summary>
    /// OnEnable fires each time the popup is activated, so every showing logs one impression.
    /// </summary>
    private void OnEnable()
    {
        Dictionary<string, object> paras = new Dictionary<string, object>();
        paras.Add("UIAction", "PopupImpression");
        paras.Add("UILocation", "HomeScreen");
        paras.Add("UIName", "StarterPackPopup");
        paras.Add("UIType", "Popup");
        paras.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        paras.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        paras.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        paras.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", paras);

    }

    public void OnClickCloseButton()
    {
        Dictionary<string, object> paras = new Dictionary<string, object>();
        paras.Add("UIAction", "Click");
        paras.Add("UILocation", "StarterPackPopup");
        paras.Add("UIName", "CloseButton");
        paras.Add("UIType", "Button");
        paras.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        paras.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        paras.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        paras.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", paras);
        // Logging happens before Close, while this popup's context still applies; the Escape path
        // in Update calls Close directly and logs no click.
        Close();
    }

    private void Close()
    {
		// The counter is saved first, before HomeManager's check and the panel close run.
		IncreaseStarterPackCloseCounter ();
        homeManager.CheckStarterPackButton();
        GameManager.Instance.PanelMngr.CloseStarterPackPanel();
    }

    private void Update()
    {
        // Escape closes this popup only when it is the last one opened, so one key press does not
        // close several stacked panels.
        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.PanelMngr.IsLastOpenedPopup(gameObject))
        {
            Close();
        }
    }
	private void IncreaseStarterPackCloseCounter()
	{
		int starterPackCloseCount = PlayerPrefs.GetInt ("starterPackCloseCounter", 0);
		// The pre-increment saves the new value: a missing key reads as 0 and is stored as 1.
		PlayerPrefs.SetInt ("starterPackCloseCounter", ++starterPackCloseCount);
	}
    public void OnClickPurchaseButton()
    {
        Dictionary<string, object> paras = new Dictionary<string, object>();
        paras.Add("UIAction", "Click");
        paras.Add("UILocation", "StarterPackPopup");
        paras.Add("UIName", "PurchaseButton");
        paras.Add("UIType", "Button");
        paras.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        paras.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        paras.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        paras.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", paras);
        // Nothing in this method closes the popup; it stays open after the purchase request.
        purchaser.BuyStarterPack("HomeScreen", "PurchaseStarterPackButton");
    }
}
