/*
 * Adjusts the main camera once in Awake. It zooms out and raises the view on tall screens, then
 * zooms in slightly when ads are off.
 */
using UnityEngine;
//can change size fo camera up down to control posion of Greed in differece of resolution of screen
public class CameraSizeControl : MonoBehaviour
{
    void Awake()
    {
        if (IsLongScreen())
        {
            Camera.main.orthographicSize = 6;
            var pos = Camera.main.transform.position;
            pos.y = 1.8f;
            Camera.main.transform.position = pos;
        }
        // This is applied on top of the long-screen change. A long screen without ads ends at size
        // 5.6 and y 2.0.
        if(!PublishingService.Instance.AreAdsEnabled()){
            Camera.main.orthographicSize -= 0.4f;
            var pos = Camera.main.transform.position;
            pos.y += 0.2f;
            Camera.main.transform.position = pos;
        }
    }
    public static bool IsLongScreen(){
        // 2436/1125 ≈ 2.17 counts as long, while 1920/1080 ≈ 1.78 does not. The float cast avoids
        // integer division.
        var rate = (float)Screen.height / Screen.width;
        return rate > 1.8f;
    }
    public static bool IsIPhoneX()
    {
        return Screen.width == 1125 && Screen.height == 2436;
    }
}
