using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.MyRegistration
{
    /// <summary>
    /// The signed-in user's registration for the selected event: the registration code and the
    /// registration options held, grouped by option group title.
    /// </summary>
    public class MyRegistrationViewModel : BaseViewModel
    {
        private string _registrationCode;

        public delegate void MyRegistrationDetailsChangedEventHandler();

        /// <summary>
        /// Raised on the UI thread once the tickets are loaded; the page then builds one block per
        /// group.
        /// </summary>
        public event MyRegistrationDetailsChangedEventHandler MyRegistrationDetailsChangedEvent;

        public Dictionary<string, List<string>> Tickets { get; private set; }

        public string RegistrationCode
        {
            get => _registrationCode;
            set => SetProperty(ref _registrationCode, value);
        }

        /// <summary>
        /// Loading starts here, since the page does not ask for it; the load runs on a worker, so
        /// the page has subscribed to the change event by the time it is raised.
        /// </summary>
        public MyRegistrationViewModel()
        {
            if (!SelectedEventHelper.Instance.IsLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            GetData();
        }

        public async void GetData()
        {
            try
            {
                IsBusy = true;
                var eventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var apiResult = await Task.Run(() => GuideApiClient.GetMyTicket(eventId));

                if (apiResult == null || apiResult.ResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(apiResult?.ResultCode);
                    return;
                }

                RegistrationCode = apiResult.Data?.RegistrationCode;
                Tickets = apiResult.Data?.Tickets ?? new Dictionary<string, List<string>>();
                IsLoaded = true;

                Device.BeginInvokeOnMainThread(() => MyRegistrationDetailsChangedEvent?.Invoke());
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
    }
}
