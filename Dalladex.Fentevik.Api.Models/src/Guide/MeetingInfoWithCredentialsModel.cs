/*
 * Bundles the email and password given to the base model with a MeetingModel in MeetingInfo.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class MeetingInfoWithCredentialsModel : GuideCredentialsModel
    {
        /// <summary>
        /// Null until a caller assigns it, because the constructor does not set it.
        /// </summary>
        public MeetingModel MeetingInfo { get; set; }

        public MeetingInfoWithCredentialsModel(string email, string password) : base(email, password)
        {
        }
    }
}
