namespace Dalladex.Fentevik.Api.Models.Guide
{
    /// <summary>
    /// Login details of the Guide api; base of every guide request model, also posted alone.
    /// </summary>
    public class GuideCredentialsModel : CredentialsModel
    {
        public GuideCredentialsModel(string email, string password) : base(email, password)
        {
        }
    }
}
