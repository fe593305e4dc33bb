using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Interfaces;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Shared
{
    /// <summary>
    /// Base of the app's view models: property change notification, the busy and loaded flags,
    /// and alerts that the page shows through ShowErrorMessageEvent.
    /// </summary>
    public class BaseViewModel : IViewModel
    {
        private bool _isBusy;
        private bool _isLoaded;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised for every alert; the page subscribes its OnShowErrorMessage, which shows it on the
        /// main thread.
        /// </summary>
        public event EventHandler<AlertEventArgs> ShowErrorMessageEvent;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Set once the first data load has finished, so a page reloads only what it has not got.
        /// </summary>
        public bool IsLoaded
        {
            get => _isLoaded;
            set => SetProperty(ref _isLoaded, value);
        }

        public void RaisePropertyChange([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and notifies; returns false, without notifying, when it is unchanged.
        /// </summary>
        public bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChange(propertyName);
            return true;
        }

        public void ShowErrorMessage(string title, string message)
        {
            try
            {
                ShowErrorMessageEvent?.Invoke(this, new AlertEventArgs {Title = title, Message = message});
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Shows the message that fits a failed result code; null and any code without a case of
        /// its own get the general error message.
        /// </summary>
        public void GeneralErrorApiResultHandle(ResultCodes? resultCode, string email = "")
        {
            try
            {
                switch (resultCode)
                {
                    case ResultCodes.ConnectionError:
                        ShowErrorMessage(strings.ConnectionErrorTitle, strings.ConnectionErrorMessage);
                        return;
                    case ResultCodes.InvalidParameter:
                        ShowErrorMessage(strings.InvalidParameterErrorTitle, strings.InvalidParameterErrorMessage);
                        return;
                    // As on BaseContentPage: invalid credentials and denied access sign the user out;
                    // an account not activated goes to the activation page when there is an email.
                    case ResultCodes.InvalidCredentials:
                    case ResultCodes.AccessDenied:
                        NavigationService.LogOutAndGoToLogInEmailPage();
                        return;
                    case ResultCodes.AccountNotActivated:
                        if (!string.IsNullOrEmpty(email))
                        {
                            NavigationService.GoToActivationRequiredPage(email);
                        }
                        return;
                    case ResultCodes.DatabaseError:
                        ShowErrorMessage(strings.DataFetchErrorTitle, strings.DataFetchErrorMessage);
                        return;
                }

                ShowErrorMessage(strings.GeneralErrorTitle, strings.GeneralErrorMessage);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
