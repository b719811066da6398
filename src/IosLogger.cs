/*
 * Subscribes LogToiOS to Unity's log event, and each RegisterLogger call adds one more
 * subscription.
 */
using UnityEngine;

public class IosLogger
{
    public static void RegisterLogger()
    {
        Application.logMessageReceived += LogToiOS;
    }

    public static void LogToiOS(string logString, string stackTrace, LogType type)
    {
    }
}
