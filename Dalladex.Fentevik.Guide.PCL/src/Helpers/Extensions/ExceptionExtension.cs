using System;

using Microsoft.AppCenter.Crashes;

namespace Dalladex.Fentevik.Guide.PCL.Helpers.Extensions
{
    /// <summary>
    /// Central sink for exceptions that are caught across the app.
    /// </summary>
    public static class ExceptionExtension
    {
        /// <summary>
        ///     Log exceptions using the install providers
        /// </summary>
        /// <param name="ex"></param>
        public static void LogException(this Exception ex)
        {
            try
            {
                // Any failure while reporting is swallowed, so logging never throws into the catch
                // blocks that call it.
                Crashes.TrackError(ex);
            }
            catch (Exception)
            {
            }
        }
    }
}
