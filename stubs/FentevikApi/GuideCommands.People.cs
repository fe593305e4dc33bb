// Stand-in for the Fentevik web API: the Guide's people: speakers, exhibitors (with documents) and
// sponsors with the user's favourites and ratings; the attendee list and the user's own profile;
// the user's private notes on sessions, speakers and exhibitors, and their export by mail.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;

namespace FentevikApi
{
    public static partial class GuideCommands
    {
        #region Speakers, exhibitors, sponsors

        private static EventSpeakerSummaryModel SpeakerSummary(ApiRequest r, Account caller, Speaker sp) => new EventSpeakerSummaryModel
        {
            EventSpeakerId = sp.EventSpeakerId,
            EventId = sp.EventId,
            Name = sp.Name,
            Title = sp.Title,
            Organization = sp.Organization,
            PhotoUri = Url(r, sp.PhotoUri),
            Rating = RatingOf(r, caller, SpeakerKind, sp.EventSpeakerId),
            IsFavorite = IsFavorite(r, caller, SpeakerKind, sp.EventSpeakerId),
            IsVisible = sp.IsVisible
        };

        private static Speaker FindSpeaker(ApiRequest r, Event e, int speakerId) =>
            r.Store.Speakers.FirstOrDefault(s => s.EventSpeakerId == speakerId && (e == null || s.EventId == e.EventId))
            ?? throw new ApiError(ResultCodes.InvalidParameter, "This speaker does not exist.");

        private static object GetEventSpeakerList(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            return r.Store.Speakers.Where(s => s.EventId == e.EventId).OrderBy(s => s.Name).Select(s => SpeakerSummary(r, caller, s)).ToList();
        }

        private static object GetEventSpeakerDetail(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            var sp = FindSpeaker(r, e, r.Int("eventSpeakerId"));
            var detail = Copy<EventSpeakerDetailModel>(sp);
            detail.PhotoUri = Url(r, sp.PhotoUri);
            detail.SessionList = r.Store.Sessions.Where(s => s.SpeakerIds.Contains(sp.EventSpeakerId)).OrderBy(s => s.StartDate)
                .Select(s => SessionSummary(r, caller, s)).ToList();
            detail.Rating = RatingOf(r, caller, SpeakerKind, sp.EventSpeakerId);
            detail.IsFavorite = IsFavorite(r, caller, SpeakerKind, sp.EventSpeakerId);
            return detail;
        }

        private static object UpdateFavoriteSpeaker(ApiRequest r)
        {
            var caller = r.Caller();
            var sp = FindSpeaker(r, null, r.Int("SpeakerId"));
            GuideEvent(r, caller, sp.EventId);
            return SetFavorite(r, caller, SpeakerKind, sp.EventSpeakerId);
        }

        private static object SaveSpeakerRating(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var sp = FindSpeaker(r, e, r.Int("speakerId"));
            return SetRating(r, caller, SpeakerKind, sp.EventSpeakerId, e.Guide.AllowAttendeesToRateSpeakers);
        }

        private static IEnumerable<Exhibitor> GuideExhibitors(ApiRequest r, Event e) =>
            r.Store.Exhibitors.Where(x => x.EventId == e.EventId && x.Profile != null);

        private static Exhibitor FindExhibitor(ApiRequest r, Event e, int exhibitorId) =>
            r.Store.Exhibitors.FirstOrDefault(x => x.ExhibitorId == exhibitorId && x.Profile != null && (e == null || x.EventId == e.EventId))
            ?? throw new ApiError(ResultCodes.InvalidParameter, "This exhibitor does not exist.");

        private static object GetEventExhibitorList(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            return GuideExhibitors(r, e).OrderBy(x => x.Name).Select(x => new EventExhibitorSummaryModel
            {
                ExhibitorId = x.ExhibitorId,
                EventId = x.EventId,
                ExhibitorName = x.Name,
                Description = x.Profile.Description,
                LogoUri = Url(r, x.Profile.LogoUri),
                BoothNumber = x.Profile.BoothNumber,
                IsVisible = x.Profile.IsVisible,
                IsFavorite = IsFavorite(r, caller, ExhibitorKind, x.ExhibitorId),
                Rating = RatingOf(r, caller, ExhibitorKind, x.ExhibitorId)
            }).ToList();
        }

        private static object GetEventExhibitorDetail(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            var x = FindExhibitor(r, e, r.Int("eventExhibitorId"));
            var detail = Copy<EventExhibitorDetailModel>(x.Profile);
            detail.ExhibitorId = x.ExhibitorId;
            detail.ExhibitorName = x.Name;
            detail.LogoUri = Url(r, detail.LogoUri);
            detail.ExhibitorDocuments ??= new List<DocumentModel>();
            // The app withholds a document whose flag it gets; registrants get the flag cleared.
            var registered = r.Store.RegistrationOf(e.EventId, caller) != null;
            detail.ExhibitorDocuments.ForEach(d => { d.DocumentUri = Url(r, d.DocumentUri); d.NotAvailableToUnregistered &= !registered; });
            detail.Rating = RatingOf(r, caller, ExhibitorKind, x.ExhibitorId);
            detail.IsFavorite = IsFavorite(r, caller, ExhibitorKind, x.ExhibitorId);
            return detail;
        }

        private static object UpdateFavoriteExhibitor(ApiRequest r)
        {
            var caller = r.Caller();
            var x = FindExhibitor(r, null, r.Int("ExhibitorId"));
            GuideEvent(r, caller, x.EventId);
            return SetFavorite(r, caller, ExhibitorKind, x.ExhibitorId);
        }

        private static object SaveExhibitorRating(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            var x = FindExhibitor(r, e, r.Int("exhibitorId"));
            return SetRating(r, caller, ExhibitorKind, x.ExhibitorId, e.Guide.AllowAttendeesToRateExhibitors);
        }

        private static EventSponsorSummaryModel SponsorSummary(ApiRequest r, Sponsor sp) => new EventSponsorSummaryModel
        {
            SponsorId = sp.SponsorId, EventId = sp.EventId, Name = sp.Name, LogoUri = Url(r, sp.LogoUri), ShortDescription = sp.Description
        };

        private static object GetEventSponsorList(ApiRequest r)
        {
            var e = GuideEvent(r, OptionalCaller(r));
            return r.Store.Sponsors.Where(s => s.EventId == e.EventId).Select(s => SponsorSummary(r, s)).ToList();
        }

        private static object GetEventSponsorDetail(ApiRequest r)
        {
            var e = GuideEvent(r, OptionalCaller(r));
            var sp = r.Store.Sponsors.FirstOrDefault(s => s.SponsorId == r.Int("eventSponsorId") && s.EventId == e.EventId)
                     ?? throw new ApiError(ResultCodes.InvalidParameter, "This sponsor does not exist.");
            var detail = Copy<EventSponsorDetailModel>(sp);
            detail.LogoUri = Url(r, detail.LogoUri);
            return detail;
        }

        #endregion

        #region Attendees and profile

        /// <summary>Everyone registered (the app filters); a hidden profile shows only the name.</summary>
        private static object GetEventAttendeeList(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            return r.Store.Registrations.Where(x => x.EventId == e.EventId).OrderBy(x => x.LastName).ThenBy(x => x.FirstName).Select(x =>
            {
                var shown = x.ShareProfile || (caller != null && Store.SameEmail(x.Email, caller.Email));
                return new EventAttendeeListItemModel
                {
                    RegistrationId = x.RegistrationId,
                    UserId = r.Store.FindAccount(x.Email)?.UserId,
                    FirstName = x.FirstName,
                    LastName = x.LastName,
                    Email = x.Email,
                    Organization = shown ? x.Organization : null,
                    Title = shown ? x.Title : null,
                    PhotoUri = shown ? Url(r, x.PhotoUri) : null,
                    ShareProfile = x.ShareProfile,
                    RegistrationTypeIncludedInAttendeeList = !r.Store.RegistrationOptions.Any(o => o.HideFromAttendeeList && x.OptionIds.Contains(o.OptionId))
                };
            }).ToList();
        }

        /// <summary>The registration of that email at the event; Data null: not registered.</summary>
        private static object GetAttendee(ApiRequest r)
        {
            var caller = OptionalCaller(r);
            var e = GuideEvent(r, caller);
            var reg = r.Store.Registrations.FirstOrDefault(x => x.EventId == e.EventId && Store.SameEmail(x.Email, r.Text("email")));
            if (reg == null) return null;
            if (!reg.ShareProfile && !(caller != null && Store.SameEmail(reg.Email, caller.Email)))
                throw new ApiError(ResultCodes.AccessDenied, "This attendee does not share their profile.");
            return new AttendeeModel
            {
                RegistrationId = reg.RegistrationId,
                UserId = r.Store.FindAccount(reg.Email)?.UserId,
                FirstName = reg.FirstName,
                LastName = reg.LastName,
                Email = reg.Email,
                Organization = reg.Organization,
                Title = reg.Title,
                PhotoUri = Url(r, reg.PhotoUri),
                ShareProfile = reg.ShareProfile,
                RegisteredSessionIds = r.Store.Sessions.Where(s => s.EventId == e.EventId && CanAttend(s, reg)).Select(s => s.EventSessionId).ToList()
            };
        }

        /// <summary>The caller changes their own registration's profile.</summary>
        private static object UpdateAttendee(ApiRequest r)
        {
            var model = r.BodyAs<UpdateAttendeeModel>();
            var caller = r.Store.Authenticate(model);
            var attendee = model.Attendee ?? throw new ApiError(ResultCodes.InvalidParameter, "The profile is missing.");
            var reg = r.Store.Registrations.FirstOrDefault(x => x.RegistrationId == attendee.RegistrationId);
            if (reg == null || !Store.SameEmail(reg.Email, caller.Email))
                throw new ApiError(ResultCodes.AccessDenied, "You can only change your own profile.");
            GuideEvent(r, caller, reg.EventId);
            if (string.IsNullOrWhiteSpace(attendee.FirstName) || string.IsNullOrWhiteSpace(attendee.LastName))
                throw new ApiError(ResultCodes.InvalidParameter, "First and last name are required.");
            reg.FirstName = attendee.FirstName.Trim();
            reg.LastName = attendee.LastName.Trim();
            reg.Organization = attendee.Organization?.Trim();
            reg.Title = attendee.Title?.Trim();
            reg.ShareProfile = attendee.ShareProfile;
            return true;
        }

        /// <summary>
        /// Stores the photo for all the caller's registrations and answers its address; no image
        /// removes the photo (Data null).
        /// </summary>
        private static object UpdateProfileImage(ApiRequest r)
        {
            var model = r.BodyAs<ProfileImageModel>();
            var caller = r.Store.Authenticate(model);
            string path = null;
            if (model.ImageBytes != null && model.ImageBytes.Length > 0)
            {
                var isPng = model.ImageBytes.Length > 4 && model.ImageBytes[1] == 'P' && model.ImageBytes[2] == 'N' && model.ImageBytes[3] == 'G';
                var name = $"profile-{caller.UserId}-{Guid.NewGuid().ToString("N").Substring(0, 8)}.{(isPng ? "png" : "jpg")}";
                r.Store.Files[name] = model.ImageBytes;
                path = "files/" + name;
            }
            foreach (var reg in r.Store.Registrations.Where(x => Store.SameEmail(x.Email, caller.Email)))
                reg.PhotoUri = path;
            return Url(r, path);
        }

        #endregion

        #region Notes

        /// <summary>What a note is about: the session's title, the speaker's or exhibitor's name; null if none at the event.</summary>
        private static string TargetName(ApiRequest r, string kind, int eventId, int id)
        {
            switch (kind)
            {
                case SessionKind: return r.Store.Sessions.FirstOrDefault(s => s.EventSessionId == id && s.EventId == eventId)?.Title;
                case SpeakerKind: return r.Store.Speakers.FirstOrDefault(s => s.EventSpeakerId == id && s.EventId == eventId)?.Name;
                default: return r.Store.Exhibitors.FirstOrDefault(x => x.ExhibitorId == id && x.EventId == eventId && x.Profile != null)?.Name;
            }
        }

        private static SessionNote SessionNoteOf(ApiRequest r, Note n) => new SessionNote
        {
            SessionNoteId = n.NoteId, SessionId = n.TargetId, SessionName = TargetName(r, n.Kind, n.EventId, n.TargetId), Notes = n.Text, AddedOn = n.AddedOn
        };

        private static SpeakerNote SpeakerNoteOf(ApiRequest r, Note n) => new SpeakerNote
        {
            SpeakerNoteId = n.NoteId, SpeakerId = n.TargetId, SpeakerName = TargetName(r, n.Kind, n.EventId, n.TargetId), Notes = n.Text, AddedOn = n.AddedOn
        };

        private static ExhibitorNote ExhibitorNoteOf(ApiRequest r, Note n) => new ExhibitorNote
        {
            ExhibitorNoteId = n.NoteId, ExhibitorId = n.TargetId, ExhibitorName = TargetName(r, n.Kind, n.EventId, n.TargetId), Notes = n.Text, AddedOn = n.AddedOn
        };

        private static IEnumerable<Note> NotesOf(ApiRequest r, Account caller, Event e, string kind) =>
            r.Store.Notes.Where(n => n.UserId == caller.UserId && n.EventId == e.EventId && (kind == null || n.Kind == kind));

        private static object GetNotesSummary(ApiRequest r)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            return new NotesSummaryModel
            {
                SessionNotesCount = NotesOf(r, caller, e, SessionKind).Count(),
                SpeakerNotesCount = NotesOf(r, caller, e, SpeakerKind).Count(),
                ExhibitorNotesCount = NotesOf(r, caller, e, ExhibitorKind).Count()
            };
        }

        /// <summary>The caller's notes on one target (id 0: on all), newest first. Data null: not registered.</summary>
        private static object NoteList<T>(ApiRequest r, string kind, string key, Func<ApiRequest, Note, T> toModel)
        {
            var caller = r.Caller();
            var e = GuideEvent(r, caller);
            if (r.Store.RegistrationOf(e.EventId, caller) == null) return null;
            var targetId = r.Int(key);
            return NotesOf(r, caller, e, kind).Where(n => targetId == 0 || n.TargetId == targetId)
                .OrderByDescending(n => n.AddedOn).Select(n => toModel(r, n)).ToList();
        }

        private static Note FindNote(ApiRequest r, Account caller, Event e, string kind, int noteId) =>
            NotesOf(r, caller, e, kind).FirstOrDefault(n => n.NoteId == noteId)
            ?? throw new ApiError(ResultCodes.InvalidParameter, "This note does not exist.");

        private static object OneNote<T>(ApiRequest r, string kind, string key, Func<ApiRequest, Note, T> toModel)
        {
            var caller = r.Caller();
            return toModel(r, FindNote(r, caller, GuideEvent(r, caller), kind, r.Int(key)));
        }

        /// <summary>Adds (noteId null) or changes one of the caller's notes; registrants only, never empty.</summary>
        private static object WriteNote(ApiRequest r, GuideCredentialsModel credentials, int eventId, string kind, int targetId, string text, int? noteId)
        {
            var caller = r.Store.Authenticate(credentials);
            var e = GuideEvent(r, caller, eventId);
            if (r.Store.RegistrationOf(e.EventId, caller) == null)
                throw new ApiError(ResultCodes.NotRegistered, "Only registered attendees can keep notes at this event.");
            text = text?.Trim();
            if (string.IsNullOrEmpty(text))
                throw new ApiError(ResultCodes.InvalidParameter, "The note is empty.");
            if (text.Length > 2000)
                throw new ApiError(ResultCodes.InvalidParameter, "A note can be at most 2000 characters long.");
            if (TargetName(r, kind, e.EventId, targetId) == null)
                throw new ApiError(ResultCodes.InvalidParameter, $"This {kind.ToLowerInvariant()} does not exist.");
            var note = noteId == null ? null : FindNote(r, caller, e, kind, noteId.Value);
            if (note == null)
            {
                note = new Note { NoteId = r.Store.NextId(r.Store.Notes, n => n.NoteId), Kind = kind, EventId = e.EventId, UserId = caller.UserId, AddedOn = DateTime.UtcNow };
                r.Store.Notes.Add(note);
            }
            note.TargetId = targetId;
            note.Text = text;
            return true;
        }

        private static object SaveSessionNote(ApiRequest r)
        {
            var m = r.BodyAs<SaveSessionNoteModel>();
            return WriteNote(r, m, m?.EventId ?? 0, SessionKind, m?.SessionId ?? 0, m?.Note, null);
        }

        private static object SaveSpeakerNote(ApiRequest r)
        {
            var m = r.BodyAs<SaveSpeakerNoteModel>();
            return WriteNote(r, m, m?.EventId ?? 0, SpeakerKind, m?.SpeakerId ?? 0, m?.Note, null);
        }

        private static object SaveExhibitorNote(ApiRequest r)
        {
            var m = r.BodyAs<SaveExhibitorNoteModel>();
            return WriteNote(r, m, m?.EventId ?? 0, ExhibitorKind, m?.ExhibitorId ?? 0, m?.Note, null);
        }

        private static object UpdateSessionNote(ApiRequest r)
        {
            var m = r.BodyAs<UpdateSessionNoteModel>();
            return WriteNote(r, m, m?.EventId ?? 0, SessionKind, m?.SessionId ?? 0, m?.Note, m?.SessionNoteId ?? 0);
        }

        private static object UpdateSpeakerNote(ApiRequest r)
        {
            var m = r.BodyAs<UpdateSpeakerNoteModel>();
            return WriteNote(r, m, m?.EventId ?? 0, SpeakerKind, m?.SpeakerId ?? 0, m?.Note, m?.SpeakerNoteId ?? 0);
        }

        private static object UpdateExhibitorNote(ApiRequest r)
        {
            var m = r.BodyAs<UpdateExhibitorNoteModel>();
            return WriteNote(r, m, m?.EventId ?? 0, ExhibitorKind, m?.ExhibitorId ?? 0, m?.Note, m?.ExhibitorNoteId ?? 0);
        }

        private static object DeleteNote(ApiRequest r, string kind, string key)
        {
            var caller = r.Caller();
            r.Store.Notes.Remove(FindNote(r, caller, GuideEvent(r, caller), kind, r.Int(key)));
            return true;
        }

        /// <summary>Mails all the caller's notes of the event to ToAddress, as notes.csv or notes.xlsx.</summary>
        private static object SendExportedEventNotesEmail(ApiRequest r)
        {
            var model = r.BodyAs<SendExportedEventNotesEmailCredentials>();
            var caller = r.Store.Authenticate(model);
            var e = GuideEvent(r, caller, model.EventId);
            var reg = Registered(r, e, caller);
            if (model.RegistrationId != reg.RegistrationId)
                throw new ApiError(ResultCodes.AccessDenied, "These are not your notes.");
            var to = model.ToAddress?.Trim();
            if (string.IsNullOrEmpty(to) || !to.Contains("@"))
                throw new ApiError(ResultCodes.InvalidParameter, "A valid email address is required.");
            var notes = NotesOf(r, caller, e, null).OrderBy(n => n.Kind).ThenBy(n => n.AddedOn).ToList();
            var table = new List<List<string>> { new List<string> { "Type", "About", "Note", "Added on (UTC)" } };
            table.AddRange(notes.Select(n => new List<string> { n.Kind, TargetName(r, n.Kind, n.EventId, n.TargetId), n.Text, n.AddedOn.ToString("yyyy-MM-dd HH:mm") }));
            var attachment = model.FileType == ExportFileType.Excel
                ? ("notes.xlsx", LeadCommands.Xlsx(table, "Notes"))
                : ("notes.csv", Encoding.UTF8.GetBytes(LeadCommands.Csv(table)));
            r.Outbox.SendMail(to, $"Your notes from {e.EventName}",
                $"Attached are the {notes.Count} notes that {FullName(reg)} took at {e.EventName}.", attachment);
            return true;
        }

        #endregion
    }
}
