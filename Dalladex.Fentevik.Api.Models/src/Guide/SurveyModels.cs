/*
 * Covers survey list rows, a full survey with its form, and the response sent back. Both the
 * detail and the response hold the form as an ObservableCollection of MobileFormElements. A form
 * loaded from the detail can therefore be filled in and handed to the response model unchanged.
 */
using System;
using System.Collections.ObjectModel;
using Dalladex.Fentevik.Api.Models.Common.FormElements;

namespace Dalladex.Fentevik.Api.Models.Guide
{
    public class EventSurveyListItemModel
    {
        public int EventId { get; set; }
        public int SurveyId { get; set; }
        public string SurveyName { get; set; }
        public string SessionTitle { get; set; }
        public DateTime? CloseDate { get; set; }
        public bool HasResponded { get; set; }
        public DateTime? ResponseDate { get; set; }
    }

    /// <summary>
    /// ResponseDate is UTC and means something only when HasResponded is true.
    /// </summary>
    public class EventSurveyDetailModel
    {
        public int SurveyId { get; set; }
        public string SurveyName { get; set; }
        public string SessionTitle { get; set; }
        public bool HasResponded { get; set; }
        public DateTime ResponseDate { get; set; }
        public ObservableCollection<MobileFormElements> SurveyForm { get; set; }
    }

    public class EventSurveyResponseModel : GuideCredentialsModel
    {
        public int EventId { get; set; }
        public int SurveyId { get; set; }
        public ObservableCollection<MobileFormElements> SurveyForm { get; set; }

        /// <summary>
        /// Stores the given collection itself, not a copy, so edits made to it afterwards become
        /// part of what is sent.
        /// </summary>
        public EventSurveyResponseModel(string email, string password, int eventId, int surveyId, ObservableCollection<MobileFormElements> surveyForm) : base(email, password)
        {
            EventId = eventId;
            SurveyId = surveyId;
            SurveyForm = surveyForm;
        }
    }
}
