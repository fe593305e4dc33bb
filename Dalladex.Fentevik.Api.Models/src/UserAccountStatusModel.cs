namespace Dalladex.Fentevik.Api.Models
{
    /// <summary>
    /// What the api knows of an email address before log-in; it tells the app which step comes next.
    /// </summary>
    public class UserAccountStatusModel
    {
        public string Email { get; set; }

        public bool UserExists { get; set; }

        public bool IsActivated { get; set; }

        public bool IsDisabled { get; set; }

        public bool IsRegisteredForAnyEvent { get; set; }

        /// <summary>
        /// True when the email is on the staff of at least one exhibitor (Lead Retrieval app).
        /// </summary>
        public bool IsExhibitorStaff { get; set; }
    }
}
