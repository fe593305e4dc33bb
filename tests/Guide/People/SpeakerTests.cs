/*
 * Exercises the speaker list and speaker pages. On the list it searches, toggles the favourites
 * filter and stars a row. On a page it follows a link, rates, unfavourites and opens notes,
 * messages and meetings, and checks that the rating survives an app restart. A speaker who is not
 * a listed attendee shows no message or meeting actions.
 */
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.People
{
    /// <summary>The speakers of Fjord Developer Days: the list and a speaker's page.</summary>
    public class SpeakerTests : GuideAppTest
    {
        [Fact]
        public void SpeakerListIsSearchedFilteredByFavouritesAndMarksAFavourite()
        {
            Open("Speakers", "3. Priya Raman | Principal engineer | Cloudwise | Favorites");
            Assert.Contains("1. Jonas Berg | Site reliability lead | Harbourline Shipping", Screen.Text);
            // One seeded speaker does not appear in the list.
            Assert.DoesNotContain("Lars Eide", Screen.Text);

            // The first tap turns the favourites filter on and the second turns it off, which
            // brings row 3 back.
            Screen.Send($"tap {strings.Favorites}");
            WaitUntil(() => !Screen.Text.Contains("Jonas Berg"), "the favourites filter hides Jonas Berg");
            Assert.Contains("1. Priya Raman", Screen.Text);
            Do($"tap {strings.Favorites}", "3. Priya Raman");

            Screen.Send("tap Search");
            // The upper-case query matches the mixed-case name.
            Do("type Search speakers MEI", "Search speakers: [MEI]");
            WaitUntil(() => !Screen.Text.Contains("Priya Raman"), "the search leaves only Mei Tanaka");
            Assert.Contains("1. Mei Tanaka | Mobile architect | Contoso Labs", Screen.Text);
            Do("type Search speakers", "3. Priya Raman");

            // Starring row 1 adds Favorites to that row, and the test then polls the store for
            // speaker 602.
            Do("pick 1 ic_favorite.png", "1. Jonas Berg | Site reliability lead | Harbourline Shipping | Favorites");
            WaitUntil(() => IsMariasFavorite("Speaker", 602), "Jonas Berg is saved as a favourite");
        }

        [Fact]
        public void SpeakerPageIsRatedUnfavouritedAndLinksToNotesMessagesAndMeetings()
        {
            Open("Speakers", "3. Priya Raman");
            OpenLoaded("tap Priya Raman", "3. Panel: data pipelines in practice");
            Assert.Contains("Priya has built developer tools for fifteen years", Screen.Text);
            Assert.Contains("1. Opening keynote: the next ten years of developer tools | 9:00 AM - 10:00 AM", Screen.Text);
            Assert.Contains("[ priya@speakers.example ]", Screen.Text);
            Assert.Contains("[ Remove from favorites ]", Screen.Text);
            // Taking this offset makes the LinkedIn wait look only at output written after the
            // tap.
            var from = Screen.Output.Length;
            Screen.Send($"tap {strings.LinkedIn}");
            WaitForOutput("[launcher] open https://linkedin.com/in/priyaraman", from);

            // Four stars and one dot show a rating of 4 out of 5.
            Do("tap star 4", "rating: [****.]");
            WaitUntil(() => MariasRating("Speaker", 601) == 4, "the rating is saved");
            Do("tap Remove from favorites", "[ Add to favorites ]");
            WaitUntil(() => !IsMariasFavorite("Speaker", 601), "the favourite is taken back");

            Do($"tap {strings.Notes}", "Follow up on her slides about build caches.");
            Do("back", "[ Book a meeting ]");
            Do($"tap {strings.Message}", Page("Priya Raman"));
            Do("back", "[ Book a meeting ]");
            Do("tap Book a meeting", "2. Priya Raman | Cloudwise | Remove");

            // The stars tapped are kept: a new start (which reopens the event) shows them again.
            StartApp();
            // After the restart the welcome page shows first, and going back returns to the event.
            Screen.WaitFor("(WelcomeImagePage)");
            Do("back", "Event Info");
            Do("tap Speakers", "3. Priya Raman");
            OpenLoaded("tap Priya Raman", "rating: [****.]");
        }

        [Fact]
        public void SpeakerWhoIsNoListedAttendeeCanNeitherBeMessagedNorMet()
        {
            Open("Speakers", "1. Jonas Berg");

            OpenLoaded("tap Jonas Berg", "Jonas keeps Harbourline's booking systems running");

            Assert.Contains("[ Facebook ]", Screen.Text);
            Assert.DoesNotContain($"[ {strings.Message} ]", Screen.Text);
            Assert.DoesNotContain("[ Book a meeting ]", Screen.Text);
            // The speaker's email does not show either.
            Assert.DoesNotContain("jonas.berg@harbourline.example", Screen.Text);
        }
    }
}
