using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Surveys
{
    /// <summary>
    /// Row model for one survey in the survey list, copied from the API list item.
    /// </summary>
    public class SurveySummaryViewModel
    {
        public int EventId { get; set; }
        public int SurveyId { get; set; }
        public string SurveyName { get; set; }
        public string SessionTitle { get; set; }
        public DateTime? CloseDate { get; set; }
        public bool HasResponded { get; set; }
        public DateTime? ResponseDate { get; set; }

        /// <summary>
        /// The session line is shown only for surveys tied to a session.
        /// </summary>
        public bool ShowSessionTitle => !string.IsNullOrEmpty(SessionTitle);

        public SurveySummaryViewModel()
        {
        }

        /// <summary>
        /// A null model leaves every field at its default.
        /// </summary>
        public SurveySummaryViewModel(EventSurveyListItemModel apiSurvey)
        {
            try
            {
                if (apiSurvey == null) return;

                EventId = apiSurvey.EventId;
                SurveyId = apiSurvey.SurveyId;
                SurveyName = apiSurvey.SurveyName;
                SessionTitle = apiSurvey.SessionTitle;
                CloseDate = apiSurvey.CloseDate;
                HasResponded = apiSurvey.HasResponded;
                ResponseDate = apiSurvey.ResponseDate;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
