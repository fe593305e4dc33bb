/*
 * Inherits every member of AddPollModel, adds PollId, and passes the credentials to its
 * constructor.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class UpdatePollModel : AddPollModel
    {
        public int PollId { get; set; }

        public UpdatePollModel(string email, string password) : base(email, password)
        {
        }
    }
}
