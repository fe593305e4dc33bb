/*
 * Backs the event list screen. Events are read from EventList.Instance, split into upcoming events
 * sorted by start date ascending and past events sorted by start date descending, then grouped by
 * GroupLabel. EventListFilter picks which grouped collection is exposed as SelectedEventList, and
 * the filter commands only swap that reference, without reading the events again. Selecting an
 * event asks the API whether the leads app is enabled for it, then stores it in SelectedEvent and
 * opens the capture page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Dalladex.Fentevik.LeadRetrieval.PCL.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    public class EventListViewModel : BaseViewModel
    {
        #region Private fields

        /// <summary>
        /// Selects which grouped list is shown; the constructor sets it to UpcomingEvents, and
        /// UpdateEventList keeps it in force after a refresh.
        /// </summary>
        private EventListFilters _eventListFilter;
        private ObservableCollection<ListViewGroupingClass<string, EventListItem>> _groupedPastEventList = new ObservableCollection<ListViewGroupingClass<string, EventListItem>>();
        private ObservableCollection<ListViewGroupingClass<string, EventListItem>> _groupedUpcomingEventList = new ObservableCollection<ListViewGroupingClass<string, EventListItem>>();
        private ObservableCollection<EventListItem> _pastEventList = new ObservableCollection<EventListItem>();
        private Command _refreshCommand;
        private ObservableCollection<ListViewGroupingClass<string, EventListItem>> _selectedEventList = new ObservableCollection<ListViewGroupingClass<string, EventListItem>>();
        private bool _showIndicator;
        private Command _showPastEventsCommand;
        private Command _showUpcomingEventsCommand;
        private ObservableCollection<EventListItem> _upcomingEventList = new ObservableCollection<EventListItem>();

        #endregion

        #region Public methods

        public EventListViewModel()
        {
            // On this early return the commands stay null, so refreshing and switching the filter
            // do nothing.
            if (!Settings.Instance.IsUserSignedIn())
            {
                NavigationService.GoToLogInEmailPage();
                return;
            }

            EventListFilter = EventListFilters.UpcomingEvents;
            RefreshCommand = new Command(ExecuteRefreshCommand);
            ShowUpcomingEventsCommand = new Command(() =>
            {
                // Does nothing when this filter is already active, which avoids reassigning the
                // same list.
                if (EventListFilter == EventListFilters.UpcomingEvents) return;

                EventListFilter = EventListFilters.UpcomingEvents;
                SelectedEventList = GroupedUpcomingEventList;
            });

            ShowPastEventsCommand = new Command(() =>
            {
                if (EventListFilter == EventListFilters.PastEvents) return;

                EventListFilter = EventListFilters.PastEvents;
                SelectedEventList = GroupedPastEventList;
            });
        }

        /// <summary>
        /// Sets the cached Events to null before GetData reads them again. GetData catches all of
        /// its own exceptions, so IsBusy is always reset.
        /// </summary>
        public void ExecuteRefreshCommand()
        {
            IsBusy = true;

            EventList.Instance.Events = null;
            GetData();

            IsBusy = false;
        }

        public void GetData()
        {
            try
            {
                ShowIndicator = true;
                var eventListItems = EventList.Instance.Events;
                // A null list is reported through the last fetch result code, but processing still
                // continues: UpdateEventList then empties both lists, and IsLoaded is still set.
                if (eventListItems == null)
                {
                    GeneralErrorApiResultHandle(EventList.Instance.LastFetchResultCode);
                }

                UpdateEventList(eventListItems);
                IsLoaded = true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                // After a failure both lists are emptied and the cached events are cleared, so no
                // partial data is left in view.
                UpdateEventList(null);
                EventList.Instance.Events = null;
                ShowGeneralErrorMessage();
            }
            finally
            {
                ShowIndicator = false;
            }
        }

        #endregion

        #region Public properties

        public ObservableCollection<EventListItem> UpcomingEventList
        {
            get => _upcomingEventList;
            set => SetProperty(ref _upcomingEventList, value);
        }

        public ObservableCollection<EventListItem> PastEventList
        {
            get => _pastEventList;
            set => SetProperty(ref _pastEventList, value);
        }

        public ObservableCollection<ListViewGroupingClass<string, EventListItem>> SelectedEventList
        {
            get => _selectedEventList;
            set => SetProperty(ref _selectedEventList, value);
        }

        public ObservableCollection<ListViewGroupingClass<string, EventListItem>> GroupedUpcomingEventList
        {
            get => _groupedUpcomingEventList;
            set => SetProperty(ref _groupedUpcomingEventList, value);
        }

        public ObservableCollection<ListViewGroupingClass<string, EventListItem>> GroupedPastEventList
        {
            get => _groupedPastEventList;
            set => SetProperty(ref _groupedPastEventList, value);
        }

        public EventListFilters EventListFilter
        {
            get => _eventListFilter;
            set => SetProperty(ref _eventListFilter, value);
        }

        public bool ShowIndicator
        {
            get => _showIndicator;
            set => SetProperty(ref _showIndicator, value);
        }

        public Command RefreshCommand
        {
            get => _refreshCommand;
            set => SetProperty(ref _refreshCommand, value);
        }

        public Command ShowUpcomingEventsCommand
        {
            get => _showUpcomingEventsCommand;
            set => SetProperty(ref _showUpcomingEventsCommand, value);
        }

        public Command ShowPastEventsCommand
        {
            get => _showPastEventsCommand;
            set => SetProperty(ref _showPastEventsCommand, value);
        }

        /// <summary>
        /// A null item returns before the indicator is shown. Any failure or disabled event shows a
        /// message and stays on this page.
        /// </summary>
        public void GoToSelectedItem(EventListItem item)
        {
            try
            {
                if (item == null) return;

                ShowIndicator = true;

                var result = Helpers.ApiClient.GetEventSummary(item.EventId);

                // Missing data and a failing result code are handled the same way; the result
                // passed on may itself be null.
                if (result?.Data == null || result.ResultCode != ResultCodes.Success)
                {
                    ShowApiCommandErrorMessage(result);
                    return;
                }

                // Copies the server's current flag onto the item, so the item reflects the latest
                // value even when the app turns out to be disabled.
                item.IsLeadsAppEnabled = result.Data.IsLeadsAppEnabled;

                // Anything other than true counts as disabled.
                if (item.IsLeadsAppEnabled != true)
                {
                    ShowErrorMessage(
                        strings.AppNotAvailableForEventErrorTitle,
                        strings.AppNotAvailableForEventErrorMessage);
                    return;
                }

                ShowIndicator = false;
                // CaptureLeadViewModel reads SelectedEvent.Instance and falls back to the home
                // page when no event is loaded, so the event is set before navigating.
                SelectedEvent.Instance.Event = item;
                NavigationService.GoToCaptureLeadPage();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                ShowIndicator = false;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// GroupBy keeps groups in the order their keys first appear and keeps each group's items
        /// in order, so the date sort survives. For example, sorted [A(X), B(Y), C(X)] gives
        /// X:[A,C], Y:[B]. A null list throws, is caught, and yields an empty collection.
        /// </summary>
        private ObservableCollection<ListViewGroupingClass<string, EventListItem>> GroupEvents(ObservableCollection<EventListItem> eventList)
        {
            try
            {
                return new ObservableCollection<ListViewGroupingClass<string, EventListItem>>(
                    eventList
                    .GroupBy(eventSummary => eventSummary.GroupLabel)
                    .Select(eventGroup => new ListViewGroupingClass<string, EventListItem>(eventGroup.Key, eventGroup)));
            }
            catch (Exception ex)
            {
                ex.LogException();
                return new ObservableCollection<ListViewGroupingClass<string, EventListItem>>();
            }
        }

        /// <summary>
        /// A null list means empty upcoming and past lists, which in turn give empty groupings.
        /// </summary>
        private void UpdateEventList(ObservableCollection<EventListItem> eventList)
        {
            try
            {
                if (eventList == null)
                {
                    UpcomingEventList = new ObservableCollection<EventListItem>();
                    PastEventList = new ObservableCollection<EventListItem>();
                }
                else
                {
                    // Every status other than Past counts as upcoming, so the two lists split the
                    // whole input with no overlap.
                    UpcomingEventList = new ObservableCollection<EventListItem>(eventList
                        .Where(m => m.Status != EventSummaryModel.EventStatus.Past)
                        .OrderBy(m => m.EventStartDateInUtc));

                    PastEventList = new ObservableCollection<EventListItem>(eventList
                        .Where(m => m.Status == EventSummaryModel.EventStatus.Past)
                        .OrderByDescending(m => m.EventStartDateInUtc));
                }

                GroupedUpcomingEventList = GroupEvents(UpcomingEventList);
                GroupedPastEventList = GroupEvents(PastEventList);
                // Points SelectedEventList at the freshly built grouping for the current filter;
                // without this, the view would keep showing the previous collection after a
                // refresh.
                if (EventListFilter == EventListFilters.PastEvents)
                {
                    SelectedEventList = GroupedPastEventList;
                }
                else
                {
                    SelectedEventList = GroupedUpcomingEventList;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
