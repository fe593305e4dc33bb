// Stand-in for Microsoft.AppCenter: nothing is sent anywhere, so starting it does nothing.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
