using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using AndroidStandIn;
using Dalladex.Fentevik.Guide.Android;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using FentevikApi;

namespace Fentevik.Tests.Guide
{
    /// <summary>
    /// A Guide job run as a user runs it: the API replacement started in-process with a fresh store,
    /// a fresh preferences folder and files folder (a new install), and the app started through its
    /// MainActivity.
    /// </summary>
    public abstract class GuideAppTest : IDisposable
    {
        protected const string Maria = "maria@attendee.example";
        protected const string MariaPassword = "Attend-1";
        protected const string FjordDevDays = "Fjord Developer Days 2035";

        protected readonly ApiServer Server = ApiServer.Start();
        private readonly string _install = Path.Combine(Path.GetTempPath(), "fentevik-tests", Guid.NewGuid().ToString("N"));
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
        private readonly CultureInfo _uiCulture = CultureInfo.CurrentUICulture;

        protected GuideAppTest()
        {
            Environment.SetEnvironmentVariable("FENTEVIK_GUIDE_API_URL", Server.GuideApiUrl);
            Environment.SetEnvironmentVariable("FENTEVIK_PREFERENCES_DIR", Path.Combine(_install, "preferences"));
            // The app's private files folder (Android's files dir; SpecialFolder.Personal, which .NET
            // on Linux takes from XDG_DOCUMENTS_DIR).
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(FilesFolder).FullName);
        }

        protected Screen Screen { get; private set; }

        protected string FilesFolder => Path.Combine(_install, "files");

        /// <summary>Starts the app, or starts it again as after a restart of its process.</summary>
        protected void StartApp()
        {
            Screen?.Dispose();
            ForgetSingletons();
            Screen = Launcher.Start(typeof(MainActivity).Assembly);
        }

        protected static string Page(string title) => $"=== {title} ===";

        /// <summary>Sends the command and waits until the screen shows the text.</summary>
        protected void Do(string command, string thenShows)
        {
            Screen.Send(command);
            Screen.WaitFor(thenShows);
        }

        /// <summary>Starts the app and logs in (as Maria unless told otherwise); My Events shows (with Fjord Developer Days unless told otherwise).</summary>
        protected void LogIn(string email = Maria, string password = MariaPassword, string thenShows = FjordDevDays)
        {
            StartApp();
            Screen.WaitFor(strings.EmailRequiredMessage);
            Screen.Send($"type Email {email}");
            Do($"tap {strings.Continue}", strings.EnterYourPassword);
            Screen.Send($"type {strings.Password} {password}");
            Do($"tap {strings.LogIn}", Page(strings.MyEvents));
            Screen.WaitFor(thenShows);
        }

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

        public void Dispose()
        {
            Screen?.Dispose();
            Server.Dispose();
            Environment.SetEnvironmentVariable("FENTEVIK_GUIDE_API_URL", null);
            Environment.SetEnvironmentVariable("FENTEVIK_PREFERENCES_DIR", null);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
            ForgetSingletons();
            CultureInfo.CurrentCulture = _culture;
            CultureInfo.CurrentUICulture = _uiCulture;
            if (Directory.Exists(_install)) Directory.Delete(_install, true);
        }

        /// <summary>
        /// The app's statics live as long as the test process, where a real restart makes them anew:
        /// the singletons (SettingsHelper and the other helpers' Lazy instances) are forgotten, to be
        /// made again from the preferences file on first use, and the strings' culture is unset.
        /// </summary>
        private static void ForgetSingletons()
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
