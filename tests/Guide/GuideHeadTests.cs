/*
 * Checks the Android head's own work: push notifications, token registration with the notification
 * hub, files saved locally and opened in other apps, the locale set at start, and push
 * unregistration at sign-out. Most checks read the head's printed output rather than the screen.
 * Output positions are noted before an action, so a wait matches only lines printed after it.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xamarin.Forms;
using Xunit;

namespace Fentevik.Tests.Guide
{
    /// <summary>The jobs of the Guide's Android head: push, local files, language, sign-out.</summary>
    public class GuideHeadTests : GuideAppTest
    {
        [Fact]
        public void PushMessageIsShownAsANotification()
        {
            StartApp();
            Screen.WaitFor(strings.EmailRequiredMessage);

            // The push command delivers a message; the head prints it as a notification titled
            // with the app name.
            Screen.Send("push The keynote starts in ten minutes");

            WaitForOutput("[notification] Fentevik Guide: The keynote starts in ten minutes");
        }

        [Fact]
        public void TokenIssuedAtLogInIsRegisteredAndTheServerRecordsThePushTags()
        {
            LogIn();

            // The template is registered with the user's tag (user id 3). The store keeps one tag
            // per event the user is registered for and one for the user, sorted here for
            // comparison.
            Assert.Matches(@"\[notification hub\] .*: register template FenteVikGuide for fcm-\w+, tags u-3:", Screen.Output);
            Assert.Equal(new[] { "e-101", "e-105", "e-106", "u-3" }, InStore(s => s.FindAccount(Maria).PushTags.OrderBy(t => t).ToList()));

            // Firebase rotates the token: the head registers the new one and the server records the tags again.
            var first = Regex.Match(Screen.Output, @"register template FenteVikGuide for (fcm-\w+)").Groups[1].Value;
            // Clearing the tags means the wait below passes only once the server records them
            // again.
            InStore(s => s.FindAccount(Maria).PushTags = null);
            var rotated = Screen.Output.Length;
            Screen.Send("newtoken");
            WaitForOutput("register template FenteVikGuide for fcm-", rotated);
            // The token registered after rotation differs from the one issued at log-in.
            Assert.DoesNotContain(first, Screen.Output.Substring(rotated));
            // Four is the count of tags recorded at log-in.
            WaitUntil(() => InStore(s => s.FindAccount(Maria).PushTags?.Count) == 4, "the server records the tags again");
        }

        [Fact]
        public void ExhibitorDocumentIsSavedInTheLocalFolderAndOpenedInAnotherApp()
        {
            Open(strings.Exhibitors, "Cloudwise");
            Do("tap Cloudwise", "Price list");

            Screen.Send("pick 2 View");

            var file = Path.Combine(FilesFolder, "cloudwise-price-list.txt");
            WaitForOutput($"[launcher] open file {file}");
            // The document is written into the app's files folder with the seeded content before
            // the launcher opens it.
            Assert.Equal(File.ReadAllText(SeedFile("cloudwise-price-list.txt")), File.ReadAllText(file));
        }

        [Fact]
        public void LanguageChosenInSettingsIsSetThroughLocalizeAtStart()
        {
            LogIn();
            Screen.Send("menu");
            Do($"tap {strings.Settings}", strings.Language);
            Do("pick 1", $"--- choose: {strings.SelectLanguage} ---");
            // The app reloads to My Events right after the choice, so the Settings row may show only briefly.
            var chosen = Screen.Output.Length;
            Screen.Send("answer Deutsch");
            // The wait starts from the noted position, so a Language row printed earlier cannot
            // satisfy it.
            WaitForOutput($"{strings.Language} | Deutsch", chosen);

            StartApp();

            Screen.WaitFor(FjordDevDays);
            // Localize.SetLocale set the culture of the UI thread, where the app formats its text.
            var culture = new TaskCompletionSource<string>();
            // Both cultures are read on the main thread, since the test thread's culture would not
            // show what was set there.
            Device.BeginInvokeOnMainThread(() => culture.SetResult(CultureInfo.CurrentUICulture.Name + " " + CultureInfo.CurrentCulture.Name));
            // Result blocks until the main thread has run the lambda.
            Assert.Equal("de-DE de-DE", culture.Task.Result);
        }

        [Fact]
        public void SignOutUnregistersFromPush()
        {
            LogIn();
            var token = Regex.Match(Screen.Output, @"register template FenteVikGuide for (fcm-\w+)").Groups[1].Value;
            // Noting the position makes the unregister line count only if it is printed after
            // log-in.
            var signedIn = Screen.Output.Length;

            LogOut();

            WaitForOutput($"unregister all for {token}", signedIn);
        }
    }
}
