using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    /// <summary>
    /// Creates an inactive account; the api then mails the activation link.
    /// </summary>
    public class RegisterNewUserApiModel : GuideCredentialsModel
    {
        public RegisterNewUserApiModel(string email, string password) : base(email, password)
        {
        }
    }

    /// <summary>
    /// The signed-in user's registration for the selected event, as shown on the profile.
    /// </summary>
    public class AttendeeModel
    {
        public int RegistrationId { get; set; }
        public int? UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Organization { get; set; }
        public string Title { get; set; }
        public string PhotoUri { get; set; }
        public bool ShareProfile { get; set; }
        public List<int> RegisteredSessionIds { get; set; }
    }

    public class UpdateAttendeeModel : GuideCredentialsModel
    {
        public AttendeeModel Attendee { get; set; }

        public UpdateAttendeeModel(string email, string password, AttendeeModel attendee) : base(email, password)
        {
            Attendee = attendee;
        }
    }

    public class ProfileImageModel : GuideCredentialsModel
    {
        public byte[] ImageBytes { get; set; }

        public ProfileImageModel(string email, string password, byte[] imageBytes) : base(email, password)
        {
            ImageBytes = imageBytes;
        }
    }

    public class EventAttendeeListItemModel
    {
        public int RegistrationId { get; set; }
        public int? UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Organization { get; set; }
        public string Title { get; set; }
        public string PhotoUri { get; set; }
        public bool ShareProfile { get; set; }
        public bool RegistrationTypeIncludedInAttendeeList { get; set; }
    }

    /// <summary>
    /// The user's own registration: Tickets maps each registration option group title to the
    /// titles of the options held in it.
    /// </summary>
    public class MyTicketModel
    {
        public int RegistrationId { get; set; }
        public string RegistrationCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public Dictionary<string, List<string>> Tickets { get; set; }
    }
}
