/*
 * Shows one event session: it loads the session's details from the guide API, turns them into
 * bindable display state, and offers commands for favourites, notes, polls, Q&A and joining a
 * virtual session. The int constructor wires the commands only when the selected event is loaded,
 * and GetData must run afterwards to fill the state those commands check, such as IsModerator,
 * IsSpeaker, IsQAndAOpen and CanAttendeeAttendSession. Each command first checks sign-in, then
 * role or registration, and shows a localized error or navigates. Favourite and rating changes
 * update the state held in SelectedEventHelper and are also sent to the API from background tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    public class SessionViewModel : BaseViewModel
    {
        public SessionViewModel()
        {
            
        }
        
        /// <summary>
        /// Builds the commands for one session. If the selected event is not loaded, it goes back
        /// to the root page and returns before SessionId and any command are set, so the page has
        /// nothing to bind to.
        /// </summary>
        public SessionViewModel(int sessionId)
        {
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }
            
            SessionId = sessionId;
            // The join button starts enabled; JoinVirtualSessionCommand turns it off while it runs
            // and back on in its finally block.
            EnableJoinVirtualSessionButton = true;

            // Favouriting needs a signed-in user who is registered for the event. Each failed
            // check shows its own message and stops before any state changes.
            ToggleFavoriteCommand = new Command(() =>
            {
                try
                {
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowErrorMessage(LocalizedResources.strings.LogInRequired, LocalizedResources.strings.LogInRequiredForFeatureMessage);
                        return;    
                    }
                    
                    if(!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        ShowErrorMessage(LocalizedResources.strings.RegistrationRequiredTitle, LocalizedResources.strings.RegistrationRequiredForAddToMyList + Environment.NewLine + Environment.NewLine + LocalizedResources.strings.LogInAsDifferentUserMessage);
                        return;    
                    }
                    
                    //Toggle favorite flag on list items
                    IsFavorite = !IsFavorite;
                    // After IsFavorite flips, the same value is copied into the matching item of
                    // the cached SessionList, so session lists show the new state without a
                    // reload. If no item matches, that step is skipped.
                    var sessionListItem = SelectedEventHelper.Instance.SessionList.FirstOrDefault(m => m.EventSessionId == SessionId);
                    if (sessionListItem != null)
                    {
                        sessionListItem.IsFavorite = IsFavorite;
                    }
                    // The AllowedSessionList copy is updated the same way. After that,
                    // UpdateFavoriteSession is started with Task.Run and is not awaited, so the
                    // command returns before the service replies, and nothing here changes the
                    // local flag based on the reply.
                    var allowedSessionListItem = SelectedEventHelper.Instance.AllowedSessionList.FirstOrDefault(m => m.EventSessionId == sessionId);
                    if (allowedSessionListItem != null)
                    {
                        allowedSessionListItem.IsFavorite = IsFavorite;
                    }
                    
                    //Update service.
                    Task.Run(() => GuideApiClient.UpdateFavoriteSession(SessionId, IsFavorite));
                }
                catch (Exception exception)
                {
                    exception.LogException();
                }
            });
            
            // The notes page needs sign-in and event registration. The session title is passed on
            // so the notes page can show it.
            NotesCommand = new Command(() =>
            {
                try
                {
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowErrorMessage(LocalizedResources.strings.LogInRequired, LocalizedResources.strings.LogInRequiredToAccessNotesMessage);
                        return;    
                    }
                    
                    if(!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        ShowErrorMessage(LocalizedResources.strings.RegistrationRequiredTitle, LocalizedResources.strings.RegistrationRequiredToAccessNotesMessage + Environment.NewLine + Environment.NewLine + LocalizedResources.strings.LogInAsDifferentUserMessage);
                        return;    
                    }
                    
                    NavigationService.GoToSessionNoteListPage(sessionId, Title);
                }
                catch (Exception exception)
                {
                    exception.LogException();
                }
            });
            
            // Moderators are sent to the moderator poll list before the registration check, so
            // they do not need to be registered. Other signed-in users see the polls page only if
            // registered, and otherwise get the registration message.
            PollsCommand = new Command(() =>
            {
                try
                {
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowErrorMessage(LocalizedResources.strings.LogInRequired, LocalizedResources.strings.LogInRequiredToAccessPollsMessage);
                        return;    
                    }
                    
                    if (IsModerator)
                    {
                        NavigationService.GoToModeratorPollListPage(sessionId, Title);
                        return;
                    }
                    
                    if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        NavigationService.GoToPollsPage(sessionId, Title);    
                        return;
                    }
                    
                    ShowErrorMessage(LocalizedResources.strings.RegistrationRequiredTitle, LocalizedResources.strings.RegistrationRequiredToAccessPollsMessage + Environment.NewLine + Environment.NewLine + LocalizedResources.strings.LogInAsDifferentUserMessage);
                }
                catch (Exception exception)
                {
                    exception.LogException();
                }
            });
            
            // Checks run in a fixed order: sign-in, then moderator, then speaker, then
            // registration, then whether Q&A is open. Moderators and speakers therefore reach
            // their pages even when they are unregistered or Q&A is closed. Only a registered
            // attendee asking while Q&A is open raises OpenAskQuestionPopup, and nothing happens
            // if no handler is attached.
            QAndACommand = new Command(() =>
            {
                try
                {
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowErrorMessage(LocalizedResources.strings.LogInRequired, LocalizedResources.strings.LogInRequiredToAskQuestionMessage);
                        return;    
                    }

                    if (IsModerator)
                    {
                        NavigationService.GoToModerateQuestionsPage(sessionId);
                        return;
                    }

                    if (IsSpeaker)
                    {
                        NavigationService.GoToAnswerQuestionsPage(sessionId);
                        return;
                    }
                    
                    if(!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        ShowErrorMessage(LocalizedResources.strings.RegistrationRequiredTitle, LocalizedResources.strings.RegistrationRequiredToAskQuestionMessage + Environment.NewLine + Environment.NewLine + LocalizedResources.strings.LogInAsDifferentUserMessage);
                        return;    
                    }

                    if (!IsQAndAOpen)
                    {
                        ShowErrorMessage(LocalizedResources.strings.NotAvailableTitle, LocalizedResources.strings.QAndANotOpen);
                        return;
                    }
                    
                    OpenAskQuestionPopup?.Invoke(SessionId);
                }
                catch (Exception exception)
                {
                    exception.LogException();
                }
            });

            // Disabling the button first stops repeat taps while the awaited join is running. The
            // finally block turns it back on after every outcome, including the early returns.
            JoinVirtualSessionCommand = new Command(async () =>
            {
                try
                {
                    EnableJoinVirtualSessionButton = false;
                    
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowErrorMessage(LocalizedResources.strings.LogInRequired, LocalizedResources.strings.LogInRequiredForFeatureMessage);
                        return;    
                    }

                    // When the attendee cannot attend, the message depends on registration. A
                    // registered user is told the session is not part of their registration. An
                    // unregistered user is told registration is required.
                    if (!CanAttendeeAttendSession)
                    {
                        if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                        {
                            ShowErrorMessage(LocalizedResources.strings.NotAvailableTitle, LocalizedResources.strings.SessionNotIncludedInRegistrationMessage);
                            return;
                        }

                        ShowErrorMessage(LocalizedResources.strings.RegistrationRequiredTitle, LocalizedResources.strings.MustBeRegisteredToAttendSessionMessage);
                        return;
                    }
                    
                    // The current UTC time is converted into the event's time zone, using the
                    // event's zone id mapped for the device platform, so it can be compared with
                    // StartDateInEventTimeZone, which holds event-local time.
                    var timeZone = DateTimeHelper.ConvertTimeZoneIdForDevicePlatform(SelectedEventHelper.Instance.EventInfo.EventTimeZone);
                    var eventTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, timeZone);
                    // Joining opens five minutes before the start. For a 10:00 start, 09:54 event
                    // time is rejected and 09:55 is allowed, because 09:55 is not earlier than the
                    // limit.
                    if (eventTime < StartDateInEventTimeZone.AddMinutes(-5))
                    {
                        ShowErrorMessage(LocalizedResources.strings.SessionHasNotStartedTitle, LocalizedResources.strings.SessionHasNotStartedMessage);
                        return;
                    }

                    await VirtualSessionHelper.JoinVirtualSessionInNativeApplication(VirtualSessionExternalUri);
                }
                catch (Exception exception)
                {
                    exception.LogException();
                }
                finally
                {
                    EnableJoinVirtualSessionButton = true;
                }
            });
        }

        /// <summary>
        /// Set only by the int constructor, and used by every API call and navigation here.
        /// </summary>
        public int SessionId { get; }
        private bool LastCheckInResult { get; set; }
        private bool LastCheckOutResult { get; set; }
        /// <summary>
        /// Copied from the session detail in GetData. JoinVirtualSessionCommand reads it, so it
        /// stays false until data has loaded.
        /// </summary>
        public bool CanAttendeeAttendSession { get; set; }
        
        #region ViewModel Properties

        /// <summary>
        /// Backing field for the session start time. This time is already in the event's time zone,
        /// not the device's.
        /// </summary>
        private DateTime _startDateInEventTimeZone;

        /// <summary>
        /// Changing the start also raises a change for SessionDateTimeSummaryString, because that
        /// summary is built from both dates.
        /// </summary>
        private DateTime StartDateInEventTimeZone
        {
            get => _startDateInEventTimeZone;
            set
            {
                SetProperty(ref _startDateInEventTimeZone, value);
                RaisePropertyChange(nameof(SessionDateTimeSummaryString));
            }
        }

        private DateTime _endDateInEventTimeZone;

        /// <summary>
        /// Like the start date, changing the end date also refreshes the summary string that
        /// depends on it.
        /// </summary>
        private DateTime EndDateInEventTimeZone
        {
            get => _endDateInEventTimeZone;
            set
            {
                SetProperty(ref _endDateInEventTimeZone, value);
                RaisePropertyChange(nameof(SessionDateTimeSummaryString));
            }
        }

        public Command ToggleFavoriteCommand { get; }
        public Command NotesCommand { get; }
        public Command PollsCommand { get;  }
        public Command QAndACommand { get; }
        /// <summary>
        /// The view subscribes to OpenAskQuestionPopup to show its question input. QAndACommand
        /// raises it with the session id.
        /// </summary>
        public delegate void OpenAskQuestionPopupDelegate(int sessionId);
        public event OpenAskQuestionPopupDelegate OpenAskQuestionPopup;
        public Command JoinVirtualSessionCommand { get; }

        private string _title;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _description;

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        private string _location;

        public string Location
        {
            get => _location;
            set => SetProperty(ref _location, value);
        }
        
        /// <summary>
        /// Computed on each read and has no change notification of its own, so GetData raises it by
        /// name after setting Description, Tags and IsSessionRatingAllowed. When Tags is null, the
        /// lifted comparison is false.
        /// </summary>
        public bool ShowAboutSection => 
            !string.IsNullOrWhiteSpace(Description) || Tags?.Count > 0 || IsSessionRatingAllowed;

        /// <summary>
        /// Formats the start and end dates for the user's selected language, using "en-US" when
        /// none is set. If formatting throws, the error is logged and null is returned instead of
        /// failing the binding.
        /// </summary>
        public string SessionDateTimeSummaryString
        {
            get
            {
                try
                {
                    var selectedLanguageId = SettingsHelper.Instance.LanguageId ?? "en-US";
                    return DateTimeHelper.FormatSessionDateTimeSummaryForDisplay(StartDateInEventTimeZone, EndDateInEventTimeZone, selectedLanguageId);
                }
                catch (Exception exception)
                {
                    exception.LogException();
                    return null;
                }
            }
        }

        private List<DocumentModel> _sessionDocuments;

        public List<DocumentModel> SessionDocuments
        {
            get => _sessionDocuments;
            private set => SetProperty(ref _sessionDocuments, value);
        }

        private bool _isSessionRatingAllowed;

        public bool IsSessionRatingAllowed
        {
            get => _isSessionRatingAllowed;
            set => SetProperty(ref _isSessionRatingAllowed, value);
        }

        private int _rating;

        /// <summary>
        /// Setting the same value returns early, so no duplicate save is sent. A new value is
        /// stored, then SaveRating sends it. SaveRating is async void, so the setter returns before
        /// the save finishes.
        /// </summary>
        public int Rating
        {
            get => _rating;
            set
            {
                if (value == _rating)
                {
                    return;
                }
                
                SetProperty(ref _rating, value);
                SaveRating();
            }
        }
        
        private bool _isFavorite;

        public bool IsFavorite
        {
            get => _isFavorite;
            // The setter is private, so only ToggleFavoriteCommand, and GetData through the
            // backing field, change it.
            private set => SetProperty(ref _isFavorite, value);
        }

        private bool _isCheckInAllowed;

        public bool IsCheckInAllowed
        {
            get => _isCheckInAllowed;
            private set => SetProperty(ref _isCheckInAllowed, value);
        }

        private bool _isCheckOutAllowed;

        public bool IsCheckOutAllowed
        {
            get => _isCheckOutAllowed;
            private set => SetProperty(ref _isCheckOutAllowed, value);
        }

        private bool _isCheckedIn;

        public bool IsCheckedIn
        {
            get => _isCheckedIn;
            private set => SetProperty(ref _isCheckedIn, value);
        }

        private bool _showCheckInButton;

        /// <summary>
        /// GetData sets this true only when self check-in is allowed and the user is not yet
        /// checked in.
        /// </summary>
        public bool ShowCheckInButton
        {
            get => _showCheckInButton;
            private set => SetProperty(ref _showCheckInButton, value);
        }

        private bool _isCheckInCodeRequired;

        public bool IsCheckInCodeRequired
        {
            get => _isCheckInCodeRequired;
            private set => SetProperty(ref _isCheckInCodeRequired, value);
        }

        private bool _showCheckOutButton;

        /// <summary>
        /// True only when self check-out is allowed and the user is already checked in, so it is
        /// never shown together with the check-in button.
        /// </summary>
        public bool ShowCheckOutButton
        {
            get => _showCheckOutButton;
            private set => SetProperty(ref _showCheckOutButton, value);
        }

        private bool _isCheckOutCodeRequired;

        public bool IsCheckOutCodeRequired
        {
            get => _isCheckOutCodeRequired;
            private set => SetProperty(ref _isCheckOutCodeRequired, value);
        }
        
        /// <summary>
        /// IsModerator and SessionHasPolls have no change notification, so GetData raises
        /// ShowPollsButton by name after setting them.
        /// </summary>
        private bool IsModerator { get; set; }
        private bool SessionHasPolls { get; set; }
        public bool ShowPollsButton => IsModerator || SessionHasPolls;
        /// <summary>
        /// Read straight from the selected event's info on every binding read, so it needs
        /// EventInfo to be loaded.
        /// </summary>
        public bool ShowNotesButton => SelectedEventHelper.Instance.EventInfo.ShowAllNotesInApp;

        private bool _showCheckInCodePopup;
        
        public bool ShowCheckInCodePopup
        {
            get => _showCheckInCodePopup;
            set => SetProperty(ref _showCheckInCodePopup, value);
        }
        
        private string _checkInCode;
        
        public string CheckInCode
        {
            get => _checkInCode;
            set => SetProperty(ref _checkInCode, value);
        }
        
        private bool _showCheckOutCodePopup;
        
        public bool ShowCheckOutCodePopup
        {
            get => _showCheckOutCodePopup;
            set => SetProperty(ref _showCheckOutCodePopup, value);
        }
        
        private string _checkOutCode;
        
        public string CheckOutCode
        {
            get => _checkOutCode;
            set => SetProperty(ref _checkOutCode, value);
        }

        private List<EventSpeakerSummaryModel> _speakerList;

        public List<EventSpeakerSummaryModel> SpeakerList
        {
            get => _speakerList;
            private set => SetProperty(ref _speakerList, value);
        }

        private List<EventSponsorSummaryModel> _sponsorList;

        public List<EventSponsorSummaryModel> SponsorList
        {
            get => _sponsorList;
            private set => SetProperty(ref _sponsorList, value);
        }

        private List<AttendeeListItemViewModel> _attendeeList;

        public List<AttendeeListItemViewModel> AttendeeList
        {
            get => _attendeeList;
            private set => SetProperty(ref _attendeeList, value);
        }

        /// <summary>
        /// Starts as the localized notes text. GetData replaces it with an upper-case version that
        /// includes the note count.
        /// </summary>
        private string _sessionNotesCaption = strings.Notes;
        
        public string SessionNotesCaption
        {
            get => _sessionNotesCaption;
            set => SetProperty(ref _sessionNotesCaption, value);
        }

        private List<SessionTagModel> _tags;

        public List<SessionTagModel> Tags
        {
            get => _tags;
            private set => SetProperty(ref _tags, value);
        }

        private bool _showAttendeeNotAllowed;
        
        /// <summary>
        /// Show when the user is registered for the event and the session restricts attendance for this attendee. This should be
        /// shown instead of the registration required label.
        /// </summary>
        public bool ShowAttendeeNotAllowed
        {
            get => _showAttendeeNotAllowed;
            set => SetProperty(ref _showAttendeeNotAllowed, value);
        }
        
        private bool _showTicketRequiredToViewSessionAttendees;

        /// <summary>
        /// Show when the event is configured to show session attendee lists and the user does not meet the session attendance
        /// restrictions. This should be shown instead of the 'registration required to view session attendees' label.
        /// </summary>
        public bool ShowTicketRequiredToViewSessionAttendees
        {
            get => _showTicketRequiredToViewSessionAttendees;
            set => SetProperty(ref _showTicketRequiredToViewSessionAttendees, value);
        }
        
        private List<string> _requiredOptions;

        /// <summary>
        /// Holds the session's RequiredTickets list as returned by the API, or null when the
        /// session has none.
        /// </summary>
        public List<string> RequiredOptions
        {
            get => _requiredOptions;
            set => SetProperty(ref _requiredOptions, value);
        }

        /// <summary>
        /// Uses the event's configured label when it is not null or empty, and otherwise the
        /// localized default. A missing EventInfo also gives the default.
        /// </summary>
        public string SpeakersDisplayName
        {
            get
            {
                var configuredValue = SelectedEventHelper.Instance.EventInfo?.SpeakersDisplayName;
                return !string.IsNullOrEmpty(configuredValue) ? configuredValue : strings.Speakers;
            }
        }
        
        public string SponsorsDisplayName
        {
            get
            {
                var configuredValue = SelectedEventHelper.Instance.EventInfo?.SponsorsDisplayName;
                return !string.IsNullOrEmpty(configuredValue) ? configuredValue : strings.Sponsors;
            }
        }

        private bool _showVirtualSessionJoinButton;

        public bool ShowVirtualSessionJoinButton
        {
            get => _showVirtualSessionJoinButton;
            set => SetProperty(ref _showVirtualSessionJoinButton, value);
        }
        
        private string _virtualSessionJoinCaption;

        public string VirtualSessionJoinCaption
        {
            get => _virtualSessionJoinCaption;
            set => SetProperty(ref _virtualSessionJoinCaption, value);
        }
        
        private string _virtualSessionJoinInstructions;

        public string VirtualSessionJoinInstructions
        {
            get => _virtualSessionJoinInstructions;
            set => SetProperty(ref _virtualSessionJoinInstructions, value);
        }
        
        private bool _enableJoinVirtualSessionButton;

        public bool EnableJoinVirtualSessionButton
        {
            get => _enableJoinVirtualSessionButton;
            set => SetProperty(ref _enableJoinVirtualSessionButton, value);
        }
        
        /// <summary>
        /// Set in GetData and passed by JoinVirtualSessionCommand to the native join helper.
        /// </summary>
        private string VirtualSessionExternalUri { get; set; }
        
        private bool _showRegistrationRequired;

        public bool ShowRegistrationRequired
        {
            get => _showRegistrationRequired;
            set => SetProperty(ref _showRegistrationRequired, value);
        }
        
        private string _profileStatusString;

        public string ProfileStatusString
        {
            get => _profileStatusString;
            set => SetProperty(ref _profileStatusString, value);
        }
        
        /// <summary>
        /// IsQAndAOpen and IsSpeaker come only from GetData and decide the QAndACommand branches.
        /// </summary>
        private bool IsQAndAOpen { get; set; }
        private bool IsSpeaker { get; set; }
        /// <summary>
        /// Like ShowNotesButton, this is read from EventInfo, so GetData raises it by name once
        /// loading ends.
        /// </summary>
        public bool ShowQAndAButton => SelectedEventHelper.Instance.EventInfo.ShowQAndAInApp;
        #endregion

        #region Data Load

        /// <summary>
        /// Loads the session detail on a background task and copies it into the bindable
        /// properties. If the API does not return Success, or returns nothing, the general error
        /// handler runs and no property changes. The finally block sets IsLoaded and clears IsBusy
        /// even after a failure or an exception.
        /// </summary>
        public async void GetData()
        {
            try
            {
                IsBusy = true;
                
                await Task.Run(() =>
                    {
                        ApiCommandResult<EventSessionDetailModel> apiResult = GuideApiClient.GetEventSessionDetail(SessionId);
                        if (apiResult?.ResultCode != ResultCodes.Success)
                        {
                            GeneralErrorApiResultHandle(apiResult?.ResultCode, "");
                            return;
                        }
                        
                        var isUserRegisteredForEvent = SelectedEventHelper.Instance.IsUserRegisteredForEvent();
                        var speakerDetailModel = apiResult.Data;
                        // True only when RequiredTickets is not null and has at least one entry. A
                        // null list counts as no restriction.
                        var requiresTicketForSession = speakerDetailModel.RequiredTickets?.Any() == true;

                        Title = speakerDetailModel.Title;
                        // The long description is used unless it is null or empty, in which case
                        // the short description is used.
                        Description = !string.IsNullOrEmpty(speakerDetailModel.LongDescription) ? speakerDetailModel.LongDescription : speakerDetailModel.ShortDescription;
                        StartDateInEventTimeZone = speakerDetailModel.StartDate;
                        EndDateInEventTimeZone = speakerDetailModel.EndDate;
                        Location = speakerDetailModel.Location;
                        SessionDocuments = speakerDetailModel.SessionDocuments;
                        // Rating is offered only when the event allows it and the user is signed
                        // in, whatever the session itself says.
                        IsSessionRatingAllowed = SelectedEventHelper.Instance.EventInfo.AllowAttendeesToRateSessions && SettingsHelper.Instance.IsUserSignedIn();
                        SpeakerList = speakerDetailModel.SpeakerList;
                        SponsorList = speakerDetailModel.SponsorList;
                        ShowAttendeeNotAllowed = isUserRegisteredForEvent && !speakerDetailModel.CanAttendeeAttendSession;
                        // An attendee list is built only for ticket-restricted sessions in events
                        // that show those lists, and only when the user is not blocked from
                        // attending. Otherwise the list is empty. GetAttendeeList can itself
                        // return null, so AttendeeList may be null here.
                        AttendeeList = !ShowAttendeeNotAllowed && requiresTicketForSession && SelectedEventHelper.Instance.EventInfo.ShowAttendeesForRestrictedSessions
                            ? GetAttendeeList(speakerDetailModel.AttendeeList)
                            : new List<AttendeeListItemViewModel>();
                        ShowTicketRequiredToViewSessionAttendees = ShowAttendeeNotAllowed && requiresTicketForSession && SelectedEventHelper.Instance.EventInfo.ShowAttendeesForRestrictedSessions;
                        Tags = speakerDetailModel.SessionTags;
                        // Shown only to unregistered users, and only for sessions that require a
                        // ticket.
                        ShowRegistrationRequired = !isUserRegisteredForEvent && requiresTicketForSession;
                        RequiredOptions = speakerDetailModel.RequiredTickets;
                        IsCheckedIn = speakerDetailModel.IsCheckedIn;
                        IsCheckInAllowed = speakerDetailModel.IsSelfCheckInAllowed;
                        IsCheckOutAllowed = speakerDetailModel.IsSelfCheckOutAllowed;
                        ShowCheckInButton = speakerDetailModel.IsSelfCheckInAllowed && !speakerDetailModel.IsCheckedIn;
                        IsCheckInCodeRequired = speakerDetailModel.IsSelfCheckInCodeRequired;
                        ShowCheckOutButton = speakerDetailModel.IsSelfCheckOutAllowed && speakerDetailModel.IsCheckedIn;
                        IsCheckOutCodeRequired = speakerDetailModel.IsSelfCheckOutCodeRequired;
                        IsModerator = speakerDetailModel.IsModerator;
                        IsSpeaker = speakerDetailModel.IsSpeaker;
                        IsQAndAOpen = speakerDetailModel.IsQAndAOpen;
                        SessionHasPolls = speakerDetailModel.SessionHasPolls;
                        // NotesCount 3 gives the upper-cased notes text plus " (3)". A count of 0
                        // or less appends null, which concatenates as an empty string and leaves
                        // the plain text.
                        SessionNotesCaption = strings.Notes.ToUpper() + (speakerDetailModel.NotesCount <= 0 ? null : $" ({speakerDetailModel.NotesCount})");
                        CanAttendeeAttendSession = speakerDetailModel.CanAttendeeAttendSession;
                        VirtualSessionJoinCaption = string.IsNullOrEmpty(speakerDetailModel.VirtualSessionJoinCaption) ? strings.DefaultVirtualSessionJoinCaption : speakerDetailModel.VirtualSessionJoinCaption;
                        VirtualSessionJoinInstructions = speakerDetailModel.VirtualSessionJoinInstructions;
                        VirtualSessionExternalUri = speakerDetailModel.VirtualSessionExternalUri;
                        // The join button needs the session to allow virtual attendance and to
                        // have a non-empty join link.
                        ShowVirtualSessionJoinButton = speakerDetailModel.EnableVirtualSession && !string.IsNullOrEmpty(speakerDetailModel.VirtualSessionExternalUri);
                        // The null-coalescing operator binds before the conditional operator, so a
                        // missing profile counts as false and gives the hidden status text.
                        ProfileStatusString = SelectedEventHelper.Instance.UserProfile?.ShareProfile ?? false ? strings.ProfileStatusVisible : strings.ProfileStatusHidden;
                        // The backing fields are set directly so the Rating setter does not call
                        // SaveRating with the loaded value. The following notifications then
                        // refresh the view by hand.
                        _rating = speakerDetailModel.Rating;
                        _isFavorite = speakerDetailModel.IsFavorite;
                        RaisePropertyChange(nameof(Rating));
                        RaisePropertyChange(nameof(IsFavorite));
                        RaisePropertyChange(nameof(ShowAboutSection));
                        RaisePropertyChange(nameof(ShowQAndAButton));
                        RaisePropertyChange(nameof(ShowPollsButton));
                    });
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
            finally
            {
                IsLoaded = true;
                IsBusy = false;
            }
        }

        #endregion

        #region Interactions

        /// <summary>
        /// A null attendee is ignored. Otherwise the attendee detail page opens for that item.
        /// </summary>
        public void GoToSelectedAttendee(AttendeeListItemViewModel attendee)
        {
            try
            {
                if (attendee == null)
                {
                    return;
                }

                NavigationService.GoToEventAttendeeDetailPage(attendee);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
        
        /// <summary>
        /// Opens the speaker detail page for the given id. Any navigation error is logged and not
        /// rethrown.
        /// </summary>
        public void GoToSelectedSpeaker(int speakerId)
        {
            try
            {
                NavigationService.GoToEventSpeakerDetailPage(speakerId);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
        
        /// <summary>
        /// Opens the sponsor detail page for the given id, logging and swallowing any error.
        /// </summary>
        public void GoToSelectedSponsor(int sponsorId)
        {
            try
            {
                NavigationService.GoToEventSponsorDetailPage(sponsorId);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Matches each registration id to the event's cached attendee list. Only attendees who
        /// share their profile and whose registration type appears in attendee lists are kept. Ids
        /// with no such attendee are skipped; for example, ids 7, 9 and 12 where only 7 and 12
        /// share give two entries. A null or empty id list, or any exception, returns null.
        /// </summary>
        private static List<AttendeeListItemViewModel> GetAttendeeList(IReadOnlyCollection<int> registrationIds)
        {
            try
            {
                if (registrationIds == null || registrationIds.Count < 1)
                {
                    return null;
                }

                var allAttendees = SelectedEventHelper.Instance.AttendeeList;
                var filteredAttendees = new List<AttendeeListItemViewModel>();
                
                foreach (var registrationId in registrationIds)
                {
                    // The first cached attendee that matches is taken for each id, so a repeated
                    // id in the input adds that attendee more than once.
                    var attendeeMatch = allAttendees.FirstOrDefault(m =>
                        m.RegistrationId == registrationId && m.ShareProfile && m.RegistrationTypeIncludedInAttendeeList);

                    if (attendeeMatch != null)
                    {
                        filteredAttendees.Add(attendeeMatch);
                    }
                }

                // The event setting picks the order: first name then last name, or last name then
                // first name.
                return SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
                    ? filteredAttendees.OrderBy(m => m.FirstName).ThenBy(m => m.LastName).ToList()
                    : filteredAttendees.OrderBy(m => m.LastName).ThenBy(m => m.FirstName).ToList();
            }
            catch (Exception exception)
            {
                exception.LogException();
                return null;
            }
        }

        /// <summary>
        /// Sends the current Rating to the API on a background task. A null result or a
        /// GeneralError code shows the connection error. The finally block always reloads the
        /// event's session list and clears IsBusy, whatever the save returned.
        /// </summary>
        private async void SaveRating()
        {
            try
            {
                IsBusy = true;
                await Task.Run(() =>
                {
                    var result = GuideApiClient.SaveSessionRating(SessionId, Rating);
                    if (result == null || result.ResultCode == ResultCodes.GeneralError)
                    {
                        // The connection error is shown from a separate task, and the background
                        // task waits for it before finishing.
                        Task.Run(() => 
                            ShowErrorMessage(LocalizedResources.strings.ConnectionErrorTitle, LocalizedResources.strings.ConnectionErrorMessage)).Wait();
                    }
                });
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
            finally
            {
                SelectedEventHelper.Instance.LoadSessionListForEvent();
                IsBusy = false;
            }
        }
        #endregion
    }
}
