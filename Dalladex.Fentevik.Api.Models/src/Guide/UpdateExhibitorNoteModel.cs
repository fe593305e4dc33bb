/*
 * Carries the base credentials, an exhibitor note id, event and exhibitor ids, and note text.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class UpdateExhibitorNoteModel : GuideCredentialsModel
    {
        /// <summary>
        /// Unlike SaveExhibitorNoteModel, this model also carries the note's own id.
        /// </summary>
        public int ExhibitorNoteId { get; set; }
        public int EventId { get; set; }
        public int ExhibitorId { get; set; }
        public string Note { get; set; }

        public UpdateExhibitorNoteModel(string email, string password) : base(email, password)
        {
        }
    }
}
