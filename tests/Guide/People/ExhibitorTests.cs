/*
 * Covers the exhibitor list and an exhibitor's page. The list test searches by name, stars a row
 * and filters by favourites, checking the favourite in the store. The page test dials the phone
 * number, favourites and rates the exhibitor, then views, opens, shares and downloads its
 * documents. Finally it messages the exhibitor's contact and starts a meeting with them.
 */
using System.IO;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.People
{
    /// <summary>The exhibitors of Fjord Developer Days: the list, an exhibitor's page and its documents.</summary>
    public class ExhibitorTests : GuideAppTest
    {
        [Fact]
        public void ExhibitorListIsSearchedAndAFavouriteFiltersIt()
        {
            Open("Exhibitors", "2. Contoso Labs | B7 | Research and device labs for mobile teams.");
            Assert.Contains("1. Cloudwise | B12 | Managed cloud platforms for Nordic teams.", Screen.Text);
            Assert.DoesNotContain("Fjord Analytics", Screen.Text);

            // The search box is opened before any text is typed into it.
            Screen.Send("tap Search");
            Do("type Search exhibitors contoso", "Search exhibitors: [contoso]");
            WaitUntil(() => !Screen.Text.Contains("Cloudwise"), "the search leaves only Contoso Labs");
            // Typing nothing clears the search and brings back the full list.
            Do("type Search exhibitors", "2. Contoso Labs");

            Do("pick 2 ic_favorite.png", "2. Contoso Labs | B7 | Research and device labs for mobile teams. | Favorites");
            // A changed screen does not prove the favourite reached the store, so the test polls
            // the store for exhibitor 207.
            WaitUntil(() => IsMariasFavorite("Exhibitor", 207), "Contoso Labs is saved as a favourite");
            Screen.Send($"tap {strings.Favorites}");
            WaitUntil(() => !Screen.Text.Contains("Cloudwise"), "the favourites filter hides Cloudwise");
            Assert.Contains("1. Contoso Labs", Screen.Text);
        }

        [Fact]
        public void ExhibitorPageIsFavouritedRatedAndItsDocumentsOpenedDownloadedAndShared()
        {
            // The old file is removed first so that a file left by an earlier run cannot satisfy
            // the download check at the end.
            var downloaded = Path.Combine(Path.GetTempPath(), "android-storage", "Download", "FentevikGuide", "cloudwise-product-sheet.pdf");
            if (File.Exists(downloaded)) File.Delete(downloaded);
            var sheet = File.ReadAllBytes(SeedFile("cloudwise-product-sheet.pdf"));
            var priceList = Path.Combine(FilesFolder, "cloudwise-price-list.txt");
            Open("Exhibitors", "1. Cloudwise");
            OpenLoaded("tap Cloudwise", "2. Price list | View | Download | Share");
            Assert.Contains("Booth B12", Screen.Text);
            Assert.Contains("Cloudwise runs managed Kubernetes and databases", Screen.Text);
            // Each later WaitForOutput starts from this offset, so output written before the page
            // opened does not count.
            var from = Screen.Output.Length;

            Screen.Send("tap +47 555 0206");
            WaitForOutput("[phone] dial +47 555 0206", from);
            Do("tap Add to favorites", "[ Remove from favorites ]");
            WaitUntil(() => IsMariasFavorite("Exhibitor", 206), "Cloudwise is saved as a favourite");
            Do("tap star 5", "rating: [*****]");
            WaitUntil(() => MariasRating("Exhibitor", 206) == 5, "the rating is saved");

            Do("pick 1 View", "[web: file:///android_asset/pdfjs/web/viewer.html?file=");
            Assert.Contains(Page("Product sheet"), Screen.Text);
            // Viewing also stores the PDF in the files folder, byte for byte as seeded.
            Assert.Equal(sheet, File.ReadAllBytes(Path.Combine(FilesFolder, "cloudwise-product-sheet.pdf")));
            OpenLoaded("back", "2. Price list");
            Screen.Send("pick 2 View");
            // The text price list goes to the system launcher instead of the PDF viewer.
            WaitForOutput($"[launcher] open file {priceList}", from);
            Screen.Send("pick 2 Share");
            WaitForOutput($"[share] file {priceList}", from);
            Screen.Send("pick 1 Download");
            // The download is awaited by polling until the file exists and its bytes equal the
            // seeded sheet.
            WaitUntil(() => File.Exists(downloaded) && File.ReadAllBytes(downloaded).SequenceEqual(sheet), "the product sheet is in Downloads");

            Do($"tap {strings.Notes}", "Ask for the Nordic region pricing.");

            // Cloudwise's contact, Sigrid Lund, shares her profile: she can be messaged and met.
            Do("back", $"[ {strings.BookMeeting} ]");
            Do($"tap {strings.Message}", Page("Sigrid Lund"));
            Screen.Send($"type {strings.Message} Is there a demo at ten?");
            Do($"tap {strings.Send}", "Is there a demo at ten? | ");
            // The last stored message must come from user 3 and go to user 10.
            Assert.Equal((3, 10), InStore(s => (s.Messages.Last().FromUserId, s.Messages.Last().ToUserId)));
            Do("back", $"[ {strings.BookMeeting} ]");
            Do($"tap {strings.BookMeeting}", "2. Sigrid Lund | Cloudwise | Remove");
        }
    }
}
