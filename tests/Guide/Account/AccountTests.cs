/*
 * Drives the Guide's account flows through the screen, as a user would. Each test starts the app,
 * types or taps, waits for text, and then checks the screen together with the replacement's store
 * or outbox. The email step chooses the next page from what the store knows about the address: the
 * password page, account creation, the not-registered choice, or activation. Tests run one at a
 * time, and each gets a fresh store and install from the base class.
 */
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Guide.Account
{
    /// <summary>Log-in and account jobs: the email step decides which page comes next.</summary>
    public class AccountTests : GuideAppTest
    {
        [Fact]
        public void LogInByEmailThenPasswordShowsTheUsersUpcomingEvents()
        {
            LogIn();

            // The upcoming list shows only events still to come; the past edition appears only
            // under Ended.
            Assert.Contains("Harbour Tech Expo 2035", Screen.Text);
            Assert.DoesNotContain("Fjord Developer Days 2024", Screen.Text);
            // A Log Out entry in the side menu shows that the session took hold.
            Screen.Send("menu");
            Assert.Contains(strings.LogOut, Screen.Text);
        }

        [Fact]
        public void WrongPasswordKeepsTheUserOnThePasswordPage()
        {
            EnterEmail(Maria);
            Screen.WaitFor(strings.EnterYourPassword);
            Screen.Send($"type {strings.Password} attend-1");

            // The failed attempt shows the invalid-credentials message but stays on the password
            // page, and the menu still offers Log In, so no session was kept.
            Do($"tap {strings.LogIn}", strings.InvalidCredentialsMessage);
            Assert.Contains(strings.EnterYourPassword, Screen.Text);
            Screen.Send("menu");
            Assert.Contains(strings.LogIn, Screen.Text);
            Assert.DoesNotContain(strings.LogOut, Screen.Text);
        }

        [Fact]
        public void RegistrantWithoutAccountCreatesOneAndGetsTheActivationMail()
        {
            EnterEmail("chloe.martin@atelier.example");
            Screen.WaitFor("Choose a password for your account");
            Screen.Send($"type {strings.Password} Chloe-2035");
            Screen.Send("type Confirm password Chloe-2036");
            // The mismatch is refused before anything is stored, which the null lookup below
            // proves.
            Do("tap Create account", "The passwords do not match.");
            Assert.Null(Server.Store.FindAccount("chloe.martin@atelier.example"));

            Screen.Send("type Confirm password Chloe-2035");
            Do("tap Create account", "Activation email sent");
            // The account is stored with the typed password but is not activated until the mailed
            // token is followed.
            var account = Server.Store.FindAccount("chloe.martin@atelier.example");
            Assert.Equal("Chloe-2035", account.Password);
            Assert.False(account.IsActivated);
            // Single fails on zero or several mails, so the refused attempt above sent none.
            var mail = Outbox("*-mail.txt").Single();
            Assert.Contains("To: chloe.martin@atelier.example", mail);
            // The link carries the token the store generated, read back rather than written out.
            Assert.Contains($"account/activate?token={account.ActivationToken}", mail);

            // Log In leads back to the email step with the address still filled in.
            Do($"tap {strings.LogIn}", strings.EmailRequiredMessage);
            Assert.Contains("Email: [chloe.martin@atelier.example]", Screen.Text);
        }

        [Fact]
        public void EmailNotRegisteredCanTryAnotherOrContinueAsGuest()
        {
            EnterEmail("someone@elsewhere.example");
            Screen.WaitFor("This email address is not registered");

            Do("tap Try a different email", strings.EmailRequiredMessage);
            Assert.Contains("Email: [someone@elsewhere.example]", Screen.Text);
            Screen.Send("type Email someone@elsewhere");
            // An address with no domain suffix is refused with the missing-email message, and the
            // user stays on the email page.
            Do($"tap {strings.Continue}", strings.EmailMissingMessage);
            Screen.Send("type Email someone@elsewhere.example");
            Do($"tap {strings.Continue}", "Continue as guest");

            // Going on as a guest lands on Search Events signed out (the Log In button shows) and
            // sends no mail.
            Do("tap Continue as guest", Page(strings.SearchEvents));
            Assert.Contains($"[ {strings.LogIn} ]", Screen.Text);
            Assert.Empty(Outbox("*-mail.txt"));
        }

        [Fact]
        public void ForgotPasswordMailsAResetLinkAndConfirms()
        {
            EnterEmail(Maria);
            Screen.WaitFor(strings.EnterYourPassword);

            Do($"tap {strings.ForgotPassword}", "We will send a link to reset your password");
            Do($"tap {strings.Send}", "Password reset email sent");
            var mail = Outbox("*-mail.txt").Single();
            Assert.Contains($"To: {Maria}", mail);
            // The link carries the reset token the store holds for the account after the request.
            Assert.Contains($"account/resetpassword?token={Server.Store.FindAccount(Maria).ResetToken}", mail);

            Do($"tap {strings.LogIn}", strings.EmailRequiredMessage);
            Assert.Contains($"Email: [{Maria}]", Screen.Text);
        }

        [Fact]
        public void UnactivatedAccountIsAskedToActivateAndCanResendTheMail()
        {
            EnterEmail("noah@attendee.example");
            Screen.WaitFor("Account activation required");
            // The seeded account is not activated, so the email step stops short of the password
            // page.
            Assert.DoesNotContain(strings.EnterYourPassword, Screen.Text);

            Do("tap Send activation email", "Activation email sent");
            var mail = Outbox("*-mail.txt").Single();
            Assert.Contains("To: noah@attendee.example", mail);
            Assert.Contains("account/activate?token=activate-noah", mail);
        }

        [Fact]
        public void EventOpenedAfterThePasswordChangedSignsTheUserOut()
        {
            LogIn();
            // Changing the password behind the app's back makes its saved credentials stale; the
            // next call that needs them signs the user out and clears the email field.
            InStore(s => s.FindAccount(Maria).Password = "Changed-9");

            Screen.Send($"tap {FjordDevDays}");

            Screen.WaitFor(Page(strings.LogIn));
            Assert.Contains("Email: []", Screen.Text);
            Screen.Send("menu");
            Assert.Contains(strings.LogIn, Screen.Text);
            Assert.DoesNotContain(strings.LogOut, Screen.Text);
        }
    }
}
