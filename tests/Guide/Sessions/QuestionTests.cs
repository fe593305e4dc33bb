/*
 * Drives the Guide app through a session's Q&A in three roles: the attendee whose registration is
 * MariaRegistrationId, a moderator and a speaker. Each test opens the agenda, either with no
 * arguments or with that role's credentials, opens a session and taps Q&A. Edits made through
 * InStore between UI steps stand for what others do meanwhile, such as closing the Q&A, changing a
 * password or removing a question. After the UI step, the status assertions read the question
 * records, so they check what the server stored and not only what the screen shows.
 */
using System.Linq;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Sessions
{
    /// <summary>A session's Q&amp;A: attendees ask, moderators accept or reject and open or close it, speakers answer.</summary>
    public class QuestionTests : SessionsAppTest
    {
        /// <summary>
        /// This is the time line shown with the keynote in the agenda. Every test that opens the
        /// keynote passes it to OpenSession along with the title.
        /// </summary>
        private const string KeynoteWhen = "Sun, Jun 10 9:00 AM - 10:00 AM";

        /// <summary>
        /// Single fails the test when no question, or more than one, has exactly this text, so
        /// question texts must be unique across the store.
        /// </summary>
        private QuestionsForSessionsHelper.QuestionStatus StatusOf(string question) =>
            InStore(s => s.Questions.Single(q => q.Text == question).Status);

        [Fact]
        public void AttendeeAsksAQuestion()
        {
            OpenAgenda();
            OpenSession(Keynote, KeynoteWhen);

            Do("tap Q&A", strings.AskQuestionInstructions);
            Screen.Send($"type {strings.Question} Is the roadmap public?");
            Do($"tap {strings.Submit.ToUpper()}", Page("Agenda"));

            // The new question is looked up by its exact text, so the test fails if the submit
            // stored none or stored it twice.
            var question = InStore(s => s.Questions.Single(q => q.Text == "Is the roadmap public?"));
            Assert.Equal(SessionTitled(Keynote).EventSessionId, question.SessionId);
            Assert.Equal(MariaRegistrationId, question.RegistrationId);
            // A submitted question starts as Pending, and only the moderator's accept or reject
            // moves it on.
            Assert.Equal(QuestionsForSessionsHelper.QuestionStatus.Pending, question.Status);
        }

        [Fact]
        public void NoQuestionsWhileTheQAndAIsClosed()
        {
            OpenAgenda();
            OpenSession(CloudTalk, "Sun, Jun 10 10:30 AM - 11:30 AM");
            Do("tap Q&A", strings.QAndANotOpen);
            Assert.Contains(strings.NotAvailableTitle, Screen.Text);
            Do($"answer {strings.Ok}", CloudTalk);

            // Closed by the moderator after the session was opened: the server says no.
            Do("back", $"3. {KubernetesWorkshop}");
            OpenSession(Keynote, KeynoteWhen);
            InStore(s => SessionTitled(Keynote).IsQAndAOpen = false);
            // The refusal brings up the cannot-ask dialog instead of the question form, which the
            // next two assertions confirm.
            Do("tap Q&A", strings.CannotAskQuestionTitle);
            Assert.Contains(strings.QAndANotOpen, Screen.Text);
            Assert.DoesNotContain(strings.AskQuestionInstructions, Screen.Text);

            // Closed while the question is typed: the refused question is not thanked for.
            Do($"answer {strings.Ok}", Keynote);
            // The Q&A is reopened so the form appears, then closed again before the submit, so
            // only the server refuses.
            InStore(s => SessionTitled(Keynote).IsQAndAOpen = true);
            Do("tap Q&A", strings.AskQuestionInstructions);
            InStore(s => SessionTitled(Keynote).IsQAndAOpen = false);
            Screen.Send($"type {strings.Question} Is the roadmap public?");
            Do($"tap {strings.Submit.ToUpper()}", strings.GeneralErrorMessage);
            // The count stays at 2, so the refused question was not stored.
            Assert.Equal(2, InStore(s => s.Questions.Count));
        }

        [Fact]
        public void ModeratorAcceptsRejectsAndClosesTheQAndA()
        {
            OpenAgenda(Moderator, ModeratorPassword);
            OpenSession(Keynote, KeynoteWhen);
            Do("tap Q&A", "1. Will the slides be shared after the talk? | Ben Carter | Pending");
            Assert.Contains(Page(strings.ModerateQuestions), Screen.Text);
            Assert.DoesNotContain("Which tool surprised you most this year?", Screen.Text);

            // Accepting the only pending question leaves the Pending filter with nothing to show.
            Do($"pick 1 {strings.Accept.ToUpper()}", strings.NoQuestionsMatchFilter);
            Assert.Equal(QuestionsForSessionsHelper.QuestionStatus.Accepted, StatusOf("Will the slides be shared after the talk?"));

            // Under the Accepted filter both questions are listed, and the one accepted earlier is
            // item 2.
            Do($"select Status {strings.QuestionStatusAccepted}", "2. Which tool surprised you most this year? | Ana Silva | Accepted");
            Do($"pick 2 {strings.Reject.ToUpper()}", "1. Will the slides be shared after the talk?");
            // The test waits for the rejected question to leave the list before it reads the
            // store, so the check runs after the list has refreshed.
            WaitUntilGone("Which tool surprised you most this year?");
            Assert.Equal(QuestionsForSessionsHelper.QuestionStatus.Rejected, StatusOf("Which tool surprised you most this year?"));

            Do($"tap {strings.AcceptQuestions}", $"{strings.AcceptQuestions}: {strings.Off}");
            Assert.False(SessionTitled(Keynote).IsQAndAOpen);

            // Signed out on another device meanwhile: the refused switch signs out here too.
            InStore(s => s.FindAccount(Moderator).Password = "Changed-1");
            Do($"tap {strings.AcceptQuestions}", Page(strings.LogIn));
            Assert.False(SessionTitled(Keynote).IsQAndAOpen);
        }

        [Fact]
        public void SpeakerAnswersAnAcceptedQuestion()
        {
            OpenAgenda(Speaker, SpeakerPassword);
            OpenSession(Keynote, KeynoteWhen);
            // The speaker's list shows the accepted question, which is the one to answer.
            Do("tap Q&A", "1. Which tool surprised you most this year? | Ana Silva | Accepted");
            Assert.Contains(Page(strings.AnswerQuestions), Screen.Text);

            // The answer page names the asker by first name and last initial, so Ana Silva appears
            // as "-Ana S".
            Do($"pick 1 {strings.Answer.ToUpper()}", "-Ana S");
            Do($"tap {strings.MarkAsAnswered.ToUpper()}", strings.NoQuestionsMatchFilter);
            Assert.Equal(QuestionsForSessionsHelper.QuestionStatus.Answered, StatusOf("Which tool surprised you most this year?"));
        }

        [Fact]
        public void AnAnswerThatTheServerRefusesKeepsThePageOpen()
        {
            OpenAgenda(Speaker, SpeakerPassword);
            OpenSession(Keynote, KeynoteWhen);
            Do("tap Q&A", "1. Which tool surprised you most this year? | Ana Silva | Accepted");
            Do($"pick 1 {strings.Answer.ToUpper()}", "-Ana S");

            // The question is withdrawn meanwhile, so the server no longer knows it.
            InStore(s => s.Questions.RemoveAll(q => q.Text == "Which tool surprised you most this year?"));
            // The server rejects the unknown question with the invalid-parameter message instead
            // of marking it answered.
            Do($"tap {strings.MarkAsAnswered.ToUpper()}", strings.InvalidParameterErrorMessage);
        }
    }
}
