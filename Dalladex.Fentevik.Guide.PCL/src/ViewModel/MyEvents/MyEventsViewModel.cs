/*
 * Drives a screen that lists the signed-in user's events, split into upcoming and past lists and
 * grouped by each item's GroupLabel for display. GetData reads the list held by EventListHelper
 * and passes it to UpdateMyEventLists. That method rebuilds both flat lists and both grouped
 * lists, then points SelectedEventList at one grouped list according to MyEventListFilter. The two
 * show commands only switch the filter and that pointer, so they need no new fetch.
 * GoToSelectedItem loads one event through SelectedEventHelper and either opens its dashboard or,
 * on a failed load, reloads this list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents
{
    public class MyEventsViewModel : BaseViewModel
    {
        private bool _isRefreshing;
        private ObservableCollection<MyEventListItemViewModel> _upcomingEventList = new ObservableCollection<MyEventListItemViewModel>();
        private ObservableCollection<MyEventListItemViewModel> _pastEventList = new ObservableCollection<MyEventListItemViewModel>();
        /// <summary>
        /// Always holds the same instance as either _groupedUpcomingEventList or
        /// _groupedPastEventList, never a copy, so it has to be reassigned whenever those two are
        /// rebuilt.
        /// </summary>
        private ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>> _selectedEventList = new ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>>();
        private ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>> _groupedUpcomingEventList = new ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>>();
        private ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>> _groupedPastEventList = new ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>>();
        /// <summary>
        /// MyList selects the upcoming events and All selects the past ones; this pairing is used
        /// the same way in both commands and in UpdateMyEventLists.
        /// </summary>
        private MyListFilters _myEventListFilter;
        /// <summary>
        /// Kept in step with MyEventListFilter: true exactly when the filter is MyList, as each
        /// place that sets the filter also sets this flag.
        /// </summary>
        private bool _showUpcomingEventList;

        public ObservableCollection<MyEventListItemViewModel> UpcomingEventList
        {
            get => _upcomingEventList;
            set => SetProperty(ref _upcomingEventList, value);
        }

        public ObservableCollection<MyEventListItemViewModel> PastEventList
        {
            get => _pastEventList;
            set => SetProperty(ref _pastEventList, value);
        }

        public ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>> SelectedEventList
        {
            get => _selectedEventList;
            set => SetProperty(ref _selectedEventList, value);
        }

        public ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>> GroupedUpcomingEventList
        {
            get => _groupedUpcomingEventList;
            set => SetProperty(ref _groupedUpcomingEventList, value);
        }

        public ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>> GroupedPastEventList
        {
            get => _groupedPastEventList;
            set => SetProperty(ref _groupedPastEventList, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public MyListFilters MyEventListFilter
        {
            get => _myEventListFilter;
            set => SetProperty(ref _myEventListFilter, value);
        }

        public bool ShowUpcomingEventList
        {
            get => _showUpcomingEventList;
            set => SetProperty(ref _showUpcomingEventList, value);
        }

        public Command RefreshCommand { get; set; }
        public Command ShowUpcomingEventsCommand { get; set; }
        public Command ShowPastEventsCommand { get; set; }

        public MyEventsViewModel()
        {
            // Returning here leaves the three commands null and the filter at its default value,
            // so a signed-out user gets no working commands on this screen.
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                NavigationService.LogOutAndGoToLogInEmailPage();
                return;
            }

            MyEventListFilter = MyListFilters.MyList;

            RefreshCommand = new Command(() =>
            {
                try
                {
                    IsRefreshing = true;
                    // Clears the list held by the helper before GetData reads MyEventList again.
                    EventListHelper.Instance.MyEventList = null;
                    GetData();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    IsRefreshing = false;
                }
            });

            ShowUpcomingEventsCommand = new Command(() =>
            {
                try
                {
                    // Does nothing when the upcoming list is already shown, so a repeated tap
                    // keeps the current SelectedEventList instance.
                    if (MyEventListFilter != MyListFilters.MyList)
                    {
                        MyEventListFilter = MyListFilters.MyList;
                        SelectedEventList = GroupedUpcomingEventList;
                        ShowUpcomingEventList = true;
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });

            ShowPastEventsCommand = new Command(() =>
            {
                try
                {
                    // Mirror of the upcoming command: a tap while the past list is already shown
                    // leaves everything unchanged.
                    if (MyEventListFilter == MyListFilters.All)
                    {
                        return;
                    }

                    MyEventListFilter = MyListFilters.All;
                    SelectedEventList = GroupedPastEventList;
                    ShowUpcomingEventList = false;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });
        }

        public async void GetData()
        {
            // Runs on the UI thread, as the bound lists are replaced here; only a fetch of the
            // list leaves it. Because the method is async void, callers cannot await it or observe
            // when it finishes.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    var eventList = await Task.Run(() => EventListHelper.Instance.MyEventList);

                    // A null list is reported through the last fetch result code, but the flow
                    // goes on. UpdateMyEventLists(null) then empties every list and IsLoaded still
                    // becomes true, so the screen shows empty lists rather than stale ones.
                    if (eventList == null)
                    {
                        GeneralErrorApiResultHandle(EventListHelper.Instance.LastFetchResultCode, "");
                    }

                    UpdateMyEventLists(eventList);
                    IsLoaded = true;
                }
                catch (Exception ex)
                {
                    ex.LogException();

                    // Empties the lists shown and the helper's held list, so the next GetData does
                    // not reuse a list that may have caused this failure.
                    UpdateMyEventLists(null);
                    EventListHelper.Instance.MyEventList = null;

                    GeneralErrorApiResultHandle(ResultCodes.GeneralError, "");
                }
            });
        }

        public async Task GoToSelectedItem(EventListItemViewModel item)
        {
            // IsBusy stops a second tap from starting another load while one is still running.
            // It is checked before the try, so that tap's return leaves the flag to the first.
            if (item == null || IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                var loadSuccessful = false;

                await Task.Run(() => { loadSuccessful = SelectedEventHelper.Instance.Load(item.EventId); });

                // A failed load shows an alert, drops the held list and starts a fresh GetData
                // without awaiting it, so IsBusy is cleared before that reload finishes.
                if (!loadSuccessful)
                {
                    ShowErrorMessage(LocalizedResources.strings.Alert, LocalizedResources.strings.UnableToLoadEvent);
                    EventListHelper.Instance.MyEventList = null;
                    GetData();
                    return;
                }

                // The event did load, but the app is turned off for it, so the user stays on this
                // list and no list reload is started.
                if (!SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                {
                    ShowErrorMessage(LocalizedResources.strings.AppNotAvailableForEventErrorTitle,
                        LocalizedResources.strings.AppNotAvailableForEventErrorMessage);
                    return;
                }

                NavigationService.GoToEventDashboardPage();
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

        private void UpdateMyEventLists(ObservableCollection<MyEventListItemViewModel> myEvents)
        {
            try
            {
                // Null, from a failed fetch or an exception, gives empty lists. The grouping and
                // the filter choice below still run, so SelectedEventList is always reset to an
                // empty grouped list.
                if (myEvents == null)
                {
                    UpcomingEventList = new ObservableCollection<MyEventListItemViewModel>();
                    PastEventList = new ObservableCollection<MyEventListItemViewModel>();
                }
                else
                {
                    // Events are split only by IsEventOver. Upcoming ones run soonest first and
                    // past ones most recent first. For example, start times 1, 5 and 9, where only
                    // 9 is not over, give upcoming [9] and past [5, 1].
                    UpcomingEventList = new ObservableCollection<MyEventListItemViewModel>(myEvents.Where(m => !m.IsEventOver).OrderBy(m => m.EventStartDateInUtc));
                    PastEventList = new ObservableCollection<MyEventListItemViewModel>(myEvents.Where(m => m.IsEventOver).OrderByDescending(m => m.EventStartDateInUtc));
                }

                GroupedUpcomingEventList = GroupEvents(UpcomingEventList);
                GroupedPastEventList = GroupEvents(PastEventList);

                // Replacing the grouped lists would otherwise leave SelectedEventList pointing at
                // the old instances. So it is re-pointed here according to the current filter,
                // which a refresh leaves unchanged.
                if (MyEventListFilter == MyListFilters.All)
                {
                    SelectedEventList = GroupedPastEventList;
                    ShowUpcomingEventList = false;
                }
                else
                {
                    SelectedEventList = GroupedUpcomingEventList;
                    ShowUpcomingEventList = true;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private static ObservableCollection<ListViewGroupingClass<String, MyEventListItemViewModel>> GroupEvents(ObservableCollection<MyEventListItemViewModel> eventList)
        {
            try
            {
                // LINQ grouping keeps the order in which each GroupLabel first appears and the
                // order of items within a group. So groups follow the sort applied in
                // UpdateMyEventLists, and an empty input gives an empty collection.
                return new ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>>(from eventSummary in eventList
                    group eventSummary by eventSummary.GroupLabel
                    into eventGroup
                    select new ListViewGroupingClass<string, MyEventListItemViewModel>(eventGroup.Key, eventGroup));
            }
            catch (Exception ex)
            {
                // Any exception during grouping is logged and replaced by an empty collection, so
                // callers always receive a non-null list.
                ex.LogException();
                return new ObservableCollection<ListViewGroupingClass<string, MyEventListItemViewModel>>();
            }
        }
    }
}
