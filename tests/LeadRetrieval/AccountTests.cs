/*
 * The log-in page's email step sends each address to its own next page. A known exhibitor goes to
 * the password page, an unknown one to account creation, an unactivated one to activation, and one
 * without exhibitor access back to email entry. Mails are read from the outbox and accounts from
 * the server's store.
 */
using System.Linq;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.LeadRetrieval
{
    /// <summary>Log-in and account jobs: the email step decides which page comes next.</summary>
    public class AccountTests : LeadAppTest
    {
        [Fact]
        public void LogInWithEmailThenPasswordShowsTheUsersEvents()
        {
            LogIn();

            // Both of Lena's events show with her exhibitor's name.
            Assert.Contains($"{HarbourExpo} | Northwind Tools", Screen.Text);
            Assert.Contains($"{RetailSummit} | Northwind Tools", Screen.Text);
        }

        [Fact]
        public void WrongPasswordKeepsTheUserOnThePasswordPage()
        {
            // Lena's password is LenaPassword, so booth-2035 is refused and the page keeps asking
            // for it.
            EnterEmail(Lena);
            Screen.WaitFor(strings.EnterYourPassword);
            Screen.Send($"type {strings.Password} booth-2035");

            Do($"tap {strings.LogIn}", strings.InvalidPasswordMessage);
            Assert.Contains(strings.EnterYourPassword, Screen.Text);
        }

        [Fact]
        public void ForgotPasswordMailsAResetLink()
        {
            EnterEmail(Lena);
            Do($"tap {strings.ForgotPassword}", strings.ForgotPasswordDescription);

            Do($"tap {strings.SendResetPasswordEmail}", strings.PasswordResetEmailSent);
            // Single also checks that exactly one mail was sent.
            var mail = Outbox("*-mail.txt").Single();
            Assert.Contains($"To: {Lena}", mail);
            Assert.Contains("account/resetpassword?token=", mail);
        }

        [Fact]
        public void StaffWithoutAccountCreatesOneAndGetsTheActivationMail()
        {
            EnterEmail("omar@contoso.example");
            Screen.WaitFor(strings.CreateAccountDescription);
            Screen.Send($"type {strings.Password} Omar-2035");
            Screen.Send($"type {strings.ConfirmPassword} Omar-2035");

            Do($"tap {strings.CreateAccount}", strings.ActivationEmailSentDescription);
            var account = Server.Store.FindAccount("omar@contoso.example");
            // The new account is stored with the typed password and is not yet activated, and the
            // mail carries the activation link.
            Assert.Equal("Omar-2035", account.Password);
            Assert.False(account.IsActivated);
            Assert.Contains("account/activate?token=", Outbox("*-mail.txt").Single());
        }

        [Fact]
        public void UnactivatedAccountIsAskedToActivateAndCanResendTheMail()
        {
            EnterEmail(Sam);
            Screen.WaitFor(strings.ActivationRequiredDescription);

            Do($"tap {strings.ResendActivationEmail}", strings.ActivationEmailSentDescription);
            Assert.Contains($"To: {Sam}", Outbox("*-mail.txt").Single());
        }

        [Fact]
        public void EmailWithoutExhibitorAccessIsTurnedAwayToTryAnother()
        {
            EnterEmail(Maria);
            Screen.WaitFor(strings.EmailNotGivenAccessDescription);

            Do($"tap {strings.TryDifferentEmail}", strings.EnterYourEmail);
            // Going back keeps the refused address in the email field.
            Assert.Contains($"{strings.Email}: [{Maria}]", Screen.Text);
        }
    }
}
