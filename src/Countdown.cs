/*
 * Shows the time left on the starter offer as days, hours and minutes, but only once GameCount is
 * above zero. The first time the end time is needed, it is set two days after this component was
 * created and kept in PlayerPrefs in the invariant culture's format, so later sessions parse the
 * stored value whatever the device's region.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

public class Countdown : MonoBehaviour
{
    public Text timer;

    DateTime startTime = DateTime.UtcNow;
    DateTime endTime = DateTime.UtcNow;

    void Update()
    {
        if (DontDestroyOnloadObject.GameCount>0)
        {
            Counter();
        }
    }

    //CountDown Text
    void Counter()
    {
        TimeSpan span = TimeRemaining();
        int days = span.Days;
        int hrs = span.Hours;
        int min = span.Minutes;
        // A span of 1 day 5 hours 7 minutes shows as 1d 05h 07m; seconds are dropped.
        string time = string.Format("{0}d {1:00}h {2:00}m", days, hrs, min);
        timer.text = time;
    }

    TimeSpan TimeRemaining()
    {
        if (DontDestroyOnloadObject.GameCount > 0)
        {
            if (PlayerPrefs.HasKey("starterPackEndTime"))
            {
                endTime = DateTime.Parse(PlayerPrefs.GetString("starterPackEndTime"), CultureInfo.InvariantCulture);
            }
            else
            {
                endTime = startTime.AddDays(2);
                PlayerPrefs.SetString("starterPackEndTime", endTime.ToString(CultureInfo.InvariantCulture));
            }
        }
        // With GameCount at zero, endTime keeps its creation-time value, so the result is at or
        // just below zero.
        return endTime - DateTime.UtcNow;
    }

    public bool CheckZeroTime()
    {
        //If Time less than or equal to zero then return true
        int result = TimeRemaining().CompareTo(TimeSpan.Zero);
        // Zero or negative counts as expired; calling this can also create the stored end time.
        if (result <= 0)
            return true;
        else
            return false;
    }
}
