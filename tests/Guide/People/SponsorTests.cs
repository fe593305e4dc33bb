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
            Screen.Send("tap events@cloudwise.example");

            WaitForOutput("[launcher] open https://cloudwise.example", from);
            WaitForOutput("[launcher] open mailto:events@cloudwise.example", from);
        }
    }
}
