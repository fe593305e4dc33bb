using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using AndroidStandIn;
using FentevikApi;

namespace Fentevik.Tests
{
    /// <summary>
    /// A job of one of the apps run as a user runs it: the API replacement started in-process with a
    /// fresh store, a fresh preferences folder and files folder (a new install), and the app started
    /// through its head's MainActivity.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        // Accounts of the replacement's seed (stubs/FentevikApi's data file).
        internal const string Maria = "maria@attendee.example";
        internal const string MariaPassword = "Attend-1";
        internal const string Ben = "ben.carter@harbourline.example";
        internal const string BenPassword = "Harbour-1";
        internal const string Olivia = "olivia@fjorddevdays.example";
        internal const string OliviaPassword = "Organise-1";
        internal const string Moderator = "mod@fjorddevdays.example";
        internal const string ModeratorPassword = "Moderate-1";
        internal const string Speaker = "priya@speakers.example";
        internal const string SpeakerPassword = "Speak-1";
        internal const string Lena = "lena@northwind.example";
        internal const string LenaPassword = "Booth-2035";
        internal const string Sam = "sam@northwind.example";
        internal const string SamPassword = "Welcome-1";

        protected readonly ApiServer Server = ApiServer.Start();
        private readonly string _install = Path.Combine(Path.GetTempPath(), "fentevik-tests", Guid.NewGuid().ToString("N"));
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
        private readonly CultureInfo _uiCulture = CultureInfo.CurrentUICulture;
        private readonly Assembly _head;
        private readonly string _apiSetting;

        /// <summary>head: the app's Android head; apiSetting: the setting that points the app at the replacement's API (apiUrl).</summary>
        protected AppTest(Assembly head, string apiSetting, Func<ApiServer, string> apiUrl)
        {
            _head = head;
            _apiSetting = apiSetting;
            Environment.SetEnvironmentVariable(apiSetting, apiUrl(Server));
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
            ForgetAppState(starting: true);
            Screen = Launcher.Start(_head);
        }

        /// <summary>
        /// The app's statics live as long as the test process, where a real restart makes them anew:
        /// puts them as a new process finds them, before the app starts (starting) or after the test.
        /// </summary>
        protected abstract void ForgetAppState(bool starting);

        protected static string Page(string title) => $"=== {title} ===";

        /// <summary>Sends the command and waits until the screen shows the text.</summary>
        protected void Do(string command, string thenShows)
        {
            Screen.Send(command);
            Screen.WaitFor(thenShows);
        }

        /// <summary>What the replacement mailed or pushed so far (the files matching the pattern, in order).</summary>
        protected string[] Outbox(string pattern) =>
            Directory.GetFiles(Server.OutboxDir, pattern).OrderBy(f => f).Select(File.ReadAllText).ToArray();

        public void Dispose()
        {
            Screen?.Dispose();
            Server.Dispose();
            Environment.SetEnvironmentVariable(_apiSetting, null);
            Environment.SetEnvironmentVariable("FENTEVIK_PREFERENCES_DIR", null);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
            ForgetAppState(starting: false);
            CultureInfo.CurrentCulture = _culture;
            CultureInfo.CurrentUICulture = _uiCulture;
            if (Directory.Exists(_install)) Directory.Delete(_install, true);
        }
    }
}
