/*
 * Extends the credentials model with event and registration ids, a ToAddress string and an
 * ExportFileType choice, all settable after construction.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class SendExportedEventNotesEmailCredentials : GuideCredentialsModel
    {

        public int EventId { get; set; }
        public int RegistrationId { get; set; }
        public string ToAddress { get; set; }
        /// <summary>
        /// Holds the enum's zero value when no caller assigns it.
        /// </summary>
        public ExportFileType FileType { get; set; }

        public SendExportedEventNotesEmailCredentials(string email, string password) : base(email, password)
        {
        }
    }
}
