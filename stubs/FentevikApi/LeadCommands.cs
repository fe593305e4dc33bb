// Stand-in for the Fentevik web API: the Lead Retrieval commands (leadretrieval/v1/), as the Lead
// Retrieval app's ApiClient sends them. Exhibitor staff (accounts whose email an exhibitor lists)
// capture the registrants of an event as leads by their badge (registration) code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace FentevikApi
{
    public static class LeadCommands
    {
        public static CommandTable Table()
        {
            return new CommandTable
            {
                { "GetUserAccountStatus", null, GetUserAccountStatus },
                { "LogIn", false, LogIn },
                { "Register", false, Register },
                { "SendActivationEmail", false, SendActivationEmail },
                { "SendResetPasswordEmail", false, SendResetPasswordEmail },
                { "GetEventList", null, GetEventList },
                { "GetEventSummary", null, GetEventSummary },
                { "GetRegistrantList", null, GetRegistrantList },
                { "GetLeadList", null, GetLeadList },
                { "GetLeadDetails", null, GetLeadDetails },
                { "CaptureLead", null, CaptureLead },
                { "UpdateLead", false, UpdateLead },
                { "DeleteLead", false, DeleteLead },
                { "SendLeadListEmail", false, SendLeadListEmail },
            };
        }

        #region Account

        private static string RequiredEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                throw new ApiError(ResultCodes.InvalidParameter, "An email address is required.");
            return email.Trim();
        }

        private static Account ExistingAccount(ApiRequest r)
        {
            return r.Store.FindAccount(RequiredEmail(r.Text("email")))
                   ?? throw new ApiError(ResultCodes.UserDoesNotExist, "No account exists for this email address.");
        }

        internal static object GetUserAccountStatus(ApiRequest r)
        {
            var email = RequiredEmail(r.Text("email"));
            var account = r.Store.FindAccount(email);
            return new UserAccountStatusModel
            {
                Email = email,
                UserExists = account != null,
                IsActivated = account?.IsActivated ?? false,
                IsDisabled = account?.IsDisabled ?? false,
                IsRegisteredForAnyEvent = r.Store.Registrations.Any(x => Store.SameEmail(x.Email, email)),
                IsExhibitorStaff = r.Store.Exhibitors.Any(x => x.StaffEmails.Any(e => Store.SameEmail(e, email)))
            };
        }

        private static object LogIn(ApiRequest r)
        {
            r.Caller();
            return true;
        }

        private static object Register(ApiRequest r)
        {
            // The app sends the new account's credentials in the body, not the URL.
            var credentials = r.BodyAs<CredentialsModel>();
            var email = RequiredEmail(credentials?.Email);
            var password = credentials.Password;
            if (string.IsNullOrEmpty(password))
                throw new ApiError(ResultCodes.InvalidParameter, "A password is required.");
            if (r.Store.FindAccount(email) != null)
                throw new ApiError(ResultCodes.ActionAlreadyCompleted, "An account already exists for this email address.");
            var account = new Account
            {
                UserId = r.Store.NextId(r.Store.Accounts, a => a.UserId),
                Email = email,
                Password = password
            };
            r.Store.Accounts.Add(account);
            MailActivation(r, account);
            return true;
        }

        internal static object SendActivationEmail(ApiRequest r)
        {
            var account = ExistingAccount(r);
            if (account.IsActivated)
                throw new ApiError(ResultCodes.ActionAlreadyCompleted, "This account is already activated.");
            MailActivation(r, account);
            return true;
        }

        internal static void MailActivation(ApiRequest r, Account account)
        {
            account.ActivationToken ??= Guid.NewGuid().ToString("N");
            r.Outbox.SendMail(account.Email, "Activate your Fentevik account",
                $"Open this link to activate your account:\n{r.BaseUrl}account/activate?token={account.ActivationToken}");
        }

        internal static object SendResetPasswordEmail(ApiRequest r)
        {
            var account = ExistingAccount(r);
            account.ResetToken = Guid.NewGuid().ToString("N");
            r.Outbox.SendMail(account.Email, "Reset your Fentevik password",
                $"Open this link to get a new password:\n{r.BaseUrl}account/resetpassword?token={account.ResetToken}");
            return true;
        }

        #endregion

        #region Events

        private static EventSummaryModel Summary(Event e, Exhibitor x)
        {
            var now = DateTime.UtcNow;
            return new EventSummaryModel
            {
                EventId = e.EventId,
                EventName = e.EventName,
                ExhibitorId = x.ExhibitorId,
                ExhibitorName = x.Name,
                EventStartDateInUtc = e.StartUtc,
                EventEndDateInUtc = e.EndUtc,
                Status = now < e.StartUtc ? EventSummaryModel.EventStatus.Upcoming
                    : now <= e.EndUtc ? EventSummaryModel.EventStatus.InProgress
                    : EventSummaryModel.EventStatus.Past,
                IsLeadsAppEnabled = e.IsLeadsAppEnabled,
                IsSearchByNameEnabled = e.IsSearchByNameEnabled
            };
        }

        /// <summary>One row per event and exhibitor whose staff the caller is on.</summary>
        private static IEnumerable<EventSummaryModel> StaffRows(Store store, Account caller)
        {
            return from x in store.Exhibitors
                where store.IsStaff(x, caller)
                let e = store.FindEvent(x.EventId)
                where e != null
                orderby e.StartUtc
                select Summary(e, x);
        }

        private static object GetEventList(ApiRequest r)
        {
            return StaffRows(r.Store, r.Caller()).ToList();
        }

        /// <summary>The client sends no exhibitorId: the caller's first exhibitor at that event.</summary>
        private static object GetEventSummary(ApiRequest r)
        {
            var caller = r.Caller();
            var eventId = r.Int("eventId");
            return StaffRows(r.Store, caller).FirstOrDefault(s => s.EventId == eventId)
                   ?? throw new ApiError(ResultCodes.AccessDenied, "You have no exhibitor access to this event.");
        }

        #endregion

        #region Registrants and leads

        private static Exhibitor CallerExhibitor(ApiRequest r) =>
            r.Store.StaffExhibitor(r.Caller(), r.Int("eventId"), r.Int("exhibitorId"));

        private static Lead FindLead(Store store, Exhibitor x, int registrationId) =>
            store.Leads.FirstOrDefault(l => l.ExhibitorId == x.ExhibitorId && l.EventId == x.EventId && l.RegistrationId == registrationId);

        private static LeadDetailsModel Details(Lead lead, Registration reg)
        {
            var fields = new Dictionary<string, string> { ["Email"] = reg.Email };
            foreach (var field in reg.Fields) fields[field.Key] = field.Value;
            return new LeadDetailsModel
            {
                LeadId = lead.LeadId,
                RegistrationId = reg.RegistrationId,
                FirstName = reg.FirstName,
                LastName = reg.LastName,
                Rating = lead.Rating,
                Notes = lead.Notes ?? "",
                RegistrationFields = fields
            };
        }

        private static object GetRegistrantList(ApiRequest r)
        {
            var x = CallerExhibitor(r);
            return r.Store.Registrations.Where(reg => reg.EventId == x.EventId)
                .Select(reg => new RegistrationListModel
                {
                    RegistrationId = reg.RegistrationId,
                    RegistrationCode = reg.RegistrationCode,
                    FirstName = reg.FirstName,
                    LastName = reg.LastName,
                    Email = reg.Email,
                    GroupLabel = reg.GroupLabel,
                    IsLeadCaptured = FindLead(r.Store, x, reg.RegistrationId) != null
                }).ToList();
        }

        private static IEnumerable<(Lead Lead, Registration Reg)> LeadsOf(Store store, Exhibitor x)
        {
            return from l in store.Leads
                where l.ExhibitorId == x.ExhibitorId && l.EventId == x.EventId
                join reg in store.Registrations on l.RegistrationId equals reg.RegistrationId
                orderby l.CapturedOnUtc
                select (l, reg);
        }

        private static object GetLeadList(ApiRequest r)
        {
            return LeadsOf(r.Store, CallerExhibitor(r)).Select(p => new LeadDetailsSummaryModel
            {
                LeadId = p.Lead.LeadId,
                RegistrationId = p.Reg.RegistrationId,
                FirstName = p.Reg.FirstName,
                LastName = p.Reg.LastName,
                Email = p.Reg.Email,
                GroupLabel = p.Reg.GroupLabel,
                Rating = p.Lead.Rating
            }).ToList();
        }

        private static Registration FindRegistration(Store store, int eventId, int registrationId, string code)
        {
            return store.Registrations.FirstOrDefault(reg => reg.EventId == eventId &&
                (registrationId > 0 ? reg.RegistrationId == registrationId
                    : !string.IsNullOrEmpty(code) && string.Equals(reg.RegistrationCode, code.Trim(), StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>By registrationId, or by registrationCode when the id is 0. Data null: no such lead.</summary>
        private static object GetLeadDetails(ApiRequest r)
        {
            var x = CallerExhibitor(r);
            int.TryParse(r.Text("registrationId"), out var registrationId);
            var reg = FindRegistration(r.Store, x.EventId, registrationId, r.Text("registrationCode"));
            var lead = reg == null ? null : FindLead(r.Store, x, reg.RegistrationId);
            return lead == null ? null : Details(lead, reg);
        }

        /// <summary>Captures the registrant with that badge code (once). Data null: no such code.</summary>
        private static object CaptureLead(ApiRequest r)
        {
            var caller = r.Caller();
            var x = r.Store.StaffExhibitor(caller, r.Int("eventId"), r.Int("exhibitorId"));
            var reg = FindRegistration(r.Store, x.EventId, 0, r.Text("registrationCode"));
            if (reg == null) return null;
            var lead = FindLead(r.Store, x, reg.RegistrationId);
            if (lead == null)
            {
                lead = new Lead
                {
                    LeadId = r.Store.NextId(r.Store.Leads, l => l.LeadId),
                    EventId = x.EventId,
                    ExhibitorId = x.ExhibitorId,
                    RegistrationId = reg.RegistrationId,
                    CapturedBy = caller.Email,
                    CapturedOnUtc = DateTime.UtcNow
                };
                r.Store.Leads.Add(lead);
            }
            return Details(lead, reg);
        }

        private static object UpdateLead(ApiRequest r)
        {
            var model = r.BodyAs<UpdateLeadModel>();
            var x = r.Store.StaffExhibitor(r.Store.Authenticate(model), model.EventId, model.ExhibitorId);
            var lead = r.Store.Leads.FirstOrDefault(l => l.LeadId == model.LeadId && l.ExhibitorId == x.ExhibitorId && l.EventId == x.EventId)
                       ?? throw new ApiError(ResultCodes.InvalidParameter, "This lead does not exist.");
            if (model.Rating < 0 || model.Rating > 5)
                throw new ApiError(ResultCodes.InvalidParameter, "The rating must be from 0 to 5.");
            lead.Rating = model.Rating;
            lead.Notes = model.Notes ?? "";
            return true;
        }

        /// <summary>Deletes the exhibitor's lead of that registration.</summary>
        private static object DeleteLead(ApiRequest r)
        {
            var model = r.BodyAs<LeadSearchModel>();
            var x = r.Store.StaffExhibitor(r.Store.Authenticate(model), model.EventId, model.ExhibitorId);
            var lead = FindLead(r.Store, x, model.RegistrationId)
                       ?? throw new ApiError(ResultCodes.InvalidParameter, "This lead does not exist.");
            r.Store.Leads.Remove(lead);
            return true;
        }

        #endregion

        #region Export

        /// <summary>Mails the exhibitor's leads to the given address as leads.csv or leads.xlsx.</summary>
        private static object SendLeadListEmail(ApiRequest r)
        {
            var x = CallerExhibitor(r);
            var email = RequiredEmail(r.Text("email"));
            var fileType = r.Enum<EmailFileType>("fileType");
            var rows = LeadTable(r.Store, x);
            var attachment = fileType == EmailFileType.Excel
                ? ("leads.xlsx", Xlsx(rows))
                : ("leads.csv", Encoding.UTF8.GetBytes(Csv(rows)));
            var eventName = r.Store.FindEvent(x.EventId)?.EventName;
            r.Outbox.SendMail(email, $"Leads of {x.Name} at {eventName}",
                $"Attached are the {rows.Count - 1} leads that {x.Name} captured at {eventName}.", attachment);
            return true;
        }

        /// <summary>A header row, then one row per lead: name, email, rating, notes, capture time, registration fields.</summary>
        private static List<List<string>> LeadTable(Store store, Exhibitor x)
        {
            var leads = LeadsOf(store, x).ToList();
            var fieldNames = leads.SelectMany(p => p.Reg.Fields.Keys).Distinct().ToList();
            var table = new List<List<string>>
            {
                new List<string> { "First name", "Last name", "Email", "Rating", "Notes", "Captured on (UTC)" }.Concat(fieldNames).ToList()
            };
            foreach (var (lead, reg) in leads)
            {
                table.Add(new List<string>
                    {
                        reg.FirstName, reg.LastName, reg.Email, lead.Rating.ToString(), lead.Notes,
                        lead.CapturedOnUtc.ToString("yyyy-MM-dd HH:mm")
                    }
                    .Concat(fieldNames.Select(f => reg.Fields.TryGetValue(f, out var v) ? v : "")).ToList());
            }
            return table;
        }

        internal static string Csv(List<List<string>> table)
        {
            string Cell(string s) => s != null && s.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
            return string.Join("\r\n", table.Select(row => string.Join(",", row.Select(Cell)))) + "\r\n";
        }

        internal static byte[] Xlsx(List<List<string>> table, string sheetName = "Leads")
        {
            using var stream = new MemoryStream();
            using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var sheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var data = new SheetData();
                foreach (var row in table)
                    data.AppendChild(new Row(row.Select(v => new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(v ?? "")) })));
                sheetPart.Worksheet = new Worksheet(data);
                workbookPart.Workbook.AppendChild(new Sheets(new Sheet { Id = workbookPart.GetIdOfPart(sheetPart), SheetId = 1, Name = sheetName }));
            }
            return stream.ToArray();
        }

        #endregion
    }
}
