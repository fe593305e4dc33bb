/*
 * Groups two question-status enums: one holds a question's state, the other selects statuses for
 * filtering.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public static class QuestionsForSessionsHelper
    {
        public enum QuestionStatus
        {
            Pending = 0,
            Rejected = 1,
            Accepted = 2,
            Skipped = 3,
            Answered = 4
        }

        /// <summary>
        /// Shifted up one from QuestionStatus because All takes 0, so Rejected is 1 there and 2
        /// here.
        /// </summary>
        public enum QuestionStatusForFilter
        {
            All = 0,
            Pending = 1,
            Rejected = 2,
            Accepted = 3,
            Skipped = 4,
            Answered = 5
        }
    }
}
