/*
 * Builds the page telling the user that activation is still needed: an ActivationRequiredViewModel
 * for the given email becomes the binding context, and its error event is routed to the base
 * page's OnShowErrorMessage.
 */
using System;
using System.CodeDom.Compiler;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Account;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account
{
    public partial class ActivationRequiredPage : BaseContentPage
    {
        public ActivationRequiredPage(string email)
        {
            try
            {
                InitializeComponent();
                var vm = new ActivationRequiredViewModel(email);
                vm.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = vm;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
