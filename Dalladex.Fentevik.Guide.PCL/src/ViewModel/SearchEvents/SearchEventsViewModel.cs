/*
 * Runs an event search against the guide API and exposes the matches as a bindable list, along
 * with a failure flag and a sign-in link for signed-out users. GetData does the work on a
 * background task and toggles IsBusy around it. On any failure it clears the list, sets the flag
 * and passes an error code to the shared error handler.
 */
namespace Dalladex.Fentevik.Guide.PCL.ViewModel.SearchEvents
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Api.Models;
    using Api.Models.Guide;
    using Helpers;
    using Helpers.Extensions;
    using Shared;
    using Xamarin.Forms;

    public class SearchEventsViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty collection, so bindings see a non-null list before the first search.
        /// </summary>
        private ObservableCollection<EventListItemModel> _eventList = new ObservableCollection<EventListItemModel>();

        private bool _eventFetchFailed;

        private bool _showSignInLink;

        /// <summary>
        /// The setter replaces the whole collection and raises a change notification; this class
        /// never adds items one at a time.
        /// </summary>
        public ObservableCollection<EventListItemModel> EventList
        {
            get => _eventList;
            set
            {
                _eventList = value;
                this.RaisePropertyChange(nameof(EventList));
            }
        }

        public bool EventFetchFailed
        {
            get => _eventFetchFailed;
            set
            {
                _eventFetchFailed = value;
                this.RaisePropertyChange(nameof(EventFetchFailed));
            }
        }

        public bool ShowSignInLink
        {
            get => _showSignInLink;
            set
            {
                _showSignInLink = value;
                this.RaisePropertyChange(nameof(ShowSignInLink));
            }
        }

        /// <summary>
        /// Each read builds a new Command that opens the email sign-in page.
        /// </summary>
        public Command SignInCommand
        {
            get
            {
                return new Command(() => { NavigationService.GoToLogInEmailPage(); });
            }
        }

        public SearchEventsViewModel()
        {
            // Computed once here, from the sign-in state at construction.
            ShowSignInLink = !SettingsHelper.Instance.IsUserSignedIn();
        }

        public async Task GetData(string searchText)
        {
            // The API call is synchronous inside Task.Run, so awaiting GetData does not block the
            // caller's thread during the request.
            await Task.Run(() =>
            {
                try
                {
                    IsBusy = true;

                    var eventListApiResult = GuideApiClient.GetEventListItems(searchText);

                    // A null result, null data or a non-success code each count as failure. An
                    // empty data list with Success is a normal empty result.
                    if (eventListApiResult?.Data == null || eventListApiResult.ResultCode != ResultCodes.Success)
                    {
                        this.EventFetchFailed = true;
                        this.EventList = new ObservableCollection<EventListItemModel>();

                        // The error is reported with this call's ResultCode, or GeneralError when
                        // no result came back.
                        this.GeneralErrorApiResultHandle(eventListApiResult != null ? eventListApiResult.ResultCode : ResultCodes.GeneralError, "");

                        return;
                    }

                    //--- Set search events data
                    this.EventList = new ObservableCollection<EventListItemModel>(eventListApiResult.Data);

                    // The flag is cleared only after the new list is in place.
                    this.EventFetchFailed = false;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    this.EventFetchFailed = true;
                    this.EventList = new ObservableCollection<EventListItemModel>();

                    // Exceptions are reported as GeneralError after clearing the list, matching
                    // the failed-result path.
                    this.GeneralErrorApiResultHandle(ResultCodes.GeneralError, "");
                }
                finally
                {
                    // Runs on every path, including the early return after a failed result, so the
                    // busy state is always cleared.
                    IsBusy = false;
                }
            });
        }
    }
}
