/*
 * Backs a speaker detail screen for the selected event. The constructor first makes sure an event
 * is loaded, then wires favorite and notes commands that require sign-in and event registration.
 * GetData fetches the speaker detail on a background task, copies it into bindable properties,
 * builds link commands for non-empty values, and works out whether messaging and meeting links are
 * visible from event settings and the attendee list. Rating and favorite changes are written to
 * the cached speaker list in SelectedEventHelper and sent to GuideApiClient. The expected order is
 * to construct with a speaker id and then call GetData.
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
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Speakers
{
    #region Class
    /// <summary>
    /// Loading sets Rating and IsFavorite through their backing fields; later user changes go
    /// through the setters and commands, which save to the API.
    /// </summary>
    public class SpeakerViewModel : BaseViewModel
    {


        #region Attributes

        private string _name;
        private string _title;
        private string _organization;
        private string _longDescription;
        private string _website;
        private Command _websiteHyperlinkCommand;
        private string _facebookHandle;
        private Command _facebookHyperlinkCommand;
        private string _twitterHandle;
        private Command _twitterHyperlinkCommand;
        private string _linkedInHandle;
        private Command _linkedInHyperlinkCommand;
        private string _email;
        private Command _emailLinkCommand;
        private string _photoUri;
        private string _videoUri;
        private Command _youTubeHyperlinkCommand;
        private List<SessionListItemViewModel> _sessionList;
        private bool _isSpeakerRatingAllowed;
        private int _rating;
        private bool _isFavorite;
        private bool _showMessagingLink;
        private bool _showMeetingLink;
        private bool _showEmailLink;

        #endregion

        #region Constructor

        /// <summary>
        /// With this constructor, EventSpeakerId stays 0 and FavoriteTappedCommand and
        /// NotesTappedCommand stay null.
        /// </summary>
        public SpeakerViewModel()
        {

        }

        public SpeakerViewModel(int eventSpeakerId)
        {
            // Returning here skips setting EventSpeakerId and both commands, so they stay 0 and
            // null while navigation goes back to the root page.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            EventSpeakerId = eventSpeakerId;

            FavoriteTappedCommand = new Command(() =>
            {
                try
                {
                    // Sign-in is checked before registration, so a signed-out user sees the log-in
                    // message rather than the registration message.
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowErrorMessage(strings.LogInRequired, strings.LogInRequiredForFeatureMessage);
                        return;
                    }

                    if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        ShowErrorMessage(strings.RegistrationRequiredTitle, strings.RegistrationRequiredForAddToMyList + Environment.NewLine + Environment.NewLine + strings.LogInAsDifferentUserMessage);
                        return;
                    }

                    // The local flag flips first and the cached speaker list is set to match. The
                    // API call runs on a task that is not awaited, so the command returns at once
                    // and an exception inside that task does not reach the catch below.
                    IsFavorite = !IsFavorite;

                    //Update the flag in the Favorite Speaker List on the Speaker List
                    var speakerItem = SelectedEventHelper.Instance.SpeakerList.FirstOrDefault(m => m.EventSpeakerId == EventSpeakerId);
                    if (speakerItem != null)
                        speakerItem.IsFavorite = IsFavorite;

                    Task.Run(() => GuideApiClient.UpdateFavoriteSpeaker(EventSpeakerId, IsFavorite));
                }
                catch (Exception exception)
                {
                    exception.LogException();
                }
            });

            // Uses the same sign-in and registration gate as the favorite command, in the same
            // order.
            NotesTappedCommand = new Command(() =>
            {
                try
                {
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowErrorMessage(strings.LogInRequired, strings.LogInRequiredToAccessNotesMessage);
                        return;
                    }

                    if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        ShowErrorMessage(strings.RegistrationRequiredTitle, strings.RegistrationRequiredToAccessNotesMessage + Environment.NewLine + Environment.NewLine + strings.LogInAsDifferentUserMessage);
                        return;
                    }

                    // Passes the current Name, which is null until GetData has filled it.
                    NavigationService.GoToSpeakerNoteListPage(EventSpeakerId, Name);
                }
                catch (Exception exception)
                {
                    exception.LogException();
                }
            });
        }

        #endregion

        #region Fields
        /// <summary>
        /// Set only by the numbered constructor. Every API call and speaker list lookup in this
        /// class is keyed on it.
        /// </summary>
        private int EventSpeakerId { get; }
        /// <summary>
        /// Written inside the background task in GetData and read after the await to decide whether
        /// to show an error.
        /// </summary>
        private ResultCodes DataFetchResultCode { get; set; }
        #endregion

        #region BindableProperties

        public Command FavoriteTappedCommand { get; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChange(nameof(Name));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChange(nameof(Title));
            }
        }

        public string Organization
        {
            get => _organization;
            set
            {
                _organization = value;
                RaisePropertyChange(nameof(Organization));
            }
        }

        public string LongDescription
        {
            get => _longDescription;
            private set
            {
                _longDescription = value;
                RaisePropertyChange(nameof(LongDescription));
            }
        }

        public string Website
        {
            get => _website;
            set
            {
                _website = value;
                RaisePropertyChange(nameof(Website));
            }
        }

        public Command WebsiteHyperlinkCommand
        {
            get => _websiteHyperlinkCommand;
            set
            {
                _websiteHyperlinkCommand = value;
                RaisePropertyChange(nameof(WebsiteHyperlinkCommand));
            }
        }

        public string FacebookHandle
        {
            get => _facebookHandle;
            set
            {
                _facebookHandle = value;
                RaisePropertyChange(nameof(FacebookHandle));
            }
        }

        public Command FacebookHyperlinkCommand
        {
            get => _facebookHyperlinkCommand;
            set
            {
                _facebookHyperlinkCommand = value;
                RaisePropertyChange(nameof(FacebookHyperlinkCommand));
            }
        }

        public string TwitterHandle
        {
            get => _twitterHandle;
            set
            {
                _twitterHandle = value;
                RaisePropertyChange(nameof(TwitterHandle));
            }
        }

        public Command TwitterHyperlinkCommand
        {
            get => _twitterHyperlinkCommand;
            set
            {
                _twitterHyperlinkCommand = value;
                RaisePropertyChange(nameof(TwitterHyperlinkCommand));
            }
        }

        public string LinkedInHandle
        {
            get => _linkedInHandle;
            set
            {
                _linkedInHandle = value;
                RaisePropertyChange(nameof(LinkedInHandle));
            }
        }

        public Command LinkedInHyperlinkCommand
        {
            get => _linkedInHyperlinkCommand;
            set
            {
                _linkedInHyperlinkCommand = value;
                RaisePropertyChange(nameof(LinkedInHyperlinkCommand));
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChange(nameof(Email));
            }
        }

        public Command EmailLinkCommand
        {
            get => _emailLinkCommand;
            set
            {
                _emailLinkCommand = value;
                RaisePropertyChange(nameof(EmailLinkCommand));
            }
        }

        public string PhotoUri
        {
            get => _photoUri;
            set
            {
                _photoUri = value;
                RaisePropertyChange(nameof(PhotoUri));
            }
        }

        public string VideoUri
        {
            get => _videoUri;
            private set
            {
                _videoUri = value;
                RaisePropertyChange(nameof(VideoUri));
            }
        }

        public Command YouTubeHyperlinkCommand
        {
            get => _youTubeHyperlinkCommand;
            private set
            {
                _youTubeHyperlinkCommand = value;
                RaisePropertyChange(nameof(YouTubeHyperlinkCommand));
            }
        }

        public List<SessionListItemViewModel> SessionList
        {
            get => _sessionList;
            private set
            {
                _sessionList = value;
                RaisePropertyChange(nameof(SessionList));
            }
        }

        public bool IsSpeakerRatingAllowed
        {
            get => _isSpeakerRatingAllowed;
            set
            {
                _isSpeakerRatingAllowed = value;
                RaisePropertyChange(nameof(IsSpeakerRatingAllowed));
            }
        }

        public int Rating
        {
            get => _rating;
            set
            {
                // Setting the same value returns early, so no save is sent. Any different value
                // calls SaveRating, which is async void and is not awaited here.
                if (value == _rating) return;
                _rating = value;
                RaisePropertyChange(nameof(Rating));
                SaveRating();
            }
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set
            {
                _isFavorite = value;
                RaisePropertyChange(nameof(IsFavorite));
            }
        }

        public bool ShowMessagingLink
        {
            get => _showMessagingLink;
            set
            {
                _showMessagingLink = value;
                RaisePropertyChange(nameof(ShowMessagingLink));
            }
        }

        public bool ShowMeetingLink
        {
            get => _showMeetingLink;
            set
            {
                _showMeetingLink = value;
                RaisePropertyChange(nameof(ShowMeetingLink));
            }
        }

        public bool ShowEmailLink
        {
            get => _showEmailLink;
            set
            {
                _showEmailLink = value;
                RaisePropertyChange(nameof(ShowEmailLink));
            }
        }

        /// <summary>
        /// Computed on each read, with no backing field and no change notification. Bindings only
        /// pick up a new value when they read the property again.
        /// </summary>
        public bool ShowNotesLink => SelectedEventHelper.Instance.EventInfo.ShowAllNotesInApp;

        public Command NotesTappedCommand { get; }

        /// <summary>
        /// Display name for Agenda
        /// </summary>
        public string AgendaDisplayName
        {
            get
            {
                string agendaDisplayName = SelectedEventHelper.Instance.EventInfo?.AgendaDisplayName;
                // Falls back to the localized Agenda string when the event has no display name.
                // For example, a null or "" AgendaDisplayName yields strings.Agenda.
                return  string.IsNullOrEmpty(agendaDisplayName) ? strings.Agenda : agendaDisplayName;
            }
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// async void, so callers cannot await it or see its exceptions. Failures are logged here,
        /// and the finally block always marks the view as loaded and not busy.
        /// </summary>
        public async void GetData()
        {
            try
            {
                IsBusy = true;
                // All property assignments below run inside Task.Run, so their change
                // notifications are raised off the calling thread.
                await Task.Run(() =>
                {
                    var resultData = GuideApiClient.GetEventSpeakerDetail(EventSpeakerId);
                    // A null result and GeneralError both record GeneralError. Other non-success
                    // codes are recorded at the next step and stop the load there. Both paths
                    // reach the error handler after the await.
                    if (resultData == null || resultData.ResultCode == ResultCodes.GeneralError)
                    {
                        DataFetchResultCode = ResultCodes.GeneralError;
                        return;
                    }

                    EventSpeakerDetailModel eventSpeakerDetail = resultData.Data;

                    DataFetchResultCode = resultData.ResultCode;
                    if (DataFetchResultCode != ResultCodes.Success)
                        return;
                    
                    Name = eventSpeakerDetail.Name;
                    Title = eventSpeakerDetail.Title;
                    LongDescription = eventSpeakerDetail.LongDescription;
                    Website = eventSpeakerDetail.Website;
                    FacebookHandle = eventSpeakerDetail.FacebookUsername;
                    TwitterHandle = eventSpeakerDetail.TwitterHandle;
                    LinkedInHandle = eventSpeakerDetail.LinkedInProfile;
                    Email = eventSpeakerDetail.Email;
                    // Needs both the profile flag and a non-empty address. For example,
                    // ShowEmailInProfile true with Email "" gives false.
                    ShowEmailLink = eventSpeakerDetail.ShowEmailInProfile && !string.IsNullOrEmpty(eventSpeakerDetail.Email);
                    PhotoUri = eventSpeakerDetail.PhotoUri;
                    VideoUri = eventSpeakerDetail.VideoUri;
                    Organization = eventSpeakerDetail.Organization;

                    // Needs both the event setting and a signed-in user. A signed-out user never
                    // gets the rating control.
                    IsSpeakerRatingAllowed = SelectedEventHelper.Instance.EventInfo.AllowAttendeesToRateSpeakers && SettingsHelper.Instance.IsUserSignedIn();

                    //Sessions
                    SessionList = ConvertModelHelper.ConvertApiEventSessionSummaryToViewModels(eventSpeakerDetail.SessionList).ToList();

                    //Youtube
                    YouTubeHyperlinkCommand = ThirdPartyLinkHelper.GetWebsiteLinkCommand(eventSpeakerDetail.VideoUri);

                    //Messaging and Meeting Links

                    //if not in attendee list then disable these 
                    var eventInfo = SelectedEventHelper.Instance.EventInfo;
                    // Messaging and meetings both need ShowAttendeeList. For example,
                    // ShowAttendeeList true, messages on and meetings off shows only the messaging
                    // link, and only when inAttendeeList is true.
                    var messagesEnabled = eventInfo.ShowAttendeeList && eventInfo.ShowEventMessagesInApp;
                    var meetingsEnabled = eventInfo.ShowAttendeeList && eventInfo.ShowEventMeetingsInApp;
                    // An empty speaker email short-circuits before AttendeeList is scanned.
                    // Otherwise a match needs the same email, ignoring case, on an attendee with
                    // ShareProfile set.
                    var inAttendeeList = !string.IsNullOrEmpty(eventSpeakerDetail.Email) && SelectedEventHelper.Instance.AttendeeList.Any(u =>
                                                     string.Equals(u.Email, eventSpeakerDetail.Email, StringComparison.OrdinalIgnoreCase) && u.ShareProfile);
                    ShowMessagingLink = messagesEnabled && inAttendeeList;
                    ShowMeetingLink = meetingsEnabled && inAttendeeList;

                    //Links

                    if (!string.IsNullOrEmpty(Website))
                    {
                        // Assign the command to make the hyperlink work
                        WebsiteHyperlinkCommand = ThirdPartyLinkHelper.GetWebsiteLinkCommand(Website);
                    }

                    // Each link command is assigned only when its value is non-empty. When the
                    // value is empty, the command keeps whatever it held before, which is null on
                    // a first load.
                    if (!string.IsNullOrEmpty(FacebookHandle))
                    {
                        // Assign the command to make the hyperlink work
                        FacebookHyperlinkCommand = ThirdPartyLinkHelper.GetFacebookLinkCommand(FacebookHandle);
                    }

                    if (!string.IsNullOrEmpty(TwitterHandle))
                    {
                        // Assign the command to make the hyperlink work
                        TwitterHyperlinkCommand = ThirdPartyLinkHelper.GetTwitterLinkCommand(TwitterHandle);
                    }

                    if (!string.IsNullOrEmpty(LinkedInHandle))
                    {
                        // Assign the command to make the hyperlink work
                        LinkedInHyperlinkCommand = ThirdPartyLinkHelper.GetLinkedInLinkCommand(LinkedInHandle);
                    }

                    // This command is built whenever Email is non-empty, whatever ShowEmailLink
                    // is. ShowEmailLink only controls visibility.
                    if (!string.IsNullOrEmpty(Email))
                    {
                        // Assign the command to make the hyperlink work
                        EmailLinkCommand = ThirdPartyLinkHelper.GetEmailLinkCommand(Email);
                    }

                    //silently set rating & favorites
                    _rating = eventSpeakerDetail.Rating;
                    // Writing _rating directly and then raising the change bypasses the Rating
                    // setter. This way, loading does not call SaveRating and send the loaded value
                    // back to the API.
                    RaisePropertyChange(nameof(Rating));
                    _isFavorite = eventSpeakerDetail.IsFavorite;
                    RaisePropertyChange(nameof(IsFavorite));
                });

                // Runs after the await, for GeneralError and for any other non-success code, with
                // an empty second argument.
                if (DataFetchResultCode != ResultCodes.Success)
                    GeneralErrorApiResultHandle(DataFetchResultCode, "");
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Runs on success, failure and exceptions alike, so a failed load still ends with
                // IsLoaded true.
                IsLoaded = true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Called from the Rating setter. Rating is read inside the task, so if it changes again
        /// before the task runs, the newer value is sent.
        /// </summary>
        private async void SaveRating()
        {
            try
            {
                IsBusy = true;
                await Task.Run(() =>
                {
                    var result = GuideApiClient.SaveSpeakerRating(EventSpeakerId, Rating);
                    if (result == null || result.ResultCode == ResultCodes.GeneralError)
                    {
                        // Shows the connection error on another task and blocks this background
                        // thread until that task finishes. The cached list is then left unchanged.
                        Task.Run(() => ShowErrorMessage(strings.ConnectionErrorTitle, strings.ConnectionErrorMessage)).Wait();
                        return;
                    }

                    //Updates the rating in the Speaker List
                    var speakerItem = SelectedEventHelper.Instance.SpeakerList
                        .FirstOrDefault(m => m.EventSpeakerId == EventSpeakerId);
                    // Only null and GeneralError skip this update. Any other result code still
                    // writes the new rating into the cached speaker list.
                    if (speakerItem != null)
                        speakerItem.Rating = Rating;
                });
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
            finally
            {
                // Runs in the finally block, so the speaker list reloads after every save attempt,
                // including failures and exceptions, before IsBusy is cleared.
                SelectedEventHelper.Instance.LoadSpeakerListForEvent();
                IsBusy = false;
            }
        }

        #endregion
        #endregion
    }
    #endregion
}
