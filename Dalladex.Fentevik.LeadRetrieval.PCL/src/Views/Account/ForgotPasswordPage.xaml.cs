/*
 * Shows the forgot-password form for the given email through a ForgotPasswordViewModel whose error
 * event goes to OnShowErrorMessage; an exception before the last step is logged and leaves the
 * page unbound.
 */
using System;
using System.CodeDom.Compiler;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel.Account;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account
{
    public partial class ForgotPasswordPage : BaseContentPage
    {
        public ForgotPasswordPage(string email)
        {
            try
            {
                InitializeComponent();
                var vm = new ForgotPasswordViewModel(email);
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
