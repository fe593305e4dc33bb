using System.IO;
using System.Linq;
using System.Threading;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Social
{
    /// <summary>
    /// The jobs between people at Fjord Developer Days (messages, meetings, notifications) and the
    /// event's surveys, photos, games and registration, each opened from the event's dashboard.
    /// </summary>
    public abstract class SocialTest : GuideAppTest
    {
        protected const string Ben = "ben.carter@harbourline.example";
        protected const string BenPassword = "Harbour-1";
        protected const string Olivia = "olivia@fjorddevdays.example";
        protected const string OliviaPassword = "Organise-1";

        /// <summary>
        /// Logs in, opens Fjord Developer Days and then the dashboard row. The welcome image either
        /// is closed at once, or (for jobs that open a popup) is left to close itself: five seconds
        /// on, it closes whatever popup is on top.
        /// </summary>
        protected void Open(string row, string thenShows, string email = Maria, string password = MariaPassword, bool popupsFollow = false)
        {
            LogIn(email, password);
            Do($"tap {FjordDevDays}", "(WelcomeImagePage)");
            if (popupsFollow) Screen.WaitFor(Page(FjordDevDays));
            else Do("back", Page(FjordDevDays));
            Do($"tap {row}", thenShows);
        }

        /// <summary>Logs out through the side menu, so that the next start asks who logs in.</summary>
        protected void LogOut()
        {
            Screen.Send("menu");
            Do($"tap {strings.LogOut}", strings.EmailRequiredMessage);
        }

        /// <summary>Waits until the screen no longer shows the text (a list reloaded without it).</summary>
        protected void WaitUntilGone(string text)
        {
            Assert.True(SpinWait.SpinUntil(() => !Screen.Text.Contains(text), 15000), $"\"{text}\" still shows:\n{Screen.Text}");
        }

        protected string[] Outbox(string pattern) =>
            Directory.GetFiles(Server.OutboxDir, pattern).OrderBy(f => f).Select(File.ReadAllText).ToArray();
    }
}
