/*
 * Shows a warning panel for a lost connection or a successful restore. It closes through its
 * button or the Escape key, which Unity also reports for the Android back button.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarningPanel : MonoBehaviour
{
    public Text warningText;

    public GameObject unhappyIcon;

    WarningTypes warningType;

    public void Setup(WarningTypes warningType)
    {
        this.warningType = warningType;
        switch (warningType)
        {
            case WarningTypes.NoInternet:
                unhappyIcon.SetActive(true);
                warningText.text = "No Internet\nConnection";
                break;
            case WarningTypes.RestoredSuccess:
                unhappyIcon.SetActive(false);
                warningText.text = "Restored\nSuccessfully";
                break;
        }
    }

    /// <summary>
    /// A successful restore restarts the game; any other type just closes the panel.
    /// </summary>
    public void OnClickCloseButton()
    {
        if (warningType == WarningTypes.RestoredSuccess)
        {
            GameManager.Instance.Restart();
        }
        else
        {
            GameManager.Instance.PanelMngr.CloseWarningPanel();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickCloseButton();
        }
    }
}
