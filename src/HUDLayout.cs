/*
 * Places the HUD header and footer on each enable, choosing fixed Y values by ad state and screen
 * shape; X values keep their scene settings.
 */
using UnityEngine;

public class HUDLayout : MonoBehaviour
{
    public RectTransform header;
    public RectTransform footer;

    private void OnEnable()
    {
        Vector2 headerPosition = header.anchoredPosition;
        Vector2 footerPosition = footer.anchoredPosition;

        if (PublishingService.Instance.AreAdsEnabled())
        {
            // IsIPhoneX is tested before IsLongScreen, so a device that passes both gets the
            // iPhone X values.
            if (CameraSizeControl.IsIPhoneX())
            {
                headerPosition.y = 940f;
                footerPosition.y = 510f;
            }
            else if (CameraSizeControl.IsLongScreen())
            {
                headerPosition.y = 940f;
                footerPosition.y = 510f;
            }
            else
            {
                footerPosition.y = 414f;
            }
        }
        else
        {
            if (CameraSizeControl.IsIPhoneX())
            {
                headerPosition.y = 940f;
                footerPosition.y = 380f;
            }
            else if (CameraSizeControl.IsLongScreen())
            {
                headerPosition.y = 940f;
                footerPosition.y = 380f;
            }
            else
            {
                footerPosition.y = 320f;
            }
        }

        header.anchoredPosition = headerPosition;
        footer.anchoredPosition = footerPosition;
    }
}
