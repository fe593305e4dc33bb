/*
 * Carries the base credentials, a speaker note id, event and speaker ids, and note text.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class UpdateSpeakerNoteModel : GuideCredentialsModel
    {
        /// <summary>
        /// Unlike SaveSpeakerNoteModel, this model also carries the note's own id.
        /// </summary>
        public int SpeakerNoteId { get; set; }
        public int EventId { get; set; }
        public int SpeakerId { get; set; }
        public string Note { get; set; }

        public UpdateSpeakerNoteModel(string email, string password) : base(email, password)
        {
        }
    }
}
