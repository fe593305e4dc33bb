// Stand-in for the Fentevik web API: its data. An in-memory store, seeded at start from seed.json
// beside the program. Commands lock the store while they run (ApiServer does that).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Newtonsoft.Json;

namespace FentevikApi
{
    public class Account
    {
        public int UserId { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool IsActivated { get; set; }
        public bool IsDisabled { get; set; }
        public string ActivationToken { get; set; }
        public string ResetToken { get; set; }
    }

    public class Event
    {
        public int EventId { get; set; }
        public string EventName { get; set; }
        public DateTime StartUtc { get; set; }
        public DateTime EndUtc { get; set; }
        public bool IsLeadsAppEnabled { get; set; }
        public bool IsSearchByNameEnabled { get; set; }
    }

    public class Exhibitor
    {
        public int ExhibitorId { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
        public List<string> StaffEmails { get; set; } = new List<string>();
    }

    public class Registration
    {
        public int RegistrationId { get; set; }
        public int EventId { get; set; }
        public string RegistrationCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        /// <summary>Answers of the registration form, label to value, as the exhibitor sees them.</summary>
        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();

        /// <summary>Lists are grouped by the first letter of the first name.</summary>
        public string GroupLabel => string.IsNullOrEmpty(FirstName) ? "#" : FirstName.Substring(0, 1).ToUpperInvariant();
    }

    public class Lead
    {
        public int LeadId { get; set; }
        public int EventId { get; set; }
        public int ExhibitorId { get; set; }
        public int RegistrationId { get; set; }
        public string CapturedBy { get; set; }
        public DateTime CapturedOnUtc { get; set; }
        public int Rating { get; set; }
        public string Notes { get; set; } = "";
    }

    /// <summary>A failed command: the envelope carries this code and message.</summary>
    public class ApiError : Exception
    {
        public ResultCodes Code { get; }

        public ApiError(ResultCodes code, string message) : base(message)
        {
            Code = code;
        }
    }

    public class Store
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Event> Events { get; set; } = new List<Event>();
        public List<Exhibitor> Exhibitors { get; set; } = new List<Exhibitor>();
        public List<Registration> Registrations { get; set; } = new List<Registration>();
        public List<Lead> Leads { get; set; } = new List<Lead>();

        public static string SeedFile => Path.Combine(AppContext.BaseDirectory, "seed.json");

        public static Store Load(string path = null)
        {
            return JsonConvert.DeserializeObject<Store>(File.ReadAllText(path ?? SeedFile));
        }

        public static bool SameEmail(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        public Account FindAccount(string email) => Accounts.FirstOrDefault(a => SameEmail(a.Email, email));

        /// <summary>
        /// The account whose email and password these are, else ApiError: unknown email, wrong
        /// password, disabled, not activated (in that order).
        /// </summary>
        public Account Authenticate(CredentialsModel credentials)
        {
            if (string.IsNullOrEmpty(credentials?.Email))
                throw new ApiError(ResultCodes.InvalidCredentials, "Email and password are required.");
            var account = FindAccount(credentials.Email);
            if (account == null)
                throw new ApiError(ResultCodes.UserDoesNotExist, "No account exists for this email address.");
            if (account.Password != credentials.Password)
                throw new ApiError(ResultCodes.InvalidCredentials, "The password is incorrect.");
            if (account.IsDisabled)
                throw new ApiError(ResultCodes.AccountDisabled, "This account is disabled.");
            if (!account.IsActivated)
                throw new ApiError(ResultCodes.AccountNotActivated, "This account has not been activated yet.");
            return account;
        }

        public bool IsStaff(Exhibitor exhibitor, Account account) => exhibitor.StaffEmails.Any(e => SameEmail(e, account.Email));

        /// <summary>The exhibitor of that event on whose staff the account is, else ApiError AccessDenied.</summary>
        public Exhibitor StaffExhibitor(Account account, int eventId, int exhibitorId)
        {
            var exhibitor = Exhibitors.FirstOrDefault(x => x.ExhibitorId == exhibitorId && x.EventId == eventId);
            if (exhibitor == null || !IsStaff(exhibitor, account))
                throw new ApiError(ResultCodes.AccessDenied, "You have no access to this exhibitor's leads.");
            return exhibitor;
        }

        public Event FindEvent(int eventId) => Events.FirstOrDefault(e => e.EventId == eventId);

        public int NextId<T>(IEnumerable<T> items, Func<T, int> id) => items.Select(id).DefaultIfEmpty(0).Max() + 1;
    }
}
