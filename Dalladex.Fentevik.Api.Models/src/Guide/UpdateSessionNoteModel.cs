/*
 * Carries the base credentials, a session note id, event and session ids, and note text.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class UpdateSessionNoteModel : GuideCredentialsModel
    {
        /// <summary>
        /// Unlike SaveSessionNoteModel, this model also carries the note's own id.
        /// </summary>
        public int SessionNoteId { get; set; }
        public int EventId { get; set; }
        public int SessionId { get; set; }
        public string Note { get; set; }

        public UpdateSessionNoteModel(string email, string password) : base(email, password)
        {
        }
    }
}
