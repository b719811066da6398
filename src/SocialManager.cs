/*
 * Handles the leaderboard, rating and sharing actions. Leaderboard and rate go through
 * PublishingService only when InternetChecker reports a connection; otherwise a no-internet
 * warning panel is shown. Share captures the screen to a PNG in persistent storage and passes its
 * path, with a fixed subject and text, to the native share dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    private const string screenshotFileName = "Up9.png";
    private const string authenticatedKey = "authenticated";
    private const string storeUrl = "https://play.google.com/store/apps/details?id=com.norsano.hex.nine";

    public void ShowLeaderboard()
    {
        if (InternetChecker.Status())
            PublishingService.Instance.ShowLeaderboard();
        else
            GameManager.Instance.PanelMngr.ShowWarningPanel(WarningTypes.NoInternet);
    }

    public void Rate()
    {
        if (InternetChecker.Status())
            PublishingService.Instance.ShowRateUs();
        else
            GameManager.Instance.PanelMngr.ShowWarningPanel(WarningTypes.NoInternet);
    }

    public void Share()
    {
        StartCoroutine(ShareImageAndText());
    }

    private IEnumerator ShareImageAndText()
    {
        string screentshotPath = Path.Combine(Application.persistentDataPath, screenshotFileName);

        // Delete Screenshot if already exist.
        if (File.Exists(screentshotPath))
        {
            File.Delete(screentshotPath);
        }

        // Waits until the frame has finished rendering, so ReadPixels captures the complete image.
        yield return new WaitForEndOfFrame();

        // RGB24 without mipmaps: the PNG has no alpha channel and matches the screen's pixel size,
        // for example 1080 by 1920.
        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();

        File.WriteAllBytes(screentshotPath, screenshot.EncodeToPNG());
        // The texture is only needed for encoding, so it is destroyed once the bytes are on disk
        // to free its memory.
        Destroy(screenshot);


        string shareSubject = "Beat my score! #Up9";
        string shareText = "Beat my score! #Up9 https://play.google.com/store/apps/details?id=com.norsano.hex.nine";

        // The dialog receives the file path, not the pixels, so the PNG stays on disk after this
        // call; the next Share deletes it before writing a new one.
        FMNativeUtils.Instance.OpenShareDialog(shareText, shareSubject, screentshotPath);

    }
}
