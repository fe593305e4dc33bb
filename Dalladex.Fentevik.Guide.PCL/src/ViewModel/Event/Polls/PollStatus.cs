namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
    /// <summary>
    /// Enumeration defines the poll status.
    /// </summary>
    public enum PollStatus
    {
        /// <summary>
        /// Stores the open type used for polls in draft mode.
        /// </summary>
        Open,

        /// <summary>
        /// Stores the submitted type used for polls which already received votes.
        /// </summary>
        Submitted
    }
}
