/*
 * Sends the selected event's lead list to a user-entered email address in a chosen file type, then
 * returns to the previous page. The constructor checks sign-in and the loaded event, copies the
 * event and exhibitor ids, and builds SendEmailCommand. The command validates Email, calls the API
 * off the calling thread, shows a success message for about two seconds, and pops the navigation
 * stack. ShowIndicator and ShowActionSuccessfulMessage are bindable flags that drive the busy
 * indicator and the confirmation message.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    internal class ExportLeadsViewModel : BaseViewModel
    {
		#region - Fields -

		string _email;
		private EmailFileType _selectedEmailFileType;
		private Command _sendEmailCommand;
        private bool _showActionSuccessfulMessage;
        private bool _showIndicator;

        #endregion

        #region - Constructor -

        /// <summary>
        /// If the user is not signed in or no event is loaded, the constructor navigates away and
        /// returns early, so SendEmailCommand stays null and EventId and ExhibitorId stay 0.
        /// </summary>
        public ExportLeadsViewModel()
        {
            if (!Settings.Instance.IsUserSignedIn())
            {
                NavigationService.GoToLogInEmailPage();
                return;
            }

            if (!SelectedEvent.Instance.IsLoaded())
            {
                NavigationService.GoToExhibitorEventListPage();
                return;
            }

            EventId = SelectedEvent.Instance.Event.EventId;
            ExhibitorId = SelectedEvent.Instance.Event.ExhibitorId;
			// The whole command body is wrapped in try/finally, so ShowIndicator ends up false on
			// every exit path, including the early returns and exceptions.
			SendEmailCommand = new Command(async () => 
			{
				try
				{
					if (String.IsNullOrEmpty(Email))
					{
						ShowErrorMessage(Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources.strings.EmailMissingTitle, Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources.strings.EmailMissingMessage);
						return;
					}

					// The whole string must match, case-insensitively, a local part of allowed
					// characters with optional dot-separated segments, then "@", then one or more
					// dot-terminated domain labels and a final label. A failure shows the same
					// title and message as an empty address.
					if (!Regex.IsMatch(Email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
					{
						ShowErrorMessage(Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources.strings.EmailMissingTitle, Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources.strings.EmailMissingMessage);
						return;
					}

					ShowIndicator = true;
					bool emailSentSuccessfully = false;
					// The blocking API call runs on a worker task. The captured flag is written
					// there and read only after the await completes, so the later check sees the
					// result.
					await Task.Run(() => {
						var result = ApiClient.SendLeadListEmail(EventId, ExhibitorId, Email, SelectedEmailFileType);
						if (result == null || result.ResultCode != ResultCodes.Success)
						{
							ShowApiCommandErrorMessage(result);
							return;
						}

						emailSentSuccessfully = result.Data;
					});
					// An API error or a false result ends the command here without a success
					// message. The error text is shown inside the task.
					if (!emailSentSuccessfully)
                        return;

					ShowIndicator = false;
					ShowActionSuccessfulMessage = true;
					// Waits about two seconds, then posts a main-thread action that hides the
					// message. The check skips the update when something else has already hidden
					// it.
					await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
					{
						if (!ShowActionSuccessfulMessage)
                            return;

						ShowActionSuccessfulMessage = false;
					}));

					// Requires the app's MainPage to be a FlyoutPage. Any other page type throws
					// here, and the exception is logged in the catch below.
					await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
				}
				catch (Exception ex)
				{
					ex.LogException();
					ShowIndicator = false;
				}
				finally
				{
					// Also resets the indicator after a success, because it was already cleared
					// before the message was shown.
					ShowIndicator = false;
				}
            });
        }

        #endregion

		#region - Properties -
		private int EventId { get; set; }
        private int ExhibitorId { get; set; }

		public Command SendEmailCommand
		{
			get { return _sendEmailCommand; }
			set { SetProperty(ref _sendEmailCommand, value); }
		}

		public EmailFileType SelectedEmailFileType
        {
            get { return _selectedEmailFileType; }
            set { SetProperty(ref _selectedEmailFileType, value); }
        }

		public string Email
		{
			get { return _email; }
			set { SetProperty(ref _email, value); }
		}

		public bool ShowIndicator
        {
            get { return _showIndicator; }
            set { SetProperty(ref _showIndicator, value); }
        }

        public bool ShowActionSuccessfulMessage
        {
            get { return _showActionSuccessfulMessage; }
            set { SetProperty(ref _showActionSuccessfulMessage, value); }
        }

        public int NumberOfCapturedLeads
        {
            // Computed on every read rather than stored, and 0 when the event has no lead list. It
            // raises no change notification of its own.
            get { if (SelectedEvent.Instance.LeadList != null) { return SelectedEvent.Instance.LeadList.Count; }; return 0; }
        }
        #endregion
    }
}
