/*
 * Builds the first login step, where the user enters an email, optionally prefilled from the
 * constructor argument. The page binds a LogInEmailViewModel, forwards its error events to
 * OnShowErrorMessage, and focuses the email field when it appears.
 */
using System;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Account;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInEmailPage : BaseContentPage
    {
        public LogInEmailPage(string email = null)
        {
            try
            {
                InitializeComponent();

                var viewModel = new LogInEmailViewModel(email);
                viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = viewModel;

                // A null or whitespace-only email is replaced with an empty string before the user
                // starts typing.
                if (string.IsNullOrWhiteSpace(viewModel.Email))
                {
                    viewModel.Email = "";
                }

                EmailEntry.Completed += (s, e) =>
                {
                    // Finishing the entry advances only when the text passes the email check;
                    // otherwise nothing happens.
                    if (!StringHelper.IsEmailAddressValid(EmailEntry.Text))
                    {
                        return;
                    }

                    NextButton.Command.Execute(null);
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

                EmailEntry.Focus();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
