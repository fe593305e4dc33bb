/*
 * Password step of sign-in: builds a view model for the given email, sends its error events to
 * OnShowErrorMessage, lets the keyboard's return key run the sign-in command unless the field is
 * blank, and focuses the password field whenever the page appears.
 */
using System;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LogInPasswordPage : BaseContentPage
	{
		public LogInPasswordPage(string email)
		{
			try
			{
				InitializeComponent();

				var viewModel = new LogInPasswordViewModel(email);
				viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
				BindingContext = viewModel;

				viewModel.Password = "";
				PasswordEntry.Completed += (s, e) =>
				{
					if (string.IsNullOrWhiteSpace(PasswordEntry.Text))
					{
						return;
					}

					// Runs the sign-in button's own bound command.
					SignInButton.Command.Execute(null);
				};
			}
			catch (Exception exception)
			{
				// Errors are logged and swallowed, so setup can stop partway without crashing.
				exception.LogException();
			}
		}

		protected override void OnAppearing()
		{
			try
			{
				base.OnAppearing();
				PasswordEntry.Focus();
			}
			catch (Exception exception)
			{
				exception.LogException();
			}
		}
	}
}
