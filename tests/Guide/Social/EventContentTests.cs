/*
 * Three read-only screens opened from the event dashboard are checked against the seeded data: the
 * photos in numbered order, the games leaderboard, and the default user's registration.
 */
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Social
{
    /// <summary>What the event shows each attendee: its photos, the games leaderboard, their registration.</summary>
    public class EventContentTests : GuideAppTest
    {
        [Fact]
        public void EventPhotosAreListedInOrderAndOpenOneByOne()
        {
            Open("Photos", "Expo floor");
            Assert.Contains("1. Registration desk | Pick up your badge here.", Screen.Text);
            Assert.Contains("2. Main hall | The main hall before the opening keynote.", Screen.Text);

            Do("tap Main hall", Page("Main hall"));
        }

        [Fact]
        public void LeaderboardRanksTheScoresWithTiesSharingARank()
        {
            // Ana Silva and Maria Lopez both score 95, so both are ranked 2. The next score, 40,
            // is then ranked 4, not 3, because a tie uses up the rank after it.
            Open("Games and Prizes", "Ben Carter");
            Assert.Contains("Scan the QR codes at the booths to collect points.", Screen.Text);
            Assert.Contains("1. Ben Carter | 120", Screen.Text);
            Assert.Contains("2. Ana Silva | 95", Screen.Text);
            Assert.Contains("2. Maria Lopez | 95", Screen.Text);
            Assert.Contains("4. Noah Berg | 40", Screen.Text);
        }

        [Fact]
        public void MyRegistrationShowsTheCodeAndTicketsByGroup()
        {
            Open("My Registration", "Kubernetes workshop");
            Assert.Contains(Page(strings.RegistrationOptions), Screen.Text);
            Assert.Contains("FDD4K7M2", Screen.Text);
            Assert.Contains("Full conference pass", Screen.Text);
            // The registration lists only the ticket groups this attendee holds, so a workshop
            // they did not book stays off the page.
            Assert.DoesNotContain("MAUI workshop", Screen.Text);
        }
    }
}
