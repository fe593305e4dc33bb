/*
 * Wraps an event from the user's own list for display. It adds start and end times, a time zone, a
 * localized date string and a month-year group label to the id and name held by the base class.
 * The constructor copies the API model and then derives the label and date string from the copied
 * values. Both can be recomputed later when the display language changes.
 */
namespace Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents
{
    using System;
    using Api.Models.Guide;
    using Helpers;
    using Helpers.Extensions;
    using LocalizedResources;
    using Shared;

    public class MyEventListItemViewModel : EventListItemViewModel
    {
        public enum EventStatus
        {
            Active,
            Upcoming,
            Over
        }

        public DateTime? EventStartDateInUtc { get; set; }
        public DateTime? EventEndDateInUtc { get; set; }
        public string EventTimeZone { get; set; }
        public string FormattedEventDate { get; set; }
        public bool IsEventOver { get; set; }

        /// <summary>
        /// Reports Over whenever the server flag says so, whatever the dates. Otherwise the start
        /// time alone decides between Active and Upcoming, and the end time is not consulted.
        /// </summary>
        public EventStatus Status
        {
            get
            {
                EventStatus status;
                try
                {
                    if (IsEventOver)
                    {
                        status = EventStatus.Over;
                    }
                    else
                    {
                        // A comparison against a null start yields false, so an event with no
                        // start date counts as Upcoming. For example, a start of 10:00 UTC with
                        // the time now 09:30 UTC gives Upcoming, while 10:00 gives Active.
                        var eventInProgress = DateTime.UtcNow >= EventStartDateInUtc;
                        status = eventInProgress ? EventStatus.Active : EventStatus.Upcoming;
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException();
                    status = EventStatus.Upcoming;
                }

                return status;
            }
        }

        public MyEventListItemViewModel() { }

        /// <summary>
        /// A null model leaves every property at its default, so the group label and the date
        /// string stay null.
        /// </summary>
        public MyEventListItemViewModel(MyEventListItemModel myEventListItemModel)
        {
            try
            {
                if (myEventListItemModel == null)
                {
                    return;
                }

                EventId = myEventListItemModel.EventId;
                EventName = myEventListItemModel.EventName;
                EventStartDateInUtc = myEventListItemModel.EventStartDateInUtc;
                EventEndDateInUtc = myEventListItemModel.EventEndDateInUtc;
                EventTimeZone = myEventListItemModel.EventTimeZone;
                IsEventOver = myEventListItemModel.IsEventOver;

                // These calls come after the copies because both read the start, end and time-zone
                // values just assigned.
                UpdateGroupingLabel();
                UpdateFormattedEventDate();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void UpdateGroupingLabel()
        {
            // The label is based on device local time, so a start near a month boundary in UTC can
            // fall into the neighbouring month's group.
            var monthYear = EventStartDateInUtc?.ToLocalTime();

            GroupLabel = monthYear == null
                ? ""
                : monthYear.Value.ToString("MMM", strings.Culture) + " " + monthYear.Value.Year;
        }

        public void UpdateFormattedEventDate()
        {
            FormattedEventDate = StringHelper.GetEventDateTimeString(EventStartDateInUtc, EventEndDateInUtc, EventTimeZone);
        }
    }
}
