/*
 * Request models for lead retrieval: a text search for events, a lead lookup by event, exhibitor
 * and registration, and a lead update carrying a rating and notes. Each class derives from
 * CredentialsModel and forwards the email and password from its single constructor.
 */
namespace Dalladex.Fentevik.Api.Models.LeadRetrieval
{

    public class EventSearchModel : CredentialsModel
    {
        public string SearchString { get; set; }

        public EventSearchModel(string email, string password) : base(email, password)
        {
        }
    }

    public class LeadSearchModel : CredentialsModel
    {
        public int EventId { get; set; }

        public int ExhibitorId { get; set; }

        public int RegistrationId { get; set; }

        public LeadSearchModel(string email, string password) : base(email, password)
        {
        }
    }

    public class UpdateLeadModel : CredentialsModel
    {
        public int EventId { get; set; }

        public int ExhibitorId { get; set; }

        public int LeadId { get; set; }

        /// <summary>
        /// This model applies no range check to the rating.
        /// </summary>
        public int Rating { get; set; }

        public string Notes { get; set; }

        public UpdateLeadModel(string email, string password) : base(email, password)
        {
        }
    }
}
