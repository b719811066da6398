/*
 * Decides whether a new daily bonus is due by comparing today's UTC date with the date last stored
 * in PlayerPrefs; both are kept as M/dd/yyyy text.
 */
using System;
using System.Globalization;
using UnityEngine;

public class DailyDate : MonoBehaviour
{
    DateTime GetLastPlayedDate()
    {
        return DateTime.ParseExact(PlayerPrefs.GetString("lastDailyBonusDate"), "M/dd/yyyy", CultureInfo.InvariantCulture);
    }

    int DateRanges()
    {
        //Last saved date and current saved date
        DateTime currentDate = DateTime.ParseExact(DateTime.UtcNow.ToString("M/dd/yyyy", CultureInfo.InvariantCulture), "M/dd/yyyy", CultureInfo.InvariantCulture);

        return (currentDate.Subtract(GetLastPlayedDate()).Days);
    }

    public void SetDate()
    {
        DateTime newDate = DateTime.UtcNow;
        PlayerPrefs.SetString("lastDailyBonusDate", newDate.ToString("M/dd/yyyy", CultureInfo.InvariantCulture));
    }

    public bool CheckRangeOfDates()
    {
        if ((!PlayerPrefs.HasKey("lastDailyBonusDate")) || (DateRanges() > 0))
        {
            SetDate();
            // Random.Range with int bounds excludes the upper bound, so BonusIndex becomes 0 or 1.
            // The date is saved first, so a second check on the same day returns false.
            PlayerPrefs.SetInt("BonusIndex", UnityEngine.Random.Range(0, 2));
            return true;
        }
        else
        {
            return false;
        }
    }
}
