/*
 * Drives the agenda and session pages as the signed-in attendee. The tests search and filter a
 * day's sessions, star a favourite, switch days and use the My Sessions filter. On session pages
 * they favourite and rate, open a virtual session once its start time has been moved in the store,
 * and list a session's required options. They also check in and out with and without codes and see
 * a wrong code refused before a retry succeeds.
 */
using System;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Sessions
{
    /// <summary>The agenda and a session's detail: search, filters, favourites, rating, required options, the virtual session, self check-in.</summary>
    public class AgendaTests : SessionsAppTest
    {
        [Fact]
        public void BrowseTheAgendaWithSearchFiltersAndFavourites()
        {
            OpenAgenda();
            // The agenda opens on the first day.
            Assert.Contains("Day: <Sun, Jun 10>", Screen.Text);
            Assert.Contains($"1. {Keynote} | 9:00 AM - 10:00 AM | Main hall | {strings.Favorites}", Screen.Text);

            Screen.Send("tap Search");
            // The upper-case query matches the cloud talk's mixed-case title.
            Screen.Send("type Search sessions CLOUD");
            WaitUntilGone(Keynote);
            Assert.Contains($"1. {CloudTalk}", Screen.Text);
            Assert.DoesNotContain(KubernetesWorkshop, Screen.Text);
            // Tapping Search again closes the search, and the whole day's list returns.
            Do("tap Search", $"3. {KubernetesWorkshop}");

            // The star in a row makes the session a favourite at once and on the server.
            Do("pick 2 ic_favorite.png", $"2. {CloudTalk} | 10:30 AM - 11:30 AM | Room A | {strings.Favorites}");
            // The session id is read from the store by title for the favourite check.
            var cloudTalk = SessionTitled(CloudTalk).EventSessionId;
            // The third argument gives this check a longer limit of 5000.
            WaitUntil(() => IsMariasFavorite("Session", cloudTalk), "the cloud talk is saved as a favourite", 5000);

            // The filter panel opens with an upper-case Apply button; Favorites is chosen there
            // and then applied.
            Do($"tap {strings.FilterOptions}", strings.Apply.ToUpper());
            Screen.Send($"tap {strings.Favorites}");
            Do($"tap {strings.Apply.ToUpper()}", Page("Agenda"));
            // Only the keynote, already marked as a favourite in the first row, and the starred
            // cloud talk remain.
            WaitUntilGone(KubernetesWorkshop);
            Assert.Contains($"1. {Keynote}", Screen.Text);
            Assert.Contains($"2. {CloudTalk}", Screen.Text);

            // "My Sessions" leaves out the workshop that Maria's registration does not include.
            Do($"tap {strings.FilterOptions}", strings.Clear.ToUpper());
            Do($"tap {strings.Clear.ToUpper()}", $"3. {KubernetesWorkshop}");
            // On Monday the workshop is second, and the My Sessions filter below removes it.
            Do("select Day Mon, Jun 11", $"2. {MauiWorkshop}");
            Do($"tap {strings.FilterOptions}", strings.Apply.ToUpper());
            Screen.Send("tap My Sessions");
            Do($"tap {strings.Apply.ToUpper()}", Page("Agenda"));
            WaitUntilGone(MauiWorkshop);
            Assert.Contains($"1. {OfflineTalk}", Screen.Text);
        }

        [Fact]
        public void SessionDetailWithFavouriteRatingRequiredOptionsAndVirtualSession()
        {
            OpenAgenda();
            Do("select Day Mon, Jun 11", $"2. {MauiWorkshop}");
            OpenSession(OfflineTalk, "Mon, Jun 11 9:30 AM - 10:30 AM");
            var offlineTalk = SessionTitled(OfflineTalk).EventSessionId;
            Assert.Contains("Mei Tanaka", Screen.Text);
            Assert.Contains("The stream opens ten minutes before the session.", Screen.Text);

            Do("tap Add to favorites", "Remove from favorites");
            WaitUntil(() => IsMariasFavorite("Session", offlineTalk), "the offline talk is saved as a favourite", 5000);
            Do("tap star 4", "rating: [****.]");
            WaitUntil(() => MariasRating("Session", offlineTalk) == 4, "the rating is saved", 5000);

            // The stream opens five minutes before the session starts, not earlier.
            Do("tap Join the live stream", strings.SessionHasNotStartedMessage);
            Assert.DoesNotContain("[browser]", Screen.Output);
            Do($"answer {strings.Ok}", "Join the live stream");
            // Moving the start 10 minutes into the past puts the session inside its window, and
            // the page is left and reopened so it shows the new time.
            InStore(s => s.Sessions.Single(x => x.EventSessionId == offlineTalk).StartDate = DateTime.UtcNow.AddMinutes(-10));
            Do("back", $"2. {MauiWorkshop}");
            OpenLoaded($"tap {OfflineTalk}", "Join the live stream");
            Screen.Send("tap Join the live stream");
            WaitForOutput("[browser] open https://stream.fjorddevdays.example/mobile-offline");

            Do("back", $"2. {MauiWorkshop}");
            OpenSession(MauiWorkshop, "Mon, Jun 11 1:00 PM - 4:00 PM");
            // A session outside the registration shows both notices and a button that lists the
            // option it needs.
            Assert.Contains(strings.SessionNotIncludedInRegistrationMessage, Screen.Text);
            Assert.Contains(strings.TicketRequiredToViewSessionAttendeesMessage, Screen.Text);
            Do($"tap {strings.RequiredOptions}", "(RequiredOptionsForSessionPopupPage)");
            Assert.Contains("1. MAUI workshop", Screen.Text);
            Do("back", "Add to favorites");
        }

        [Fact]
        public void SelfCheckInAndOutWithAndWithoutACode()
        {
            OpenAgenda();
            var keynote = SessionTitled(Keynote).EventSessionId;
            var workshop = SessionTitled(KubernetesWorkshop).EventSessionId;

            OpenSession(Keynote, "Sun, Jun 10 9:00 AM - 10:00 AM");
            // Checking in to the keynote asks only for confirmation, with no code field.
            Do("tap Check in", "Check in to this session?");
            Assert.DoesNotContain("Code:", Screen.Text);
            Do($"tap {strings.Submit.ToUpper()}", "[ Check out ]");
            // The store holds an open check-in for the keynote, with no check-out time.
            Assert.True(InStore(s => s.CheckIns.Any(c => c.SessionId == keynote && c.RegistrationId == MariaRegistrationId && c.CheckedOutUtc == null)));

            Do("back", $"3. {KubernetesWorkshop}");
            OpenSession(KubernetesWorkshop, "Sun, Jun 10 1:00 PM - 4:00 PM");
            // The workshop needs one code to check in and another to check out.
            Do("tap Check in", "Enter the check-in code for this session.");
            Screen.Send("type Code K8S35");
            Do($"tap {strings.Submit.ToUpper()}", "[ Check out ]");
            Do("tap Check out", "Enter the check-out code for this session.");
            Screen.Send("type Code BYE35");
            Do($"tap {strings.Submit.ToUpper()}", "[ Check in ]");
            // Single also requires that checking out left exactly one record for this session and
            // registration.
            Assert.True(InStore(s => s.CheckIns.Single(c => c.SessionId == workshop && c.RegistrationId == MariaRegistrationId).CheckedOutUtc != null));
        }

        [Fact]
        public void AWrongCheckInCodeIsRefused()
        {
            OpenAgenda();
            OpenSession(CloudTalk, "Sun, Jun 10 10:30 AM - 11:30 AM");
            Do("tap Check in", "Enter the check-in code for this session.");
            Screen.Send("type Code CLOUD24");
            Do($"tap {strings.Submit.ToUpper()}", "The check-in code is not correct.");
            // The refused code stores no check-in.
            Assert.Empty(InStore(s => s.CheckIns.ToList()));

            // The popup stays open for another try.
            Do($"answer {strings.Ok}", "Code: [CLOUD24]");
            Screen.Send("type Code cloud42");
            Do($"tap {strings.Submit.ToUpper()}", "[ Check out ]");
            // The accepted code adds exactly one check-in.
            Assert.Single(InStore(s => s.CheckIns.ToList()));
        }
    }
}
