namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
    /// <summary>
    /// Poll states for the moderator: Draft is not yet shown, Posted is currently open.
    /// </summary>
    public enum ModeratorPollStatus
    {
        /// <summary>
        /// Stores the draft type used for polls in draft mode.
        /// </summary>
        Draft,

        /// <summary>
        /// Stores the open submitted which represent poll is currently open.
        /// </summary>
        Posted
    }
}
