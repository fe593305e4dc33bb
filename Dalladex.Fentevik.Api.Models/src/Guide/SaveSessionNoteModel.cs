/*
 * Carries the base credentials plus an event id, session id and note text, all set after
 * construction.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class SaveSessionNoteModel : GuideCredentialsModel
    {
        /// <summary>
        /// Ids default to 0 and Note to null until assigned.
        /// </summary>
        public int EventId { get; set; }
        public int SessionId { get; set; }
        public string Note { get; set; }

        public SaveSessionNoteModel(string email, string password) : base(email, password)
        {
        }
    }
}
