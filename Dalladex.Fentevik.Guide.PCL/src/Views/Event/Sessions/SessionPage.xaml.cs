/*
 * Code-behind for a session detail page: the constructor creates a SessionViewModel for the given
 * session id, binds it, takes the title from the selected event's agenda name and adds toolbar
 * buttons. OnAppearing subscribes to the view model's OpenAskQuestionPopup event and reloads data,
 * and OnDisappearing unsubscribes, so the ask-question handler is attached only while the page is
 * shown. The private handlers react to taps on documents, speakers, sponsors and attendees and to
 * the check-in/out button. Document actions are gated on two availability flags, and asking a
 * question is checked with the API before any popup opens. Every method except the message lookup
 * catches and logs its exceptions instead of rethrowing.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Command = Xamarin.Forms.Command;
using MenuItem = Xamarin.Forms.MenuItem;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Sessions
{
    public partial class SessionPage : BaseContentPage
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and used by every handler; if InitializeComponent throws
        /// first, it stays null and later calls end in the logging catch blocks.
        /// </summary>
        private readonly SessionViewModel _viewModel;

        #endregion

        #region Constructors

        public SessionPage(int sessionId)
        {
            // Setup failures are logged rather than propagated, so the page is still constructed,
            // possibly without a view model or toolbar items.
            try
            {
                #region Binding

                InitializeComponent();

                _viewModel = new SessionViewModel(sessionId);
                // Error messages raised inside the view model are shown through the page's
                // OnShowErrorMessage.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;

                var agendaName = SelectedEventHelper.Instance.EventInfo?.AgendaDisplayName;
                // When the event info is missing or AgendaDisplayName is null or empty, the
                // localized "Agenda" string is used instead.
                Title = !string.IsNullOrEmpty(agendaName) ? agendaName : LocalizedResources.strings.Agenda;

                #endregion

                #region Toolbar Buttons

                // The profile button is added only for users registered for the selected event;
                // the home button below is added in every case.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(
                        new ToolbarItem
                        {
                            Order = ToolbarItemOrder.Primary,
                            Priority = 0,
                            Command = new Command(NavigationService.GoToProfile),
                            IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                        });
                }

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });

                #endregion
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Override Methods

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // The subscription is paired with the removal in OnDisappearing; without that
                // removal, each return to the page would add another handler and one request could
                // open several popups. GetData runs on every appearance, so data is refreshed
                // after returning from other pages or popups.
                _viewModel.OpenAskQuestionPopup += OpenAskQuestionPopup;
                _viewModel.GetData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                _viewModel.OpenAskQuestionPopup -= OpenAskQuestionPopup;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the view model's RequiredOptions in a popup; async void because it serves as an
        /// event handler, so its errors must be caught here.
        /// </summary>
        private async void OpenRequiredOptionsForSessionPopup(object sender, EventArgs e)
        {
            try
            {
                var popupPage = new RequiredOptionsForSessionPopupPage(_viewModel.RequiredOptions);
                await Navigation.PushPopupAsync(popupPage);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Raised by the view model with a session id; the API is asked whether this registration
        /// may ask a question, and then either an error, a reason message or the question popup is
        /// shown.
        /// </summary>
        private async void OpenAskQuestionPopup(int sessionId)
        {
            try
            {
                // Reads UserProfile without a null check; if it is null, the resulting exception
                // is logged and nothing is shown.
                var registrationId = SelectedEventHelper.Instance.UserProfile.RegistrationId;
                ResultCodes? dataFetchResultCode = null;
                // This starts as NotAvailable, so the question popup opens only when the server's
                // answer explicitly says Success.
                var resultCode = CanAttendeeAskQuestionResultCode.NotAvailable;

                // The API call is synchronous, so it runs on a worker thread; the lambda writes
                // the captured locals, which are read only after the await.
                await Task.Run(() =>
                {
                    var result = GuideApiClient.CanAttendeeAskQuestionForSession(sessionId, registrationId);

                    // A null response and a connection error are treated alike, and resultCode
                    // keeps its starting value.
                    if (result == null || result.ResultCode == ResultCodes.ConnectionError)
                    {
                        dataFetchResultCode = ResultCodes.ConnectionError;

                        return;
                    }

                    // Any other response, whatever its ResultCode, has its Data taken as the
                    // answer.
                    resultCode = result.Data;
                });

                // dataFetchResultCode is only ever set to ConnectionError, so this branch covers
                // exactly the null and connection-error cases.
                if (dataFetchResultCode != null && dataFetchResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(dataFetchResultCode);
                }

                else if (resultCode != CanAttendeeAskQuestionResultCode.Yes)
                {
                    // Every code other than Yes, e.g. QuestionLimitReached, shows the text chosen
                    // by GetMessageForCanAttendeeAskQuestionResultCode.
                    ShowErrorMessage(LocalizedResources.strings.CannotAskQuestionTitle,
                        GetMessageForCanAttendeeAskQuestionResultCode(resultCode));
                }

                else
                {
                    // Reached only when the server answered Yes.
                    var popupPage = new AskQuestionPopupPage(sessionId);
                    await Navigation.PushPopupAsync(popupPage);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The tapped DocumentModel arrives as the gesture's parameter; the unregistered check
        /// comes first, so a document with both flags set shows the unregistered message.
        /// </summary>
        private async void ViewDocument_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                var documentModel = (eventArgs as TappedEventArgs)?.Parameter as DocumentModel;

                if (documentModel == null)
                {
                    return;
                }

                if (documentModel.NotAvailableToUnregistered)
                {
                    await DisplayAlert(LocalizedResources.strings.DocumentNotAvailable,
                        LocalizedResources.strings.DocumentNotAvailableToUnregistered,
                        LocalizedResources.strings.Close);
                }

                else if (documentModel.NotAvailableUntilSessionStarts)
                {
                    await DisplayAlert(LocalizedResources.strings.DocumentNotAvailable,
                        LocalizedResources.strings.DocumentNotAvailableUntilSessionStarts,
                        LocalizedResources.strings.Close);
                }

                else
                {
                    // IsBusy is set only on the path that opens the file; the finally block clears
                    // it on every path, including the early return.
                    IsBusy = true;

                    var isFileOpenedSuccessfully = await
                        CommonHelper.OpenFileInPdfViewerOrNativeApplication(documentModel);

                    // False means neither the PDF viewer nor a native application could open the
                    // file.
                    if (isFileOpenedSuccessfully == false)
                    {
                        await DisplayAlert(LocalizedResources.strings.NoApplicationFoundTitle,
                            LocalizedResources.strings.NoApplicationFoundMessage,
                            LocalizedResources.strings.Close);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Uses the same availability gating as viewing; the download result is not inspected.
        /// </summary>
        private async void DownloadDocument_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                var documentModel = (eventArgs as TappedEventArgs)?.Parameter as DocumentModel;

                if (documentModel == null)
                {
                    return;
                }

                if (documentModel.NotAvailableToUnregistered)
                {
                    await DisplayAlert(LocalizedResources.strings.DocumentNotAvailable,
                        LocalizedResources.strings.DocumentNotAvailableToUnregistered,
                        LocalizedResources.strings.Close);
                }

                else if (documentModel.NotAvailableUntilSessionStarts)
                {
                    await DisplayAlert(LocalizedResources.strings.DocumentNotAvailable,
                        LocalizedResources.strings.DocumentNotAvailableUntilSessionStarts,
                        LocalizedResources.strings.Close);
                }

                else
                {
                    IsBusy = true;

                    await CommonHelper.DownloadDocument(documentModel);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Uses the same gating, then fetches the file to a local path and hands it to the platform
        /// share sheet.
        /// </summary>
        private async void ShareDocument_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                var documentModel = (eventArgs as TappedEventArgs)?.Parameter as DocumentModel;

                if (documentModel == null)
                {
                    return;
                }

                if (documentModel.NotAvailableToUnregistered)
                {
                    await DisplayAlert(LocalizedResources.strings.DocumentNotAvailable,
                        LocalizedResources.strings.DocumentNotAvailableToUnregistered,
                        LocalizedResources.strings.Close);
                }

                else if (documentModel.NotAvailableUntilSessionStarts)
                {
                    await DisplayAlert(LocalizedResources.strings.DocumentNotAvailable,
                        LocalizedResources.strings.DocumentNotAvailableUntilSessionStarts,
                        LocalizedResources.strings.Close);
                }

                else
                {
                    IsBusy = true;

                    var localFilePath = await CommonHelper.FetchFileAsync(documentModel.DocumentUri,
                        documentModel.FileName, false);

                    // On iOS tablets the share popover is anchored to the tapped view's bounds; on
                    // other devices an empty rectangle is passed.
                    var request = new ShareFileRequest
                    {
                        File = new ShareFile(localFilePath),
                        PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS &&
                                                   DeviceInfo.Idiom == DeviceIdiom.Tablet
                            ? ViewHelper.GetBoundingRectangle(sender)
                            : System.Drawing.Rectangle.Empty
                    };

                    await Share.RequestAsync(request);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Three guards run in order (signed in, registered for the event, session included in the
        /// registration), and the first one that fails shows its message and stops.
        /// </summary>
        private async void CheckInOutButton_OnClick(object sender, EventArgs e)
        {
            try
            {
                if (SettingsHelper.Instance.IsUserSignedIn() == false)
                {
                    ShowErrorMessage(LocalizedResources.strings.LogInRequired,
                        LocalizedResources.strings.LogInRequiredToSelfCheckIn);

                    return;
                }

                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent() == false)
                {
                    ShowErrorMessage(LocalizedResources.strings.RegistrationRequiredTitle,
                        LocalizedResources.strings.RegistrationRequiredForSelfCheckIn +
                        Environment.NewLine + Environment.NewLine +
                        LocalizedResources.strings.LogInAsDifferentUserMessage);

                    return;
                }

                if (_viewModel.CanAttendeeAttendSession == false)
                {
                    ShowErrorMessage(LocalizedResources.strings.NotAvailableTitle,
                        LocalizedResources.strings.SessionNotIncludedInRegistrationMessage);

                    return;
                }

                // The direction follows the current state: not checked in means checking in, which
                // uses IsCheckInCodeRequired; already checked in means checking out, which uses
                // IsCheckOutCodeRequired.
                var isCheckingIn = _viewModel.IsCheckedIn == false;
                var isCodeRequired = isCheckingIn
                    ? _viewModel.IsCheckInCodeRequired
                    : _viewModel.IsCheckOutCodeRequired;

                // Passing GetData lets the popup reload the session after a check-in or check-out
                // changes its state.
                var popupPage = new CheckInOutCodePopupPage(_viewModel.SessionId, isCheckingIn, isCodeRequired)
                {
                    OnReloadSession = _viewModel.GetData
                };

                await Navigation.PushPopupAsync(popupPage);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the profile page when the profile status link is tapped.
        /// </summary>
        private void ProfileStatusLinkTapped(object sender, EventArgs e)
        {
            try
            {
                NavigationService.GoToProfile();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Taps whose parameter is not an EventSpeakerSummaryModel are ignored; otherwise
        /// navigation goes through the view model by speaker id.
        /// </summary>
        private void SpeakerListItem_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                var selectedItem = (eventArgs as TappedEventArgs)?.Parameter as EventSpeakerSummaryModel;

                if (selectedItem == null)
                {
                    return;
                }

                _viewModel.GoToSelectedSpeaker(selectedItem.EventSpeakerId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same pattern as the speaker handler, navigating by SponsorId.
        /// </summary>
        private void SponsorListItem_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                var selectedItem = (eventArgs as TappedEventArgs)?.Parameter as EventSponsorSummaryModel;

                if (selectedItem == null)
                {
                    return;
                }

                _viewModel.GoToSelectedSponsor(selectedItem.SponsorId);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Unlike the speaker and sponsor handlers, passes the whole item view model rather than an
        /// id.
        /// </summary>
        private void AttendeeListItem_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                var selectedItem = (eventArgs as TappedEventArgs)?.Parameter as
                    ViewModel.Event.AttendeeList.AttendeeListItemViewModel;

                if (selectedItem == null)
                {
                    return;
                }

                _viewModel.GoToSelectedAttendee(selectedItem);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Yes maps to an empty string, though OpenAskQuestionPopup never asks for it because Yes
        /// opens the popup; any code not listed falls to the general error message.
        /// </summary>
        private static string GetMessageForCanAttendeeAskQuestionResultCode(
            CanAttendeeAskQuestionResultCode resultCode)
        {
            switch (resultCode)
            {
                case CanAttendeeAskQuestionResultCode.Yes:
                    return string.Empty;

                case CanAttendeeAskQuestionResultCode.QuestionLimitReached:
                    return LocalizedResources.strings.QAndAQuestionLimitReached;

                case CanAttendeeAskQuestionResultCode.NotAvailable:
                    return LocalizedResources.strings.QAndANotOpen;

                default:
                    return LocalizedResources.strings.GeneralErrorMessage;
            }
        }

        #endregion
    }
}
