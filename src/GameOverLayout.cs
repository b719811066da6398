/*
 * Places the bottom button row each time the object is enabled, choosing one of four fixed Y
 * positions by whether ads are on and whether the device is an iPhone X.
 */
using UnityEngine;

public class GameOverLayout : MonoBehaviour
{
    public RectTransform bottomButtons;

    private void OnEnable()
    {
        // Only Y is replaced; X keeps its scene value.
        Vector2 newPosition = bottomButtons.anchoredPosition;

        if (PublishingService.Instance.AreAdsEnabled())
        {
            if (CameraSizeControl.IsIPhoneX())
            {
                newPosition.y = 380f;
            }
            else
            {
                newPosition.y = 300f;
            }
        }
        else
        {
            if (CameraSizeControl.IsIPhoneX())
            {
                newPosition.y = 360f;
            }
            else
            {
                newPosition.y = 240f;
            }
        }

        bottomButtons.anchoredPosition = newPosition;
    }
}
