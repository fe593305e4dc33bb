/*
 * Tests polls from both sides. As an attendee, the tests pick a session under Polls and answer
 * yes/no, multiple choice and event-wide polls, checking each response in the store, and they see
 * a second answer refused. As a moderator, they list draft and posted polls, post a draft, see a
 * post refused after a password change, create, edit and delete drafts, and watch a posted poll's
 * response counts update. Polls are found by their question text both on screen and in the store.
 */
using System;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using FentevikApi;
using Xunit;

namespace Fentevik.Tests.Guide.Sessions
{
    /// <summary>Polls: attendees answer posted ones; moderators draft, edit, post and delete them and watch the responses come in.</summary>
    public class PollTests : SessionsAppTest
    {
        private const string RegionsPoll = "Do you run services in more than one region?";
        private const string CloudsPoll = "Which clouds do you use?";
        private const string HeardPoll = "How did you hear about this talk?";
        private const string DaysPoll = "Which day are you looking forward to most?";

        /// <summary>
        /// Single fails unless exactly one stored poll has this question.
        /// </summary>
        private Poll PollAsked(string question) => InStore(s => s.Polls.Single(p => p.Question == question));

        /// <summary>
        /// Returns null when the attendee has not answered, since SingleOrDefault gives null and ?.
        /// passes it on.
        /// </summary>
        private string MariasResponse(string question) =>
            InStore(s => s.PollResponses.SingleOrDefault(r => r.PollId == PollAsked(question).PollId && r.RegistrationId == MariaRegistrationId)?.Response);

        /// <summary>Dashboard, Polls, then the session: the attendee's poll list or the moderator's.</summary>
        private void OpenPollsOf(string session, string thenShows)
        {
            // The trailing separator makes the wait match the session's row rather than any text
            // that only mentions the title.
            Do("tap Polls", $"{session} |");
            Do($"tap {session}", thenShows);
        }

        [Fact]
        public void AttendeePicksASessionAndAnswersSingleAndMultipleChoicePolls()
        {
            OpenEvent();
            Do("tap Polls", $"2. {CloudTalk}");
            // All Sessions heads the attendee's list and spans the whole day.
            Assert.Contains($"1. {strings.AllSessions} | 9:00 AM - 5:00 PM", Screen.Text);
            Assert.Contains(Page(strings.Sessions), Screen.Text);
            // The keynote is not offered in the attendee's list.
            Assert.DoesNotContain(Keynote, Screen.Text);

            Do($"tap {CloudTalk}", $"2. {RegionsPoll}");
            Assert.Contains($"1. {CloudsPoll} | {CloudTalk} | Posted", Screen.Text);

            Do($"tap {RegionsPoll}", $"[ {strings.Yes} ]");
            Screen.Send($"tap {strings.Yes}");
            Do($"tap {strings.Submit}", $"1. {CloudsPoll}");
            // An answered poll leaves the list, so the test waits for its question to disappear.
            WaitUntilGone(RegionsPoll);
            Assert.Equal("Yes", MariasResponse(RegionsPoll));

            // "Other" starts ticked in a multiple choice poll; its text makes it an answer.
            Do($"tap {CloudsPoll}", $"[ {strings.Other} ]");
            Assert.Contains(strings.SelectOneOrMore, Screen.Text);
            Screen.Send("tap Azure");
            Screen.Send($"type {strings.Other} Hetzner");
            Do($"tap {strings.Submit}", strings.NoPollsActiveMessage);
            // The ticked option and the Other text are stored as one string joined by "*!*": Azure
            // and Hetzner give "Azure*!*Hetzner".
            Assert.Equal("Azure*!*Hetzner", MariasResponse(CloudsPoll));

            // The Submitted tab lists answered polls together with the answer given.
            Do("tap Submitted", $"2. {RegionsPoll} | {CloudTalk} | {strings.Yes}");
            Assert.Contains($"1. {CloudsPoll}", Screen.Text);

            // The event-wide poll is under All Sessions.
            Do("tap image ic_home_blue.png", "Event Info");
            Do("tap Polls", $"2. {CloudTalk}");
            Do($"tap {strings.AllSessions}", $"1. {DaysPoll} | {strings.AllSessions} | Posted");
            Do($"tap {DaysPoll}", "Day 2");
            Screen.Send("tap Day 2");
            Do($"tap {strings.Submit}", strings.NoPollsActiveMessage);
            Assert.Equal("Day 2", MariasResponse(DaysPoll));
        }

        [Fact]
        public void APollIsAnsweredOnlyOnce()
        {
            OpenEvent();
            OpenPollsOf(CloudTalk, $"2. {RegionsPoll}");
            Do($"tap {RegionsPoll}", $"[ {strings.No} ]");

            // Answered meanwhile on another device.
            InStore(s =>
            {
                // The response is added to the store directly, so the open page still offers the
                // question.
                s.PollResponses.Add(new PollResponse { PollId = PollAsked(RegionsPoll).PollId, RegistrationId = MariaRegistrationId, Response = "Yes", RespondedUtc = DateTime.UtcNow });
                return 0;
            });
            Screen.Send($"tap {strings.No}");
            // The new answer is refused, and the stored one stays.
            Do($"tap {strings.Submit}", "You have already answered this poll.");
            Assert.Equal("Yes", MariasResponse(RegionsPoll));

            // Opened again, the poll shows the answer given and no Submit.
            Do("back", Page("Polls"));
            Do("tap Submitted", $"1. {RegionsPoll}");
            Do($"tap {RegionsPoll}", "Responded");
            Assert.DoesNotContain($"[ {strings.Submit} ]", Screen.Text);
        }

        [Fact]
        public void ModeratorListsDraftAndPostedPollsAndPostsADraft()
        {
            OpenEvent(Moderator, ModeratorPassword);
            // The moderator's list runs to row 6, includes the keynote and has no All Sessions
            // row.
            Do("tap Polls", $"6. Closing remarks and prizes");
            Assert.Contains(Keynote, Screen.Text);
            Assert.DoesNotContain(strings.AllSessions, Screen.Text);

            // The moderator's page opens on drafts, each with a Post action.
            Do($"tap {CloudTalk}", $"1. {HeardPoll} | {strings.Draft} | {strings.Post}");
            Assert.Contains(Page(strings.PostPoll), Screen.Text);
            Do("tap Posted", $"2. {RegionsPoll} | Posted");
            Assert.Contains($"1. {CloudsPoll}", Screen.Text);

            Do($"tap {strings.Draft}", HeardPoll);
            // Posting asks for confirmation first; once the draft is posted, no drafts are left.
            Do($"pick 1 {strings.Post}", strings.PostPollConfirmationMessage);
            Do($"answer {strings.Post}", strings.NoDraftPollsFound);
            // The stored poll now has a posted time.
            Assert.NotNull(PollAsked(HeardPoll).PostedOn);
        }

        [Fact]
        public void APostThatTheServerRefusesLeavesThePollADraft()
        {
            OpenEvent(Moderator, ModeratorPassword);
            OpenPollsOf(CloudTalk, $"1. {HeardPoll} | {strings.Draft} | {strings.Post}");

            // The moderator's password is changed on another device meanwhile.
            InStore(s => s.FindAccount(Moderator).Password = "Changed-1");
            Do($"pick 1 {strings.Post}", strings.PostPollConfirmationMessage);
            Do($"answer {strings.Post}", strings.InvalidCredentialsMessage);
            // The refused post leaves PostedOn empty.
            Assert.Null(PollAsked(HeardPoll).PostedOn);
        }

        [Fact]
        public void ModeratorCreatesEditsPostsAndDeletesDraftPolls()
        {
            OpenEvent(Moderator, ModeratorPassword);
            OpenPollsOf(CloudTalk, HeardPoll);

            // A new poll starts as Yes/No, and switching to select-one-or-more brings up the Add
            // option button.
            Do("tap New Poll", "Question type: <Yes/No>");
            Screen.Send($"type {strings.Question} Which retry library do you use?");
            Do($"select Question type {strings.SelectOneOrMore}", strings.AddOption);
            foreach (var option in new[] { "Polly", "Resilience4j" })
            {
                // Each option is entered through a prompt and is then listed with a Delete action.
                Do($"tap {strings.AddOption}", $"prompt: {strings.AddOption}");
                Do($"answer {option}", $"{option} | {strings.Delete}");
            }
            Do("tap Save", "2. Which retry library do you use?");
            var added = PollAsked("Which retry library do you use?");
            // Items keeps the options in the order they were added.
            Assert.Equal(new[] { "Polly", "Resilience4j" }, added.Items);
            Assert.Null(added.PostedOn);

            // Edit the seeded draft: rename one answer, drop another, then save and post it.
            Do($"tap {HeardPoll}", "2. A colleague");
            Do("tap A colleague", $"prompt: {strings.AddOption}");
            Do("answer A friend or colleague", "2. A friend or colleague");
            // Row 3 is deleted only after a confirmation.
            Do($"pick 3 {strings.Delete}", strings.DeleteOptionMessage);
            Do($"answer {strings.Delete}", "[ Save ]");
            WaitUntilGone("Social media");
            Do("tap Save", "[ New Poll ]");
            // After the edit, two items remain: the unchanged first one and the renamed second
            // one.
            Assert.Equal(new[] { "Agenda*!*The printed or in-app agenda", "A friend or colleague" }, PollAsked(HeardPoll).Items);

            Do($"tap {HeardPoll}", "2. A friend or colleague");
            Do($"tap {strings.PostPoll}", strings.PostPollConfirmationMessage);
            Do($"answer {strings.Post}", "[ New Poll ]");
            Assert.NotNull(PollAsked(HeardPoll).PostedOn);

            Do("tap Which retry library do you use?", "2. Resilience4j");
            // Deleting asks for confirmation, and with both drafts gone the no-drafts message
            // shows.
            Do($"tap {strings.DeletePoll}", strings.DeletePollMessage);
            Do($"answer {strings.Delete}", strings.NoDraftPollsFound);
            Assert.True(added.IsDeleted);
        }

        [Fact]
        public void PostedPollShowsLiveResponseCounts()
        {
            OpenEvent(Moderator, ModeratorPassword);
            OpenPollsOf(CloudTalk, HeardPoll);
            Do("tap Posted", CloudsPoll);
            // The posted poll shows two responses.
            Do($"tap {CloudsPoll}", string.Format(strings.ResponsesCount, 2));

            // Each percentage is its count over the number of responses: Azure is 2 of 2, or 100%,
            // and AWS is 1 of 2, or 50%, so one response can count under several options.
            Do($"tap {string.Format(strings.ResponsesCount, 2)}", "1. Azure | 2 | 100%");
            Assert.Contains("2. AWS | 1 | 50%", Screen.Text);
            Assert.Contains($"5. {strings.Other} | 1 | 50%", Screen.Text);

            // The counts refresh by themselves while the page shows.
            InStore(s =>
            {
                s.PollResponses.Add(new PollResponse { PollId = PollAsked(CloudsPoll).PollId, RegistrationId = MariaRegistrationId, Response = "Google Cloud", RespondedUtc = DateTime.UtcNow });
                return 0;
            });
            // The longer limit of 10000 allows time for the counts to refresh on their own.
            Screen.WaitFor(string.Format(strings.ResponsesCount, 3), 10000);
            Screen.WaitFor("3. Google Cloud | 1 | 33%");
            // With three responses, Azure's 2 become 67% (66.7 rounded) and Google Cloud's 1
            // becomes 33%.
            Assert.Contains("1. Azure | 2 | 67%", Screen.Text);
        }
    }
}
