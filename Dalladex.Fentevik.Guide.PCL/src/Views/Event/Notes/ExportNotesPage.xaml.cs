/*
 * Builds the notes export page by loading its XAML layout and binding it to a new
 * ExportNotesViewModel.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Resources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Notes
{
    public partial class ExportNotesPage : PCL.Views.Shared.BaseContentPage
    {
        public ExportNotesPage()
        {
            InitializeComponent();

            var viewModel = new ExportNotesViewModel();
            // The view model's error events are shown through the page's error handler.
            viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = viewModel;
        }
    }
}
