/*
 * Keeps the signed-in user's conversations for the selected event and refreshes them by polling.
 * GetData does a full load: it checks sign-in and event registration, fetches every conversation,
 * sorts them newest first into the unfiltered list, builds the filtered list from it, and then
 * starts a five-second timer. Each tick calls RefreshConversationList, which asks only for
 * conversations after _lastRetrievedMessageId and merges them into both lists. Changing the filter
 * text rebuilds the filtered list by matching it against full names with both sides lowercased.
 * The page calls StopConversationListTimer to end polling, and a later GetData allows polling
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Messages
{
    public class ConversationListViewModel : BaseViewModel
    {
        /// <summary>
        /// Every conversation from the last full load, plus any that polling added; ApplyFilter
        /// reads it to build the list the page shows.
        /// </summary>
        private ObservableCollection<UserConversationSummaryViewModel> _unfilteredConversationList = new ObservableCollection<UserConversationSummaryViewModel>();
        /// <summary>
        /// The list the page shows. It is replaced with a new collection each time rather than
        /// edited in place, so bindings see one property change.
        /// </summary>
        private ObservableCollection<UserConversationSummaryViewModel> _filteredConversationList = new ObservableCollection<UserConversationSummaryViewModel>();
        private string _conversationSummaryFilterText;
        /// <summary>
        /// Cursor for incremental refreshes. GetData resets it to 0 and does not raise it; only a
        /// polling result raises it.
        /// </summary>
        private int _lastRetrievedMessageId;
        private string _mustBeRegisteredUserMessage;
        private StoppableTimer _refreshConversationListTimer;
        /// <summary>
        /// Set by StopConversationListTimer and cleared by GetData. While set, a refresh that
        /// finishes does not restart the timer.
        /// </summary>
        private bool _pollingStoppedByPage;
        private Command _refreshCommand;
        private ICommand _showAttendeeList;

        public ConversationListViewModel()
        {
            try
            {
                // Without a loaded event the page is abandoned for the root page, and both
                // commands stay null.
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                // A manual refresh merges into the current lists instead of clearing them.
                RefreshCommand = new Command(() => { RefreshConversationList(false); });
                ShowAttendeeList = new Command(NavigationService.GoToAttendeeSelectionPage);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// A registered user sees the add icon until the event has ended long ago, and the disabled
        /// icon after that. An unregistered user sees neither icon.
        /// </summary>
        public bool ShowAddConversationIcon => SelectedEventHelper.Instance.IsUserRegisteredForEvent() && !SelectedEventHelper.Instance.EventEndedLongAgo();

        public bool ShowDisabledAddConversationIcon => SelectedEventHelper.Instance.IsUserRegisteredForEvent() && SelectedEventHelper.Instance.EventEndedLongAgo();

        public ObservableCollection<UserConversationSummaryViewModel> UnfilteredConversationSummaryList
        {
            get => _unfilteredConversationList;
            set => SetProperty(ref _unfilteredConversationList, value);
        }

        public ObservableCollection<UserConversationSummaryViewModel> FilteredConversationList
        {
            get => _filteredConversationList;
            set => SetProperty(ref _filteredConversationList, value);
        }

        public string ConversationSummaryFilterText
        {
            get => _conversationSummaryFilterText;
            set
            {
                // SetProperty returns true only when the text changed, so assigning the same text
                // does not rebuild the list.
                if (SetProperty(ref _conversationSummaryFilterText, value))
                {
                    ApplyFilter();
                }
            }
        }

        public string MustBeRegisteredUserMessage
        {
            get => _mustBeRegisteredUserMessage;
            set => SetProperty(ref _mustBeRegisteredUserMessage, value);
        }

        public ICommand ShowAttendeeList
        {
            get => _showAttendeeList;
            set => SetProperty(ref _showAttendeeList, value);
        }

        public Command RefreshCommand
        {
            get => _refreshCommand;
            set => SetProperty(ref _refreshCommand, value);
        }

        public static void GoToConversation(string recipientEmail)
        {
            try
            {
                NavigationService.GoToConversationDetailPage(recipientEmail);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void StopConversationListTimer()
        {
            try
            {
                // The flag is set before stopping, so a refresh already in flight sees it in its
                // finally block and leaves the timer stopped.
                _pollingStoppedByPage = true;
                _refreshConversationListTimer?.Stop();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        private void ApplyFilter()
        {
            try
            {
                // If the source list is null, the filtered list becomes an empty collection
                // instead of throwing.
                if (_unfilteredConversationList == null)
                {
                    FilteredConversationList = new ObservableCollection<UserConversationSummaryViewModel>();
                    return;
                }

                // Both the name and the filter are lowercased, so "ann" matches "Joanne Smith". A
                // null or empty filter keeps every item.
                var filtered = !string.IsNullOrEmpty(ConversationSummaryFilterText)
                    ? _unfilteredConversationList.Where(x => x.UserFullName.ToLower().Contains(ConversationSummaryFilterText.ToLower()))
                    : _unfilteredConversationList;

                FilteredConversationList = new ObservableCollection<UserConversationSummaryViewModel>(filtered);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        /// <summary>
        /// This is async void, so callers cannot await it and every exception has to be handled
        /// here. The early returns for sign-in and registration still pass through finally, which
        /// clears IsBusy and starts polling.
        /// </summary>
        public async void GetData()
        {
            // Set inside the background task and read after the await. It stays null when the
            // method returns before fetching.
            ResultCodes? dataFetchResultCode = null;
                
            try
            {
                IsBusy = true;
                _pollingStoppedByPage = false;
                // Cleared first so that an earlier notice disappears once the user is signed in
                // and registered.
                MustBeRegisteredUserMessage = null;
                    

                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    MustBeRegisteredUserMessage = strings.LogInRequiredToAccessMessagesMessage;
                    return;
                }

                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    MustBeRegisteredUserMessage = strings.RegistrationRequiredToAccessMessagesMessage + Environment.NewLine + Environment.NewLine + strings.LogInAsDifferentUserMessage;
                    return;
                }
                    
                // The API call runs on a worker thread. The property setters and ApplyFilter
                // inside this lambda also run on that thread.
                await Task.Run(() =>
                {
                    _lastRetrievedMessageId = 0;
                    var result = GuideApiClient.GetConversationsForUser(null);

                    // A missing result is treated as a general error, so the handler after the
                    // await reports it.
                    if (result == null || result.ResultCode == ResultCodes.GeneralError)
                    {
                        dataFetchResultCode = ResultCodes.GeneralError;
                        UnfilteredConversationSummaryList = new ObservableCollection<UserConversationSummaryViewModel>();
                        return;
                    }

                    dataFetchResultCode = result.ResultCode;

                    // Any other non-success code leaves the list empty and is reported after the
                    // await. Success with no data also leaves it empty but is not reported.
                    if (dataFetchResultCode != ResultCodes.Success || result.Data == null)
                    {
                        UnfilteredConversationSummaryList = new ObservableCollection<UserConversationSummaryViewModel>();
                        return;
                    }

                    var newUserConversations = ConvertModelHelper.ConvertApiUserConversationSummaryModelsToViewModels(result.Data);

                    if (newUserConversations == null)
                    {
                        UnfilteredConversationSummaryList = new ObservableCollection<UserConversationSummaryViewModel>();
                        return;
                    }

                    // Newest conversation first. For example, ids 42, 57 and 13 become 57, 42, 13.
                    var sortedConversations = new ObservableCollection<UserConversationSummaryViewModel>(newUserConversations.OrderByDescending(x => x.LastMessageId));   
                    UnfilteredConversationSummaryList = new ObservableCollection<UserConversationSummaryViewModel>(sortedConversations);
                    // The filtered list is rebuilt only on this path. The empty-result paths above
                    // replace the unfiltered list but do not call ApplyFilter.
                    ApplyFilter();
                });

                // Only a non-success code reaches the shared error handler. Null, meaning no fetch
                // happened, skips it.
                if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(dataFetchResultCode);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();

                UnfilteredConversationSummaryList = new ObservableCollection<UserConversationSummaryViewModel>();
            }
            finally
            {
                IsBusy = false;

                RestartConversationListTimer();
            }
        }

        /// <summary>
        /// Incremental refresh, called by the timer tick and by RefreshCommand, both with
        /// reloadList false. When reloadList is true, both lists are cleared before merging.
        /// </summary>
        private async void RefreshConversationList(bool reloadList)
        {
            try
            {   
                try
                {       
                    // Polling stops while a fetch is in flight so ticks cannot overlap. The
                    // finally block starts it again unless the page has stopped polling.
                    _refreshConversationListTimer?.Stop();

                    if (reloadList)
                    {
                        UnfilteredConversationSummaryList = new ObservableCollection<UserConversationSummaryViewModel>();
                        FilteredConversationList = new ObservableCollection<UserConversationSummaryViewModel>();
                    }

                    // Stays empty unless the fetch succeeds with data, so every failure ends at
                    // the count check after the await.
                    var newConversations = new List<UserConversationSummaryViewModel>();

                    await Task.Run(() =>
                    {
                        var result = GuideApiClient.GetConversationsForUser(_lastRetrievedMessageId);
                            
                        if (result == null || result.ResultCode == ResultCodes.GeneralError)
                        {
                            return;
                        }

                        if (result.ResultCode != ResultCodes.Success || result.Data == null)
                        {
                            return;
                        }

                        newConversations = ConvertModelHelper.ConvertApiUserConversationSummaryModelsToViewModels(result.Data);

                        if (newConversations == null || newConversations.Count < 1)
                        {
                            return;
                        }

                        // Moves the cursor to the newest message seen. For example, summaries with
                        // ids 57 and 61 set it to 61.
                        _lastRetrievedMessageId = newConversations.Max(c => c.LastMessageId);
                    });

                    if (newConversations == null || newConversations.Count <= 0)
                    {
                        return;
                    }

                    foreach (var newConversation in newConversations)
                    {
                        // Matches by RecipientUserId. A known partner's summary is updated in
                        // place, and a new partner is inserted at the top. The unfiltered list is
                        // not re-sorted afterwards.
                        var existingConversation = UnfilteredConversationSummaryList.FirstOrDefault(u => u.RecipientUserId == newConversation.RecipientUserId);

                        if (existingConversation == null)
                        {
                            UnfilteredConversationSummaryList.Insert(0, newConversation);
                            continue;
                        }

                        // Only the fields that a new message changes are copied. Name, email and
                        // photo keep their loaded values.
                        existingConversation.LatestMessage = newConversation.LatestMessage;
                        existingConversation.LastMessageId = newConversation.LastMessageId;
                        existingConversation.LatestMessageDateTime = newConversation.LatestMessageDateTime;
                        existingConversation.LastMessageDateTimeToDisplay = newConversation.LastMessageDateTimeToDisplay;
                        existingConversation.UnreadMessageCount = newConversation.UnreadMessageCount;
                    }

                    // Only new conversations that pass the current filter are merged into the
                    // shown list. A whitespace-only filter counts as no filter here.
                    var newFilteredConversation = string.IsNullOrWhiteSpace(ConversationSummaryFilterText) ? newConversations :
                        newConversations.Where(x => x.UserFullName.ToLower().Contains(ConversationSummaryFilterText.ToLower())).ToList();

                    if (newFilteredConversation.Count <= 0)
                    {
                        return;
                    }

                    // Edits a copy and then assigns a new collection, so the view gets one
                    // replacement instead of many edits.
                    var listToUpdate = FilteredConversationList.ToList();

                    foreach (var newConversation in newFilteredConversation)
                    {
                        var existingFilteredConversation = listToUpdate.FirstOrDefault(u => u.RecipientUserId == newConversation.RecipientUserId);
                           
                        if (existingFilteredConversation == null)
                        {
                            listToUpdate.Insert(0, newConversation);
                            continue;
                        }
                        existingFilteredConversation.LatestMessage = newConversation.LatestMessage;
                        existingFilteredConversation.LastMessageId = newConversation.LastMessageId;
                        existingFilteredConversation.LatestMessageDateTime = newConversation.LatestMessageDateTime;
                        existingFilteredConversation.LastMessageDateTimeToDisplay = newConversation.LastMessageDateTimeToDisplay;
                        existingFilteredConversation.UnreadMessageCount = newConversation.UnreadMessageCount;
                    }

                    // Re-sorts so that an updated conversation moves up. With ids 57 and 42, if
                    // conversation 42 gets message 70, the order becomes 70, 57.
                    listToUpdate = listToUpdate.OrderByDescending(x => x.LastMessageId).ToList();
                    FilteredConversationList = new ObservableCollection<UserConversationSummaryViewModel>(listToUpdate);

                }

                catch (Exception e)
                {
                    e.LogException();
                }
            }
            finally
            {
                // The outer finally also runs after the early returns above, so every tick
                // reschedules itself unless the page has stopped polling.
                if (!_pollingStoppedByPage)
                    RestartConversationListTimer();
            }
        }


        /// <summary>
        /// One timer serves the view model for its whole life. It is created on first use, and each
        /// tick runs a non-reloading refresh.
        /// </summary>
        private void RestartConversationListTimer()
        {
            try
            {
                _refreshConversationListTimer?.Stop();

                if (_refreshConversationListTimer == null)
                {
                    _refreshConversationListTimer = new StoppableTimer(TimeSpan.FromMilliseconds(5000), () => RefreshConversationList(false));
                    _refreshConversationListTimer.Start();
                }
                else
                {
                    _refreshConversationListTimer.Start();
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
