// Stand-in for Microsoft.AppCenter.Crashes: a tracked error is written to standard error.
using System;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.Error.WriteLine("[crashes] " + exception);
        }
    }
}
