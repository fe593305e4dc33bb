/*
 * Presents the selected event's attendees as an alphabetically grouped, filterable list that grows
 * in pages of 100. GetData keeps the attendees that share their profile and whose registration
 * type is included, sorts them by the event's name-order setting into
 * UnfilteredSortedAttendeeList, then asks LoadAttendeeListItems to start over from the first page.
 * That method applies FilterText on the main thread and passes the result to a platform path. On
 * iOS the whole grouped collection is rebuilt with one more page; other platforms append the next
 * page into existing groups. _numListItemsLoaded counts what is already shown and is reset
 * whenever the list restarts.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList
{
    public class AttendeeListViewModel : BaseViewModel
    {
        private ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>> _groupedAttendeeList = new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>();
        private ObservableCollection<AttendeeListItemViewModel> _unfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>();
        private string _filterText;
        private string _profileStatusString;
        private bool _isListLoading;
        private ICommand _loadMore;
        private int _numListItemsLoaded;
        private Command _refreshCommand;

        public AttendeeListViewModel()
        {
            // When no event is loaded the page navigates away, and RefreshCommand and LoadMore
            // stay null.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            RefreshCommand = new Command(async () =>
            {
                try
                {
                    // The helper's attendee list is reloaded before GetData re-reads and re-sorts
                    // it.
                    SelectedEventHelper.Instance.ReloadAttendeeList();
                    await GetData();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            LoadMore = new Command(() =>
            {
                // false keeps what is already shown and adds the next page.
                LoadAttendeeListItems(false);
            });
        }

        #region Properties

        public delegate void AttendeeDetailsChangedEventHandler();

        public event AttendeeDetailsChangedEventHandler AttendeeDetailsChangedEvent;

        public ObservableCollection<AttendeeListItemViewModel> UnfilteredSortedAttendeeList { get => _unfilteredSortedAttendeeList; private set => SetProperty(ref _unfilteredSortedAttendeeList, value); }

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
                // Only when SetProperty returns true does the list restart from its first page
                // with the new filter.
                if (SetProperty(ref _filterText, value))
                    LoadAttendeeListItems(true);
            }
        }

        public string ProfileStatusString
        {
            get => _profileStatusString;
            set => SetProperty(ref _profileStatusString, value);
        }
        
        public Command RefreshCommand
        {
            get => _refreshCommand;
            set => SetProperty(ref _refreshCommand, value);
        }

        public ICommand LoadMore
        {
            get => _loadMore;
            set => SetProperty(ref _loadMore, value);
        }
        #endregion

        #region Methods

        

        public async Task GetData()
        {
            // The load is dispatched to the main thread, where the IsBusy check stops a second
            // GetData from overlapping one still running.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    if (IsBusy) return;

                    IsBusy = true;

                    // Filtering and sorting of the full list run on a worker thread, which also
                    // resets _numListItemsLoaded and assigns UnfilteredSortedAttendeeList.
                    await Task.Run(() =>
                    {
                        _numListItemsLoaded = 0;
                        var query = SelectedEventHelper.Instance.AttendeeList?.Where(m => m.ShareProfile && m.RegistrationTypeIncludedInAttendeeList);
                        // A null AttendeeList leaves a null result, which is turned into an empty
                        // list below and reported through the shared handler with the helper's
                        // last fetch result code.
                        if (query == null)
                        {
                            UnfilteredSortedAttendeeList = null;
                            return;
                        }
                        query = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
                    ? query.OrderBy(a => a.FirstName).ThenBy(a => a.LastName)
                    : query.OrderBy(a => a.LastName).ThenBy(a => a.FirstName);

                        UnfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>(query);
                    });

                    if (UnfilteredSortedAttendeeList == null)
                    {
                        UnfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>();
                        GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode, "");
                    }

                    // true resets the page count and the groups so the new data starts from its
                    // first 100 items.
                    LoadAttendeeListItems(true);
                    AttendeeDetailsChangedEvent?.Invoke();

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

        public void UpdateProfileStatus()
        {
            try
            {
                // A missing profile counts as not shared and gives the hidden status text.
                ProfileStatusString = SelectedEventHelper.Instance.UserProfile?.ShareProfile ?? false ? strings.ProfileStatusVisible : strings.ProfileStatusHidden;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Gets the selected item and pushes to the attendee detail VM
        /// </summary>
        public void GoToSelectedItem(AttendeeListItemViewModel item)
        {
            try
            {
                if (item == null)
                    return;

                NavigationService.GoToEventAttendeeDetailPage(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void AddAttendeesToGroupedListForAndroidAndUwp(List<AttendeeListItemViewModel> filteredAttendeeList)
        {
            try
            {
                if (filteredAttendeeList == null)
                    return;

                // With 250 filtered items, successive calls take items 0-99, 100-199, then
                // 200-249; afterwards _numListItemsLoaded is 250 and LoadAttendeeListItems stops
                // before calling here again.
                var listItemsToLoad = filteredAttendeeList.Skip(_numListItemsLoaded).Take(100).ToList();
                _numListItemsLoaded += listItemsToLoad.Count;
                // Sorting and grouping cover only this page, so one label's attendees can arrive
                // over several pages.
                var groupToLoad = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
                            ? listItemsToLoad.OrderBy(attendee => attendee.FirstName).ThenBy(attendee => attendee.LastName).GroupBy(attendee => attendee.GroupLabel).Select(attendeeGroup => new ListViewGroupingClass<string, AttendeeListItemViewModel>(attendeeGroup.Key, attendeeGroup)).ToList()
                            : listItemsToLoad.OrderBy(attendee => attendee.LastName).ThenBy(attendee => attendee.FirstName).GroupBy(attendee => attendee.GroupLabel).Select(attendeeGroup => new ListViewGroupingClass<string, AttendeeListItemViewModel>(attendeeGroup.Key, attendeeGroup)).ToList();

                if (GroupedAttendeeList == null)
                {
                    GroupedAttendeeList = new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>(groupToLoad);
                }
                else
                {
                    foreach (var group in groupToLoad)
                    {
                        // A label that already has a group gets this page's items added to it;
                        // labels not yet present become new groups appended at the end.
                        var eventDateGroup = GroupedAttendeeList.FirstOrDefault(eg => eg.Key == group.Key);

                        if (eventDateGroup == null)
                        {
                            GroupedAttendeeList.Add(group);
                            continue;
                        }

                        eventDateGroup.AddRange(group);

                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void RebuildGroupedAttendeeListForIos(List<AttendeeListItemViewModel> filteredAttendeeList)
        {
            try
            {
                if (filteredAttendeeList == null)
                    return;

                // Takes everything already shown plus one more page from the start, e.g. 100 shown
                // gives the first 200, and the count becomes the number actually taken.
                var numListItemsToLoad = filteredAttendeeList.Take(_numListItemsLoaded + 100).ToList();
                _numListItemsLoaded = numListItemsToLoad.Count;
                var groupedFilteredAttendeeList = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName
                            ? numListItemsToLoad.OrderBy(attendee => attendee.FirstName).ThenBy(attendee => attendee.LastName).GroupBy(attendee => attendee.GroupLabel).Select(attendeeGroup => new ListViewGroupingClass<string, AttendeeListItemViewModel>(attendeeGroup.Key, attendeeGroup)).ToList()
                            : numListItemsToLoad.OrderBy(attendee => attendee.LastName).ThenBy(attendee => attendee.FirstName).GroupBy(attendee => attendee.GroupLabel).Select(attendeeGroup => new ListViewGroupingClass<string, AttendeeListItemViewModel>(attendeeGroup.Key, attendeeGroup)).ToList();

                // Replaces the collection instance rather than changing it, so the view receives a
                // whole new grouped list.
                GroupedAttendeeList = new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>(groupedFilteredAttendeeList);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void LoadAttendeeListItems(bool reloadList)
        {
            // Queued on the main thread because it changes collections bound to the view.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // A call that starts while another is still running returns without loading
                    // anything.
                    if (_isListLoading)
                        return;

                    _isListLoading = true;

                    if (reloadList)
                    {
                        _numListItemsLoaded = 0;
                        GroupedAttendeeList?.Clear();
                    }

                    // A null source list is replaced by an empty one on the field directly,
                    // without change notification, and the grouped list is emptied.
                    if (_unfilteredSortedAttendeeList == null)
                    {
                        _unfilteredSortedAttendeeList = new ObservableCollection<AttendeeListItemViewModel>();
                        GroupedAttendeeList = new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>();
                        return;
                    }

                    // Case-insensitive substring match on "First Last", so "ann l" matches Ann Lee
                    // but "lee, ann" does not.
                    var filteredAttendeeList = string.IsNullOrEmpty(FilterText) ? new List<AttendeeListItemViewModel>(_unfilteredSortedAttendeeList) : new List<AttendeeListItemViewModel>(_unfilteredSortedAttendeeList.Where(x => x.FullNameString.ToLower().Contains(FilterText.ToLower())));

                    if (filteredAttendeeList.Count < 1)
                    {
                        GroupedAttendeeList = new ObservableCollection<ListViewGroupingClass<string, AttendeeListItemViewModel>>();
                        return;
                    }

                    // Nothing more to add once every filtered item is shown; this is where
                    // repeated LoadMore calls stop.
                    if (_numListItemsLoaded >= filteredAttendeeList.Count)
                        return;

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
                    // Cleared on every exit, including the early returns, so later calls are not
                    // blocked.
                    _isListLoading = false;
                }
            });
        }

        #endregion
    }
}
