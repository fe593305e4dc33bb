namespace Dalladex.Fentevik.Api.Models.Guide
{
    /// <summary>
    /// Only Yes permits asking; QuestionLimitReached depends on plan limits, while NotAvailable
    /// never changes for the session.
    /// </summary>
    public enum CanAttendeeAskQuestionResultCode
    {
        /// <summary>
        /// Sentinel value that means the user can always ask questions (e.g. in "unlimited" plans).
        /// </summary>
        Yes = 0,

        /// <summary>
        /// Sentinel value that means they can't ask anymore because of plan limits.
        /// </summary>
        QuestionLimitReached = 1,

        /// <summary>
        /// Sentinel value that means they can never ask because the session isn't one where they can.
        /// </summary>
        NotAvailable = 2,

        /// <summary>
        /// Set by the app, never by the api: the answer could not be had (e.g. the request failed).
        /// </summary>
        UnknownError = 3
    }
}
