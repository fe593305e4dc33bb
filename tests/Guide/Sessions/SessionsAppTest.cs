using System.Linq;
using FentevikApi;

namespace Fentevik.Tests.Guide.Sessions
{
    /// <summary>
    /// The agenda, Q&amp;A and poll jobs start on Fjord Developer Days' dashboard: log in, open the
    /// event, close the welcome image.
    /// </summary>
    public abstract class SessionsAppTest : GuideAppTest
    {
        protected const string Keynote = "Opening keynote: the next ten years of developer tools";
        protected const string CloudTalk = "Building resilient cloud services";
        protected const string KubernetesWorkshop = "Hands-on: Kubernetes from zero";
        protected const string OfflineTalk = "Mobile apps that work offline";
        protected const string MauiWorkshop = "Workshop: from Xamarin.Forms to .NET MAUI";

        /// <summary>Opens the agenda on its first day, 10 June.</summary>
        protected void OpenAgenda(string email = Maria, string password = MariaPassword)
        {
            OpenEvent(email, password);
            Do("tap Agenda", $"3. {KubernetesWorkshop}");
        }

        /// <summary>Taps the session in the agenda and waits until its detail has loaded.</summary>
        protected void OpenSession(string title, string when) => OpenLoaded($"tap {title}", $"{title}\n{when}");

        protected Session SessionTitled(string title) => InStore(s => s.Sessions.Single(x => x.Title == title));
    }
}
