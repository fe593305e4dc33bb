/*
 * Records whether someone is not checked in, checked in, or checked out.
 */
namespace Dalladex.Fentevik.Api.Models.CheckIn
{
    public enum CheckInStatuses
    {
        NotCheckedIn = 0,
        CheckedIn = 1,
        CheckedOut = 2
    }
}
