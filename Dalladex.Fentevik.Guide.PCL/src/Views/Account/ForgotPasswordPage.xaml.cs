/*
 * Creates the forgot-password view model for the given email, forwards its error-message event to
 * the page's inherited handler, and binds the page to it.
 */
using Dalladex.Fentevik.Guide.PCL.ViewModel.Account;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : BaseContentPage
    {
        public ForgotPasswordPage(string email)
        {
            InitializeComponent();
            var viewModel = new ForgotPasswordViewModel(email);
            viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = viewModel;
        }
    }
}
