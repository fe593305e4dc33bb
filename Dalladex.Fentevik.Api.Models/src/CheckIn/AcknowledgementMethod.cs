namespace Dalladex.Fentevik.Api.Models.CheckIn
{
    /// <summary>
    /// Various ways the person being checked in can acknowledge the notices within the kiosk.
    /// </summary>
    public enum AcknowledgementMethod
    {
        /// <summary>
        /// None means the kiosk asks for no acknowledgement of its notices.
        /// </summary>
        None = 0,
        Checkbox = 1,
        Signature = 2
    }
}
