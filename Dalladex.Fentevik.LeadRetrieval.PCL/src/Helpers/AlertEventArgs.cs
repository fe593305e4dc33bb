using System;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Helpers
{
    /// <summary>
    /// An alert a view model asks its page to show.
    /// </summary>
    public class AlertEventArgs : EventArgs
    {
        public string Title { get; set; }

        public string Message { get; set; }
    }
}
