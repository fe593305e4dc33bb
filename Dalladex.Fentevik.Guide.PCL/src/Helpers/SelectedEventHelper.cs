/*
 * Holds one shared copy of the state for the event now open in the guide: its info from the API,
 * the signed-in attendee's profile, unread counts, and cached lists of sessions, tags, surveys,
 * speakers, exhibitors, sponsors, attendees and photos. Load calls UnloadEvent first and then
 * fetches the event info. Each list property returns null until that info is present. On first
 * read it fetches its list through GuideApiClient and keeps it until a Reload method or another
 * load sets it back to null. Every fetch clears LastFetchResultCode and then writes its outcome
 * there, so the code shows whichever fetch ran last, even one started by a getter. Failures are
 * logged and returned as false or null, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Exhibitors;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Speakers;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sponsors;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Surveys;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Reached through Instance, which is created by a Lazy. The Lazy default creates the instance
    /// only once, even across threads, but the fields below have no locking of their own.
    /// </summary>
    public class SelectedEventHelper
    {
        #region Private Fields

        /// <summary>
        /// Threshold for EventEndedLongAgo. An event counts as long over only when more than this
        /// many days have passed since it ended, so exactly 7.0 days gives false. The field is
        /// static and not readonly, so one assignment changes it for every caller.
        /// </summary>
        private static int EventEndedLongAgoDurationInDays = 7;

        // ReSharper disable once InconsistentNaming
        private static readonly Lazy<SelectedEventHelper> _instance = new Lazy<SelectedEventHelper>(() => new SelectedEventHelper());
        // ReSharper disable once InconsistentNaming
        public static SelectedEventHelper Instance => _instance.Value;

        /// <summary>
        /// Backing field for EventInfo. IsLoaded tests whether it is non-null, so it gates every
        /// lazy getter below.
        /// </summary>
        private EventInfoModel _eventInfo;

        /// <summary>
        /// In each list field, null means "not fetched yet": the getter fetches when it finds null,
        /// so setting a field to null is how a reload is requested. An empty list means the fetch
        /// ran and found no items, and it is not fetched again.
        /// </summary>
        private List<SurveySummaryViewModel> _surveyList;
        private List<SessionListItemViewModel> _sessionList;
        /// <summary>
        /// The sessions the user may open, meaning those that need no ticket or whose ticket the
        /// user holds. It is filled only when the event sells session tickets; otherwise it is left
        /// as an empty list.
        /// </summary>
        private List<SessionListItemViewModel> _allowedSessionList;
        private List<SessionTagViewModel> _sessionTags;
        private List<EventSpeakerSummaryViewModel> _speakerList;
        private List<EventExhibitorSummaryViewModel> _exhibitorList;
        private List<EventSponsorSummaryViewModel> _sponsorList;
        private List<AttendeeListItemViewModel> _attendeeList;
        private List<EventPhotoModel> _eventPhotos;
        private AttendeeModel _userProfile;

        #endregion

        #region Public Static Fields

        /// <summary>
        /// A plain static field, so any assignment changes this image name for every caller.
        /// </summary>
        public static string DefaultProfileImage = "user_placeholder.png";

        #endregion

        #region Public Properties

        /// <summary>
        /// Public field copied into SessionListFilterFavoriteType each time the sessions API call
        /// succeeds. A change here takes effect on the next session load, not immediately.
        /// </summary>
        public Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions.FavoriteTypes DefaultSessionListFilterFavoriteType;

        /// <summary>
        /// Cleared by both Load and UnloadEvent, so it is false again after any event switch.
        /// </summary>
        public bool HasWelcomeImageBeenShown { get; set; }

        /// <summary>
        /// Copied from EventInfo only when the guide app is enabled for the event; otherwise it
        /// keeps the false set by UnloadEvent.
        /// </summary>
        public bool IsModeratorForEvent { get; private set; }

        public EventInfoModel EventInfo
        {
            get => _eventInfo;
            // Writing the event also saves its id in settings as LastEventId, or 0 when cleared.
            // Since Load unloads first, a failed Load leaves 0 stored.
            private set
            {
                _eventInfo = value;
                SettingsHelper.Instance.LastEventId = _eventInfo?.EventId ?? 0;
            }
        }

        /// <summary>
        /// Surveys sorted by close date, fetched on first read once an event is loaded.
        /// </summary>
        public List<SurveySummaryViewModel> SurveyList
        {
            get
            {
                if (!IsLoaded()) return null;

                // A failed fetch leaves the field null, so the next read tries the network again.
                // An empty result is cached as an empty list.
                if (_surveyList == null)
                    LoadSurveyListForEvent();

                return _surveyList;
            }
            set => _surveyList = value;
        }

        /// <summary>
        /// Reading this while it is null runs the whole session load. That load also resets the
        /// session filters and clears SessionTags and AllowedSessionList.
        /// </summary>
        public List<SessionListItemViewModel> SessionList
        {
            get
            {
                if (!IsLoaded()) return null;

                if (_sessionList == null) LoadSessionListForEvent();

                return _sessionList;
            }
            set
            {
                _sessionList = value;
            }
        }

        /// <summary>
        /// True when any fetched session names at least one ticket. It picks the branch
        /// LoadSessionListForEvent takes. A load that returns zero sessions leaves it unchanged;
        /// UnloadEvent sets it to false.
        /// </summary>
        public bool EventHasTicketsForSessions { get; private set; }

        public List<SessionListItemViewModel> AllowedSessionList
        {
            get
            {
                if (!IsLoaded()) return null;

                // Null here triggers the full session load, not just this list. For an event
                // without session tickets, that load leaves this as an empty list.
                if (_allowedSessionList == null) LoadSessionListForEvent();

                return _allowedSessionList;
            }
            set => _allowedSessionList = value;
        }

        /// <summary>
        /// Current filters for the session list view. LoadSessionListForEvent resets them to All,
        /// the default favorite type and no tag once the sessions API call succeeds. UnloadEvent
        /// clears only the tag.
        /// </summary>
        public SessionTypes SessionListFilterSessionType
        {
            get;
            set;
        }

        public FavoriteTypes SessionListFilterFavoriteType
        {
            get;
            set;
        }

        public string SessionListFilterTag
        {
            get;
            set;
        }

        /// <summary>
        /// Distinct tags across SessionList. They are built from that list, not fetched, so reading
        /// this may first trigger a session load.
        /// </summary>
        public List<SessionTagViewModel> SessionTags
        {
            get
            {
                if (!IsLoaded()) return null;

                if (_sessionTags == null) LoadSessionTagsList();

                return _sessionTags;
            }
            set => _sessionTags = value;
        }

        public List<EventSpeakerSummaryViewModel> SpeakerList
        {
            get
            {
                if (!IsLoaded()) return null;
                if (_speakerList == null) LoadSpeakerListForEvent();
                return _speakerList;
            }
            set => _speakerList = value;
        }

        public List<EventExhibitorSummaryViewModel> ExhibitorList
        {
            get
            {
                if (!IsLoaded()) return null;

                if (_exhibitorList == null) LoadExhibitorListForEvent();

                return _exhibitorList;
            }
            set => _exhibitorList = value;
        }

        public List<EventSponsorSummaryViewModel> SponsorList
        {
            get
            {
                if (!IsLoaded()) return null;

                if (_sponsorList == null) LoadSponsorListForEvent();

                return _sponsorList;
            }
            set => _sponsorList = value;
        }

        public List<AttendeeListItemViewModel> AttendeeList
        {
            get
            {
                if (!IsLoaded()) return null;

                if (_attendeeList == null)
                    LoadAttendeeListForEvent();

                return _attendeeList;
            }
            set => _attendeeList = value;
        }

        /// <summary>
        /// Each Reload method only nulls its cache; the actual fetch happens on the next read of
        /// the property.
        /// </summary>
        public void ReloadAttendeeList()
        {
            try { AttendeeList = null; } catch (Exception e) { e.LogException(); }
        }

        public void ReloadExhibitorList()
        {
            try { ExhibitorList = null; } catch (Exception e) { e.LogException(); }
        }

        public void ReloadSessionList()
        {
            try { SessionList = null; } catch (Exception e) { e.LogException(); }
        }

        public void ReloadSpeakerList()
        {
            try { SpeakerList = null; } catch (Exception e) { e.LogException(); }
        }

        public void ReloadSponsorList()
        {
            try { SponsorList = null; } catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// Attendees a message can be sent to: those who share their profile, have an email and are
        /// not the current user. For example, with attendee A holding the user's own email, B
        /// another email and C none, only B remains. Emails are compared exactly, including case.
        /// The result is a new list that is never null, and it is empty when no event or attendee
        /// list is available.
        /// </summary>
        public List<AttendeeListItemViewModel> AttendeeListForMessaging
        {
            get
            {
                var attendees = AttendeeList;
                if (attendees == null) return new List<AttendeeListItemViewModel>();
                // With no profile, userEmail is null. Null emails are already excluded, so no
                // attendee is dropped as "self".
                var userEmail = UserProfile?.Email;
                return new List<AttendeeListItemViewModel>(attendees.Where(x => x.ShareProfile && x.Email != null && x.Email != userEmail));
            }
        }

        public List<EventPhotoModel> EventPhotos
        {
            get
            {
                if (!IsLoaded()) return null;

                if (_eventPhotos == null)
                    LoadEventPhotos();

                return _eventPhotos;
            }
            private set => _eventPhotos = value;
        }

        public void ReloadEventPhotos()
        {
            try { EventPhotos = null; } catch (Exception e) { e.LogException(); }
        }

        /// <summary>
        /// These keep the values from the last successful count fetch. They are zeroed when signed
        /// out or on unload.
        /// </summary>
        public int UnreadNotificationsCount { get; private set; }
        public int UnreadMessagesCount { get; private set; }
        public int PendingMeetingsCount { get; private set; }

        /// <summary>
        /// Not fetched lazily: only LoadUserProfile fills the field, during Load. The getter still
        /// returns null whenever no event is loaded, even if the field is set.
        /// </summary>
        public AttendeeModel UserProfile
        {
            get
            {
                if (!IsLoaded()) return null;

                return _userProfile;
            }
            set => _userProfile = value;
        }

        /// <summary>
        /// Outcome of the most recent API call made by any loader. It is null while a fetch is in
        /// progress, and also when LoadUserProfile stops early for a signed-out user. Nested lazy
        /// loads overwrite it, so read it right after the call you care about.
        /// </summary>
        public ResultCodes? LastFetchResultCode { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Switches to the given event: clears all cached state, then fetches the event info.
        /// Returns false, with LastFetchResultCode set, when the fetch fails or throws. Lists are
        /// not fetched here; they load on first read.
        /// </summary>
        public bool Load(int eventId)
        {
            try
            {
                HasWelcomeImageBeenShown = false;

                UnloadEvent();

                LastFetchResultCode = null;
                var result = GuideApiClient.GetEventInfo(eventId);
                if (result?.Data == null || result.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = result?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }

                LastFetchResultCode = result.ResultCode;
                EventInfo = result.Data;

                // When the guide app is off for the event, Load still succeeds and keeps
                // EventInfo. It skips moderator status and the profile, so
                // IsUserRegisteredForEvent reports false.
                if (!result.Data.IsGuideAppEnabled)
                    return true;
                
                IsModeratorForEvent = EventInfo.IsUserModeratorForEvent;

                // Load user profile (if available/registered)
                LoadUserProfile();

                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds SessionList, AllowedSessionList and the filters. Steps in order: clear the
        /// three session caches, fetch, reset the filters, sort, then split the sessions by ticket
        /// rules. Returns false on any failed call, with the code in LastFetchResultCode.
        /// </summary>
        public bool LoadSessionListForEvent()
        {
            try
            {
                #region Reset cached lists and 'Filter Settings'

                // Clearing first means a failure in the fetch below leaves these null, so the next
                // getter read retries.
                SessionList = null;
                AllowedSessionList = null;
                SessionTags = null;

                #endregion

                LastFetchResultCode = null;
                var eventSessionSummaryResult = GuideApiClient.GetEventSessionList();
                if (eventSessionSummaryResult?.Data == null || eventSessionSummaryResult.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = eventSessionSummaryResult?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }
                LastFetchResultCode = eventSessionSummaryResult.ResultCode;

                // The filters are reset only after the API call succeeds, so a failed fetch keeps
                // the user's current filters.
                SessionListFilterSessionType = SessionTypes.All;
                SessionListFilterFavoriteType = DefaultSessionListFilterFavoriteType;
                SessionListFilterTag = null;

                // Zero sessions gives two empty lists, which are cached and not fetched again
                // until a reload.
                if (eventSessionSummaryResult.Data.Count == 0)
                {
                    SessionList = new List<SessionListItemViewModel>();
                    AllowedSessionList = new List<SessionListItemViewModel>();
                    return true;
                }

                // A null conversion counts as failure and leaves both lists null for a retry. The
                // sessions are then sorted by start time, and for equal starts by later end first,
                // so 9:00–12:00 comes before 9:00–10:00. OrderBy is stable, so sessions with
                // identical times keep the converter's order.
                var sessionList = ConvertModelHelper.ConvertApiEventSessionSummaryToViewModels(eventSessionSummaryResult.Data);
                if (sessionList == null)
                {
                    LastFetchResultCode = ResultCodes.GeneralError;
                    return false;
                }

                // Ensure that that the session list is sorted through the first day, by the starting time
                var sessionListSortedByTimeOnly = new List<SessionListItemViewModel>(
                    sessionList.OrderBy(x => x.StartDateInEventTimeZone).ThenByDescending(x => x.EndDateInEventTimeZone));

                #region Prep new internal sessions lists

                // Reset SessionList
                SessionList = new List<SessionListItemViewModel>();

                // Reset AllowedSessionList
                AllowedSessionList = new List<SessionListItemViewModel>();

                #endregion

                // Determine if the event has any session tickets
                EventHasTicketsForSessions = eventSessionSummaryResult.Data.Any(s => s.TicketNamesForSession.Any());

                // If the event does not have tickets for sessions then the session list needs to be filtered based upon whether the session is visible or not (IsVisible) -- which is determined by whether or not the session has been cancelled
                if (!EventHasTicketsForSessions)
                {
                    // If the event doesn't have tickets for sessions then the sessions to show are based upon the visibility of those session.  Note:  Other filters will be applied when showing the session list on the Session List view
                    // Populate the SessionList property with the sessions' IsVisible == true
                    foreach (var session in sessionListSortedByTimeOnly)
                        if (session.IsVisible)
                            SessionList.Add(session);

                    // Without session tickets, only visible sessions go into SessionList, and
                    // AllowedSessionList stays the empty list created above.
                    return true;
                }

                // Stays empty unless the user is registered and the registered-sessions call
                // succeeds. The loop below relies on this to treat an unregistered user as holding
                // no tickets.
                var eventSessionIdsWhereAttendeeHasPurchasedTicket = new List<int>();


                // Determine if the user has registered for the event
                var isUserRegisteredForEvent = IsUserRegisteredForEvent();

                // Registered here means a profile was loaded during Load. If the call below fails,
                // the method returns false after SessionList and AllowedSessionList were already
                // set to empty lists. The getters then do not retry until ReloadSessionList or
                // another load clears them.
                if (isUserRegisteredForEvent)
                {
                    var registeredSessionsResult = GuideApiClient.GetRegisteredSessionsForAttendee();
                    if (registeredSessionsResult?.Data == null || registeredSessionsResult.ResultCode != ResultCodes.Success)
                    {
                        LastFetchResultCode = registeredSessionsResult?.ResultCode ?? ResultCodes.GeneralError;
                        return false;
                    }

                    LastFetchResultCode = registeredSessionsResult.ResultCode;
                    eventSessionIdsWhereAttendeeHasPurchasedTicket = registeredSessionsResult.Data.RegisteredSessionIds;
                }

                // Each session gets one outcome: allowed (added to both lists), shown with a
                // notice flag (SessionList only), or dropped when it needs a ticket and is not
                // visible. For example, a visible ticketed session the registered user has not
                // bought appears in SessionList with ShowAttendeeNotAllowed set, but not in
                // AllowedSessionList.
                foreach (var session in sessionListSortedByTimeOnly)
                {
                    // Reset the two properties
                    session.ShowAttendeeNotAllowed = false;
                    // Both flags are cleared before deciding, so each session ends with at most
                    // one of them set.
                    session.ShowRegistrationRequired = false;

                    // If the session does not require a ticket enable the session to be viewed by the user
                    if (string.IsNullOrEmpty(session.RequiredTicketsList) || eventSessionIdsWhereAttendeeHasPurchasedTicket.Any(sId => sId == session.EventSessionId))
                    {
                        // Allowed sessions still fall through to SessionList.Add below, so they
                        // appear in both lists.
                        AllowedSessionList.Add(session);
                    }
                    else // If the session DOES require a ticket determine if it should be shown anyway
                    {
                        // If the session is 'IsVisible' (which means that the session is ACTIVE and NOT Cancelled) then should be shown
                        if (session.IsVisible)
                        {
                            // Not allowing a user to view a session that requires a ticket is handled in the SessionHelpers.ShowSessionNotAllowedFeedback helper method.  However, this method needs to be called on the 'OnAppearing' event of a view and is not trivial to implement -- so the scenarios of when this message could not be shown, even though it should are handled here as well

                            // If the user is registered but holds no ticket for the session
                            if (isUserRegisteredForEvent)
                            {
                                session.ShowAttendeeNotAllowed = true;
                            }

                            // If the user is not registered -- CHECK that the attendee has a session that allows them access to the session
                            else
                            {
                                // If the session is visible; and their are not diferent IDs in the session range; meaning that the user has NO ACCESS to the session; show the message
                                if (eventSessionIdsWhereAttendeeHasPurchasedTicket.All(x => x != session.EventSessionId))
                                {
                                    // For an unregistered user the id list is still empty, so All
                                    // returns true and this flag is always set on this path.
                                    session.ShowRegistrationRequired = true;
                                }
                            }
                        }
                        else
                        {
                            // Ticketed sessions that are not visible are skipped entirely and
                            // appear in neither list.
                            continue;
                        }
                    }

                    SessionList.Add(session);
                }

                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Builds SessionTags from the tags on SessionList, keeping the first tag seen for each
        /// name, then sorts them by name. Setting SessionTags to an empty list first stops the
        /// getter from re-entering this method. If reading SessionList starts a session load, that
        /// load clears SessionTags again, so a failed session load leaves it null and the next read
        /// retries.
        /// </summary>
        private void LoadSessionTagsList()
        {
            try
            {
                SessionTags = new List<SessionTagViewModel>();

                if (SessionList is null || !SessionList.Any())
                    return;

                var tempSessionTags = new List<SessionTagViewModel>();

                foreach (var session in SessionList)
                {
                    if (session.Tags == null) continue;
                    foreach (var tag in session.Tags)
                    {
                        // Matching is by name only, so tags that share a name produce one entry,
                        // built from the first session's tag.
                        if (!tempSessionTags.Any(m => m.Name == tag.TagName))
                        {
                            tempSessionTags.Add(new SessionTagViewModel(tag));
                        }
                    }
                }

                SessionTags = tempSessionTags.OrderBy(t => t.Name).ToList();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Unlike the other loaders, a success response with null data counts as an empty survey
        /// list, not a failure.
        /// </summary>
        private bool LoadSurveyListForEvent()
        {
            try
            {
                SurveyList = null;

                LastFetchResultCode = null;
                var surveyListResult = GuideApiClient.GetEventSurveyList();
                if (surveyListResult == null || surveyListResult.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = surveyListResult?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }
                LastFetchResultCode = surveyListResult.ResultCode;

                if (surveyListResult.Data == null || surveyListResult.Data.Count == 0)
                {
                    SurveyList = new List<SurveySummaryViewModel>();
                    return true;
                }

                var surveyList = ConvertModelHelper.ConvertApiEventSurveySummaryToViewModels(surveyListResult.Data);
                if (surveyList == null)
                {
                    LastFetchResultCode = ResultCodes.GeneralError;
                    return false;
                }

                // Ascending by close date. OrderBy is stable, so surveys with equal dates keep the
                // converter's order.
                var sortedSurveyList = new List<SurveySummaryViewModel>(surveyList.OrderBy(x => x.CloseDate));
                SurveyList = new List<SurveySummaryViewModel>(sortedSurveyList);

                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Same steps as the other list loaders: clear, fetch, fail on null data or a non-success
        /// code, cache an empty list for zero items, convert, sort by name, cache.
        /// </summary>
        public bool LoadSpeakerListForEvent()
        {
            try
            {
                SpeakerList = null;

                LastFetchResultCode = null;
                var eventSpeakerListResult = GuideApiClient.GetEventSpeakerList();
                if (eventSpeakerListResult?.Data == null || eventSpeakerListResult.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = eventSpeakerListResult?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }
                LastFetchResultCode = eventSpeakerListResult.ResultCode;

                if (eventSpeakerListResult.Data.Count == 0)
                {
                    SpeakerList = new List<EventSpeakerSummaryViewModel>();
                    return true;
                }

                var speakerList = ConvertModelHelper.ConvertApiEventSpeakerListToViewModels(eventSpeakerListResult.Data);
                if (speakerList == null)
                {
                    LastFetchResultCode = ResultCodes.GeneralError;
                    return false;
                }

                var sortedSpeakerList = new List<EventSpeakerSummaryViewModel>(speakerList.OrderBy(x => x.Name));
                SpeakerList = new List<EventSpeakerSummaryViewModel>(sortedSpeakerList);

                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        public bool LoadExhibitorListForEvent()
        {
            try
            {
                ExhibitorList = null;

                LastFetchResultCode = null;
                var eventExhibitorListResult = GuideApiClient.GetEventExhibitorList();
                if (eventExhibitorListResult?.Data == null || eventExhibitorListResult.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = eventExhibitorListResult?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }
                LastFetchResultCode = eventExhibitorListResult.ResultCode;

                if (eventExhibitorListResult.Data.Count == 0)
                {
                    ExhibitorList = new List<EventExhibitorSummaryViewModel>();
                    return true;
                }

                var exhibitorList = ConvertModelHelper.ConvertApiEventExhibitorListToViewModels(eventExhibitorListResult.Data);
                if (exhibitorList == null)
                {
                    LastFetchResultCode = ResultCodes.GeneralError;
                    return false;
                }

                // Sorted by exhibitor name. This loader is public, so a direct call fetches again
                // even when a cached list exists.
                var sortedExhibitorList = new List<EventExhibitorSummaryViewModel>(exhibitorList.OrderBy(x => x.ExhibitorName));
                ExhibitorList = new List<EventExhibitorSummaryViewModel>(sortedExhibitorList);

                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        private bool LoadSponsorListForEvent()
        {
            try
            {
                SponsorList = null;

                LastFetchResultCode = null;
                var eventSponsorListResult = GuideApiClient.GetEventSponsorList();
                if (eventSponsorListResult?.Data == null || eventSponsorListResult.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = eventSponsorListResult?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }
                LastFetchResultCode = eventSponsorListResult.ResultCode;

                if (eventSponsorListResult.Data.Count == 0)
                {
                    SponsorList = new List<EventSponsorSummaryViewModel>();
                    return true;
                }

                var sponsorList = ConvertModelHelper.ConvertApiEventSponsorListToViewModels(eventSponsorListResult.Data);
                if (sponsorList == null)
                {
                    LastFetchResultCode = ResultCodes.GeneralError;
                    return false;
                }

                var sortedSponsorList = new List<EventSponsorSummaryViewModel>(sponsorList.OrderBy(x => x.Name));
                SponsorList = new List<EventSponsorSummaryViewModel>(sortedSponsorList);

                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Sorted by first name only, so attendees who share a first name keep the converter's
        /// order. A zero-item result still goes through conversion instead of returning early.
        /// </summary>
        private bool LoadAttendeeListForEvent()
        {
            try
            {
                AttendeeList = null;

                LastFetchResultCode = null;
                var eventAttendeeListResult = GuideApiClient.GetEventAttendeeList();
                if (eventAttendeeListResult?.Data == null || eventAttendeeListResult.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = eventAttendeeListResult?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }
                LastFetchResultCode = eventAttendeeListResult.ResultCode;

                var attendeeList = ConvertModelHelper.ConvertApiEventAttendeeListToViewModel(eventAttendeeListResult.Data ?? new List<EventAttendeeListItemModel>());
                if (attendeeList == null)
                {
                    LastFetchResultCode = ResultCodes.GeneralError;
                    return false;
                }

                var sortedAttendeeList = new List<AttendeeListItemViewModel>(attendeeList.OrderBy(x => x.FirstName));
                AttendeeList = new List<AttendeeListItemViewModel>(sortedAttendeeList);

                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Photos are kept ascending by DisplayOrder, as the API returns them, with no view-model
        /// conversion.
        /// </summary>
        private bool LoadEventPhotos()
        {
            try
            {
                EventPhotos = null;

                LastFetchResultCode = null;
                var eventPhotoListResult = GuideApiClient.GetEventPhotos();
                if (eventPhotoListResult?.Data == null || eventPhotoListResult.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = eventPhotoListResult?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }
                LastFetchResultCode = eventPhotoListResult.ResultCode;

                List<EventPhotoModel> eventPhotoList = eventPhotoListResult.Data ?? new List<EventPhotoModel>();
                if (eventPhotoList == null)
                {
                    LastFetchResultCode = ResultCodes.GeneralError;
                    return false;
                }

                var sortedEventPhotosList = new List<EventPhotoModel>(eventPhotoList.OrderBy(x => x.DisplayOrder));
                EventPhotos = new List<EventPhotoModel>(sortedEventPhotosList);

                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// The counts use the given event id, not EventInfo, so they can be fetched without a
        /// loaded event. When signed out, all three become 0. A failed or thrown fetch keeps the
        /// previous counts and does not touch LastFetchResultCode.
        /// </summary>
        public void ReloadUnreadMessageAndNotificationCount(int eventId)
        {
            try
            {
                // Return w/ '0' counts if not logged in
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    UnreadNotificationsCount = 0;
                    UnreadMessagesCount = 0;
                    PendingMeetingsCount = 0;
                    return;
                }

                var result = GuideApiClient.GetEventUnreadCounts(eventId);
                if (result?.Data == null || result.ResultCode != ResultCodes.Success)
                {
                    return;
                }

                UnreadNotificationsCount = result.Data.UnreadNotificationsCount;
                UnreadMessagesCount = result.Data.UnreadMessagesCount;
                PendingMeetingsCount = result.Data.PendingMeetingsCount;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        // Should only set the field '_userProfile'
        private bool LoadUserProfile()
        {
            try
            {
                // Cleared first, so a signed-out user, a missing email or a failed lookup all
                // leave no profile, which IsUserRegisteredForEvent reads as not registered. The
                // lookup uses the email saved in settings.
                UserProfile = null;

                LastFetchResultCode = null;
                // Signed-out and email-less users end here with LastFetchResultCode left null.
                if (!SettingsHelper.Instance.IsUserSignedIn()) return false;

                var email = SettingsHelper.Instance.Email;
                if (string.IsNullOrEmpty(email)) return false;

                var result = GuideApiClient.GetAttendee(email);
                if (result?.Data == null || result.ResultCode != ResultCodes.Success)
                {
                    LastFetchResultCode = result?.ResultCode ?? ResultCodes.GeneralError;
                    return false;
                }

                LastFetchResultCode = result.ResultCode;
                UserProfile = result.Data;

                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                LastFetchResultCode = ResultCodes.GeneralError;
                return false;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Every lazy getter checks this first. It becomes true only after Load gets the event
        /// info, and false again on UnloadEvent or a failed Load.
        /// </summary>
        public bool IsLoaded()
        {
            try
            {
                return EventInfo != null;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// Registered means a profile is present. The UserProfile getter also needs a loaded event,
        /// so this is false whenever no event is loaded.
        /// </summary>
        public bool IsUserRegisteredForEvent()
        {
            try
            {
                // If the user is not signed in; or never has been; then return false
                // Identify that user a) never has been registered; or b) has opted to signout of the event as an attendee and/or clear their credentials from the device
                return UserProfile != null;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// Subtracts the event end from DateTime.Now and compares the result with the threshold.
        /// For example, an event that ended 8 days ago gives 8 &gt; 7, so true; one that ended 7
        /// days ago gives false. A missing end date makes .Value throw, and no loaded event throws
        /// too; both are caught and return false.
        /// </summary>
        public bool EventEndedLongAgo()
        {
            try
            {
                var now = DateTime.Now;
                var eventDelta = now - EventInfo.EventEndDateInUtc.Value;
                return eventDelta.TotalDays > EventEndedLongAgoDurationInDays;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Resets per-event state to empty defaults so later reads fetch again; Load calls it
        /// before each fetch. The session type and favorite filters and LastFetchResultCode are
        /// left as they are; the next session load resets the filters.
        /// </summary>
        public void UnloadEvent()
        {
            try
            {
                AllowedSessionList = null;
                AttendeeList = null;
                EventHasTicketsForSessions = false;
                // Clearing EventInfo also stores 0 as LastEventId, and from here on every lazy
                // getter returns null without fetching.
                EventInfo = null;
                EventPhotos = null;
                ExhibitorList = null;
                HasWelcomeImageBeenShown = false;
                IsModeratorForEvent = false;
                PendingMeetingsCount = 0;
                SessionList = null;
                SessionListFilterTag = null;
                SessionTags = null;
                SpeakerList = null;
                SponsorList = null;
                SurveyList = null;
                UnreadMessagesCount = 0;
                UnreadNotificationsCount = 0;
                UserProfile = null;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
