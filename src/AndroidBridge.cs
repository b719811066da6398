/*
 * Calls Android Java APIs through Unity's JNI wrappers, with no caching between calls. One method
 * shows a native alert dialog on the activity's UI thread. The other builds an ACTION_SEND intent
 * with a subject, text and a PNG attachment, then opens the system share chooser from the current
 * activity.
 */
using System;
using UnityEngine;

public class AndroidBridge
{
	public static void ShowAlertMessage(string title, string message)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		// Android views must be built on the UI thread, so the dialog builder is created inside a
		// Runnable posted to the activity. The captured title and message are read when that
		// Runnable runs.
		currentActivityObject.Call("runOnUiThread", new AndroidJavaRunnable(() =>
		{
			AndroidJavaObject alertDialog = new AndroidJavaObject("android.app.AlertDialog$Builder", currentActivityObject);
			// Each builder setter returns the builder, so the calls chain. Passing null as the
			// listener means OK only closes the dialog.
			alertDialog.Call<AndroidJavaObject>("setTitle", title)
				.Call<AndroidJavaObject>("setMessage", message)
				.Call<AndroidJavaObject>("setPositiveButton", "OK", null)
				.Call<AndroidJavaObject>("create")
				.Call("show");
		}));
	}

	public static void ShowSocialSharing(string shareSubject, string shareText, string screentshotPath)
	{
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), shareSubject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + screentshotPath);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObject.Call<AndroidJavaObject>("setType", "image/png");

		AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");

		// Wrapping the intent in a chooser makes Android always show the app picker, titled with
		// the share subject.
		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, shareSubject);
		unityActivity.Call("startActivity", chooser);
	}
}
