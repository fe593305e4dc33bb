/*
 * Shows a popup page whose XAML load failure is logged rather than thrown, so construction still
 * returns a page.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.WelcomePage
{
    public partial class WelcomeImagePage : PopupPage
    {
        public WelcomeImagePage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex) { ex.LogException(); }
        }
        protected override bool OnBackButtonPressed() => false;
        /// <summary>
        /// Returning false keeps the popup open when the area around it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked() => false;
    }
}
