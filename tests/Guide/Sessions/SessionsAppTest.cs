using System;
using System.Linq;
using System.Threading;
using FentevikApi;

namespace Fentevik.Tests.Guide.Sessions
{
    /// <summary>
    /// The agenda, Q&amp;A and poll jobs start on Fjord Developer Days' dashboard: log in, open the
    /// event, close the welcome image.
    /// </summary>
    public abstract class SessionsAppTest : GuideAppTest
    {
        protected const string Moderator = "mod@fjorddevdays.example";
        protected const string ModeratorPassword = "Moderate-1";
        protected const string Speaker = "priya@speakers.example";
        protected const string SpeakerPassword = "Speak-1";
        protected const int MariaUserId = 3;
        protected const int MariaRegistrationId = 331;

        protected const string Keynote = "Opening keynote: the next ten years of developer tools";
        protected const string CloudTalk = "Building resilient cloud services";
        protected const string KubernetesWorkshop = "Hands-on: Kubernetes from zero";
        protected const string OfflineTalk = "Mobile apps that work offline";
        protected const string MauiWorkshop = "Workshop: from Xamarin.Forms to .NET MAUI";

        protected void OpenEvent(string email = Maria, string password = MariaPassword)
        {
            LogIn(email, password);
            Do($"tap {FjordDevDays}", "(WelcomeImagePage)");
            Do("back", Page(FjordDevDays));
        }

        /// <summary>Opens the agenda on its first day, 10 June.</summary>
        protected void OpenAgenda(string email = Maria, string password = MariaPassword)
        {
            OpenEvent(email, password);
            Do("tap Agenda", $"3. {KubernetesWorkshop}");
        }

        /// <summary>Taps the session in the agenda and waits until its detail has loaded.</summary>
        protected void OpenSession(string title, string when)
        {
            Do($"tap {title}", $"{title}\n{when}");
            WaitGone("(busy)");
        }

        protected void WaitGone(string text)
        {
            var end = DateTime.UtcNow.AddSeconds(15);
            while (Screen.Text.Contains(text))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException($"\"{text}\" still shows:\n{Screen.Text}");
                Thread.Sleep(50);
            }
        }

        /// <summary>Reads or changes the replacement's store as a request does, under its lock.</summary>
        protected T InStore<T>(Func<Store, T> read)
        {
            lock (Server.Store) return read(Server.Store);
        }

        protected Session SessionTitled(string title) => InStore(s => s.Sessions.Single(x => x.Title == title));
    }
}
