using System;
using Microsoft.AppCenter.Crashes;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions
{
    /// <summary>
    /// Central sink for exceptions that are caught across the app.
    /// </summary>
    public static class ExceptionExtension
    {
        public static void LogException(this Exception ex)
        {
            try
            {
                // Reporting never throws into the catch blocks that call it.
                Crashes.TrackError(ex);
            }
            catch (Exception)
            {
            }
        }
    }
}
