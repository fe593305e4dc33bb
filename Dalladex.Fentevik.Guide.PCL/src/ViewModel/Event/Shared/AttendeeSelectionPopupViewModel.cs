/*
 * Shows a popup list of the selected event's attendees who share their profile, grouped by label,
 * with a text filter and pages of 100 items. GetData builds a sorted snapshot off the main thread,
 * then LoadAttendeeListItems filters that snapshot and adds the next page to GroupedAttendeeList.
 * The shared counter _numListItemsLoaded records how many filtered items are already shown, and
 * every reload sets it back to zero. On iOS the grouped collection is rebuilt for each page; on
 * other platforms the new items are merged into the existing groups. Picking an attendee closes
 * the popup and opens a conversation keyed by that attendee's email.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Shared
{
    public class AttendeeSelectionPopupViewModel : BaseViewModel
    {
        private int _attendeesWithPublicProfilesCount;
        private string _filterText;
        /// <summary>
        /// Stops a second load from starting while another load's body is still running on the main
        /// thread; it is cleared in a finally block.
        /// </summary>
        private bool _isListLoading;
        private ICommand _loadMore;
        /// <summary>
        /// Number of filtered items already placed in GroupedAttendeeList, so it is also the offset
        /// of the next page.
        /// </summary>
        private int _numListItemsLoaded;

        private Command _refreshCommand;

        private ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>> _groupedAttendeeList =
            new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>();
        /// <summary>
        /// Sorted snapshot built by GetData. Every filter pass starts from this list, not from what
        /// is shown.
        /// </summary>
        private ObservableCollection<AttendeeListItemViewModel> _unfilteredSortedAttendeeList =
            new ObservableCollection<AttendeeListItemViewModel>();

        public AttendeeSelectionPopupViewModel()
        {
            // If no event is loaded, the page navigates to the root and both commands stay null.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            // Refreshing reloads the helper's attendee list before GetData reads it. Errors are
            // logged so the async lambda never throws into the UI.
            RefreshCommand = new Command(async () =>
            {
                try
                {
                    SelectedEventHelper.Instance.ReloadAttendeeList();
                    await GetData();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            // Passing false keeps the groups already shown and adds the next page.
            LoadMore = new Command(() => { LoadAttendeeListItems(false); });
        }

        /// <summary>
        ///     Result count used for title to show total number of attendees listed.
        /// </summary>
        public int AttendeesWithPublicProfilesCount
        {
            get => _attendeesWithPublicProfilesCount;
            private set => SetProperty(ref _attendeesWithPublicProfilesCount, value);
        }

        public ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>> GroupedAttendeeList
        {
            get => _groupedAttendeeList;
            set => SetProperty(ref _groupedAttendeeList, value);
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                // Only a change in the value restarts the list from the first page, using the new
                // filter.
                if (SetProperty(ref _filterText, value)) LoadAttendeeListItems(true);
            }
        }

        /// <summary>
        ///     This is the commands that will be bound to pull to refresh and toolbar refresh.
        /// </summary>
        public Command RefreshCommand
        {
            get => _refreshCommand;
            set => SetProperty(ref _refreshCommand, value);
        }

        /// <summary>
        ///     This causes the ListView to bind to additional items to load when users near the bottom of the list.
        ///     Will set off a load sequence.
        /// </summary>
        public ICommand LoadMore
        {
            get => _loadMore;
            set => SetProperty(ref _loadMore, value);
        }

        /// <summary>
        ///     This is central to the page and will load any data or pull to refresh any data that is out of date.
        /// </summary>
        public async Task GetData()
        {
            // Running on the main thread keeps the IsBusy check and its assignment in order, so a
            // second call returns at once. The filtering and sorting run inside Task.Run.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    if (IsBusy)
                        return;

                    IsBusy = true;

                    await Task.Run(() =>
                    {
                        _numListItemsLoaded = 0;
                        // A null AttendeeList makes this null, which marks a failed fetch; Where
                        // on a non-null list never returns null.
                        var attendeeListItemsWithPublicProfiles = SelectedEventHelper.Instance.AttendeeList
                            ?.Where(m => m.ShareProfile && m.RegistrationTypeIncludedInAttendeeList);
                        if (attendeeListItemsWithPublicProfiles == null)
                        {
                            _unfilteredSortedAttendeeList = null;
                            return;
                        }

                        // The event setting picks the order: first name then last name, or last
                        // name then first name.
                        var unfilteredSortedAttendeeList = SelectedEventHelper.Instance.EventInfo
                            .SortAttendeesByFirstNameLastName
                            ? attendeeListItemsWithPublicProfiles.OrderBy(a => a.FirstName)
                                .ThenBy(a => a.LastName)
                            : attendeeListItemsWithPublicProfiles.OrderBy(a => a.LastName)
                                .ThenBy(a => a.FirstName);

                        _unfilteredSortedAttendeeList =
                            new ObservableCollection<AttendeeListItemViewModel>(unfilteredSortedAttendeeList);

                        // Counts the whole unfiltered snapshot, so the title stays the same when
                        // the filter text changes.
                        AttendeesWithPublicProfilesCount = _unfilteredSortedAttendeeList.Count;
                    });

                    // The list stays null when the attendee list could not be fetched.
                    if (_unfilteredSortedAttendeeList == null)
                    {
                        // An empty list replaces the null so that later filtering works, and the
                        // stored fetch result code is reported.
                        _unfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>();
                        GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode, "");
                    }

                    // Passing true resets paging, so the first 100 matching items are shown.
                    LoadAttendeeListItems(true);

                    // IsLoaded is set even after a failed fetch, because the page then shows an
                    // empty list.
                    IsLoaded = true;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// A null item is ignored. The popup is popped before the conversation page is opened.
        /// </summary>
        public static void GoToSelectedItem(AttendeeListItemViewModel attendeeListItemViewModel)
        {
            try
            {
                if (attendeeListItemViewModel == null)
                    return;

                NavigationService.PopNavigationStack();

                NavigationService.GoToConversationDetailPage(attendeeListItemViewModel.Email);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Adds the next 100 filtered items to the existing groups. With 250 matches, the calls
        /// cover items 0–99, then 100–199, then 200–249. The counter then equals 250, and
        /// LoadAttendeeListItems stops early from then on.
        /// </summary>
        private void AddAttendeesToGroupedListForAndroidAndUwp(List<AttendeeListItemViewModel> filteredAttendeeList)
        {
            try
            {
                if (filteredAttendeeList == null)
                    return;

                // Skip uses the counter as the offset, so each item is added once per reload.
                var list = filteredAttendeeList.Skip(_numListItemsLoaded).Take(100).ToList();

                // Adds the real page size, which is less than 100 on the last page.
                _numListItemsLoaded += list.Count;

                var groupDescriptionsToLoad = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
                    ? list.OrderBy(a => a.FirstName).ThenBy(a => a.LastName)
                        .GroupBy(attendee => attendee.GroupLabel)
                        .Select(attendeeGroup =>
                            new ListViewGroupingClass<string, AttendeeListItemViewModel>(attendeeGroup.Key,
                                attendeeGroup)).ToList()
                    : list.OrderBy(a => a.LastName).ThenBy(a => a.FirstName)
                        .GroupBy(attendee => attendee.GroupLabel)
                        .Select(attendeeGroup =>
                            new ListViewGroupingClass<string, AttendeeListItemViewModel>(attendeeGroup.Key,
                                attendeeGroup)).ToList();

                // With no collection yet, this page becomes the whole list.
                if (GroupedAttendeeList == null)
                {
                    GroupedAttendeeList =
                        new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>(
                            groupDescriptionsToLoad);
                    return;
                }

                foreach (var groupToLoad in groupDescriptionsToLoad)
                {
                    // Groups are matched by key, so a label whose items span two pages stays one
                    // group instead of appearing twice.
                    var groupToAddTo = GroupedAttendeeList.FirstOrDefault(eg => eg.Key == groupToLoad.Key);
                    if (groupToAddTo == null)
                        GroupedAttendeeList.Add(groupToLoad);
                    else
                        groupToAddTo.AddRange(groupToLoad);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The body is posted to the main thread and runs later, so callers return before any items
        /// are added.
        /// </summary>
        private void LoadAttendeeListItems(bool reloadList)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_isListLoading)
                        return;

                    _isListLoading = true;

                    if (reloadList)
                    {
                        // A reload clears the groups in place and resets the offset, so paging
                        // starts again from the first item.
                        _numListItemsLoaded = 0;
                        GroupedAttendeeList?.Clear();
                    }

                    // A missing snapshot gives an empty list rather than an error.
                    if (_unfilteredSortedAttendeeList == null)
                    {
                        _unfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>();
                        GroupedAttendeeList =
                            new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>();
                        return;
                    }

                    // Case-insensitive substring match on FullNameString that keeps the snapshot's
                    // order. An empty filter copies the whole snapshot.
                    var filteredAttendeeList = string.IsNullOrEmpty(FilterText)
                        ? new List<AttendeeListItemViewModel>(_unfilteredSortedAttendeeList)
                        : new List<AttendeeListItemViewModel>(_unfilteredSortedAttendeeList.Where(x =>
                            x.FullNameString.ToLower().Contains(FilterText.ToLower())));

                    // No matches replaces the collection with a new empty one.
                    if (filteredAttendeeList.Count < 1)
                    {
                        GroupedAttendeeList =
                            new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>();
                        return;
                    }

                    // Reached when every match is already shown, for example when LoadMore fires
                    // at the end of the list.
                    if (_numListItemsLoaded >= filteredAttendeeList.Count)
                        return; //no items to load

                    if (Device.RuntimePlatform == Device.iOS)
                        RebuildGroupedAttendeeListForIos(filteredAttendeeList);
                    else
                        AddAttendeesToGroupedListForAndroidAndUwp(filteredAttendeeList);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    _isListLoading = false;
                }
            });
        }


        /// <summary>
        /// Takes a longer prefix each time instead of a page. With 100 items shown and 150 matches,
        /// it takes 150, sets the counter to 150 and replaces the whole grouped collection.
        /// </summary>
        private void RebuildGroupedAttendeeListForIos(List<AttendeeListItemViewModel> filteredAttendeeList)
        {
            try
            {
                if (filteredAttendeeList == null)
                    return;

                var list = filteredAttendeeList.Take(_numListItemsLoaded + 100).ToList();

                // Set to the prefix length, not increased, because each call rebuilds the list
                // from the first item.
                _numListItemsLoaded = list.Count;

                var groupDescriptions = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
                    ? list.OrderBy(a => a.FirstName).ThenBy(a => a.LastName)
                        .GroupBy(attendee => attendee.GroupLabel)
                        .Select(attendeeGroup =>
                            new ListViewGroupingClass<string, AttendeeListItemViewModel>(attendeeGroup.Key,
                                attendeeGroup)).ToList()
                    : list.OrderBy(a => a.LastName).ThenBy(a => a.FirstName)
                        .GroupBy(attendee => attendee.GroupLabel)
                        .Select(attendeeGroup =>
                            new ListViewGroupingClass<string, AttendeeListItemViewModel>(attendeeGroup.Key,
                                attendeeGroup)).ToList();

                GroupedAttendeeList =
                    new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>(groupDescriptions);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
