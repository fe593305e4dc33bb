/*
 * Wraps one API question as a row in the moderation list. The constructor copies the ids, text,
 * attendee name and status from QuestionForSessionDetailModel. The status is turned into a
 * localized label, and it also decides which action buttons the row shows.
 * ModerateQuestionsViewModel filters on Status and reads the ids, the text and the name when
 * opening the answer page.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Questions
{
    public class QuestionListItemViewModel : BaseViewModel
    {
        public QuestionListItemViewModel(QuestionForSessionDetailModel apiQuestion)
        {
            try
            {
                // A null model leaves every property at its default: ids 0, strings null and
                // Status at the enum's default value.
                if (apiQuestion == null)
                {
                    return;
                }

                // question data
                QuestionId = apiQuestion.QuestionId;
                Question = apiQuestion.Question;
                SessionId = apiQuestion.SessionId;
                AttendeeName = apiQuestion.AttendeeName;
                Status = apiQuestion.Status;

                // status value for display
                RaisePropertyChange("StatusForDisplay");

                // determine if buttons should be shown
                RaisePropertyChange("ShowAnswerButton");
                RaisePropertyChange("ShowAcceptButton");
                RaisePropertyChange("ShowRejectButton");
                RaisePropertyChange("IsAnyButtonShown");
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public string AttendeeName { get; set; }
        /// <summary>
        /// Status is get-only, so it and the button properties stay fixed for an instance; a
        /// changed status arrives as a new item built by the next GetData.
        /// </summary>
        public Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus Status { get; }

        public string StatusForDisplay
        {
            get
            {
                try
                {
                    switch (Status)
                    {
                        case Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Pending:
                            return LocalizedResources.strings.QuestionStatusPending;
                        case Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Rejected:
                            return LocalizedResources.strings.QuestionStatusRejected;
                        case Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Accepted:
                            return LocalizedResources.strings.QuestionStatusAccepted;
                        case Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Skipped:
                            return LocalizedResources.strings.QuestionStatusSkipped;
                        case Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Answered:
                            return LocalizedResources.strings.QuestionStatusAnswered;
                        // A status outside the five handled values shows no label.
                        default:
                            return null;
                    }
                }
                catch (Exception e)
                {
                    e.LogException();
                    return null;
                }
               
            }
        }

        public int SessionId { get; }
        public string Question { get; set; }
        public int QuestionId { get; set; }

        /// <summary>
        /// Button rules by status: Pending shows Answer, Accept and Reject; Accepted shows Answer
        /// and Reject. Rejected, Skipped and Answered show none, so IsAnyButtonShown is false for
        /// them.
        /// </summary>
        public bool ShowAnswerButton =>
            Status == Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Pending ||
            Status == Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Accepted;

        public bool ShowAcceptButton =>
            Status == Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Pending;

        public bool ShowRejectButton =>
            Status == Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Pending ||
            Status == Api.Models.Guide.QuestionsForSessionsHelper.QuestionStatus.Accepted;

        public bool IsAnyButtonShown => ShowAnswerButton || ShowAcceptButton || ShowRejectButton;
    }
}
