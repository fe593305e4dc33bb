/*
 * Covers lead capture for Lena's exhibitor: choosing an event from the list, then capturing
 * registrants by badge scan, typed code or name search. Each capture is checked on screen through
 * the lead count and in the store through the lead's exhibitor, event and registration ids.
 */
using System.Linq;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.LeadRetrieval
{
    /// <summary>Picking an event and capturing its registrants as leads.</summary>
    public class CaptureTests : LeadAppTest
    {
        /// <summary>
        /// Exhibitor id used to pick this event's leads out of the store.
        /// </summary>
        private const int HarbourExpoExhibitor = 201;

        [Fact]
        public void PickingAPastEventOpensItsCapturePage()
        {
            LogIn();

            // The past events tab lists only the 2024 event, not the current one.
            Do($"tap {strings.PastEvents}", "Harbour Tech Expo 2024");
            Assert.DoesNotContain(HarbourExpo, Screen.Text);
            Do("tap Harbour Tech Expo 2024", Page("Northwind Tools : Harbour Tech Expo 2024"));
            Assert.Contains(string.Format(strings.LeadsCountsText, 1), Screen.Text);
        }

        [Fact]
        public void EventWithTheLeadsAppOffIsNotOpened()
        {
            LogIn();

            Do("tap Spring Makers Fair 2035", $"--- alert: {strings.AppNotAvailableForEventErrorTitle} ---");
            Do($"answer {strings.Ok}", Page(strings.EventList));
        }

        [Fact]
        public void BadgeScannedAndCodeTypedAreBothCaptured()
        {
            OpenEvent(HarbourExpo);

            Screen.Send($"tap {strings.Scan}");
            Do("scan HTX7K2Q9", "Ana Silva");
            Assert.Contains(strings.LeadCaptured, Screen.Text);
            Do($"tap {strings.ReturnToSearchPage}", string.Format(strings.LeadsCountsText, 1));
            // A full code typed into the search bar captures with no button tap, bringing the
            // count from 1 to 2.
            Do($"type {strings.SearchBarPlaceholderText} HTX4M8P1", "Ben Carter");

            Assert.Contains(string.Format(strings.LeadsCountsText, 2), Screen.Text);
            // Ordering the ids keeps the check independent of the order the store holds them in.
            Assert.Equal(new[] { 301, 302 }, Server.Store.Leads.Where(l => l.ExhibitorId == HarbourExpoExhibitor).Select(l => l.RegistrationId).OrderBy(i => i));
        }

        [Fact]
        public void UnknownOrMistypedCodeCapturesNothing()
        {
            OpenEvent(HarbourExpo);

            Do($"type {strings.SearchBarPlaceholderText} ZZZZ9999", $"--- alert: {strings.RegistrationNotFoundTitle} ---");
            Do($"answer {strings.Ok}", string.Format(strings.LeadsCountsText, 0));
            // HTX7K2Q is one character short of the eight-character codes above, so it gets the
            // invalid-code alert instead of the not-found one.
            Do($"type {strings.SearchBarPlaceholderText} HTX7K2Q", $"--- alert: {strings.InvalidCodeTitle} ---");

            Assert.DoesNotContain(Server.Store.Leads, l => l.ExhibitorId == HarbourExpoExhibitor);
        }

        [Fact]
        public void RegistrantFoundByNameIsCapturedFromTheList()
        {
            OpenEvent(RetailSummit);

            Do($"type {strings.SearchBarPlaceholderText} shopwise", "Grace Lee");
            Do($"tap {strings.CaptureButtonText}", strings.LeadCaptured);

            Assert.Contains("David Kim", Screen.Text);
            // The count reaches 2, so the event already held one lead before this capture.
            Assert.Contains(string.Format(strings.LeadsCountsText, 2), Screen.Text);
            Assert.Contains(Server.Store.Leads, l => l.EventId == 102 && l.RegistrationId == 311);
        }
    }
}
