/*
 * Fetches the signed-in registrant's notifications, wraps them in item view models and exposes
 * them newest first. When the user is not signed in, a message is shown instead. GetData queues
 * all its work on the UI thread, runs only the API call on a worker and passes the result code and
 * list back through captured locals. A failed fetch is reported and still replaces the list with
 * an empty one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notifications
{
    /// <summary>
    /// Lists the notifications sent to the signed-in registrant for the selected event, newest
    /// first.
    /// </summary>
    public class NotificationListViewModel : BaseViewModel
    {
        private ObservableCollection<NotificationListItemViewModel> _notificationList = new ObservableCollection<NotificationListItemViewModel>();
        private string _displayMessage;

        public ObservableCollection<NotificationListItemViewModel> NotificationList
        {
            get => _notificationList;
            set => SetProperty(ref _notificationList, value);
        }

        public string DisplayMessage
        {
            get => _displayMessage;
            set => SetProperty(ref _displayMessage, value);
        }

        public Command RefreshCommand { get; set; }

        public NotificationListViewModel()
        {
            // Without a loaded event there is nothing to list, so the app returns to the root page
            // and the refresh command stays unset.
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            RefreshCommand = new Command(GetData);
        }

        public void GetData()
        {
            // Queued on the UI thread because it replaces the bound list; only the fetch runs on a
            // worker.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    DisplayMessage = null;

                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        // Emptied so that notifications from an earlier session are not left on
                        // screen while signed out.
                        NotificationList = new ObservableCollection<NotificationListItemViewModel>();
                        DisplayMessage = strings.LogInRequiredForFeatureMessage;
                        return;
                    }

                    // A null API result is treated as GeneralError.
                    ResultCodes? dataFetchResultCode = null;
                    List<NotificationListItemViewModel> notifications = null;
                    await Task.Run(() =>
                    {
                        var apiResult = GuideApiClient.GetNotificationListForRegistrant();
                        if (apiResult == null)
                        {
                            dataFetchResultCode = ResultCodes.GeneralError;
                            return;
                        }

                        dataFetchResultCode = apiResult.ResultCode;
                        // Conversion is skipped on failure, which leaves notifications null.
                        if (dataFetchResultCode != ResultCodes.Success) return;

                        notifications = ConvertModelHelper.ConvertApiNotificationListToViewModels(apiResult.Data);
                    });

                    // There is no return after the error handling, so the list below is replaced
                    // even when the fetch failed.
                    if (dataFetchResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                    }

                    // Sorted on SentDate, not on the display string. Sent times of 9:00 and 14:30
                    // on one day list 14:30 first, and a null list becomes an empty one.
                    NotificationList = new ObservableCollection<NotificationListItemViewModel>(
                        (notifications ?? new List<NotificationListItemViewModel>()).OrderByDescending(n => n.SentDate));
                    // Set after a failed fetch as well, since nothing above returns on error.
                    IsLoaded = true;
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }
    }
}
