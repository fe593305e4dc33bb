/*
 * Request models for guide operations on contacts, polls, posts and contact-list exports. Every
 * class derives from GuideCredentialsModel and has a single constructor that passes the email and
 * password on to that base. The credentials are therefore supplied when the object is built, while
 * the operation fields are set afterwards through properties.
 */
using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class AddContactApiModel : GuideCredentialsModel
    {
        public AddContactApiModel(string email, string password) : base(email, password)
        {
        }

        /// <summary>
        /// The int is left at 0 when the caller sets only ContactEmail.
        /// </summary>
        public int ContactUserId { get; set; }

        public string ContactEmail { get; set; }
    }

    public class AddPollModel : GuideCredentialsModel
    {
        public int EventId { get; set; }
        public int SessionId { get; set; }
        public QuestionType QuestionType { get; set; }
        public string Question { get; set; }
        public string DefaultAnswer { get; set; }
        /// <summary>
        /// Nothing initializes this list, so it is null until the caller assigns one.
        /// </summary>
        public List<string> AnswerOptions { get; set; }
        /// <summary>
        /// Defaults to false when not set.
        /// </summary>
        public bool IncludeOtherOption { get; set; }

        public AddPollModel(string email, string password) : base(email, password)
        {
        }
    }

    public class AddPostApiModel : GuideCredentialsModel
    {
        public int EventId { get; set; }
        public string PostText { get; set; }
        /// <summary>
        /// Stays null for a text-only post unless image bytes are assigned.
        /// </summary>
        public byte[] PostImageBytes { get; set; }

        public AddPostApiModel(string email, string password) : base(email, password)
        {
        }
    }

    public class DeleteContactApiModel : GuideCredentialsModel
    {
        public DeleteContactApiModel(string email, string password) : base(email, password)
        {
        }

        public int EventId { get; set; }

        public string ContactEmail { get; set; }
    }

    public class DeletePollModel : GuideCredentialsModel
    {
        public int EventId { get; set; }
        public int SessionId { get; set; }
        public int PollId { get; set; }

        public DeletePollModel(string email, string password) : base(email, password)
        {
        }
    }

    public class ExportContactListApiModel : GuideCredentialsModel
    {
        public ExportContactListApiModel(string email, string password) : base(email, password)
        {
        }

        public int EventId { get; set; }

        /// <summary>
        /// This address is separate from the credential email given to the constructor.
        /// </summary>
        public string SendToEmailAddress { get; set; }

        public ExportFileType FileType { get; set; }
    }
}
