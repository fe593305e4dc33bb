// Stand-in for Microsoft.AppCenter.Analytics: only named as a service to start.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}
