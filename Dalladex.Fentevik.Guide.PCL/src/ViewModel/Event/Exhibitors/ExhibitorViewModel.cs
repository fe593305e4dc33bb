/*
 * Backs an exhibitor detail page for the selected event. The id given to the constructor keys
 * every API call, and the constructor also wires the phone, favorite and notes commands. GetData
 * fetches the exhibitor's details on a background task and copies them into bindable properties
 * and link commands. Favorites and ratings are written both to the server and to the matching
 * summary entry in the shared SelectedEventHelper exhibitor list, so that list reflects the change
 * without fetching it again. Rating's setter saves on every change, so GetData loads the initial
 * rating through the backing field. A failed fetch or a hidden exhibitor makes GetData pop the
 * page from the flyout's detail navigation stack.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using LocalizedStrings = Dalladex.Fentevik.Guide.PCL.LocalizedResources.strings;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Exhibitors
{
    public class ExhibitorViewModel : BaseViewModel
    {
        #region Backing Fields
        private string _exhibitorName;
        private string _exhibitorPhoneNumber;
        private string _descriptionForDisplay;
        private string _email;
        private Command _emailLinkCommand;
        private string _logoUri;
        private string _videoUri;
        private string _website;
        private Command _youTubeHyperlinkCommand;
        private Command _websiteHyperlinkCommand;
        private string _facebookHandle;
        private Command _facebookHyperlinkCommand;
        private string _twitterHandle;
        private Command _twitterHyperlinkCommand;
        private string _boothNumber;
        private List<DocumentModel> _exhibitorDocuments;
        private bool _isExhibitorRatingAllowed;
        private int _rating;
        private bool _isFavorite;
        private bool _showMessagingLink;
        private bool _showMeetingLink;
        private bool _showEmailLink;
        #endregion

        #region Properties
        /// <summary>
        /// Set only by the id constructor. The parameterless constructor leaves it at 0, and 0 is
        /// then the id that GetData and the commands would use.
        /// </summary>
        private int ExhibitorId { get; }
        /// <summary>
        /// Written inside the background task and read after it, so the code that follows can
        /// decide whether to run the general error handler.
        /// </summary>
        private ResultCodes DataFetchResultCode { get; set; }

        public string ExhibitorName
        {
            get => _exhibitorName;
            set
            {
                _exhibitorName = value;
                RaisePropertyChange(nameof(ExhibitorName));
            }
        }
        
        public string ExhibitorPhoneNumber
        {
            get => _exhibitorPhoneNumber;
            set
            {
                _exhibitorPhoneNumber = value;
                RaisePropertyChange(nameof(ExhibitorPhoneNumber));
            }
        }

        /// <summary>
        /// Kept only to choose DescriptionForDisplay; neither value is exposed publicly.
        /// </summary>
        private string ShortDescription { get; set; }
        private string LongDescription { get; set; }

        public string DescriptionForDisplay
        {
            get => _descriptionForDisplay;
            set
            {
                _descriptionForDisplay = value;
                RaisePropertyChange(nameof(DescriptionForDisplay));
            }
        }

        public string Email
        {
            get => _email;
            private set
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

        public string LogoUri
        {
            get => _logoUri;
            set
            {
                _logoUri = value;
                RaisePropertyChange(nameof(LogoUri));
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

        public string Website
        {
            get => _website;
            set
            {
                _website = value;
                RaisePropertyChange(nameof(Website));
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
        
        public string BoothNumber
        {
            get => _boothNumber;
            set
            {
                _boothNumber = value;
                RaisePropertyChange(nameof(BoothNumber));
            }
        }

        public List<DocumentModel> ExhibitorDocuments
        {
            get => _exhibitorDocuments;
            set
            {
                _exhibitorDocuments = value;
                RaisePropertyChange(nameof(ExhibitorDocuments));
            }
        }

        public bool IsExhibitorRatingAllowed
        {
            get => _isExhibitorRatingAllowed;
            set
            {
                _isExhibitorRatingAllowed = value;
                RaisePropertyChange(nameof(IsExhibitorRatingAllowed));
            }
        }

        /// <summary>
        /// An equal value returns early, so picking the current rating again sends no save. Any
        /// other value is stored, announced and then persisted through SaveRating, which is async
        /// void and so is not awaited here.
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
                
                _rating = value;
                RaisePropertyChange(nameof(Rating));
                
                // persist changes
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
        /// Read straight from the shared event info on each access. It has no backing field and
        /// raises no change of its own.
        /// </summary>
        public bool ShowNotesLink => SelectedEventHelper.Instance.EventInfo.ShowAllNotesInApp;

        public Command FavoriteTappedCommand { get; }
        public Command NotesTappedCommand { get; }
        public ICommand PhoneHyperlinkCommand { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves ExhibitorId at 0 and every command null.
        /// </summary>
        public ExhibitorViewModel()
        {
        }

        /// <summary>
        /// Returning early when no event is loaded skips setting ExhibitorId and every command, so
        /// on that path they stay at their defaults.
        /// </summary>
        public ExhibitorViewModel(int eventExhibitorId)
        {
            // return if no event loaded.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            ExhibitorId = eventExhibitorId;

            // Does nothing for a null or empty phone number.
            PhoneHyperlinkCommand = new Command(() =>
            {
                try
                {
                    if (string.IsNullOrEmpty(ExhibitorPhoneNumber))
                    {
                        return;
                    }

                    PhoneDialer.Open(ExhibitorPhoneNumber);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            // Checks sign-in first and then event registration. Each failing case shows its own
            // message and leaves IsFavorite unchanged. The toggle and the shared list update
            // happen before the server call, which runs on a background task that is neither
            // awaited nor checked, so the page changes at once.
            FavoriteTappedCommand = new Command(() =>
            {
                try
                {
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowErrorMessage(LocalizedStrings.LogInRequired, LocalizedStrings.LogInRequiredForFeatureMessage);
                        return;
                    }
                    
                    if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        ShowErrorMessage(LocalizedStrings.RegistrationRequiredTitle, LocalizedStrings.RegistrationRequiredForAddToMyList + Environment.NewLine + Environment.NewLine + LocalizedStrings.LogInAsDifferentUserMessage);
                        return;
                    }

                    // toggle value
                    IsFavorite = !IsFavorite;

                    // save page value back to shared model in exhibitor list
                    EventExhibitorSummaryViewModel model = SelectedEventHelper.Instance.ExhibitorList.FirstOrDefault(m => m.ExhibitorId == ExhibitorId);
                    // The shared list may not contain this exhibitor, in which case only the page
                    // value and the server are updated.
                    if (model != null)
                    {
                        model.IsFavorite = IsFavorite;
                    }

                    // persist 
                    Task.Run(() =>
                    {
                        GuideApiClient.UpdateFavoriteExhibitor(ExhibitorId, IsFavorite);
                    });
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            // Runs the same sign-in and registration checks as the favorite command before opening
            // the note list. The current ExhibitorName is passed along, so it is whatever GetData
            // has set by then.
            NotesTappedCommand = new Command(() =>
            {
                try
                {
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        ShowErrorMessage(LocalizedStrings.LogInRequired, LocalizedStrings.LogInRequiredToAccessNotesMessage);
                        return;
                    }
                    
                    if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        ShowErrorMessage(LocalizedStrings.RegistrationRequiredTitle, LocalizedStrings.RegistrationRequiredToAccessNotesMessage + Environment.NewLine + Environment.NewLine + LocalizedStrings.LogInAsDifferentUserMessage);
                        return;
                    }

                    NavigationService.GoToExhibitorNoteListPage(ExhibitorId, ExhibitorName);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });
        }
        #endregion

        #region Get Data
        /// <summary>
        /// Every early return inside the task sets errorRetrievingData and skips all property
        /// assignments. After the task, a non-success code goes to the general error handler, and
        /// any error pops the page.
        /// </summary>
        public async void GetData()
        {
            bool errorRetrievingData;
            try
            {
                errorRetrievingData = false;
                IsBusy = true;
                await Task.Run(() =>
                {
                    ApiCommandResult<EventExhibitorDetailModel> result = GuideApiClient.GetEventExhibitorDetail(ExhibitorId);

                    if (result == null || result.ResultCode == ResultCodes.GeneralError)
                    {
                        // A null result is treated as a general error so that the handler after
                        // the task still runs for it.
                        DataFetchResultCode = ResultCodes.GeneralError;
                        errorRetrievingData = true;
                        return;
                    }

                    EventExhibitorDetailModel eventExhibitorDetail = result.Data;

                    DataFetchResultCode = result.ResultCode;
                    
                    // Other non-success codes are kept as returned, for
                    // GeneralErrorApiResultHandle to interpret.
                    if (DataFetchResultCode != ResultCodes.Success)
                    {
                        errorRetrievingData = true;
                        return;
                    }
                    
                    // Example: a hidden exhibitor comes back with Success but IsVisible false. The
                    // unavailable message is shown here and DataFetchResultCode stays Success, so
                    // the general handler is skipped, but errorRetrievingData is true and the page
                    // is still popped.
                    if (!eventExhibitorDetail.IsVisible)
                    {
                        ShowErrorMessage(LocalizedStrings.ExhibitorUnavailableTitle, LocalizedStrings.ExhibitorUnavailableMessage);
                        errorRetrievingData = true;
                        return;
                    }

                    ExhibitorName = eventExhibitorDetail.ExhibitorName;
                    ExhibitorPhoneNumber = eventExhibitorDetail.Phone;
                    ShortDescription = eventExhibitorDetail.Description;
                    LongDescription = eventExhibitorDetail.LongDescription;
                    // Prefers the long description, then the short one, and falls back to an empty
                    // string rather than null.
                    DescriptionForDisplay = !string.IsNullOrEmpty(LongDescription) ? LongDescription : (!string.IsNullOrEmpty(ShortDescription) ? ShortDescription : "");
                    
                    Email = eventExhibitorDetail.Email;
                    // The link is hidden when the profile opts out or has no email, but Email and
                    // EmailLinkCommand are still set below either way.
                    ShowEmailLink = eventExhibitorDetail.ShowEmailInProfile && !string.IsNullOrEmpty(eventExhibitorDetail.Email);
                    
                    LogoUri = eventExhibitorDetail.LogoUri;
                    VideoUri = eventExhibitorDetail.VideoUri;
                    Website = eventExhibitorDetail.Website;
                    FacebookHandle = eventExhibitorDetail.FacebookHandle;
                    TwitterHandle = eventExhibitorDetail.TwitterHandle;
                    // A null or empty booth number is kept as it is. Any other value is placed
                    // into the localized BoothDisplayString format.
                    BoothNumber = string.IsNullOrEmpty(eventExhibitorDetail.BoothNumber) ? eventExhibitorDetail.BoothNumber : string.Format(LocalizedStrings.BoothDisplayString, eventExhibitorDetail.BoothNumber);
                    ExhibitorDocuments = eventExhibitorDetail.ExhibitorDocuments;
                    // Needs both the event's rating setting and a signed-in user.
                    IsExhibitorRatingAllowed = SelectedEventHelper.Instance.EventInfo.AllowAttendeesToRateExhibitors && SettingsHelper.Instance.IsUserSignedIn();

                    // determine messaging/meeting links
                    EventInfoModel eventDetail = SelectedEventHelper.Instance.EventInfo;
                    bool chatEnabled = eventDetail.ShowAttendeeList && eventDetail.ShowEventMessagesInApp;
                    bool meetingsEnabled = eventDetail.ShowAttendeeList && eventDetail.ShowEventMeetingsInApp;
                    // True only when some attendee in the shared list has the same email, compared
                    // ignoring letter case, and shares their profile. The links also need the
                    // attendee list to be shown and messages or meetings to be enabled for the
                    // event.
                    bool exhibitorHasShareProfile = !string.IsNullOrEmpty(eventExhibitorDetail.Email) &&
                                                    SelectedEventHelper.Instance.AttendeeList.Any(u => string.Equals(u.Email, eventExhibitorDetail.Email, StringComparison.OrdinalIgnoreCase) && u.ShareProfile);
                    ShowMessagingLink = chatEnabled && exhibitorHasShareProfile;
                    ShowMeetingLink = meetingsEnabled && exhibitorHasShareProfile;

                    // set commands
                    WebsiteHyperlinkCommand = ThirdPartyLinkHelper.GetWebsiteLinkCommand(Website);
                    FacebookHyperlinkCommand = ThirdPartyLinkHelper.GetFacebookLinkCommand(FacebookHandle);
                    TwitterHyperlinkCommand = ThirdPartyLinkHelper.GetTwitterLinkCommand(TwitterHandle);
                    
                    EmailLinkCommand = ThirdPartyLinkHelper.GetEmailLinkCommand(Email);
                    // The video URI goes through the same website link helper as Website.
                    YouTubeHyperlinkCommand = ThirdPartyLinkHelper.GetWebsiteLinkCommand(VideoUri);
                    
                    // set rating and favorite only after commands are defined.  This allows commands for ratings and favorites to respect the initial settings
                    _rating = eventExhibitorDetail.Rating;
                    // The line above writes the backing field, not Rating, so loading does not
                    // call SaveRating and send the stored rating back to the server. This call
                    // then announces the loaded value.
                    RaisePropertyChange(nameof(Rating));
                    
                    _isFavorite = eventExhibitorDetail.IsFavorite;
                    RaisePropertyChange(nameof(IsFavorite));
                });

                // Runs for any code other than Success, including the GeneralError set for a null
                // result.
                if (DataFetchResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(DataFetchResultCode);
                }

                if (errorRetrievingData)
                {
                    // Expects the main page to be a FlyoutPage; the cast throws otherwise, and the
                    // catch below logs it.
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsLoaded = true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends the current Rating for this exhibitor. On a null or GeneralError result it shows a
        /// connection error, blocks until that helper task finishes, and leaves the shared summary
        /// unchanged. Any other result code, including a non-success one, still copies the rating
        /// into the matching shared list entry.
        /// </summary>
        private async void SaveRating()
        {
            try
            {
                IsBusy = true;
                await Task.Run(() =>
                {
                    ApiCommandResult<bool> result = GuideApiClient.SaveExhibitorRating(ExhibitorId, Rating);

                    if (result == null || result.ResultCode == ResultCodes.GeneralError)
                    {
                        Task.Run(() =>
                        {
                            ShowErrorMessage(
                                LocalizedStrings.ConnectionErrorTitle, 
                                LocalizedStrings.ConnectionErrorMessage);
                        }).Wait();
                        return;
                    }
                    
                    EventExhibitorSummaryViewModel model = SelectedEventHelper.Instance.ExhibitorList.FirstOrDefault(m => m.ExhibitorId == ExhibitorId);
                    if (model != null)
                    {
                        model.Rating = Rating;
                    }
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // reload exhibitor list for updated ratings
                SelectedEventHelper.Instance.LoadExhibitorListForEvent();
                // The exhibitor list reload above runs after success and failure alike, before the
                // busy flag is cleared.
                IsBusy = false;
            }
        }
        #endregion
    }
}
