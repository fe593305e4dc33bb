using System;
using System.Linq;
using System.Threading;
using FentevikApi;

namespace Fentevik.Tests.Guide.People
{
    /// <summary>
    /// The people of Fjord Developer Days (speakers, exhibitors, sponsors, attendees) and the user's
    /// own profile, each reached from the event's dashboard.
    /// </summary>
    public abstract class PeopleTest : GuideAppTest
    {
        protected const int MariaUserId = 3;
        protected const int MariaRegistrationId = 331;

        /// <summary>Logs in as Maria, opens Fjord Developer Days, closes the welcome image and taps the dashboard row.</summary>
        protected void Open(string row, string thenShows)
        {
            LogIn();
            Do($"tap {FjordDevDays}", "(WelcomeImagePage)");
            Do("back", Page(FjordDevDays));
            Do($"tap {row}", thenShows);
        }

        /// <summary>Taps a row or link and waits until the page it opens has loaded.</summary>
        protected void OpenLoaded(string command, string thenShows)
        {
            Do(command, thenShows);
            WaitUntil(() => !Screen.Text.Contains("(busy)"), "the page is still busy");
        }

        /// <summary>Waits until the condition holds (what the app sent the replacement, say).</summary>
        protected void WaitUntil(Func<bool> condition, string what)
        {
            var end = DateTime.UtcNow.AddSeconds(15);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException($"Timed out: {what}. The screen shows:\n{Screen.Text}");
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
    }
}
