using UnityEngine;


public class IosLogger
{
    static Application.LogCallback logCallback;

	public IosLogger()
    {
    }

	public static void RegisterLogger()
    {
        #if !UNITY_EDITOR
        Application.logMessageReceived += LogToiOS;
        #endif
    }

    public static void LogToiOS(string logString, string stackTrace, LogType type)
    {
    }
}
