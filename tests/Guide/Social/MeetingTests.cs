/*
 * Meeting jobs are driven through the Guide app and checked against the server's store and the
 * mail outbox. They cover the upcoming and ended lists, scheduling with and without participants,
 * an invitee's answers, and a creator's edit and cancellation. Which page a meeting opens on
 * depends on who taps it: an invitee gets the details page, and the creator gets the update page.
 */
using System.Linq;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Social
{
    /// <summary>Meetings: the lists, scheduling one with participants, answering an invitation, editing and cancelling.</summary>
    public class MeetingTests : GuideAppTest
    {
        private const string Meetings = "(MeetingListPage)";

        /// <summary>
        /// SingleOrDefault gives null when no meeting has the title, which the not-saved and
        /// cancelled checks assert. Two meetings with the same title would throw.
        /// </summary>
        private MeetingModel Meeting(string title) => Server.Store.Meetings.SingleOrDefault(m => m.Title == title);

        /// <summary>
        /// Fails if the meeting or the participant is missing, so it only suits meetings known to
        /// exist.
        /// </summary>
        private MeetingUserStatuses StatusOf(string title, string email) =>
            Meeting(title).MeetingUsers.Single(u => u.Email == email).MeetingUserStatus;

        /// <summary>Opens a new meeting's page and fills in all but its participants.</summary>
        private void StartNewMeeting(bool popupsFollow = false)
        {
            Open("Meetings", "Coffee with Maria", popupsFollow: popupsFollow);
            Do("tap New Meeting", "(AddMeetingPage)");
            Screen.Send("type Title Demo review");
            Screen.Send("type Location Booth 12");
            Screen.Send("type date 2035-06-11");
            Screen.Send("type time 15:00");
            // Typing a start of 15:00 fills the second time with 16:00, one hour later. The list
            // later shows this pair as 3:00 PM - 4:00 PM.
            Screen.WaitFor("time 2: [16:00]");
        }

        [Fact]
        public void UpcomingAndPastMeetingsAreListedApart()
        {
            Open("Meetings", "Coffee with Maria");
            Assert.Contains("Coffee with Maria | 11:30 AM - 12:00 PM | Café by the main hall | Invited by Ben Carter | Invited", Screen.Text);
            Assert.Contains("Project sync | 12:00 PM - 12:30 PM | Meeting room C | Accepted", Screen.Text);
            Assert.DoesNotContain("Planning call", Screen.Text);

            // A search stays applied when the list is pulled down to reload.
            Screen.Send($"type {strings.Search} Coffee");
            // The filter must have taken effect before the store is changed, or the refresh check
            // below would not prove that the search survived the reload.
            WaitUntilGone("Project sync");
            // The title is changed in the store behind the app, so only a real reload can bring
            // the new title on screen.
            InStore(s => Meeting("Coffee with Maria").Title = "Coffee with Maria and Ben");
            Do("refresh", "Coffee with Maria and Ben");
            Assert.DoesNotContain("Project sync", Screen.Text);
            Screen.Send($"type {strings.Search} ");
            Screen.WaitFor("Project sync");

            // The ended tab lists past meetings only and offers no New Meeting button.
            Do($"tap {strings.Ended}", "Planning call");
            Assert.DoesNotContain("Coffee with Maria", Screen.Text);
            Assert.DoesNotContain("New Meeting", Screen.Text);
            Do("tap Planning call", "(MeetingDetailsPage)");
            Screen.WaitFor("Which sessions to attend.");
        }

        [Fact]
        public void ScheduledMeetingInvitesTheChosenParticipants()
        {
            StartNewMeeting(popupsFollow: true);
            Do("tap Add Participant", "Ben Carter | Operations manager");
            Do("tap Ben Carter", "Ben Carter | Harbourline Shipping | Remove");
            Assert.Contains("(AddMeetingPage)", Screen.Text);

            Do($"tap {strings.Submit}", Meetings);
            Screen.WaitFor("Demo review | 3:00 PM - 4:00 PM | Booth 12 | Accepted");
            // The creator is stored as accepted at once, while the chosen participant stays
            // invited and is the one mailed.
            Assert.Equal(MeetingUserStatuses.Accepted, StatusOf("Demo review", Maria));
            Assert.Equal(MeetingUserStatuses.Invited, StatusOf("Demo review", Ben));
            Assert.Contains(Outbox("*-mail.txt"), m => m.Contains($"To: {Ben}") && m.Contains("Meeting invitation: Demo review"));

            LogOut();
            Open("Meetings", "Demo review", Ben, BenPassword);
            Assert.Contains("Demo review | 3:00 PM - 4:00 PM | Booth 12 | Invited by Maria Lopez | Invited", Screen.Text);
        }

        [Fact]
        public void MeetingWithoutParticipantsIsNotSaved()
        {
            StartNewMeeting();

            // With no participants the save is refused: the page stays open, nothing is stored and
            // no mail is sent.
            Do($"tap {strings.Submit}", strings.UnableToSaveMeetingMessage);
            Assert.Contains("(AddMeetingPage)", Screen.Text);
            Assert.Null(Meeting("Demo review"));
            Assert.Empty(Outbox("*-mail.txt"));
        }

        [Fact]
        public void InviteeAcceptsThenDeclines()
        {
            Open("Meetings", "Coffee with Maria");
            Do("tap Coffee with Maria", "(MeetingDetailsPage)");
            Screen.WaitFor("Catch up before the workshop.");
            Assert.Contains("1. Ben Carter | Harbourline Shipping | Accepted", Screen.Text);

            // Each answer returns to the list, where the invitee's own status is shown after the
            // creator's name.
            Do("tap Accept", "Invited by Ben Carter | Accepted");
            Assert.Equal(MeetingUserStatuses.Accepted, StatusOf("Coffee with Maria", Maria));

            Do("tap Coffee with Maria", "(MeetingDetailsPage)");
            Do("tap Decline", "Invited by Ben Carter | Declined");
            Assert.Equal(MeetingUserStatuses.Declined, StatusOf("Coffee with Maria", Maria));

            // The creator sees each participant's answer.
            LogOut();
            Open("Meetings", "Coffee with Maria", Ben, BenPassword);
            // Ben, as creator, gets the update page for the same meeting that Maria opens on the
            // details page.
            Do("tap Coffee with Maria", "(UpdateMeetingPage)");
            Screen.WaitFor("Maria Lopez | Lopez Consulting | Declined");
        }

        [Fact]
        public void CreatorEditsTheMeetingThenCancelsIt()
        {
            Open("Meetings", "Project sync");
            Do("tap Project sync", "(UpdateMeetingPage)");
            Screen.WaitFor("Location: [Meeting room C]");
            Assert.Contains("Ana Silva | Fjord Analytics | Accepted", Screen.Text);
            Assert.Contains("Ben Carter | Harbourline Shipping | Invited", Screen.Text);
            Screen.Send("type Location Meeting room D");
            // Saving an edit first asks whether to notify the participants, and answering yes is
            // what sends the change mails.
            Do($"tap {strings.Submit}", strings.SendMeetingUpdateNotificationsMessage);
            Do($"answer {strings.Yes}", "Project sync | 12:00 PM - 12:30 PM | Meeting room D | Accepted");
            Assert.Equal("Meeting room D", Meeting("Project sync").Location);
            // Ana and Ben are the participants besides the creator, so one change mail each makes
            // 2.
            Assert.Equal(2, Outbox("*-mail.txt").Count(m => m.Contains("Meeting changed: Project sync")));

            Do("tap Project sync", "(UpdateMeetingPage)");
            Do($"tap {strings.CancelMeeting}", strings.CancelMeetingMessage);
            // Confirming the cancellation deletes the meeting from the store, leaves the other
            // meetings listed and mails the invitee.
            Do($"answer {strings.CancelMeeting}", Meetings);
            WaitUntilGone("Project sync");
            Assert.Contains("Coffee with Maria", Screen.Text);
            Assert.Null(Meeting("Project sync"));
            Assert.Contains(Outbox("*-mail.txt"), m => m.Contains($"To: {Ben}") && m.Contains("Meeting cancelled: Project sync"));
        }
    }
}
