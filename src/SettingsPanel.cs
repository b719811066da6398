/*
 * Drives the settings popup: it toggles game-services sign-in, opens the app shelf, the terms page
 * and the privacy page, and closes on Escape when it is the topmost popup. The sign-in button's
 * sprite follows the login state through three PublishingService events, subscribed in Awake and
 * removed in OnDestroy, and is also refreshed each time the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    public GameObject restorePurchase;
    public Image GpgsButton;
	public Sprite SignInImage;
	public Sprite SignOutImage;

    void Awake ()
    {
        // All three events go to one handler. The handler re-reads the login state, so it does not
        // matter which event fired.
        PublishingService.Instance.OnGameServicesLoginSucceeded += UpdateGpgsButtonState;
        PublishingService.Instance.OnGameServicesLoginFailed += UpdateGpgsButtonState;
        PublishingService.Instance.OnGameServicesLogout += UpdateGpgsButtonState;
    }

    // Raises the destroy event.
    void OnDestroy ()
    {
        PublishingService.Instance.OnGameServicesLoginSucceeded -= UpdateGpgsButtonState;
        PublishingService.Instance.OnGameServicesLoginFailed -= UpdateGpgsButtonState;
        PublishingService.Instance.OnGameServicesLogout -= UpdateGpgsButtonState;
    }

    void OnEnable()
    {
        // Each time the panel opens, the restore-purchase button is hidden and the sign-in button
        // is shown.
        restorePurchase.SetActive(false);
        GpgsButton.gameObject.SetActive(true);
        UpdateGpgsButtonState();
    }

	public void OnClickGPGSButton()
	{
		if (InternetChecker .Status() == true)
		{
			var client = PublishingService.Instance;
			// The button toggles login state. The sprite is not changed here; it updates when the
			// login or logout event arrives.
			if (client.IsLoggedInGameServices())
			{
				client.LogoutGameServices();
			}
			else
			{
				client.LoginGameServices();
			}
		} 
		else 
		{
			GameManager.Instance.PanelMngr.ShowWarningPanel (WarningTypes.NoInternet);
		}
	}

	public void OnClickMoreAppsButton()
	{
        PublishingService.Instance.ShowAppShelf();
    }

    public void OnClickTOUButton()
    {
        Application.OpenURL("https://publisher.example/terms_of_use_none_multiview.html");
    }

    public void OnClickPPButton()
    {
        Application.OpenURL("https://publisher.example/privacy_policy_none_multiview.html");
    }

    private void UpdateGpgsButtonState()
    {
        GpgsButton.sprite = PublishingService.Instance.IsLoggedInGameServices() ? SignOutImage : SignInImage;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.PanelMngr.IsLastOpenedPopup(gameObject))
        {
            GameManager.Instance.PanelMngr.CloseSettingsPanel();
        }
    }
}
