using System.Collections.Generic;
using UnityEngine;

public class ExceptionHandlerScript : Singleton<ExceptionHandlerScript>
{
    private HashSet<string> reportedExceptions = new HashSet<string>();

    /// <summary>
    /// Logs the exception and reports it to the server once per message, with the save when the server asks for it.
    /// </summary>
    public void HandleException(string iMessage, string iStackTrace, LogType iType)
    {
        GHDebug.LogError(iType + ": " + iMessage + "\n" + iStackTrace);

        if (iType != LogType.Exception || reportedExceptions.Contains(iMessage))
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
