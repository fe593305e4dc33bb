namespace Dalladex.Fentevik.Guide.PCL.Resources
{
    /// <summary>
    /// Names of the icons that the pages show through SvgCachedImageTinted.
    /// </summary>
    public static class Images
    {
        public static readonly string CheckCircle = "check_circle.svg";
        public static readonly string Close = "close.svg";
        public static readonly string Ticket = "ticket.svg";
    }
}
