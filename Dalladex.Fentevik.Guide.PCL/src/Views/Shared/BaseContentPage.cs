/*
 * Base page for the app's content pages. It switches them to Material visuals and gives them one
 * way to show alerts and one mapping from API result codes to alerts or navigation.
 * ShowErrorMessage and view-model error events both end in OnShowErrorMessage, which posts the
 * alert to the main thread. Each method logs exceptions instead of throwing them.
 */
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Shared
{
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            try
            {
                Visual = VisualMarker.Material;
            }
            catch (System.Exception e)
            {
                e.LogException();
            }
        }

        protected void OnShowErrorMessage(object sender, AlertEventArgs e)
        {
            // Posting to the main thread lets this handler be raised from background work; the
            // alert isn't awaited, so the method returns before the user dismisses it.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    DisplayAlert(e.Title, e.Message, LocalizedResources.strings.Ok);
                }
                catch (System.Exception ex)
                {
                    ex.LogException();
                }
            });
        }

        /// <summary>
        /// Maps a result code to a response; a null code, or a code with no case below, falls
        /// through to the general error alert. Each case returns, so at most one response happens.
        /// </summary>
        protected void GeneralErrorApiResultHandle(ResultCodes? dataFetchResult, string email = "")
        {
            try
            {
                if (dataFetchResult != null)
                {
                    switch (dataFetchResult)
                    {
                        case ResultCodes.ConnectionError:
                            ShowErrorMessage(LocalizedResources.strings.ConnectionErrorTitle,
                                LocalizedResources.strings.ConnectionErrorMessage);
                            return;
                        case ResultCodes.InvalidParameter:
                            ShowErrorMessage(LocalizedResources.strings.InvalidParameterErrorTitle,
                                LocalizedResources.strings.InvalidParameterErrorMessage);
                            return;
                        // Invalid credentials and denied access both sign the user out instead of showing
                        // a message.
                        case ResultCodes.InvalidCredentials:
                            NavigationService.LogOutAndGoToLogInEmailPage();
                            return;
                        case ResultCodes.AccountNotActivated:
                            // Without an email there is nothing to pass to the activation page, so
                            // the method returns with no alert or navigation; email defaults to
                            // empty, so callers that omit it get this silent return.
                            if (string.IsNullOrEmpty(email))
                            {
                                return;
                            }

                            NavigationService.GoToActivationRequiredPage(email);
                            return;
                        case ResultCodes.AccessDenied:
                            NavigationService.LogOutAndGoToLogInEmailPage();
                            return;
                        case ResultCodes.DatabaseError:
                            ShowErrorMessage(LocalizedResources.strings.DataFetchErrorTitle,
                                LocalizedResources.strings.DataFetchErrorMessage);
                            return;
                    }
                }

                ShowErrorMessage(LocalizedResources.strings.GeneralErrorTitle, LocalizedResources.strings.GeneralErrorMessage);
            }
            catch (System.Exception e)
            {
                e.LogException();
            }
        }

        protected void ShowErrorMessage(string title, string message)
        {
            try
            {
                // Passes this page as the sender so direct calls take the same main-thread path as
                // view-model events.
                OnShowErrorMessage(this, new AlertEventArgs {Title = title, Message = message});
            }
            catch (System.Exception e)
            {
                e.LogException();
            }
        }
    }
}
