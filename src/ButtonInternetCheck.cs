/*
 * Enables the attached Button only while InternetChecker.Status() is true.
 */
using UnityEngine;
using UnityEngine.UI;


public class ButtonInternetCheck : MonoBehaviour
{
	private void OnEnable()
	{
		Check();
	}

	/// <summary>
	/// Runs on both pause and resume, so connectivity is rechecked when the app returns.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		Check();
	}

	private void Check()
	{
		GetComponent<Button>().interactable = InternetChecker.Status();
	}
}
