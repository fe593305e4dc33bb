/*
 * Builds the activation-required view model from the given email, routes its error-message event
 * to the page's inherited handler, and makes it the binding source.
 */
using Dalladex.Fentevik.Guide.PCL.ViewModel.Account;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivationRequiredPage : BaseContentPage
    {
        public ActivationRequiredPage(string email)
        {
            InitializeComponent();
            var viewModel = new ActivationRequiredViewModel(email);
            viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = viewModel;
        }

    }
}
