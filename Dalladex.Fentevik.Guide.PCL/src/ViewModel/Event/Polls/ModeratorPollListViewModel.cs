/*
 * Backs a moderator's list of polls for one session, split into a draft tab and a posted tab. The
 * constructor that takes a session id checks sign-in and moderator rights, navigates away if
 * either fails, and otherwise creates the refresh and tab-switch commands. GetData fetches the
 * polls on a background task, rebuilds DraftPolls and PostedPolls, and then points
 * SelectedPollList at the list for the current tab. The SelectedPollList setter refreshes
 * DisplayMessage. PostPoll posts a draft, shows a success flag for about two seconds and then
 * reloads through GetData.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
    public class ModeratorPollListViewModel : BaseViewModel
    {
        private bool _showActionSuccessfulMessage = false;

        /// <summary>
        /// With this constructor the commands stay null and SelectedSessionId stays 0, so GetData
        /// ends with GeneralError.
        /// </summary>
        public ModeratorPollListViewModel()
        {
        }

        /// <summary>
        /// Must be positive for GetData to call the API.
        /// </summary>
        public int SelectedSessionId { get; set; }

        public bool ShowActionSuccessfulMessage
        {
            get => _showActionSuccessfulMessage;
            set => SetProperty(ref _showActionSuccessfulMessage, value);
        }

        public string SelectedSessionTitle { get; set; }


        private ObservableCollection<PollSummaryViewModel> _draftPolls = new ObservableCollection<PollSummaryViewModel>();
        public ObservableCollection<PollSummaryViewModel> DraftPolls
        {
            get => _draftPolls;
            set => SetProperty(ref _draftPolls, value);
        }

        private ObservableCollection<PollSummaryViewModel> _postedPolls = new ObservableCollection<PollSummaryViewModel>();
        public ObservableCollection<PollSummaryViewModel> PostedPolls
        {
            get => _postedPolls;
            set => SetProperty(ref _postedPolls, value);
        }

        private ObservableCollection<PollSummaryViewModel> _selectedPollList = new ObservableCollection<PollSummaryViewModel>();
        /// <summary>
        /// Setting the list also recomputes DisplayMessage from the current status. Set
        /// SelectedModeratorPollStatus first, so the empty-list message matches the tab being
        /// shown.
        /// </summary>
        public ObservableCollection<PollSummaryViewModel> SelectedPollList
        {
            get => _selectedPollList;
            set
            {
                SetProperty(ref _selectedPollList, value);
                UpdateDisplayMessage();
            }
        }

        private ModeratorPollStatus _selectedModeratorPollStatus;
        public ModeratorPollStatus SelectedModeratorPollStatus
        {
            get => _selectedModeratorPollStatus;
            // ShowAddPollIcon is derived from this value, so its change is raised by hand.
            set
            {
                SetProperty(ref _selectedModeratorPollStatus, value);
                RaisePropertyChange(nameof(ShowAddPollIcon));
            }
        }

        private string _displayMessage;
        public string DisplayMessage
        {
            get => _displayMessage;
            set => SetProperty(ref _displayMessage, value);
        }

        private ResultCodes? _dataFetchResultCode;
        public ResultCodes? DataFetchResultCode
        {
            get => _dataFetchResultCode;
            set => SetProperty(ref _dataFetchResultCode, value);
        }

        /// <summary>
        /// The add icon is shown only on the draft tab.
        /// </summary>
        public bool ShowAddPollIcon => SelectedModeratorPollStatus == ModeratorPollStatus.Draft;

        public Command RefreshCommand { get; set; }
        public Command ShowDraftPollsCommand { get; set; }
        public Command ShowPostedPollsCommand { get; set; }

        /// <summary>
        /// If the user is not signed in, or the event is not loaded or the user is not its
        /// moderator, this navigates away and returns before any command is created. Any exception
        /// is logged and swallowed, which can also leave the commands unset.
        /// </summary>
        public ModeratorPollListViewModel(int selectedSessionId, string selectedSessionTitle)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    NavigationService.LogOutAndGoToLogInEmailPage();
                    return;
                }

                if (!SelectedEventHelper.Instance.IsLoaded() || !SelectedEventHelper.Instance.IsModeratorForEvent)
                {
                    NavigationService.GoToRootPage();
                    return;
                }


                SelectedModeratorPollStatus = ModeratorPollStatus.Draft;
                SelectedSessionId = selectedSessionId;
                SelectedSessionTitle = selectedSessionTitle;
                RefreshCommand = new Command(GetData);
                // Does nothing if the draft tab is already selected. It sets the status before the
                // list so that UpdateDisplayMessage picks the draft message.
                ShowDraftPollsCommand = new Command(() =>
                {
                    if (SelectedModeratorPollStatus == ModeratorPollStatus.Draft)
                        return;

                    SelectedModeratorPollStatus = ModeratorPollStatus.Draft;
                    SelectedPollList = DraftPolls;
                });
                ShowPostedPollsCommand = new Command(() =>
                {
                    if (SelectedModeratorPollStatus == ModeratorPollStatus.Posted)
                        return;

                    SelectedModeratorPollStatus = ModeratorPollStatus.Posted;
                    SelectedPollList = PostedPolls;
                });
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Ignores a null item. A posted poll opens its detail page; a draft reopens the new-poll
        /// page with its session and poll id so it can be edited.
        /// </summary>
        public static void GoToSelectedItem(PollSummaryViewModel item)
        {
            try
            {
                if (item == null)
                    return;

                if (item.IsPosted)
                {
                    NavigationService.GoToModeratorPostedPollDetailPage(item.PollId);
                    return;
                }

                NavigationService.GoToNewPollPage(item.SessionId, item.SessionTitle, item.PollId);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void GetData()
        {
            // The whole fetch is queued on the main thread so that property changes reach bound
            // views; only the API call runs inside Task.Run.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    // Clears the previous results first, so any early return or failure leaves
                    // both tabs empty.
                    DisplayMessage = string.Empty;
                    DataFetchResultCode = null;
                    PostedPolls = new ObservableCollection<PollSummaryViewModel>();
                    DraftPolls = new ObservableCollection<PollSummaryViewModel>();


                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        DisplayMessage = strings.LogInRequiredToAccessPollsMessage;
                        return;
                    }

                    await Task.Run(() =>
                    {
                        // Only positive session ids are fetched. The parameterless constructor
                        // leaves the id at 0, which ends here with GeneralError.
                        if (SelectedSessionId <= 0)
                        {
                            DataFetchResultCode = ResultCodes.GeneralError;
                            return;
                        }


                        // This call blocks, which is why it runs on the background task.
                        var apiResult = GuideApiClient.GetModeratorPollListForSession(SelectedSessionId);
                        // A null result is treated the same as GeneralError.
                        if (apiResult == null || apiResult.ResultCode == ResultCodes.GeneralError)
                        {
                            DataFetchResultCode = ResultCodes.GeneralError;
                            return;
                        }

                        // A non-success code other than GeneralError is kept here and handled
                        // after the await.
                        DataFetchResultCode = apiResult.ResultCode;
                        if (DataFetchResultCode != ResultCodes.Success)
                            return;

                        // A null or empty Data list leaves the code at Success with empty lists,
                        // so the finally block shows the "no polls found" message.
                        if (apiResult.Data == null)
                            return;

                        if (apiResult.Data.Count == 0)
                            return;

                        var dataList = ConvertModelHelper.ConvertApiPollListToViewModels(apiResult.Data);
                        if (dataList == null)
                        {
                            DataFetchResultCode = ResultCodes.GeneralError;
                            return;
                        }

                        // Sorts newest PostedOn first, then splits the result by IsPosted. Where
                        // keeps that order, so both lists stay newest first.
                        var sortedList = new ObservableCollection<PollSummaryViewModel>(dataList.OrderByDescending(x => x.PostedOn));
                        DraftPolls = new ObservableCollection<PollSummaryViewModel>(sortedList.Where(x => !x.IsPosted));
                        PostedPolls = new ObservableCollection<PollSummaryViewModel>(sortedList.Where(x => x.IsPosted));

                    });

                    // The code is null only when the sign-in check returned before the task ran.
                    // Every other code except Success goes to the shared error handler.
                    if (DataFetchResultCode != null && DataFetchResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(DataFetchResultCode);
                    }
                }
                catch (Exception e)
                {
                    e.LogException();

                }
                finally
                {
                    IsBusy = false;
                    // Runs on every path. It rebinds the selected tab to the newly built
                    // collections, which also recomputes DisplayMessage.
                    UpdateSelectedPollList();
                }
            });
        }

        private void UpdateSelectedPollList()
        {
            try
            {
                // Any status other than Posted falls through to the draft list.
                if (SelectedModeratorPollStatus == ModeratorPollStatus.Posted)
                {
                    SelectedPollList = PostedPolls;
                    return;
                }

                SelectedPollList = DraftPolls;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void UpdateDisplayMessage()
        {
            try
            {
                // A non-empty list clears the message. An empty one picks the message by tab; for
                // example, the Posted tab with zero posted polls shows NoPostedPollsFound.
                if (SelectedPollList.Count > 0)
                {
                    DisplayMessage = null;
                    return;
                }

                DisplayMessage = SelectedModeratorPollStatus == ModeratorPollStatus.Draft
                    ? strings.NoDraftPollsFound
                    : strings.NoPostedPollsFound;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// An async void handler, so every exception is caught here and IsBusy is reset in the
        /// catch.
        /// </summary>
        public async void PostPoll(PollSummaryViewModel poll)
        {
            try
            {
                IsBusy = true;
                var pollPosted = false;
                string errorMessage = null;

                await Task.Run(() =>
                {
                    var apiResult = GuideApiClient.PostPollWithResultCode(poll.PollId);
                    // There are three failure cases. A null result or GeneralError means the
                    // server could not be reached. Any other non-success API code gets the
                    // credentials message. Only Success goes on to read Data as a
                    // PostPollResultCode.
                    if (apiResult == null || apiResult.ResultCode == ResultCodes.GeneralError)
                    {
                        errorMessage = strings.UnableConnectToServer;
                        return;
                    }

                    if (apiResult.ResultCode != ResultCodes.Success)
                    {
                        errorMessage = strings.InvalidCredentialsMessage;
                        return;
                    }

                    // Unknown PostPollResultCode values fall to the default and get the generic
                    // post-failed message.
                    switch (apiResult.Data)
                    {
                        case PostPollResultCode.Success:
                            pollPosted = true;
                            break;
                        case PostPollResultCode.GeneralError:
                            errorMessage = strings.PostPollFailed;
                            break;
                        case PostPollResultCode.AccessDenied:
                            errorMessage = strings.PostPollFailedAccessDenied;
                            break;
                        default:
                            errorMessage = strings.PostPollFailed;
                            break;
                    }
                });

                // Busy is cleared before either the error alert or the success flag is shown.
                IsBusy = false;

                if (!pollPosted)
                {
                    // Falls back to PostPollFailed if no branch set a message.
                    errorMessage = string.IsNullOrEmpty(errorMessage) ? strings.PostPollFailed : errorMessage;
                    ShowErrorMessage(strings.Alert, errorMessage);
                    return;
                }

                IsBusy = false;
                ShowActionSuccessfulMessage = true;
                // The success flag stays on for about 2000 ms. The continuation runs off the main
                // thread, so the reset is sent back to it. GetData then reloads the lists so they
                // show the newly posted poll.
                await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() => ShowActionSuccessfulMessage = false));
                GetData();
            }
            catch (Exception e)
            {
                e.LogException();
                IsBusy = false;
            }
        }

    }
}
