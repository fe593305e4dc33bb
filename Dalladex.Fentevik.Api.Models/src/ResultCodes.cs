namespace Dalladex.Fentevik.Api.Models
{
    /// <summary>
    /// Enumeration of known result/error codes. The number of each code
    /// matches the value returned from the api when it is performed.
    /// </summary>
    public enum ResultCodes
    {
        /// <summary>
        /// Values are exchanged as numbers with the api, so existing members must keep their
        /// numbers and new ones take unused values.
        /// </summary>
        Success = 0,
        ConnectionError = 1,
        InvalidParameter = 2,
        InvalidCredentials = 3,
        AccountNotActivated = 4,
        AccountDisabled = 5,
        AccessDenied = 6,
        DatabaseError = 7,
        NotRegistered = 8,
        InvalidCode = 9,
        GeneralError = 10,
        UserDoesNotExist = 11,
        ActionNotSupported = 12,
        ActionAlreadyCompleted = 13,
        ActionNotSupportedForCurrentPlan = 14,
    }
}
