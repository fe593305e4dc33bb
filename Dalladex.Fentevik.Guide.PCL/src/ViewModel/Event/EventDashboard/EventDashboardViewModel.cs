/*
 * Builds the selected event's dashboard from the event info and counts held by
 * SelectedEventHelper. GetData fills the header and rows straight away from the counts the helper
 * already has. It then reloads the counts on a worker and rebuilds the rows, so the badges pick up
 * the new values. BuildDashboardRows reads both the event's feature flags and the helper's counts,
 * so it has to run after the reload to show fresh numbers. Each build replaces DashboardRows with
 * a new collection instead of editing the bound one.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using MenuItem = Dalladex.Fentevik.Guide.PCL.Models.MenuItem;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.EventDashboard
{
    /// <summary>
    /// The selected event's dashboard: a header and one row per feature the event turns on, with
    /// the unread and pending counts on the messages, notifications and meetings rows.
    /// </summary>
    public class EventDashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty collection, so a bound list has something to show before GetData
        /// first runs.
        /// </summary>
        private ObservableCollection<MenuItem> _dashboardRows = new ObservableCollection<MenuItem>();
        private string _eventName;
        private string _eventDateAndTime;

        public EventDashboardViewModel()
        {
            // Only redirects and loads nothing, so the page has to call GetData itself.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
            }
        }

        public ObservableCollection<MenuItem> DashboardRows
        {
            get => _dashboardRows;
            set => SetProperty(ref _dashboardRows, value);
        }

        public string EventName
        {
            get => _eventName;
            set => SetProperty(ref _eventName, value);
        }

        public string EventDateAndTime
        {
            get => _eventDateAndTime;
            set => SetProperty(ref _eventDateAndTime, value);
        }

        /// <summary>
        /// The rows are rebuilt on every call, after the counts are fetched again, so returning to
        /// the dashboard shows current badges.
        /// </summary>
        public async void GetData()
        {
            try
            {
                var eventInfo = SelectedEventHelper.Instance.EventInfo;
                // Construction still completes when no event is loaded, so GetData can be reached
                // anyway; a null event leads to the root page instead of failing on the reads
                // below.
                if (eventInfo == null)
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                EventName = eventInfo.EventName;
                EventDateAndTime = StringHelper.GetEventDateTimeString(eventInfo.EventStartDateInUtc, eventInfo.EventEndDateInUtc, eventInfo.EventTimeZone);
                // This first build uses the counts the helper already holds, so the rows appear
                // before the network call finishes.
                DashboardRows = BuildDashboardRows(eventInfo);

                // Busy covers only the count reload, because the header and rows above are already
                // on screen.
                IsBusy = true;
                // Counts stay at their previous values when the fetch fails.
                await Task.Run(() => SelectedEventHelper.Instance.ReloadUnreadMessageAndNotificationCount(eventInfo.EventId));

                // This second build shows the reloaded counts; assigning a new collection is what
                // tells the binding the rows changed.
                DashboardRows = BuildDashboardRows(eventInfo);
                IsLoaded = true;
            }
            catch (Exception ex)
            {
                // Failures are only logged, and IsLoaded keeps its previous value.
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns a new collection on every call, with rows in a fixed order. EventInfo, Sponsors,
        /// Notifications, Surveys and Photos are always added; every other row depends on a flag, a
        /// non-empty string or registration. Example: HasSessions true, every other flag false,
        /// empty strings, not registered gives EventInfo, Agenda, Sponsors, Notifications, Surveys,
        /// Photos, Polls.
        /// </summary>
        private static ObservableCollection<MenuItem> BuildDashboardRows(EventInfoModel eventInfo)
        {
            var rows = new ObservableCollection<MenuItem>();
            var helper = SelectedEventHelper.Instance;

            // Rows added without a count get an AlertCount of 0.
            void AddRow(MenuItem.Destinations destination, string title, int alertCount = 0) =>
                rows.Add(new MenuItem { Destination = destination, Title = title, AlertCount = alertCount });

            AddRow(MenuItem.Destinations.EventInfo, strings.EventInfo);
            if (eventInfo.HasSessions)
                AddRow(MenuItem.Destinations.Agenda, eventInfo.GetAgendaDisplayNameOrDefault());
            if (eventInfo.HasSpeakers)
                AddRow(MenuItem.Destinations.Speakers, eventInfo.GetSpeakersDisplayNameOrDefault());
            if (eventInfo.HasExhibitors)
                AddRow(MenuItem.Destinations.Exhibitors, eventInfo.GetExhibitorsDisplayNameOrDefault());
            AddRow(MenuItem.Destinations.Sponsors, eventInfo.GetSponsorDisplayNameOrDefault());
            if (!string.IsNullOrEmpty(eventInfo.ExhibitorsFloorPlanUri))
                AddRow(MenuItem.Destinations.EventFloorPlan, strings.FloorPlan);
            if (eventInfo.ShowAttendeeList)
                AddRow(MenuItem.Destinations.Attendees, strings.Attendees);
            // The messages and meetings rows, and their badges, appear only when their in-app flag
            // is set, while the notifications row below is always present with its count.
            if (eventInfo.ShowEventMessagesInApp)
                AddRow(MenuItem.Destinations.EventMessages, strings.Messages, helper.UnreadMessagesCount);
            if (eventInfo.ShowEventMeetingsInApp)
                AddRow(MenuItem.Destinations.EventMeetings, strings.Meetings, helper.PendingMeetingsCount);
            AddRow(MenuItem.Destinations.EventNotifications, strings.Notifications, helper.UnreadNotificationsCount);
            if (eventInfo.ShowAllNotesInApp)
                AddRow(MenuItem.Destinations.AllNotes, strings.Notes);
            AddRow(MenuItem.Destinations.Surveys, strings.Surveys);
            AddRow(MenuItem.Destinations.Photos, strings.Photos);
            if (eventInfo.AreGamesEnabled)
                AddRow(MenuItem.Destinations.GamesAndPrizes, strings.GamesAndPrizes);
            if (helper.IsUserRegisteredForEvent())
                AddRow(MenuItem.Destinations.MyRegistration, strings.MyRegistration);
            if (!string.IsNullOrEmpty(eventInfo.MoreInfo))
                AddRow(MenuItem.Destinations.MoreInfo, strings.MoreInfo);
            // Polls use the same HasSessions flag as the agenda row but are placed last.
            if (eventInfo.HasSessions)
                AddRow(MenuItem.Destinations.Polls, strings.Polls);

            return rows;
        }
    }
}
