/*
 * Keeps one instance alive across scene loads, exposes the persisted game count and sends the
 * start-up analytics events once per run of the app.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DontDestroyOnloadObject :MonoBehaviour
{
    static DontDestroyOnloadObject Instance;
    const string KeyGameCount = "GameCount";

    static bool isSessionStart = true;
    public static bool isMissionTutorial = false;

    /// <summary>
    /// Stored in PlayerPrefs under GameCount and read on every access; a missing key reads as 0.
    /// </summary>
    public static int GameCount
    {
        get
        {
            return PlayerPrefs.GetInt(KeyGameCount);
        }
        set
        {
            PlayerPrefs.SetInt(KeyGameCount, value);
        }
    }

    void Awake()
    {
        //if it is a scene load, dont recreate this object..
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            // Returning here keeps a duplicate from changing audio settings or logging start-up
            // events again.
            return;
        }
        GetComponent<AudioSource>().ignoreListenerVolume = true;

        // The flag is static, so it survives scene loads and resets only when the app restarts;
        // this limits gameStarted and clientDevice to once per launch.
        if (isSessionStart)
        {
            isSessionStart = false;
            PublishingService.Instance.LogEvent("gameStarted", null);

            Dictionary<string, object> clientDeviceParam = new Dictionary<string, object>();
            clientDeviceParam.Add("operatingSystem","ANDROID");
            clientDeviceParam.Add("operatingSystemVersion", SystemInfo.operatingSystem);

            PublishingService.Instance.LogEvent("clientDevice", clientDeviceParam);
        }
    }
}
