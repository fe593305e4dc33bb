/*
 * These app-level jobs span restarts: StartApp is called again mid-test, and the test checks what
 * the app kept. The cases are the log-in and event, a log-out, and the chosen language.
 */
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.LeadRetrieval
{
    /// <summary>What the app keeps between starts, its menu and its settings.</summary>
    public class AppTests : LeadAppTest
    {
        [Fact]
        public void SavedLogInAndEventSurviveARestart()
        {
            OpenEvent(HarbourExpo);

            StartApp();

            Screen.WaitFor(Page($"Northwind Tools : {HarbourExpo}"));
            // The restarted app opens on the saved event's capture page, with zero leads.
            Assert.Contains(string.Format(strings.LeadsCountsText, 0), Screen.Text);
        }

        [Fact]
        public void MenuLeadsToItsPagesAndLogOutForgetsTheLogIn()
        {
            OpenEvent(HarbourExpo);

            Do("menu", strings.ExportLeads);
            Do($"tap {strings.LeadList}", Page(strings.LeadList));
            Do("menu", strings.LogOut);
            Do($"tap {strings.EventList}", RetailSummit);
            Do("menu", strings.LogOut);
            // After log-out, the restart below must show the email step again.
            Do($"tap {strings.LogOut}", strings.EnterYourEmail);

            StartApp();
            Screen.WaitFor(strings.EnterYourEmail);
        }

        [Fact]
        public void ChosenLanguageIsShownAndKept()
        {
            LogIn();
            Do("menu", strings.Settings);
            Do($"tap {strings.Settings}", $"{strings.Language} | English");

            Do($"tap {strings.Language}", $"--- choose: {strings.SelectLanguage} ---");
            // The calendar header switching to German shows the choice took effect at once.
            Do("answer Deutsch", "-- Mai 2035 --");

            StartApp();
            Do("menu", strings.Settings);
            Do($"tap {strings.Settings}", $"{strings.Language} | Deutsch");
        }
    }
}
