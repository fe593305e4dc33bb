/*
 * Displays a PDF document in a web view once the view model has a local copy. The constructor sets
 * up the view model and the toolbar. OnAppearing loads the document and, on success, adds a
 * CustomPdfWebView to the first row of MainGrid; a failure or an exception shows ErrorGrid
 * instead.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Controls;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Shared
{
    public partial class ViewPdfPage : BaseContentPage
    {
        private readonly ViewDocumentViewModel _viewModel;
        private CustomPdfWebView _pdfWebView;
        
        public ViewPdfPage(DocumentModel documentModel)
        {
            try
            {
                InitializeComponent();
                _viewModel = new ViewDocumentViewModel(documentModel);
                BindingContext = _viewModel;
                // The profile button is added only for users registered for the selected event;
                // the home button is added for everyone.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                        Command = new Command(() => { NavigationService.GoToProfile(); }),
                        IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }

                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(() => { NavigationService.GoToEventDashboardPage(); }),
                    IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Runs on every appearance, but loads the document and adds the web view to the grid only
        /// until a viewer has been shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                // A null view model means the constructor failed; a stored viewer means the
                // document is already on screen.
                if (_viewModel == null || _pdfWebView != null)
                {
                    return;
                }

                if (!await _viewModel.LoadDocument())
                {
                    ErrorGrid.IsVisible = true;
                    return;
                }

                ErrorGrid.IsVisible = false;
                // The view reads the local URI that LoadDocument produced, so it must be created
                // after that call succeeds.
                var pdfWebView = new CustomPdfWebView{ Uri = _viewModel.DocumentLocalUri};
                Grid.SetRow(pdfWebView ,0);
                MainGrid.Children.Add(pdfWebView);
                // Stored only after a successful load, so after a failure the next appearance
                // tries again.
                _pdfWebView = pdfWebView;
            }
            catch (Exception e)
            {
                e.LogException();
                ErrorGrid.IsVisible = true;
            }
        }
    }
}
