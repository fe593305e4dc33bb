namespace Dalladex.Fentevik.Api.Models.CheckIn.CommandModels
{
    /// <summary>
    /// Unlike CheckOut, UndoCheckIn also deletes current guest information, so callers must choose
    /// deliberately.
    /// </summary>
    public enum CheckInActionType
    {
        /// <summary>
        /// Means to perform a check-in.
        /// </summary>
        CheckIn = 0,

        /// <summary>
        /// Means to perform a check-out.
        /// </summary>
        CheckOut = 1,

        /// <summary>
        /// Means to undo a check-in AND delete all current guest information.
        /// </summary>
        UndoCheckIn = 2
    }
}
