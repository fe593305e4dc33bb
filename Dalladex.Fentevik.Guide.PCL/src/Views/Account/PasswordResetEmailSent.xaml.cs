using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Account
{
    /// <summary>
    /// Confirms that the password-reset e-mail went out; its one button goes back to log-in with
    /// the same address.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordResetEmailSent : BaseContentPage
    {
        string Email { get; set; }

        public Command GoToLogInPageCommand
        {
            get
            {
                return new Command(() =>
                {
                    NavigationService.GoToLogInEmailPage(Email);
                });
            }
        }

        public PasswordResetEmailSent(string email)
        {
            InitializeComponent();
            BindingContext = this;
            Email = email;
        }
    }
}
