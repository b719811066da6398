/*
 * Keeps a saved "SessionCounter" flag. CheckSessionStarted returns true, and sets the flag to 1,
 * only when the flag is missing or 0. SessionDestroy resets it to 0 so the next check starts a
 * session again.
 */
using UnityEngine;

public class SessionCalculator : MonoBehaviour
{

    private int GetSession()
    {
        return PlayerPrefs.GetInt("SessionCounter", 0);
    }

    public void SetSession()
    {
        PlayerPrefs.SetInt("SessionCounter", 1);
    }

    public void SessionDestroy()
    {
        PlayerPrefs.SetInt("SessionCounter", 0);
    }

    public bool CheckSessionStarted()
    {
        if (!PlayerPrefs.HasKey("SessionCounter") || GetSession() == 0)
        {
            SetSession();
            return true;
        }
        return false;
    }

}
