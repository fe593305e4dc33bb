/*
 * A page bound to itself that keeps the email passed to its constructor and offers a command
 * opening the email log-in page for that address.
 */
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivationEmailSent : BaseContentPage
    {
        string Email { get; set; }
        public Command GoToLogInPageCommand
        {
            get
            {
                // A new command is built on each read, and it reads Email only when run, so
                // assigning Email after BindingContext still reaches navigation.
                return new Command(() =>
                {
                    NavigationService.GoToLogInEmailPage(Email);
                });

            }
        }

        public ActivationEmailSent(string email)
        {
            InitializeComponent();
            BindingContext = this;
            Email = email;
        }
    }
}
