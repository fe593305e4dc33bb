/*
 * Shows the notice that an email address has no exhibitor access and offers one action: tapping
 * the try-different-email control pops the current page off the navigation stack, returning to the
 * page beneath it. Exceptions from setup or navigation are logged and not rethrown.
 */
using System;
using System.CodeDom.Compiler;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account
{
    public partial class EmailNotAllowedForExhibitorPage : BaseContentPage
    {
        /// <summary>
        /// The class name differs from the file name; the x:Class of
        /// EmailNotGivenAccessPage.xaml ties the two together.
        /// </summary>
        public EmailNotAllowedForExhibitorPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void TryDifferentEmail_OnTapped(object sender, EventArgs e)
        {
            try
            {
                NavigationService.PopNavigationStack();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
