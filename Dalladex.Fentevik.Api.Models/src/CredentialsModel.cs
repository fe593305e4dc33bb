namespace Dalladex.Fentevik.Api.Models
{
    /// <summary>
    /// Login details sent in the body of every request that needs them.
    /// </summary>
    public class CredentialsModel
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public CredentialsModel(string email, string password)
        {
            Email = email;
            Password = password;
        }
    }
}
