/*
 * Checks who may open session and exhibitor documents. A signed-in registrant views the keynote
 * slides, and a guest who has logged out and browses the same event is refused a brochure and
 * favourites. A document pointed at a path that cannot be fetched shows as not available.
 */
using System.IO;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.People
{
    /// <summary>Documents of sessions and exhibitors: who may open them, and one that cannot be fetched.</summary>
    public class DocumentTests : GuideAppTest
    {
        [Fact]
        public void RegistrantOnlyDocumentOpensForARegistrantButNotForAGuest()
        {
            Open("Agenda", "1. Opening keynote: the next ten years of developer tools");
            OpenLoaded("tap Opening keynote: the next ten years of developer tools", "2. Keynote slides | View | Download | Share");
            // A viewed PDF opens in the bundled pdf.js web viewer, which the "[web:" prefix marks.
            Do("pick 2 View", "[web: file:///android_asset/pdfjs/web/viewer.html?file=");
            Assert.Contains(Page("Keynote slides"), Screen.Text);
            LogOut();

            SearchEvents("2035");
            OpenDashboard();
            Do("tap Exhibitors", "2. Contoso Labs");
            OpenLoaded("tap Contoso Labs", "1. Research brochure | View | Download | Share");
            // A guest sees no rating control on the exhibitor page.
            Assert.DoesNotContain("rating: [", Screen.Text);

            Do("pick 1 View", strings.DocumentNotAvailableToUnregistered);
            Do($"answer {strings.Close}", "[ Add to favorites ]");
            Assert.DoesNotContain(Page("Research brochure"), Screen.Text);
            // The refused document must not have been saved into the files folder either.
            Assert.False(File.Exists(Path.Combine(FilesFolder, "contoso-brochure.pdf")));

            Do("tap Add to favorites", strings.LogInRequiredForFeatureMessage);
            Assert.Contains("[ Add to favorites ]", Screen.Text);
        }

        [Fact]
        public void DocumentThatCannotBeFetchedShowsAsNotAvailable()
        {
            // Points the first document of exhibitor 206 at a path the test expects cannot be
            // fetched.
            InStore(s => s.Exhibitors.Single(x => x.ExhibitorId == 206).Profile.ExhibitorDocuments[0].DocumentUri = "files/withdrawn-sheet.pdf");
            Open("Exhibitors", "1. Cloudwise");
            OpenLoaded("tap Cloudwise", "2. Price list");

            OpenLoaded("pick 1 View", Page("Product sheet"));

            Assert.Contains(strings.DocumentNotAvailable, Screen.Text);
            // No web viewer opens for the missing document.
            Assert.DoesNotContain("[web:", Screen.Text);
        }
    }
}
