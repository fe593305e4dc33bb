/*
 * Flattens one API poll summary into display properties, with PollStatus building the status text
 * shown on each list row. The constructor copies the model's fields and derives IsPosted from
 * PostedOn; a null model leaves every property at its default.
 */
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using System;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
	public class PollSummaryViewModel
	{
		public int EventId { get; set; }
		public int PollId { get; set; }
		public string Question { get; set; }
		public QuestionType QuestionType { get; set; }

		public int SessionId { get; set; }
		public string SessionTitle { get; set; }

		public bool HasResponded { get; set; }
		public DateTime? ResponseDate { get; set; }
		public string Response { get; set; }

		public bool IsPosted { get; set; }
		public DateTime? PostedOn { get; set; }

		public string PollStatus
		{
			get {
				// IsPosted comes from PostedOn being set, so a poll with no posted date always
				// reads as a draft.
				if (!IsPosted) return LocalizedResources.strings.Draft;
				if (HasResponded)
				{
					// For single-checkbox questions "Yes" and "No" are matched case-insensitively
					// and shown localized, any other answer gives null; other question types show
					// the raw response.
					return QuestionType == QuestionType.SingleCheckbox ? 
											(string.Equals(Response, "Yes", StringComparison.InvariantCultureIgnoreCase) ? LocalizedResources.strings.Yes :
											 (string.Equals(Response, "No", StringComparison.InvariantCultureIgnoreCase) ? LocalizedResources.strings.No : null))
										:	Response;
				}
				// A posted, unanswered poll shows its posted date formatted in the event's time
				// zone and the user's language.
				return PostedOn == null ? null : string.Format(LocalizedResources.strings.Posted, 
																DateTimeHelper.FormatDateTimeForDisplay(PostedOn, SelectedEventHelper.Instance.EventInfo.EventTimeZone, SettingsHelper.Instance.LanguageId, false, false, false, false));
			}
		}

		public PollSummaryViewModel(PollSummaryModel apiPoll)
		{
			try
			{
				if (apiPoll == null) return;
				EventId = apiPoll.EventId;
				PollId = apiPoll.PollId;
				Question = apiPoll.Question;
				QuestionType = apiPoll.QuestionType;

				SessionId = apiPoll.SessionId;
				// Session id 0 marks a poll for the whole event, shown with the all-sessions label
				// instead of a session title.
				SessionTitle = SessionId == 0 ? LocalizedResources.strings.AllSessions : apiPoll.SessionTitle;

				PostedOn = apiPoll.PostedOn;

				HasResponded = apiPoll.HasResponded;
				ResponseDate = apiPoll.ResponseDate;
				Response = apiPoll.Response;
				IsPosted = apiPoll.PostedOn != null;
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
	}
}
