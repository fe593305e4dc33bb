/*
 * A base page that turns on Material visual styling when it is built, and offers an alert handler
 * that subclasses can attach to error events. Both log failures instead of throwing.
 */
using System;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    public class BaseContentPage : ContentPage
    {
        protected BaseContentPage()
        {
            try
            {
                Visual = VisualMarker.Material;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        protected void OnShowErrorMessage(object sender, AlertEventArgs e)
        {
            // DisplayAlert must run on the UI thread. Marshalling the call here lets the handler
            // be raised from any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    DisplayAlert(e.Title, e.Message, LocalizedResources.strings.Ok);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            });
        }
    }
}
