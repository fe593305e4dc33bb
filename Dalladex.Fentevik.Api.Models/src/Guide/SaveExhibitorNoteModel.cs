/*
 * Carries the base credentials plus an event id, exhibitor id and note text, all set after
 * construction.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class SaveExhibitorNoteModel : GuideCredentialsModel
    {
        /// <summary>
        /// Ids default to 0 and Note to null until assigned.
        /// </summary>
        public int EventId { get; set; }
        public int ExhibitorId { get; set; }
        public string Note { get; set; }

        public SaveExhibitorNoteModel(string email, string password) : base(email, password)
        {
        }
    }
}
