/*
 * Covers how events are found and opened: guest search, the My Events tabs, the dashboard and its
 * rows, the side menu, and the language setting. OpenPastEvent logs in and opens the past edition,
 * which has no welcome image, so its dashboard shows without the image step. Several tests change
 * the replacement's store mid-test and then check that a reload, refresh or restart shows the
 * change. Output positions are noted before taps, so waits match only the launcher lines that
 * those taps print.
 */
using System;
using System.IO;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Account
{
    /// <summary>Finding and opening events: search, My Events, the dashboard, event info, the menu, settings.</summary>
    public class EventTests : GuideAppTest
    {
        /// <summary>
        /// The past edition's name; it is listed only under Ended.
        /// </summary>
        private const string FjordDevDays2024 = "Fjord Developer Days 2024";

        /// <summary>Logs in as Maria and opens last year's Fjord Developer Days (no welcome image) from Ended.</summary>
        private void OpenPastEvent()
        {
            LogIn();
            Do($"tap {strings.Ended}", FjordDevDays2024);
            Do($"tap {FjordDevDays2024}", Page(FjordDevDays2024));
            // Waiting for the Event Info row makes sure the dashboard's rows have loaded before
            // the caller goes on.
            Screen.WaitFor("Event Info");
        }

        [Fact]
        public void GuestSearchesPublicEventsAndOpensOne()
        {
            StartApp();
            Screen.WaitFor(strings.EmailRequiredMessage);

            // Both the current expo and the current Developer Days match the search, but the past
            // edition does not.
            SearchEvents("2035");
            Assert.Contains("Harbour Tech Expo 2035", Screen.Text);
            Assert.DoesNotContain(FjordDevDays2024, Screen.Text);

            // A private event is found, but only its registrants open it.
            Do("tap Northwind Partner Summit 2035", $"--- alert: {strings.PrivateEvent} ---\n{strings.PrivateEventAlertMessage}");
            // Answering OK closes the alert and leaves the search results as they were, with the
            // search text kept.
            Do($"answer {strings.Ok}", FjordDevDays);
            WaitUntilGone(strings.PrivateEventAlertMessage);
            Assert.Contains($"{strings.SearchEvents}: [2035]", Screen.Text);

            OpenDashboard();
            Assert.Contains("Event Info", Screen.Text);
            // A guest has no registration, so the dashboard offers no My Registration row.
            Assert.DoesNotContain("My Registration", Screen.Text);
        }

        [Fact]
        public void EventWhoseGuideIsOffDoesNotOpen()
        {
            LogIn();

            // The error shows over My Events, and answering OK leaves the user there.
            Do("tap Harbour Tech Expo 2035", strings.AppNotAvailableForEventErrorMessage);
            Assert.Contains(Page(strings.MyEvents), Screen.Text);
            Do($"answer {strings.Ok}", Page(strings.MyEvents));
            Assert.DoesNotContain(strings.AppNotAvailableForEventErrorMessage, Screen.Text);
        }

        [Fact]
        public void MyEventsListsUpcomingAndPastEventsByMonth()
        {
            LogIn();
            // Upcoming events are grouped under month headings.
            Assert.Contains("-- May 2035 --", Screen.Text);
            Assert.Contains("-- Jun 2035 --", Screen.Text);

            Do($"tap {strings.Ended}", FjordDevDays2024);
            Assert.Contains("-- Jun 2024 --", Screen.Text);
            // Ended shows only past events, so the current edition drops out.
            Assert.DoesNotContain(FjordDevDays, Screen.Text);

            Do($"tap {strings.Upcoming}", FjordDevDays);
            Assert.DoesNotContain(FjordDevDays2024, Screen.Text);

            // Pulled down, the list is fetched again.
            InStore(s => s.Events.Single(e => e.EventId == 105).EventName = "Fjord Developer Days 2035 (sold out)");
            // The refreshed list shows the name changed in the store, which proves it was fetched
            // again.
            Do("refresh", "Fjord Developer Days 2035 (sold out)");
        }

        [Fact]
        public void DashboardShowsTheWelcomeImageThenUnreadBadges()
        {
            LogIn();

            Do($"tap {FjordDevDays}", "(WelcomeImagePage)");

            // The welcome image closes by itself after five seconds.
            Screen.WaitFor("Messages | 2", 10000);
            // The badge counts come from the seeded unread messages, meetings and notifications.
            Assert.Contains(Page(FjordDevDays), Screen.Text);
            Assert.Contains("Meetings | 1", Screen.Text);
            Assert.Contains("Notifications | 2", Screen.Text);
            Assert.Contains("My Registration", Screen.Text);
        }

        [Fact]
        public void ReloadEventFetchesItAgain()
        {
            OpenPastEvent();
            InStore(s => s.FindEvent(106).EventName = "Fjord Developer Days 2024 (archive)");

            Screen.Send("menu");
            // The dashboard title shows the name changed in the store, which proves the event was
            // fetched again rather than reused.
            Do($"tap {strings.ReloadEvent}", Page("Fjord Developer Days 2024 (archive)"));
        }

        [Fact]
        public void EventInfoOpensTheVenueWebsiteAndEmail()
        {
            OpenPastEvent();
            Do("tap Event Info", "Fjord Conference Centre, Bergen");
            // Marks the output's current end, so each wait below matches only what these taps
            // print.
            var from = Screen.Output.Length;

            Screen.Send("tap Fjord Conference Centre, Bergen");
            Screen.Send("tap https://fjorddevdays.example");
            Screen.Send("tap hello@fjorddevdays.example");

            // The venue becomes a URL-encoded geo query, while the website and the email open as
            // https and mailto links.
            WaitForOutput("[launcher] open geo:0,0?q=Fjord+Conference+Centre%2C+Bergen", from);
            WaitForOutput("[launcher] open https://fjorddevdays.example", from);
            WaitForOutput("[launcher] open mailto:hello@fjorddevdays.example", from);

            // The home icon goes back from Event Info to the event's dashboard.
            Do("tap image ic_home_blue.png", "More Info");
            Assert.Contains(Page(FjordDevDays2024), Screen.Text);
        }

        [Fact]
        public void FloorPlanIsFetchedAndShownInThePdfViewer()
        {
            OpenEvent();

            Do($"tap {strings.FloorPlan}", "floor-plan.pdf");

            Assert.Contains(Page(strings.FloorPlan), Screen.Text);
            Assert.Contains("[web: file:///android_asset/pdfjs/web/viewer.html?file=", Screen.Text);
            // The PDF is downloaded into the app's files folder byte for byte as seeded, then
            // shown through the bundled pdf.js viewer.
            Assert.Equal(File.ReadAllBytes(SeedFile("floor-plan.pdf")),
                File.ReadAllBytes(Path.Combine(FilesFolder, "floor-plan.pdf")));
        }

        [Fact]
        public void MoreInfoShowsTheEventsText()
        {
            OpenPastEvent();

            Do("tap More Info", "[web: Thank you for coming!]");
        }

        [Fact]
        public void StartWithASavedLogInReopensTheLastEvent()
        {
            OpenPastEvent();

            // Starting again without logging out reuses the saved log-in and reopens the last
            // event directly.
            StartApp();

            Screen.WaitFor(Page(FjordDevDays2024));
            Assert.Contains("Event Info", Screen.Text);
        }

        [Fact]
        public void SideMenuFollowsTheSignInAndTheEvent()
        {
            StartApp();
            Screen.WaitFor(strings.EmailRequiredMessage);
            Screen.Send("menu");
            Assert.Contains($"| {strings.SearchEvents}", Screen.Text);
            Assert.Contains($"| {strings.Settings}", Screen.Text);
            Assert.Contains($"| {strings.LogIn}", Screen.Text);
            // Signed out, the menu has no My Events entry.
            Assert.DoesNotContain(strings.MyEvents, Screen.Text);
            Screen.Send("back");

            OpenPastEvent();
            Screen.Send("menu");
            // Signed in, the menu's first row names the user and the account's email.
            Assert.Contains($"1. Maria Lopez | {Maria}", Screen.Text);
            Assert.Contains($"| {strings.ReloadEvent}", Screen.Text);
            Assert.Contains($"| {strings.LogOut}", Screen.Text);

            Do($"tap {strings.MyEvents}", FjordDevDays);
            Assert.Contains(Page(strings.MyEvents), Screen.Text);
        }

        [Fact]
        public void LanguageChosenInSettingsRedrawsTheAppAndIsKept()
        {
            LogIn();
            Screen.Send("menu");
            Do($"tap {strings.Settings}", $"{strings.Language} | English");
            Assert.Contains($"© {DateTime.Now.Year} Dalladex Technologies Inc.", Screen.Text);
            Do($"tap {strings.Language}", $"--- choose: {strings.SelectLanguage} ---");

            // Choosing German redraws My Events at once, with German month headings.
            Do("answer Deutsch", "-- Mai 2035 --");
            Assert.Contains(Page(strings.MyEvents), Screen.Text);

            StartApp();
            // After a restart the headings are still German, so the choice was saved.
            Screen.WaitFor("-- Mai 2035 --");
            Screen.Send("menu");
            Do($"tap {strings.Settings}", $"{strings.Language} | Deutsch");
        }
    }
}
