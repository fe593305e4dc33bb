/*
 * Builds a paged, grouped exhibitor list for the selected event from the list held by
 * SelectedEventHelper. GetData copies the visible exhibitors, sorted by name, into
 * _unfilteredExhibitorList off the main thread. LoadExhibitorListItems then applies the name
 * filter and the favorites filter and pushes at most 100 more items per call into
 * GroupedExhibitorList, grouped by GroupLabel. Changing FilterText or IsFavoriteFilterApplied
 * restarts the list from zero, while LoadMore appends the next page. _numListItemsLoaded and
 * _isListLoading are the state shared by the reload path and the append path.
 */
using JetBrains.Annotations;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Exhibitors
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class ExhibitorListViewModel : BaseViewModel
    {
        /// <summary>
        /// A null or empty value means no name filtering is applied.
        /// </summary>
        private string _filterText;

        private ObservableCollection<ListViewGroupingClass<string, EventExhibitorSummaryViewModel>> _groupedExhibitorList;
        private bool _isFavoriteFilterApplied;
        /// <summary>
        /// Re-entry guard for LoadExhibitorListItems: a call made while it is set is dropped, not
        /// queued.
        /// </summary>
        private bool _isListLoading;
        private ICommand _loadMore;

        /// <summary>
        /// Counts items already placed in GroupedExhibitorList for the current filter. It is reset
        /// to 0 on every reload and compared against the filtered count to stop paging.
        /// </summary>
        private int _numListItemsLoaded;
        private Command _refreshCommand;

        private bool _showSearchBar;

        /// <summary>
        /// Snapshot of visible exhibitors sorted by name, rebuilt by GetData. Filtering always
        /// starts from this list rather than from GroupedExhibitorList.
        /// </summary>
        private List<EventExhibitorSummaryViewModel> _unfilteredExhibitorList = new List<EventExhibitorSummaryViewModel>();

        public ExhibitorListViewModel()
        {
            try
            {
                // Without a loaded event there is nothing to list, so the user is sent back to the
                // root page and no commands are created.
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                // The setter triggers a reload, but _unfilteredExhibitorList is still empty here,
                // so nothing is shown until GetData runs.
                IsFavoriteFilterApplied = true;

                // Asks the helper to reload its exhibitor source first, then rebuilds the local
                // snapshot and grouped list from it.
                RefreshCommand = new Command(async () =>
                {
                    try
                    {
                        SelectedEventHelper.Instance.ReloadExhibitorList();
                        await GetData();
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                });

                // Passing false keeps the current items and _numListItemsLoaded, so only the next
                // page is added.
                LoadMore = new Command(() => { LoadExhibitorListItems(false); });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public Command RefreshCommand
        {
            get => _refreshCommand;
            set => SetProperty(ref _refreshCommand, value);
        }

        public ObservableCollection<ListViewGroupingClass<string, EventExhibitorSummaryViewModel>> GroupedExhibitorList
        {
            get => _groupedExhibitorList;
            set => SetProperty(ref _groupedExhibitorList, value);
        }

        public bool IsUserRegisteredForEvent => SelectedEventHelper.Instance.IsUserRegisteredForEvent();

        public bool IsFavoriteFilterApplied
        {
            get => _isFavoriteFilterApplied;
            set
            {
                // The list is rebuilt only when SetProperty reports a change, so assigning the
                // same value does not reset paging.
                if (SetProperty(ref _isFavoriteFilterApplied, value))
                {
                    LoadExhibitorListItems(true);
                }
            }
        }

        public ICommand LoadMore
        {
            get => _loadMore;
            set => SetProperty(ref _loadMore, value);
        }

        public bool ShowSearchBar
        {
            get => _showSearchBar;

            set
            {
                if (SetProperty(ref _showSearchBar, value))
                {
                    // Hiding the search bar clears the filter. Through the FilterText setter, this
                    // reloads the unfiltered list.
                    if (_showSearchBar == false)
                    {
                        FilterText = null;
                    }
                }
            }
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                if (SetProperty(ref _filterText, value))
                {
                    LoadExhibitorListItems(true);
                }
            }
        }

        /// <summary>
        /// Every call funnels through the main thread, and the IsBusy check drops a call made while
        /// another is still running.
        /// </summary>
        public async Task GetData()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    if (IsBusy)
                    {
                        return;
                    }

                    IsBusy = true;

                    // The filter and sort run on a worker thread. The result is assigned to the
                    // field, which is read again after the await.
                    await Task.Run(() =>
                    {
                        IOrderedEnumerable<EventExhibitorSummaryViewModel> exhibitorsToDisplay =
                            SelectedEventHelper.Instance.ExhibitorList?.Where(e => e.IsVisible).OrderBy(e => e.ExhibitorName);
                        // A null helper list leaves the field null, which is detected just below.
                        _unfilteredExhibitorList = exhibitorsToDisplay == null
                            ? null
                            : new List<EventExhibitorSummaryViewModel>(exhibitorsToDisplay);
                    });

                    if (_unfilteredExhibitorList == null)
                    {
                        _unfilteredExhibitorList = new List<EventExhibitorSummaryViewModel>();

                        // A missing list is treated as a failed fetch, reported using the helper's
                        // last result code.
                        GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode, "");
                    }

                    foreach (EventExhibitorSummaryViewModel exhibitor in _unfilteredExhibitorList)
                    {
                        // Unsubscribing before subscribing keeps each exhibitor at one handler,
                        // even though the same objects can come back on every refresh.
                        exhibitor.ShowErrorMessageEvent -= OnChildShowErrorMessage;
                        exhibitor.ShowErrorMessageEvent += OnChildShowErrorMessage;
                    }

                    // The list is reloaded before the favorites check, so the filter value still
                    // in effect is applied first.
                    LoadExhibitorListItems(true);

                    if (_unfilteredExhibitorList != null)
                    {
                        // With the favorites filter on and no favorites, the list would be empty.
                        // Turning the filter off triggers a second reload showing all exhibitors.
                        if (!_unfilteredExhibitorList.Any(m => m.IsFavorite))
                        {
                            IsFavoriteFilterApplied = false;
                        }
                    }

                    IsLoaded = true;
                }
                catch (Exception ex)
                {
                    ex.LogException();

                    // Leaves an empty snapshot so later filter changes do not work on stale or
                    // null data.
                    _unfilteredExhibitorList = new List<EventExhibitorSummaryViewModel>();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Changing a favorite requires a signed-in user who is registered for the event; otherwise
        /// an explanatory alert is shown.
        /// </summary>
        public void ToggleExhibitorIsFavorite(int exhibitorId, bool isFavorite)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    ShowErrorMessage(strings.LogInRequired, strings.LogInRequiredForFeatureMessage);
                    return;
                }

                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ShowErrorMessage(
                        strings.RegistrationRequiredTitle,
                        strings.RegistrationRequiredForAddToMyList + Environment.NewLine + Environment.NewLine +
                        strings.LogInAsDifferentUserMessage);
                    return;
                }

                // The lookup uses the helper's full list, so exhibitors hidden by the current
                // filters can still be found. An unknown id is ignored.
                EventExhibitorSummaryViewModel exhibitor =
                    SelectedEventHelper.Instance.ExhibitorList.FirstOrDefault(x => x.ExhibitorId == exhibitorId);

                if (exhibitor == null)
                {
                    return;
                }

                // The local flag changes immediately. The server update is started without being
                // awaited, and the grouped list is not rebuilt here.
                exhibitor.IsFavorite = isFavorite;

                Task.Run(() => { GuideApiClient.UpdateFavoriteExhibitor(exhibitorId, isFavorite); });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Appends the next page of up to 100 items to the existing groups. Example: with 250
        /// filtered items and 200 loaded, Skip(200).Take(100) yields 50 and the count becomes 250,
        /// so the next LoadMore stops at the count check.
        /// </summary>
        private void AddExhibitorListItemsToGroupedListForAndroidAndUwp(List<EventExhibitorSummaryViewModel> filteredExhibitorList)
        {
            try
            {
                if (filteredExhibitorList == null)
                {
                    return;
                }

                List<EventExhibitorSummaryViewModel> exhibitorsToDisplay =
                    filteredExhibitorList.Skip(_numListItemsLoaded).Take(100).ToList();
                _numListItemsLoaded += exhibitorsToDisplay.Count;

                List<ListViewGroupingClass<string, EventExhibitorSummaryViewModel>> groupedExhibitorList
                    = exhibitorsToDisplay.OrderBy(exhibitor => exhibitor.ExhibitorName).GroupBy(exhibitor => exhibitor.GroupLabel)
                                         .Select(exhibitorGroup =>
                                                     new ListViewGroupingClass<string, EventExhibitorSummaryViewModel>(
                                                         exhibitorGroup.Key,
                                                         exhibitorGroup)).ToList();

                // An empty page replaces the collection with an empty one instead of leaving
                // previous groups.
                if (!groupedExhibitorList.Any())
                {
                    GroupedExhibitorList = new ObservableCollection<ListViewGroupingClass<string, EventExhibitorSummaryViewModel>>();
                }
                else if (GroupedExhibitorList == null)
                {
                    GroupedExhibitorList = new ObservableCollection<ListViewGroupingClass<string, EventExhibitorSummaryViewModel>>(
                        groupedExhibitorList);
                }
                else
                {
                    // A page can continue a group that an earlier page started, so groups are
                    // matched by key and extended rather than duplicated.
                    foreach (ListViewGroupingClass<string, EventExhibitorSummaryViewModel> groupToLoad in groupedExhibitorList)
                    {
                        ListViewGroupingClass<string, EventExhibitorSummaryViewModel> matchingGroup =
                            GroupedExhibitorList.FirstOrDefault(eg => eg.Key == groupToLoad.Key);

                        if (matchingGroup == null)
                        {
                            GroupedExhibitorList.Add(groupToLoad);
                        }
                        else
                        {
                            matchingGroup.AddRange(groupToLoad);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Rebuilds the whole grouped list from the start of the filtered list, each time one page
        /// longer. Example: with 100 loaded and 250 filtered, Take(200) is used and the count
        /// becomes 200.
        /// </summary>
        private void AddExhibitorListItemsToGroupedListForIos(List<EventExhibitorSummaryViewModel> filteredExhibitorList)
        {
            try
            {
                if (filteredExhibitorList == null)
                {
                    return;
                }

                List<EventExhibitorSummaryViewModel> exhibitorsToDisplay = filteredExhibitorList.Take(_numListItemsLoaded + 100).ToList();

                _numListItemsLoaded = exhibitorsToDisplay.Count;

                List<ListViewGroupingClass<string, EventExhibitorSummaryViewModel>> groupedExhibitorList
                    = exhibitorsToDisplay.OrderBy(exhibitor => exhibitor.ExhibitorName).GroupBy(exhibitor => exhibitor.GroupLabel)
                                         .Select(exhibitorGroup =>
                                                     new ListViewGroupingClass<string, EventExhibitorSummaryViewModel>(
                                                         exhibitorGroup.Key,
                                                         exhibitorGroup)).ToList();

                GroupedExhibitorList = new ObservableCollection<ListViewGroupingClass<string, EventExhibitorSummaryViewModel>>(
                    groupedExhibitorList);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// With reloadList true, paging restarts from zero; with false, the next page is added. In
        /// both cases the filters are re-applied to the snapshot.
        /// </summary>
        private void LoadExhibitorListItems(bool reloadList)
        {
            try
            {
                if (_isListLoading)
                {
                    return;
                }

                _isListLoading = true;

                if (reloadList)
                {
                    _numListItemsLoaded = 0;

                    // Clear keeps the same collection instance, so bound views stay attached to
                    // it.
                    GroupedExhibitorList?.Clear();
                }

                if (_unfilteredExhibitorList == null)
                {
                    _unfilteredExhibitorList = new List<EventExhibitorSummaryViewModel>();

                    GroupedExhibitorList = new ObservableCollection<ListViewGroupingClass<string, EventExhibitorSummaryViewModel>>();

                    return;
                }

                // The match is a case-insensitive substring test on ExhibitorName, done by
                // lowering both strings. A copy is made so the snapshot is never changed.
                List<EventExhibitorSummaryViewModel> filteredList = string.IsNullOrEmpty(FilterText)
                    ? new List<EventExhibitorSummaryViewModel>(_unfilteredExhibitorList)
                    : new List<EventExhibitorSummaryViewModel>(_unfilteredExhibitorList.Where(x => x.ExhibitorName.ToLower().Contains(FilterText.ToLower())));

                if (IsFavoriteFilterApplied)
                {
                    filteredList = filteredList.Where(e => e.IsFavorite).ToList();
                }

                // When every filtered item is already shown, nothing is left to page in. This also
                // covers an empty filtered list.
                if (_numListItemsLoaded >= filteredList.Count)
                {
                    return;
                }

                // The platform decides between replacing the whole collection (iOS) and merging
                // new items into existing groups (other platforms).
                if (Device.RuntimePlatform == Device.iOS)
                {
                    AddExhibitorListItemsToGroupedListForIos(filteredList);
                }
                else
                {
                    AddExhibitorListItemsToGroupedListForAndroidAndUwp(filteredList);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();

                // After a failure, an empty collection is shown instead of a partial one.
                GroupedExhibitorList = new ObservableCollection<ListViewGroupingClass<string, EventExhibitorSummaryViewModel>>();
            }
            finally
            {
                // Runs on the early returns too, so the guard never stays set.
                _isListLoading = false;
            }
        }

        /// <summary>
        /// Subscribed to each exhibitor in GetData. It surfaces a child's alert through this view
        /// model, and null arguments are ignored.
        /// </summary>
        private void OnChildShowErrorMessage(object sender, AlertEventArgs e)
        {
            try
            {
                if (e == null)
                {
                    return;
                }

                ShowErrorMessage(e.Title, e.Message);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
