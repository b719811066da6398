/*
 * When the screen counts as long, makes the canvas scale by width at startup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScalerControl : MonoBehaviour 
{
	void Awake()
	{
		if(CameraSizeControl.IsLongScreen())
		{
			// A value of 0 makes the scaler follow width alone, ignoring height.
			GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
		}
	}	
}
