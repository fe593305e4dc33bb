/*
 * Adds no members to the base credentials model; the constructor only forwards email and password.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class GetContactListApiModel : GuideCredentialsModel
    {
        public GetContactListApiModel(string email, string password) : base(email, password)
        {
        }
    }
}
