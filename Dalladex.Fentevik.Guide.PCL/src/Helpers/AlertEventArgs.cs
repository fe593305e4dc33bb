using System;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Title and message of an alert that a view model asks its page to show.
    /// </summary>
    public class AlertEventArgs : EventArgs
    {
        public string Title { get; set; }

        public string Message { get; set; }
    }
}
