using System.Collections.Generic;
using UnityEngine;

public class ExceptionHandlerScript : Singleton<ExceptionHandlerScript>
{
    private HashSet<string> reportedExceptions = new HashSet<string>();

    /// <summary>
    /// Logs the exception and reports it to the server once per message.
    /// </summary>
    public void HandleException(string iMessage, string iStackTrace, LogType iType)
    {
        GHDebug.LogError(iType + ": " + iMessage + "\n" + iStackTrace);

        if (iType != LogType.Exception || reportedExceptions.Contains(iMessage))
        {
            return;
        }
        reportedExceptions.Add(iMessage);

        string traceback = iMessage + "\n" + iStackTrace;
        if (ServerVarsModel.sendSaveFileOnCrash && Singleton<SaveModel>.instance.allSaveFiles != null)
        {
            traceback += "\n" + Singleton<SaveModel>.instance.GetSaveString(typeof(ISavableGlobal));
        }
        ServerAPI.ReportCrash(traceback, null);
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
