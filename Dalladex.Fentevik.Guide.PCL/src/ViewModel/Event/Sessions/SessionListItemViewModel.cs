/*
 * Copies one API session summary into bindable row properties. Of these, only IsFavorite and the
 * two Show flags raise change notifications; the rest are plain properties set once in the
 * constructor. The row's command opens the session's detail page by its id.
 */
using System;
using System.Collections.Generic;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    /// <summary>
    /// One row in the agenda, built from an API session summary; dates are in the event's time
    /// zone.
    /// </summary>
    public class SessionListItemViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Backing fields for the only three properties that notify when changed; the agenda sets
        /// IsFavorite on cached rows when a favourite is toggled.
        /// </summary>
        private bool _isFavorite;
        private bool _showAttendeeNotAllowed;
        private bool _showRegistrationRequired;

        #endregion

        #region Public Properties

        public int EventSessionId { get; set; }

        public string Title { get; set; }

        public string ShortDescription { get; set; }

        public string Location { get; set; }

        /// <summary>
        /// Copied unchanged from the model's StartDate; the agenda groups rows into days by its
        /// Date part.
        /// </summary>
        public DateTime StartDateInEventTimeZone { get; set; }

        public DateTime EndDateInEventTimeZone { get; set; }

        /// <summary>
        /// For example "9:00 AM - 10:30 AM".
        /// </summary>
        public string SessionTimeString => StringHelper.GetMeetingTimeString(StartDateInEventTimeZone, EndDateInEventTimeZone);

        public bool IsVisible { get; set; }

        /// <summary>
        /// The names of the registration options that admit to the session, comma separated; null
        /// when the session needs none.
        /// </summary>
        public string RequiredTicketsList { get; set; }

        /// <summary>
        /// Set to an empty list when the model has none; the agenda's tag filter matches on
        /// TagName.
        /// </summary>
        public List<SessionTagModel> Tags { get; set; }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        public bool ShowAttendeeNotAllowed
        {
            get => _showAttendeeNotAllowed;
            set => SetProperty(ref _showAttendeeNotAllowed, value);
        }

        public bool ShowRegistrationRequired
        {
            get => _showRegistrationRequired;
            set => SetProperty(ref _showRegistrationRequired, value);
        }

        /// <summary>
        /// Get-only, so it can be set only in a constructor; the parameterless one leaves it null.
        /// </summary>
        public Command ShowSessionDetailsCommand { get; }

        #endregion

        public SessionListItemViewModel()
        { }

        /// <summary>
        /// A null model leaves every property at its default and ShowSessionDetailsCommand null.
        /// </summary>
        public SessionListItemViewModel(EventSessionSummaryModel apiEventSession)
        {
            try
            {
                if (apiEventSession == null)
                    return;

                // If any line below throws, the properties already copied keep their values and
                // the command is not created.
                EventSessionId = apiEventSession.EventSessionId;
                Title = apiEventSession.Title;
                ShortDescription = apiEventSession.ShortDescription;
                Location = apiEventSession.Location;
                StartDateInEventTimeZone = apiEventSession.StartDate;
                EndDateInEventTimeZone = apiEventSession.EndDate;
                IsVisible = apiEventSession.IsVisible;
                IsFavorite = apiEventSession.IsFavorite;
                // Converted by the ToCsv extension; the model's list of option names itself is not
                // kept.
                RequiredTicketsList = apiEventSession.TicketNamesForSession.ToCsv(true);
                Tags = apiEventSession.Tags ?? new List<SessionTagModel>();

                // The lambda reads EventSessionId when the row is tapped, not when the command is
                // made.
                ShowSessionDetailsCommand = new Command(() => { NavigationService.GoToEventSessionDetailPage(EventSessionId); });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
