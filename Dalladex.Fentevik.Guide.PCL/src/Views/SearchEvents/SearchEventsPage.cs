/*
 * Searches events as the user types and opens a tapped result. Text changes are debounced: each
 * change cancels the pending search and starts a one-second delay, whose continuation asks the
 * view model for matches on the UI thread. A tap loads the event through SelectedEventHelper on a
 * worker thread, then either opens the event dashboard or reports why it can't. Result codes that
 * aren't handled here go to the base page's general handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.SearchEvents;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.SearchEvents
{
    public partial class SearchEventsPage : BaseContentPage
    {
        private readonly SearchEventsViewModel _viewModel;
        /// <summary>
        /// Holds the token source for the pending search delay; it is swapped out and cancelled on
        /// each text change, so a delay still waiting when the text changes again never reaches its
        /// search.
        /// </summary>
        private CancellationTokenSource _searchTaskCancellationTokenSource = new CancellationTokenSource();

        public SearchEventsPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new SearchEventsViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
            }
            catch (System.Exception e)
            {
                e.LogException();
            }
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (!(e.Item is EventListItemModel item))
                {
                    return;
                }

                // IsBusy is set for the duration of the load, which runs on a worker thread
                // through Task.Run; the lambda writes Load's result into the captured local.
                _viewModel.IsBusy = true;
                var loadSuccessful = false;
                await Task.Run(() =>
                    loadSuccessful = SelectedEventHelper.Instance.Load(item.EventId));
                _viewModel.IsBusy = false;

                if (loadSuccessful)
                {
                    // A loaded event whose guide app is disabled stops here with an alert and no
                    // navigation.
                    if (!SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                    {
                        ShowErrorMessage(LocalizedResources.strings.AppNotAvailableForEventErrorTitle,
                            LocalizedResources.strings.AppNotAvailableForEventErrorMessage);
                        return;
                    }

                    NavigationService.GoToEventDashboardPage();
                    return;
                }

                var resultCode = SelectedEventHelper.Instance.LastFetchResultCode;
                // AccessDenied here means a private event, shown with its own alert rather than the
                // sign-out that the base handler does for this code.
                if (resultCode != null && resultCode == ResultCodes.AccessDenied)
                {
                    await DisplayAlert(LocalizedResources.strings.PrivateEvent, LocalizedResources.strings.PrivateEventAlertMessage, LocalizedResources.strings.Ok);
                    
                }
                else
                {
                    GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode);
                }
                    
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                ((ListView) sender).SelectedItem = null;
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                SearchBar.Focus();
            }
            catch (System.Exception e)
            {
                e.LogException();
            }
            
        }

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Returns when the text hasn't changed, so the pending search isn't cancelled for
                // nothing.
                if (e.NewTextValue == e.OldTextValue)
                {
                    return;
                }

                // Interlocked.Exchange stores a fresh source and returns the previous one, which
                // is then cancelled; the new source's token is read below for the next delay.
                Interlocked.Exchange(ref _searchTaskCancellationTokenSource,new CancellationTokenSource())
                    .Cancel();

                // Blank or whitespace text clears the results, and the delay cancelled just above
                // won't start a search that refills the list.
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    _viewModel.EventList = null;
                    return;
                }

                // Example: typing "co" and then "con" 400 ms later cancels the first delay, so
                // only "con" is searched, one second after the last keystroke.
                // OnlyOnRanToCompletion skips cancelled delays, and the captured context runs
                // GetData on the UI thread.
                Task.Delay(TimeSpan.FromMilliseconds(1000), _searchTaskCancellationTokenSource.Token)
                    .ContinueWith(async task =>
                        {
                            await _viewModel.GetData(e.NewTextValue);
                        }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion,
                        TaskScheduler.FromCurrentSynchronizationContext());

            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
           
        }
    }
}
