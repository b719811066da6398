/*
 * Reports true unless Unity says the network is unreachable.
 */
using UnityEngine;

public class InternetChecker
{
    public static bool Status()
    {
        return !(Application.internetReachability == NetworkReachability.NotReachable);
    }
}
