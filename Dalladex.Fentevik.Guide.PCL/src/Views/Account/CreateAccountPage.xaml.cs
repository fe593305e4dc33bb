/*
 * Builds the account-creation screen for a given email. The email goes to a
 * CreateAccountViewModel, which becomes the binding context, and that view model's error events
 * are routed to the page's OnShowErrorMessage handler. When the page appears, the password field
 * takes focus.
 */
using System;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Account;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountPage : BaseContentPage
    {
        public CreateAccountPage(string email)
        {
            InitializeComponent();

            var viewModel = new CreateAccountViewModel(email);
            viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = viewModel;

            // Finishing the confirm-password entry runs the register button's command with a null
            // parameter, so the user can submit from the keyboard.
            ConfirmPasswordEntry.Completed += (s, e) => RegisterButton.Command.Execute(null);
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                PasswordEntry.Focus();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
