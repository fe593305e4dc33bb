/*
 * Shows one captured lead and lets the user delete it or save its rating and notes. Both
 * constructors send the user to login or event selection when no user is signed in or no event is
 * loaded. The model-taking constructor also wraps the model in LeadDetails. DeleteLead and
 * SaveData call the API, update the shared SelectedEvent caches so other screens agree, show a
 * timed success message, and then navigate. IsBusy is raised for the duration of each operation
 * and cleared in finally blocks.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Dalladex.Fentevik.LeadRetrieval.PCL.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    public class LeadDetailsViewModel : BaseViewModel
    {
        #region - Fields -

        private string _actionSuccessfulMessage;
        private LeadDetails _leadDetails;
        private bool _showActionSuccessfulMessage;

        #endregion

        #region - Constructor -

        /// <summary>
        /// Leaves LeadDetails null, so DeleteLead returns without action and SaveData throws at its
        /// Notes check, which is caught and logged.
        /// </summary>
        public LeadDetailsViewModel()
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    NavigationService.GoToLogInEmailPage();
                    return;
                }

                if (!SelectedEvent.Instance.IsLoaded())
                    NavigationService.GoToExhibitorEventListPage();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public LeadDetailsViewModel(LeadDetailsModel leadDetailsModel)
        {
            try
            {
                // A null model returns before any sign-in or event check, leaving LeadDetails
                // null.
                if (leadDetailsModel == null)
                    return;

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

                LeadDetails = new LeadDetails(leadDetailsModel);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region - Properties -
        /// <summary>
        /// An inclusive limit: a note of 2000 characters is accepted, while 2001 characters fails
        /// the check in SaveData.
        /// </summary>
        public int MaxLengthForNote
        {
            get { return 2000; }
        }
        public LeadDetails LeadDetails
        {
            get { return _leadDetails; }
            set { SetProperty(ref _leadDetails, value); }
        }

        public bool ShowActionSuccessfulMessage
        {
            get { return _showActionSuccessfulMessage; }
            set { SetProperty(ref _showActionSuccessfulMessage, value); }
        }

        public string ActionSuccessfulMessage
        {
            get { return _actionSuccessfulMessage; }
            set { SetProperty(ref _actionSuccessfulMessage, value); }
        }
        #endregion

        #region - Methods -

        /// <summary>
        /// Declared async void, so callers cannot await it. Every exception must be caught here,
        /// because none can reach the caller.
        /// </summary>
        public async void DeleteLead()
        {
            try
            {
                // Set before the null check, so the finally block still clears IsBusy when there
                // is nothing to delete.
                IsBusy = true;

                if (LeadDetails == null)
                    return;

				bool isDeleted = false;
				// The delete request runs on a worker task. isDeleted stays false on an API error
				// or a false result, and the method then stops before touching any cache.
				await Task.Run(() => { 
					var result = ApiClient.DeleteLead(LeadDetails.RegistrationId);
					if (result == null || result.ResultCode != ResultCodes.Success)
					{
						ShowApiCommandErrorMessage(result);
						return;
					}

					isDeleted = result.Data;
				});

                if (!isDeleted)
                {
                    ShowActionSuccessfulMessage = false;
                    return;
                }

                // Both caches are matched by RegistrationId and may be null or lack the lead. The
                // registration is marked not captured, and the summary is removed from the lead
                // list, so other screens stop showing it.
                var registration = SelectedEvent.Instance.RegistrationList?.FirstOrDefault(x => x.RegistrationId == LeadDetails.RegistrationId);
                if (registration != null)
                    registration.IsLeadCaptured = false;
                var leadToRemove = SelectedEvent.Instance.LeadList?.FirstOrDefault(x => x.RegistrationId == LeadDetails.RegistrationId);
                if (leadToRemove != null)
                    SelectedEvent.Instance.LeadList.Remove(leadToRemove);

                ShowActionSuccessfulMessage = true;
                ActionSuccessfulMessage = strings.LeadDeleted;

                // Waits about two seconds before posting the hide to the main thread, so the
                // confirmation stays visible before the app navigates home.
                await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                {
                    if (!ShowActionSuccessfulMessage)
                        return;

                    ShowActionSuccessfulMessage = false;
                }));

                NavigationService.GoToHomePage(false);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Declared async void like DeleteLead. LeadDetails and its Notes must be non-null;
        /// otherwise the length check throws and the exception is only logged.
        /// </summary>
        public async void SaveData()
        {
            try
            {
                IsBusy = true;
                if (LeadDetails.Notes.Length > MaxLengthForNote)
                {
                    // The error is shown from a worker task, and the method returns without
                    // calling the API.
                    await Task.Run(() => {
                        ShowErrorMessage(strings.NoteTooLongTitle, string.Format(strings.NoteTooLongMessage, MaxLengthForNote));    
                    });
                    return;
                }

				// Unlike DeleteLead, the update call runs on the calling thread, not inside
				// Task.Run.
				var result = ApiClient.UpdateLead(LeadDetails.LeadId, LeadDetails.Rating, LeadDetails.Notes);
				if (result == null || result.ResultCode != ResultCodes.Success)
				{
					ShowApiCommandErrorMessage(result);
					return;
				}

				var saveSuccessful = result.Data;
                if (!saveSuccessful)
                {
                    ShowActionSuccessfulMessage = false;
                    return;
                }

                // The registration cache is only marked as captured when the event allows
                // searching by name.
                if (SelectedEvent.Instance.Event.IsSearchByNameEnabled)
                {
                    var registration = SelectedEvent.Instance.RegistrationList.FirstOrDefault(x => x.RegistrationId == LeadDetails.RegistrationId);
                    if (registration != null)
                        registration.IsLeadCaptured = true;
                }

                ShowActionSuccessfulMessage = true;
                ActionSuccessfulMessage = strings.RecordSaved;

                await Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                {
                    if (!ShowActionSuccessfulMessage)
                        return;

                    ShowActionSuccessfulMessage = false;
                }));

                // Reloads the shared lead list before leaving the page, so the list screen can
                // show the saved rating and notes. The pop requires MainPage to be a FlyoutPage.
                SelectedEvent.Instance.LoadLeadList();
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
