/*
 * Tracks a user's response to a meeting: invited, accepted or declined.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public enum MeetingUserStatuses
    {
        Invited = 0,
        Accepted = 1,
        Declined = 2,
    }
}
