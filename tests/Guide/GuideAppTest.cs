using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dalladex.Fentevik.Guide.Android;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using FentevikApi;

namespace Fentevik.Tests.Guide
{
    /// <summary>
    /// A Guide job run as a user runs it, most of them at Fjord Developer Days: the API replacement
    /// started in-process with a fresh store, a fresh install, and the app started through its
    /// MainActivity.
    /// </summary>
    public abstract class GuideAppTest : AppTest
    {
        protected const string FjordDevDays = "Fjord Developer Days 2035";
        protected const int MariaUserId = 3;
        protected const int MariaRegistrationId = 331;

        protected GuideAppTest() : base(typeof(MainActivity).Assembly, "FENTEVIK_GUIDE_API_URL", server => server.GuideApiUrl)
        {
        }

        /// <summary>A file of the replacement's seed (the files folder beside the tests).</summary>
        protected static string SeedFile(string name) => Path.Combine(AppContext.BaseDirectory, "files", name);

        /// <summary>Starts the app signed out and continues from the email step with this address.</summary>
        protected void EnterEmail(string email)
        {
            StartApp();
            Screen.WaitFor(strings.EmailRequiredMessage);
            Screen.Send($"type Email {email}");
            Screen.Send($"tap {strings.Continue}");
        }

        /// <summary>Starts the app and logs in (as Maria unless told otherwise); My Events shows (with Fjord Developer Days unless told otherwise).</summary>
        protected void LogIn(string email = Maria, string password = MariaPassword, string thenShows = FjordDevDays)
        {
            EnterEmail(email);
            Screen.WaitFor(strings.EnterYourPassword);
            Screen.Send($"type {strings.Password} {password}");
            Do($"tap {strings.LogIn}", Page(strings.MyEvents));
            Screen.WaitFor(thenShows);
        }

        /// <summary>Logs out through the side menu, so that the next start asks who logs in.</summary>
        protected void LogOut()
        {
            Screen.Send("menu");
            Do($"tap {strings.LogOut}", strings.EmailRequiredMessage);
        }

        /// <summary>Searches the events from the side menu; Fjord Developer Days is among those found.</summary>
        protected void SearchEvents(string text)
        {
            Screen.Send("menu");
            Do($"tap {strings.SearchEvents}", $"{strings.SearchEvents}: []");
            Do($"type {strings.SearchEvents} {text}", FjordDevDays);
        }

        /// <summary>
        /// Taps Fjord Developer Days in the list that shows it; its dashboard shows. The welcome image
        /// either is closed at once, or (for jobs that open a popup) is left to close itself: five
        /// seconds on, it closes whatever popup is on top.
        /// </summary>
        protected void OpenDashboard(bool popupsFollow = false)
        {
            Do($"tap {FjordDevDays}", "(WelcomeImagePage)");
            if (popupsFollow) Screen.WaitFor(Page(FjordDevDays));
            else Do("back", Page(FjordDevDays));
            Screen.WaitFor("Event Info");
        }

        /// <summary>Logs in (as Maria unless told otherwise) and opens Fjord Developer Days' dashboard.</summary>
        protected void OpenEvent(string email = Maria, string password = MariaPassword, bool popupsFollow = false)
        {
            LogIn(email, password);
            OpenDashboard(popupsFollow);
        }

        /// <summary>Logs in, opens Fjord Developer Days and then the dashboard row.</summary>
        protected void Open(string row, string thenShows, string email = Maria, string password = MariaPassword, bool popupsFollow = false)
        {
            OpenEvent(email, password, popupsFollow);
            Do($"tap {row}", thenShows);
        }

        /// <summary>Taps a row or link and waits until the page it opens has loaded.</summary>
        protected void OpenLoaded(string command, string thenShows)
        {
            Do(command, thenShows);
            WaitUntilGone("(busy)");
        }

        /// <summary>Waits until the condition holds (what the app sent the replacement, say).</summary>
        protected void WaitUntil(Func<bool> condition, string what, int timeoutMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException($"Timed out: {what}. The screen shows:\n{Screen.Text}");
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the screen no longer shows the text (a list reloaded without it, say).</summary>
        protected void WaitUntilGone(string text) => WaitUntil(() => !Screen.Text.Contains(text), $"\"{text}\" still shows");

        /// <summary>Waits until the app has printed the text (after the given position of its output).</summary>
        protected void WaitForOutput(string text, int from = 0)
        {
            var end = DateTime.UtcNow.AddSeconds(15);
            while (Screen.Output.IndexOf(text, from, StringComparison.Ordinal) < 0)
            {
                if (DateTime.UtcNow > end) throw new TimeoutException($"\"{text}\" was not printed. Output:\n{Screen.Output.Substring(from)}");
                Thread.Sleep(50);
            }
        }

        /// <summary>Reads or changes the replacement's store as a request does, under its lock.</summary>
        protected T InStore<T>(Func<Store, T> read)
        {
            lock (Server.Store) return read(Server.Store);
        }

        protected bool IsMariasFavorite(string kind, int id) =>
            InStore(s => s.Favorites.Any(f => f.UserId == MariaUserId && f.Kind == kind && f.TargetId == id));

        protected int MariasRating(string kind, int id) =>
            InStore(s => s.Ratings.FirstOrDefault(f => f.UserId == MariaUserId && f.Kind == kind && f.TargetId == id)?.Value ?? 0);

        /// <summary>
        /// The singletons (SettingsHelper and the other helpers' Lazy instances) are forgotten, to be
        /// made again from the preferences file on first use, and the strings' culture is unset.
        /// </summary>
        protected override void ForgetAppState(bool starting)
        {
            const BindingFlags instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var type in typeof(SettingsHelper).Assembly.GetTypes())
            {
                var field = type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
                if (field?.FieldType != typeof(Lazy<>).MakeGenericType(type)) continue;
                var lazy = field.GetValue(null);
                var fresh = typeof(GuideAppTest).GetMethod(nameof(NotYetMade), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(type).Invoke(null, null);
                foreach (var state in lazy.GetType().GetFields(instance)) state.SetValue(lazy, state.GetValue(fresh));
            }
            strings.Culture = null;
        }

        private static Lazy<T> NotYetMade<T>() => new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));
    }
}
