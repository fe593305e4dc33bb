using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Interfaces;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    /// <summary>
    /// Base of the view models: property change notification, the busy flag, and the alerts
    /// that the page shows through ShowErrorMessageEvent.
    /// </summary>
    public class BaseViewModel : IViewModel
    {
        private bool _isBusy;
        private bool _isLoaded;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<AlertEventArgs> ShowErrorMessageEvent;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsLoaded
        {
            get => _isLoaded;
            set => SetProperty(ref _isLoaded, value);
        }

        /// <summary>
        /// Returns true when the value changed (and PropertyChanged was raised).
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;
            RaisePropertyChange(propertyName);
            return true;
        }

        protected void RaisePropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void ShowErrorMessage(string title, string message)
        {
            try
            {
                ShowErrorMessageEvent?.Invoke(this, new AlertEventArgs { Title = title, Message = message });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected void ShowGeneralErrorMessage()
        {
            ShowErrorMessage(strings.GeneralErrorTitle, strings.GeneralErrorMessage);
        }

        /// <summary>
        /// No answer means the server was not reached; an answer with its own error text shows
        /// that text; otherwise the result code decides.
        /// </summary>
        protected void ShowApiCommandErrorMessage<T>(ApiCommandResult<T> result)
        {
            if (result == null)
            {
                ShowErrorMessage(strings.ConnectionErrorTitle, strings.ConnectionErrorMessage);
                return;
            }

            if (!string.IsNullOrEmpty(result.ErrorMessage))
            {
                ShowErrorMessage(strings.GeneralErrorTitle, result.ErrorMessage);
                return;
            }

            GeneralErrorApiResultHandle(result.ResultCode);
        }

        /// <summary>
        /// Credentials that no longer work sign the user out; an account not activated yet goes
        /// to the activation page when the email is known; every other code shows a message.
        /// </summary>
        protected void GeneralErrorApiResultHandle(ResultCodes? dataFetchResult, string email = "")
        {
            try
            {
                switch (dataFetchResult)
                {
                    case ResultCodes.ConnectionError:
                        ShowErrorMessage(strings.ConnectionErrorTitle, strings.ConnectionErrorMessage);
                        return;
                    case ResultCodes.InvalidParameter:
                        ShowErrorMessage(strings.InvalidParameterErrorTitle, strings.InvalidParameterErrorMessage);
                        return;
                    case ResultCodes.InvalidCredentials:
                    case ResultCodes.AccountDisabled:
                        NavigationService.GoToLogInEmailPage();
                        return;
                    case ResultCodes.AccountNotActivated:
                        if (!string.IsNullOrEmpty(email))
                        {
                            NavigationService.GoToActivationRequiredPage(email);
                            return;
                        }
                        break;
                    case ResultCodes.AccessDenied:
                        ShowErrorMessage(strings.AccessDeniedTitle, strings.AccessDeniedMessage);
                        return;
                }

                ShowGeneralErrorMessage();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
