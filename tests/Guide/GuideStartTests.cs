/*
 * Checks what the Guide shows at start: the email page when signed out, My Events after a saved
 * log-in, and the email page again once the saved password no longer works.
 */
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide
{
    /// <summary>The Guide started through its MainActivity, as the README's start command does.</summary>
    public class GuideStartTests : GuideAppTest
    {
        [Fact]
        public void StartsSignedOutOnTheLogInEmailPage()
        {
            StartApp();

            Screen.WaitFor(strings.EmailRequiredMessage);
            Assert.Contains(Page(strings.LogIn), Screen.Text);
            // The email field starts empty when no log-in is saved.
            Assert.Contains("Email: []", Screen.Text);
            Assert.Contains($"[ {strings.Continue} ]", Screen.Text);
        }

        [Fact]
        public void LogsInAtStartAfterASavedLogIn()
        {
            LogIn();

            StartApp();

            Screen.WaitFor(FjordDevDays);
            Assert.Contains(Page(strings.MyEvents), Screen.Text);
        }

        [Fact]
        public void SavedLogInThatNoLongerWorksGoesToTheLogInEmailPage()
        {
            LogIn();
            // Changing the password in the store makes the saved log-in fail at the next start.
            InStore(s => s.FindAccount(Maria).Password = "Changed-9");

            StartApp();

            Screen.WaitFor(strings.EmailRequiredMessage);
            Assert.Contains("Email: []", Screen.Text);
        }
    }
}
