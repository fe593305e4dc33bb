/*
 * Holds the state of a meeting form: title, location, description, date, start and end times,
 * attendees, per-field validation messages and a success flag, all stored through SetProperty. The
 * protected constructor fills the date and times with a one-hour slot at the next hour in the
 * selected event's time zone. AdjustEndTimeForNewStartDateTime keeps that one-hour length when the
 * start moves. IsDataValid clears and refills the validation messages before a save.
 * GoToSelectedAttendee maps a listed attendee back to the event's attendee list by email.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.AttendeeList;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Meetings
{
    public class MeetingViewModel : BaseViewModel
    {
        #region Constructors

        /// <summary>
        /// Protected, so instances come only from derived view models.
        /// </summary>
        protected MeetingViewModel() 
        {
            try
            {
                // Go home if guide event is invalid #GuideEventStaticHelpers
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Returning here skips initialization, so Date, the times and MeetingAttendees
                    // keep their defaults and MeetingAttendees stays null.
                    NavigationService.GoToRootPage();
                    return;
                }

                //========================
                // START OF INITIALIZATION
                //========================

                // Set defaults
                var now = DateTimeHelper.ConvertToRegionalDateTime(DateTime.UtcNow, SelectedEventHelper.Instance.EventInfo.EventTimeZone) ?? DateTime.Now;
                // Only the minutes are cleared, not seconds or milliseconds: 14:37:25 becomes
                // 15:37:25 and then 15:00:25.
                var meetingDefaultStartDateTime = now.AddHours(1).AddMinutes(-now.Minute); // Default to the start of the next hour
                var meetingDefaultEndDateTime = meetingDefaultStartDateTime.AddHours(1);
                Date = meetingDefaultStartDateTime.Date;
                StartTime = meetingDefaultStartDateTime.TimeOfDay;
                EndTime = meetingDefaultEndDateTime.TimeOfDay;
                // Starts empty, so attendees can be added to a new meeting without a null check.
                MeetingAttendees = new ObservableCollection<AttendeeForMeetingViewModel>();
            }
            catch (Exception ex)
            {
                // A failure part way through leaves any property not yet set at its default.
                ex.LogException();
            }
        }

        #endregion
         
        #region Private Fields

        private DateTime _date;
        private string _dateValidationError;       
        private string _description;
        private string _descriptionValidationError;
        private TimeSpan _endTime;
        private string _endTimeValidationError;
        private string _location;
        private string _locationValidationError;
        private int _meetingId;
        /// <summary>
        /// Backs MeetingAttendees.
        /// </summary>
        private ObservableCollection<AttendeeForMeetingViewModel> _meetingsAttendees;
        private bool _showActionSuccessfulMessage;       
        private TimeSpan _startTime;
        private string _startTimeValidationError;
        private Command _submitCommand;
        private string _title;
        private string _titleValidationError;

        #endregion

        #region Public Properties

        /// <summary>
        /// Set only by this class or derived ones, never by the form.
        /// </summary>
        public int MeetingId
        {
            get => _meetingId;
            protected set => SetProperty(ref _meetingId, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Like the other ValidationError properties, null means no error; IsDataValid sets it to a
        /// localized message.
        /// </summary>
        public string TitleValidationError
        {
            get => _titleValidationError;
            set => SetProperty(ref _titleValidationError, value);
        }
        public string Location
        {
            get => _location;
            set => SetProperty(ref _location, value);            
        }
        public string LocationValidationError
        {
            get => _locationValidationError;
            set => SetProperty(ref _locationValidationError, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);            
        }

        public string DescriptionValidationError
        {
            get => _descriptionValidationError;
            set => SetProperty(ref _descriptionValidationError, value);
        }

        /// <summary>
        /// Holds only the day, and both StartTime and EndTime are added to it, so a meeting cannot
        /// run past midnight.
        /// </summary>
        public DateTime Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }
       
        public TimeSpan StartTime
        {
            get => _startTime;
            set => SetProperty(ref _startTime, value);
        }

        public TimeSpan EndTime
        {
            get => _endTime;
            set => SetProperty(ref _endTime, value);
        }

        public string DateValidationError
        {
            get => _dateValidationError;
            set => SetProperty(ref _dateValidationError, value);
        }

        public string StartTimeValidationError
        {
            get => _startTimeValidationError;
            set => SetProperty(ref _startTimeValidationError, value);
        }

        public string EndTimeValidationError
        {
            get => _endTimeValidationError;
            set => SetProperty(ref _endTimeValidationError, value);
        }
        
        public ObservableCollection<AttendeeForMeetingViewModel> MeetingAttendees
        {
            get => _meetingsAttendees;
            set => SetProperty(ref _meetingsAttendees, value);
        }

        /// <summary>
        /// Cleared by derived view models after a save or delete succeeds.
        /// </summary>
        public bool ShowActionSuccessfulMessage
        {
            get => _showActionSuccessfulMessage;
            set => SetProperty(ref _showActionSuccessfulMessage, value);
        }

        public Command SubmitCommand
        {
            get => _submitCommand;
            set => SetProperty(ref _submitCommand, value);
        }

        #endregion

        #region Public Methods 

        /// <summary>
        /// Meant to be called after Date or StartTime changes.
        /// </summary>
        public void AdjustEndTimeForNewStartDateTime()
        {
            try
            {
                // Ensure default 1-hour meeting duration
                var startDateTime = Date + StartTime;
                var endDateTime = startDateTime.AddHours(1);
                // Only the time of day is kept, so a 23:30 start gives EndTime 00:30, which
                // IsDataValid then reports as before the start.
                EndTime = endDateTime.TimeOfDay;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Does nothing for null input or when no event attendee has the same email.
        /// </summary>
        public void GoToSelectedAttendee(AttendeeForMeetingViewModel userForMeetingViewModel)
        {
            try
            {
                // Require input
                if (userForMeetingViewModel == null) return;

                // Get associated attendee
                var userInfo = SelectedEventHelper.Instance.AttendeeList.FirstOrDefault(m => m.Email == userForMeetingViewModel.Email);
                // The email comparison is exact and case-sensitive, so a different casing finds no
                // attendee.
                if (userInfo == null) return;
                NavigationService.GoToEventAttendeeDetailPage(userInfo);
            }
            catch (Exception ex)
            {
                ex.LogException();              
            }
        }

        /// <summary>
        /// Returns true only if every check passes, and reports an error for every failing field,
        /// not just the first.
        /// </summary>
        public bool IsDataValid()
        {
            try
            {
                // Reset validation errors
                TitleValidationError = null;
                LocationValidationError = null;
                DescriptionValidationError = null;
                DateValidationError = null;
                EndTimeValidationError = null;
                // Cleared first so messages from an earlier attempt don't stay on screen after the
                // field is corrected.
                StartTimeValidationError = null;
                 
                // Validate data
                var isValid = true;
            
                // Validate Title
                if (string.IsNullOrEmpty(Title))
                {
                    // Null and empty titles both count as missing; whitespace alone passes.
                    TitleValidationError = LocalizedResources.strings.RequiredField;
                    isValid = false;
                }
                else if (Title.Length > 50)
                {
                    // More than 50 characters is rejected; exactly 50 is accepted.
                    TitleValidationError = LocalizedResources.strings.ShortNameErrorMessage;
                    isValid = false;
                }

                // Validate Location
                if (string.IsNullOrEmpty(Location))
                {
                    LocationValidationError = LocalizedResources.strings.RequiredField;
                    isValid = false;
                }
                else if (Location.Length > 255)
                {
                    LocationValidationError = LocalizedResources.strings.ShortTextErrorMessage;
                    isValid = false;
                }

                // Validate Description
                if (!string.IsNullOrEmpty(Description) && Description.Length > 255)
                {
                    DescriptionValidationError = LocalizedResources.strings.ShortTextErrorMessage;
                    isValid = false;
                }

                // Validate Date/Time        
                var nowUtc = DateTime.UtcNow;
                // "Now" is taken in the event's time zone, falling back to device local time, so
                // it can be compared with the entered date and times.
                var now = DateTimeHelper.ConvertToRegionalDateTime(nowUtc, SelectedEventHelper.Instance.EventInfo.EventTimeZone) ?? DateTime.Now;
                var startDateTime = Date + StartTime;
                var endDateTime = Date + EndTime;

                // Validate Dates
                if (now.Date > Date)
                {
                    DateValidationError = LocalizedResources.strings.MeetingDateCannotBeInPast;
                    isValid = false;

                }
                else if (now > startDateTime)
                {
                    StartTimeValidationError = LocalizedResources.strings.MeetingStartTimeCannotBeInPast;
                    isValid = false;
                }

                // Validate End Time
                if (startDateTime > endDateTime)
                {
                    EndTimeValidationError = LocalizedResources.strings.MustOccurAfterStartTime;
                    isValid = false;
                }

                return isValid;
            }
            catch (Exception ex)
            {
                ex.LogException(); // Won't allow them to save
                // Any exception counts as invalid, so the caller does not save.
                return false;
            }
        }

        #endregion
    }
}
