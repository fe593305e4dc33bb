/*
 * Notifications are checked as an attendee and as a moderator see them, against the stored
 * notifications and the push outbox. Only the moderator gets the send button.
 */
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Social
{
    /// <summary>Notifications: an attendee reads theirs; a moderator sends one to chosen registration options.</summary>
    public class NotificationTests : GuideAppTest
    {
        [Fact]
        public void ReadingANotificationMarksItRead()
        {
            Open("Notifications", "Workshop room change");
            Assert.Contains("Welcome! | Welcome to Fjord Developer Days 2035.", Screen.Text);
            Assert.DoesNotContain(strings.SendNotificationsTitle, Screen.Text);

            Screen.Send("tap Workshop room change");
            var notification = Server.Store.Notifications.Single(n => n.Name == "Workshop room change");
            // Tapping the notification brings no page of its own to wait for. The store is instead
            // polled until the reader's id 3 is in its read list.
            WaitUntil(() => notification.ReadByUserIds.Contains(3), "the notification is marked read", 10000);

            Do("back", Page(FjordDevDays));
            // The dashboard tile is expected to show 1 after the read.
            Screen.WaitFor("Notifications | 1");
        }

        [Fact]
        public void ModeratorSendsANotificationToTheChosenRegistrationOptions()
        {
            Open("Notifications", "Welcome!", Moderator, ModeratorPassword, popupsFollow: true);
            Do($"tap {strings.SendNotificationsTitle}", Page(strings.SendNotificationsTitle));
            Screen.Send($"type {strings.NotificationName} Workshop lunch");
            Screen.Send($"type {strings.Message} Lunch for the Kubernetes workshop is served in Lab 2.");
            Do($"tap {strings.RegistrationOptions}", "Kubernetes workshop | INCLUDE | Workshops");
            Screen.Send("pick 3 INCLUDE");
            Do($"tap {strings.Apply.ToUpper()}", Page(strings.SendNotificationsTitle));
            Screen.WaitFor("Kubernetes workshop");

            Do($"tap {strings.Send}", strings.SendNotificationConfirmationMessage);
            Do($"answer {strings.Send}", Page(strings.Notification));
            var sent = Server.Store.Notifications.Single(n => n.Name == "Workshop lunch");
            // Only the one option picked is stored, and the single push is tagged for user 3. The
            // final Open checks that the default log-in sees the new notification.
            Assert.Equal(new[] { 803 }, sent.OptionIds);
            var push = Assert.Single(Outbox("*-push.txt"));
            // Carriage returns are stripped so the tag line matches whichever line ending the
            // outbox file was written with.
            Assert.Contains("Tags: u-3\n", push.Replace("\r", ""));
            Assert.Contains("Workshop lunch: Lunch for the Kubernetes workshop is served in Lab 2.", push);

            LogOut();
            Open("Notifications", "Workshop lunch");
        }
    }
}
