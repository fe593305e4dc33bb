namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// How a virtual session link opens in a native app: the app's protocol, to ask whether the
    /// device can open it, and the link rewritten for the app.
    /// </summary>
    public class NativeAppUriDescriptor
    {
        public enum NativeAppType
        {
            Unknown = 0,
            Zoom = 1
        }

        public NativeAppType AppType { get; set; }

        public string OriginalUri { get; set; }

        public string AppProtocol { get; set; }

        public string NativeAppUri { get; set; }
    }
}
