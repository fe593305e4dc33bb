/*
 * Hosts the create-account form for a given email and binds it to a CreateAccountViewModel whose
 * errors go to the base page's handler. Finishing the confirm-password entry runs the register
 * button's command, and the password entry takes focus each time the page appears.
 */
using System;
using System.CodeDom.Compiler;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account
{
    public partial class CreateAccountPage : BaseContentPage
    {
        public CreateAccountPage(string email)
        {
            try
            {
                InitializeComponent();
                var vm = new CreateAccountViewModel(email);
                vm.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = vm;
                ConfirmPasswordEntry.Completed += (s, e) =>
                {
                    // Runs the same command as tapping RegisterButton, with a null parameter, so
                    // pressing return in the last field submits the form.
                    RegisterButton.Command.Execute(null);
                };
            }
            catch (Exception e)
            {
                e.LogException();
            }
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
