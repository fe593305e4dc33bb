/*
 * Two chats are driven through the Guide app, by the default user and by Ben, and checked against
 * the stored messages, the push outbox and the receiver's read state.
 */
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Social
{
    /// <summary>Conversations between attendees: the list, a chat, and a new one started from the attendee picker.</summary>
    public class MessageTests : GuideAppTest
    {
        [Fact]
        public void MessageSentInAChatIsReadBackByItsReceiver()
        {
            Open("Messages", "Ben Carter");
            Assert.Contains("Ana Silva | Welcome to Fjord Developer Days!", Screen.Text);

            Do("tap Ben Carter", "Great, I will save you a seat.");
            Assert.Contains(Page("Ben Carter"), Screen.Text);
            Screen.Send($"type {strings.Message} See you at ten");
            Do($"tap {strings.Send}", "See you at ten | ");

            // The sent message is taken as the last one in the store, so this relies on new
            // messages being added at its end.
            var sent = Server.Store.Messages.Last();
            // The sender's id 3 and Ben's id 8 are the stored pair, and the push must target Ben
            // through the tag u-8.
            Assert.Equal((3, 8, "See you at ten"), (sent.FromUserId, sent.ToUserId, sent.Text));
            Assert.Contains(Outbox("*-push.txt"), p => p.Contains("u-8") && p.Contains("Maria Lopez: See you at ten"));

            LogOut();
            Open("Messages", "Maria Lopez", Ben, BenPassword);
            Assert.Contains("Maria Lopez | See you at ten", Screen.Text);
            Do("tap Maria Lopez", "See you at ten | ");
            // The message is checked as read only after Ben, its receiver, has opened the chat.
            Assert.True(sent.IsRead);
        }

        [Fact]
        public void NewConversationStartsFromTheAttendeePicker()
        {
            Open("Messages", "Ben Carter", popupsFollow: true);

            Do($"tap {strings.Message}", "(AttendeeSelectionPopupPage)");
            Screen.WaitFor("Priya Raman");
            Assert.DoesNotContain("Erik Hansen", Screen.Text);   // does not share his profile
            Do($"tap {strings.Close}", Page(strings.Message));

            Do($"tap {strings.Message}", "Priya Raman");
            Do("tap Priya Raman", Page("Priya Raman"));
            Screen.Send($"type {strings.Message} Loved your talk!");
            Do($"tap {strings.Send}", "Loved your talk! | ");
            Do("back", "Priya Raman | Loved your talk!");
            // Priya's chat now lists the new message, and the store's last message goes to her id,
            // 6.
            Assert.Equal(6, Server.Store.Messages.Last().ToUserId);
        }
    }
}
