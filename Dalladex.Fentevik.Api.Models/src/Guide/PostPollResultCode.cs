/*
 * Reports the outcome of posting a poll: success, a general error or denied access.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public enum PostPollResultCode
    {
        Success = 0,
        GeneralError = 1,
        AccessDenied = 2,
    }
}
