/*
 * Searches the sponsor list, opens a sponsor's page and follows its website and email links. It
 * then books a meeting with the sponsor's contact and checks the stored meeting.
 */
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.People
{
    /// <summary>The sponsors of Fjord Developer Days.</summary>
    public class SponsorTests : GuideAppTest
    {
        [Fact]
        public void SponsorListIsSearchedAndASponsorsPageOpensItsLinks()
        {
            Open("Sponsors", "2. Fjord Analytics | Data pipelines as a service.");
            Assert.Contains("1. Cloudwise | Managed cloud platforms for Nordic teams.", Screen.Text);
            Screen.Send("tap Search");
            Do("type Search sponsors clou", "Search sponsors: [clou]");
            WaitUntil(() => !Screen.Text.Contains("Fjord Analytics"), "the search leaves only Cloudwise");

            OpenLoaded("tap Cloudwise", "Cloudwise sponsors the opening keynote and the conference Wi-Fi.");
            Assert.Contains("Gold sponsor", Screen.Text);
            var from = Screen.Output.Length;
            Screen.Send("tap https://cloudwise.example");
            // Both taps are sent before either wait, and both waits start from the same offset, so
            // each only needs its line somewhere after the taps.
            Screen.Send("tap events@cloudwise.example");

            WaitForOutput("[launcher] open https://cloudwise.example", from);
            WaitForOutput("[launcher] open mailto:events@cloudwise.example", from);

            // Cloudwise's contact, Tove Strand, shares her profile: she can be messaged and met.
            Do($"tap {strings.Message}", Page("Tove Strand"));
            Do("back", $"[ {strings.BookMeeting} ]");
            Do($"tap {strings.BookMeeting}", "2. Tove Strand | Cloudwise | Remove");
            Screen.Send("type Title Sponsor check-in");
            Screen.Send("type Location Booth B12");
            // A 15:00 start fills the end time with 16:00, one hour later, which the next wait
            // checks.
            Screen.Send("type date 2035-06-11");
            Screen.Send("type time 15:00");
            Screen.WaitFor("time 2: [16:00]");
            Do($"tap {strings.Submit}", "Cloudwise sponsors the opening keynote");
            // The contact's email must be among the stored meeting's users.
            Assert.Contains(InStore(s => s.Meetings.Single(m => m.Title == "Sponsor check-in").MeetingUsers), u => u.Email == "events@cloudwise.example");
        }
    }
}
