/*
 * Each time it is enabled, sets the home screen's vertical layout padding from two checks: whether
 * ads are enabled, and whether CameraSizeControl reports an iPhone X. Enabled ads add bottom
 * padding (136, or 200 on iPhone X), and iPhone X adds 64 at the top.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeLayoutGroup : MonoBehaviour
{
    VerticalLayoutGroup vlg;

    void Awake(){
        vlg = GetComponent<VerticalLayoutGroup>();
    }

    void OnEnable()
    {
        if (PublishingService.Instance.AreAdsEnabled())
        {
            if(CameraSizeControl.IsIPhoneX())
            {
                vlg.padding.top = 64;
                vlg.padding.bottom = 200;   
            }
            else
            {
                vlg.padding.top = 0;
                vlg.padding.bottom = 136;
            }
        }
        else
        {
            if(CameraSizeControl.IsIPhoneX())
            {
                vlg.padding.top = 64;
                vlg.padding.bottom = 64;
            }
            else
            {
                vlg.padding.top = 0;
                vlg.padding.bottom = 0;
            }
        }
    }
}
