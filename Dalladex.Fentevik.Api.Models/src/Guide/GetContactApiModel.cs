/*
 * Pairs the email and password passed to the base credentials model with a settable ContactEmail
 * string.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class GetContactApiModel : GuideCredentialsModel
    {
        public GetContactApiModel(string email, string password) : base(email, password)
        {
        }

        public string ContactEmail { get; set; }

    }
}
