  using System.ComponentModel;
using System.Windows.Input;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using DateTimeHelper = Dalladex.Fentevik.Guide.PCL.Helpers.DateTimeHelper;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings
{
    /// <summary>
    /// View model for the meeting list screen. It splits meetings into upcoming and past by event
    /// local time, filters them by title, groups them by GroupLabel and exposes the tab being shown
    /// as SelectedMeetingList.
    /// </summary>
    public class MeetingListViewModel : BaseViewModel
    {
        private ObservableCollection<MeetingListItemViewModel> _filteredPastMeetingList =
           new ObservableCollection<MeetingListItemViewModel>();
        private ObservableCollection<MeetingListItemViewModel> _filteredUpcomingMeetingList =
           new ObservableCollection<MeetingListItemViewModel>();
        private string _filterText = "";
        private ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>> _groupedPastMeetingList =
           new ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>>();
        private ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>>
           _groupedUpcomingMeetingList = new ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>>();
        private bool _isDeclineMeetingDisabled;
        private MyListFilters _meetingListFilter;
        private string _mustBeRegisteredUserMessage;
        private ObservableCollection<MeetingListItemViewModel> _pastMeetingList =
           new ObservableCollection<MeetingListItemViewModel>();
        private ICommand _refreshCommand;
        private ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>> _selectedMeetingList =
           new ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>>();
        private ICommand _showPastMeetingsCommand;
        private bool _showUpcomingMeetingList;
        private ICommand _showUpcomingMeetingsCommand;
        private int _unfilteredSelectedMeetingListCount;
        private ObservableCollection<MeetingListItemViewModel> _upcomingMeetingList = new ObservableCollection<MeetingListItemViewModel>();

        public MeetingListViewModel()
        {
            // This is set before the PropertyChanged handler is attached, so the handler does not
            // run for it.
            MeetingListFilter = MyListFilters.MyList;

            PropertyChanged += PropertyChangedEvent;

            RefreshCommand = new Command(() =>
            {
                try
                {
                    // The cached list is cleared before reloading, the same as the error path in
                    // GetData does, so a refresh starts from an empty cache.
                    MeetingListHelper.Instance.MeetingList = null;
                    GetData();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            ShowUpcomingMeetingsCommand = new Command(() =>
            {
                try
                {
                    // This does nothing if the tab is already selected, so tapping the current tab
                    // does not reassign the list or raise changes.
                    if (MeetingListFilter != MyListFilters.MyList)
                    {
                        MeetingListFilter = MyListFilters.MyList;

                        // This shows the grouped list that already exists. It is not filtered
                        // again, because ApplyFilter builds both tabs' lists on every filter
                        // change.
                        SelectedMeetingList = GroupedUpcomingMeetingList;

                        ShowUpcomingMeetingList = true;
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            ShowPastMeetingsCommand = new Command(() =>
            {
                try
                {
                    // All is the filter value used for the past tab. UpdateMeetingList and
                    // ApplyFilter read it the same way.
                    if (MeetingListFilter != MyListFilters.All)
                    {
                        MeetingListFilter = MyListFilters.All;

                        SelectedMeetingList = GroupedPastMeetingList;

                        ShowUpcomingMeetingList = false;
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });
        }

        /// <summary>
        /// Contains the MeetingList items
        /// </summary>
        public ObservableCollection<MeetingListItemViewModel> UpcomingMeetingList
        {
            get => _upcomingMeetingList;
            set => SetProperty(ref _upcomingMeetingList, value);
        }

        /// <summary>
        /// Contains the filtered UpcomingMeetingList items
        /// </summary>
        public ObservableCollection<MeetingListItemViewModel> FilteredUpcomingMeetingList
        {
            get => _filteredUpcomingMeetingList;
            set => SetProperty(ref _filteredUpcomingMeetingList, value);
        }

        /// <summary>
        /// Contains the past MeetingList items
        /// </summary>
        public ObservableCollection<MeetingListItemViewModel> PastMeetingList
        {
            get => _pastMeetingList;
            set => SetProperty(ref _pastMeetingList, value);
        }

        /// <summary>
        /// Contains the filtered PastMeetingList items
        /// </summary>
        public ObservableCollection<MeetingListItemViewModel> FilteredPastMeetingList
        {
            get => _filteredPastMeetingList;
            set => SetProperty(ref _filteredPastMeetingList, value);
        }

        /// <summary>
        /// Property used to check if meeting list is empty.
        /// </summary>
        public int UnfilteredSelectedMeetingListCount
        {
            get => _unfilteredSelectedMeetingListCount;
            set => SetProperty(ref _unfilteredSelectedMeetingListCount, value);
        }

        /// <summary>
        /// Contains the filtered meeting list grouped by the meeting start date.
        /// </summary>
        public ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>> SelectedMeetingList
        {
            get => _selectedMeetingList;
            set => SetProperty(ref _selectedMeetingList, value);
        }

        /// <summary>
        /// The meeting list filter search bar keyword.
        /// </summary>
        public string FilterText
        {
            get => _filterText;
            set => SetProperty(ref _filterText, value);
        }

        /// <summary>
        /// Contains the filtered upcoming meeting list grouped by the meeting start date.
        /// </summary>
        public ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>>
           GroupedUpcomingMeetingList
        {
            get => _groupedUpcomingMeetingList;
            set => SetProperty(ref _groupedUpcomingMeetingList, value);
        }

        /// <summary>
        /// Contains the filtered past meeting list grouped by the meeting start date.
        /// </summary>
        public ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>>
           GroupedPastMeetingList
        {
            get => _groupedPastMeetingList;
            set => SetProperty(ref _groupedPastMeetingList, value);
        }

        /// <summary>
        /// Property used to properly execute the correct filter operations.
        /// </summary>
        public MyListFilters MeetingListFilter
        {
            get => _meetingListFilter;
            set => SetProperty(ref _meetingListFilter, value);
        }

        /// <summary>
        /// Used to display upcoming or past meetings with ListView.
        /// </summary>
        public bool ShowUpcomingMeetingList
        {
            get => _showUpcomingMeetingList;
            set
            {
                SetProperty(ref _showUpcomingMeetingList, value);

                // The count comes from the unfiltered list for the tab now showing. The view can
                // then tell "no meetings at all" apart from "the filter hides every meeting". A
                // null list counts as 0.
                UnfilteredSelectedMeetingListCount = !value ? PastMeetingList?.Count ?? 0 : UpcomingMeetingList?.Count ?? 0;
                // These two properties are computed from ShowUpcomingMeetingList and raise no
                // change of their own, so they are raised here.
                RaisePropertyChange("ShowAddMeetingButton");
                RaisePropertyChange("ShowDisabledAddMeetingIcon");
            }
        }

        /// <summary>
        /// Controls if the add meeting button should be displayed.
        /// </summary>
        public bool ShowAddMeetingButton => ShowUpcomingMeetingList && SelectedEventHelper.Instance.IsUserRegisteredForEvent();

        /// <summary>
        /// Prevents creation of meeting if the conference ended.
        /// </summary>
        public bool ShowDisabledAddMeetingIcon => ShowUpcomingMeetingList && SelectedEventHelper.Instance.IsUserRegisteredForEvent() && SelectedEventHelper.Instance.EventEndedLongAgo();

        /// <summary>
        /// Message shown when the user must sign in or register to access meetings.
        /// </summary>
        public string MustBeRegisteredUserMessage
        {
            get => _mustBeRegisteredUserMessage;
            set => SetProperty(ref _mustBeRegisteredUserMessage, value);
        }

        /// <summary>
        /// Property used to not allow declining.
        /// </summary>
        public bool IsDeclineMeetingDisabled
        {
            get => _isDeclineMeetingDisabled;
            set => SetProperty(ref _isDeclineMeetingDisabled, value);
        }

        /// <summary>
        /// Gets the command to perform a refresh.
        /// </summary>
        public ICommand RefreshCommand
        {
            get => _refreshCommand;
            set => SetProperty(ref _refreshCommand, value);
        }

        /// <summary>
        /// Gets the show upcoming meetings method.
        /// Passed to the command.
        /// </summary>
        public ICommand ShowUpcomingMeetingsCommand
        {
            get => _showUpcomingMeetingsCommand;
            set => SetProperty(ref _showUpcomingMeetingsCommand, value);
        }

        /// <summary>
        /// Gets the show past meetings method.
        /// Passed to the command.
        /// </summary>
        public ICommand ShowPastMeetingsCommand
        {
            get => _showPastMeetingsCommand;
            set => SetProperty(ref _showPastMeetingsCommand, value);
        }

        /// <summary>
        /// Used to toggle clickable events on or off.
        /// Will be true if the user is registered for this event.
        /// </summary>
        public bool EnableUi => SelectedEventHelper.Instance.IsUserRegisteredForEvent();

        /// <summary>
        /// Gets the MeetingList view model data
        /// </summary>
        public void GetData()
        {
            // Properties are changed on the UI thread. The reload runs in Task.Run so it stays off
            // that thread, and the code after the await continues on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;

                    MustBeRegisteredUserMessage = null;

                    //if user not signed in
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        MustBeRegisteredUserMessage = strings.LogInRequiredToAccessMeetingMessage;

                        // Returning here still runs the finally block, so IsBusy is cleared.
                        // Nothing is loaded for a user who is not signed in.
                        return;
                    }

                    //if user not registered
                    if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                        MustBeRegisteredUserMessage =
                           $"{strings.RegistrationRequiredToAccessMeetingsMessage}{Environment.NewLine}{Environment.NewLine}{strings.LogInAsDifferentUserMessage}";
                    
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        MeetingListHelper.Instance.ReloadMeetingList();
                    });

                    ObservableCollection<MeetingListItemViewModel> meetingList = MeetingListHelper.Instance.MeetingList;

                    //update UI
                    UpdateMeetingList(meetingList);

                    //update IsDeclineMeetingDisabled property
                    IsDeclineMeetingDisabled = SelectedEventHelper.Instance.EventInfo.IsDeclineMeetingDisabled;
                }
                catch (Exception ex)
                {
                    // On failure both lists become empty rather than keeping old content.
                    ex.LogException();

                    //update UI
                    UpdateMeetingList(null);

                    //meeting list was not retrieved and could have been corrupted, make sure meeting list is null
                    //so it can be reloaded the next time attempt - T1616
                    MeetingListHelper.Instance.MeetingList = null;

                    //display generic error message
                    GeneralErrorApiResultHandle(ResultCodes.GeneralError, "");
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Meeting selected
        /// </summary>
        public void GoToSelectedItem(MeetingListItemViewModel item)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    //if item doesnt exist don't do anything.
                    if (item == null)
                        return;

                    IsBusy = true;

                    // This is written inside Task.Run and read only after the await, so the value
                    // is complete when it is checked.
                    var loadSuccessful = false;

                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        loadSuccessful = SelectedMeetingHelper.Instance.Load(item.MeetingId);
                    });

                    // Busy is cleared before the alert so the indicator is not shown behind it.
                    // The finally block clears it again on every other path.
                    IsBusy = false;

                    //unable to load error message
                    if (!loadSuccessful)
                    {
                        ShowErrorMessage(strings.Alert, strings.UnableToLoadMeeting);

                        //update meeting list so stale data is not being shown
                        MeetingListHelper.Instance.MeetingList = null;
                        // GetData reloads on its own posted UI-thread call; this method returns
                        // without waiting for it.
                        GetData();
                        return;
                    }

                    //when not the owner go to meeting details
                    if (!SelectedMeetingHelper.Instance.MeetingInfo.IsMeetingCreatedByCurrentUser)
                        NavigationService.GoToMeetingDetailsPage();
                    else //when the owner go to update meeting
                        NavigationService.GoToUpdateMeetingPage();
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
        /// Handles filtering logic.
        /// </summary>
        private void ApplyFilter()
        {
            try
            {
                // A null source list gives an empty filtered list, so the bound collections are
                // never null.
                var noUpcomingMeetings = _upcomingMeetingList == null;
                var noPastMeetings = _pastMeetingList == null;

                //filter upcoming meeting list
                if (noUpcomingMeetings)
                {
                    FilteredUpcomingMeetingList = new ObservableCollection<MeetingListItemViewModel>();
                }
                else
                {
                    // This works on a copy, so filtering never changes the unfiltered list that
                    // the count on the empty state depends on.
                    var filteredUpcomingMeetings = new List<MeetingListItemViewModel>(_upcomingMeetingList);

                    // An empty filter keeps every meeting. Matching lowercases both sides, so a
                    // search for "Demo" also finds "demo day".
                    if (!string.IsNullOrEmpty(FilterText))
                        filteredUpcomingMeetings = filteredUpcomingMeetings
                           .Where(m => m.MeetingTitle.ToLower().Contains(FilterText.ToLower())).ToList();

                    FilteredUpcomingMeetingList = new ObservableCollection<MeetingListItemViewModel>(filteredUpcomingMeetings);
                }

                //filter past meeting list
                if (noPastMeetings)
                {
                    FilteredPastMeetingList = new ObservableCollection<MeetingListItemViewModel>();
                }
                else
                {
                    var filteredPastMeetings = new List<MeetingListItemViewModel>(_pastMeetingList);

                    if (!string.IsNullOrEmpty(FilterText))
                        filteredPastMeetings = filteredPastMeetings
                           .Where(m => m.MeetingTitle.ToLower().Contains(FilterText.ToLower())).ToList();

                    FilteredPastMeetingList = new ObservableCollection<MeetingListItemViewModel>(filteredPastMeetings);
                }

                //re-group lists
                GroupedUpcomingMeetingList = GroupMeetings(FilteredUpcomingMeetingList);
                GroupedPastMeetingList = GroupMeetings(FilteredPastMeetingList);

                //update meetings displayed
                SelectedMeetingList = MeetingListFilter ==
                                      MyListFilters.MyList
                   ? GroupedUpcomingMeetingList
                   : GroupedPastMeetingList;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Groups the meetings so that they can easily be displayed within a grouped listview
        /// </summary>
        private static ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>> GroupMeetings(ObservableCollection<MeetingListItemViewModel> meetingList)
        {
            try
            {
                // GroupBy keeps each key in the order it first appears and keeps item order inside
                // a group. The sort order of the input therefore decides both the group order and
                // the item order, so sort before grouping.
                var groupedMeetings = new ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>>(
                   meetingList
                      .GroupBy(meetingSummary => meetingSummary.GroupLabel)
                      .Select(meetingGroup => new ListViewGroupingClass<string, MeetingListItemViewModel>(meetingGroup.Key, meetingGroup)));

                return groupedMeetings;
            }
            catch (Exception ex)
            {
                ex.LogException();

                return new ObservableCollection<ListViewGroupingClass<string, MeetingListItemViewModel>>();
            }
        }

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        private void PropertyChangedEvent(object sender, PropertyChangedEventArgs args)
        {
            try
            {
                // Only changes to the search text trigger filtering. Every other property change
                // on this object is ignored here.
                if (!string.Equals(args.PropertyName, "FilterText", StringComparison.OrdinalIgnoreCase))
                    return;

                //if the user is filtering the all meetings list, but a list has not been displayed yet
                //or
                //if the user is filtering the my meeting list, but a list has not been displayed yet
                if (MeetingListFilter == MyListFilters.All && GroupedPastMeetingList == null ||
                    MeetingListFilter == MyListFilters.MyList && GroupedUpcomingMeetingList == null)
                {
                    return;
                }

                ApplyFilter();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Updates list of upcoming and past meetings.
        /// </summary>
        private void UpdateMeetingList(ObservableCollection<MeetingListItemViewModel> meetingList)
        {
            try
            {
                //if empty meeting list
                if (meetingList == null)
                {
                    UpcomingMeetingList = new ObservableCollection<MeetingListItemViewModel>();
                    PastMeetingList = new ObservableCollection<MeetingListItemViewModel>();
                }
                else //display past and upcoming meeting list
                {
                    // Now is taken in the event's time zone so the upcoming/past split follows the
                    // event's clock, not the device's. If the conversion returns null, device
                    // local time is used instead.
                    var currentDateTimeForEventTimeZone = DateTimeHelper.ConvertToRegionalDateTime(DateTime.UtcNow, SelectedEventHelper.Instance.EventInfo.EventTimeZone) ?? DateTime.Now;
                    
                    UpcomingMeetingList = new ObservableCollection<MeetingListItemViewModel>(
                        meetingList.Where(m => m.StartDate >= currentDateTimeForEventTimeZone)
                            .OrderBy(m => m.StartDate));

                    PastMeetingList = new ObservableCollection<MeetingListItemViewModel>(meetingList
                        .Where(m => m.StartDate < currentDateTimeForEventTimeZone)
                        .OrderByDescending(m => m.StartDate));
                }

                //filter and group the meeting lists
                ApplyFilter();

                //if showing all meetings show the past meetings first, otherwise show the upcoming meetings
                if (MeetingListFilter == MyListFilters.All)
                {
                    SelectedMeetingList = GroupedPastMeetingList;
                    ShowUpcomingMeetingList = false;
                }
                else
                {
                    SelectedMeetingList = GroupedUpcomingMeetingList;
                    ShowUpcomingMeetingList = true;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
