using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports the game's exceptions to the server: those logged by the engine and those the game hands over.
/// </summary>
public class ExceptionHandlerScript : Singleton<ExceptionHandlerScript>
{
    private HashSet<string> reportedExceptions = new HashSet<string>();

    private void Awake()
    {
        Application.logMessageReceived += LogMessageReceivedHandler;
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= LogMessageReceivedHandler;
    }

    private void LogMessageReceivedHandler(string iCondition, string iStackTrace, LogType iType)
    {
        if (iType != LogType.Exception)
        {
            return;
        }

        // a log callback must not throw into the code that logged (e.g. before the server API is set up)
        try
        {
            ReportException(iCondition, iStackTrace);
        }
        catch (System.Exception)
        {
        }
    }

    public void HandleException(string iMessage, string iStackTrace, LogType iType)
    {
        GHDebug.LogError(iType + ": " + iMessage + "\n" + iStackTrace);

        if (iType == LogType.Exception)
        {
            ReportException(iMessage, iStackTrace);
        }
    }

    /// <summary>
    /// Reports an exception to the server once per message, with the save when the server asks for it.
    /// </summary>
    private void ReportException(string iMessage, string iStackTrace)
    {
        if (reportedExceptions.Contains(iMessage))
        {
            return;
        }
        reportedExceptions.Add(iMessage);

        ServerAPI.ReportCrash(iMessage + "\n" + iStackTrace, null);

        if (ServerVarsModel.sendSaveFileOnCrash && Singleton<SaveModel>.instance.allSaveFiles != null)
        {
            Singleton<SaveModel>.instance.UploadSaveToServer("Crash: " + iMessage);
        }
    }

    /// <summary>
    /// A number that is not a number, infinite or below zero is reported and refused.
    /// </summary>
    public bool ValidateNumber(string iName, double iValue)
    {
        if (double.IsNaN(iValue) || double.IsInfinity(iValue) || iValue < 0)
        {
            HandleException("Invalid number for " + iName + ": " + iValue, System.Environment.StackTrace, LogType.Exception);
            return false;
        }

        return true;
    }
}
