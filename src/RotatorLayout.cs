/*
 * When the object is enabled, sets its world y to a height chosen by whether ads are enabled and
 * by screen shape. The iPhone X check comes before the long-screen check. x and z keep their
 * current values.
 */
using UnityEngine;

public class RotatorLayout : MonoBehaviour {

    void OnEnable ()
    {
        Vector3 pos = transform.position;
        if (PublishingService.Instance.AreAdsEnabled()) {
      
			if (CameraSizeControl.IsIPhoneX()) 
			{
				pos.y = -1.8f;
			} 
			else if (CameraSizeControl.IsLongScreen()) 
			{
				pos.y = -2f;
			} 
			else 
			{
				pos.y = -1.59f;
			}
        } else {
			if (CameraSizeControl.IsIPhoneX()) 
			{
				pos.y = -1.9f;
			} 
			else if (CameraSizeControl.IsLongScreen()) 
			{
				pos.y = -1.8f;
			} 
			else 
			{
				pos.y = -1.59f;
			}
        }
        transform.position = pos;
    }
}
