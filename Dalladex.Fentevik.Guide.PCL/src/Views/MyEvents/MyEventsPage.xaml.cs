/*
 * Shows the user's events. The page creates its view model, routes the view model's error event to
 * the shared alert handler, reloads data each time it appears, and hands a tapped row to the view
 * model for navigation. Each step logs its exceptions instead of throwing them.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.MyEvents
{
    public partial class MyEventsPage : BaseContentPage
    {
        private readonly MyEventsViewModel _viewModel;

        public MyEventsPage()
        {
            try
            {
                InitializeComponent();
                _viewModel = new MyEventsViewModel();
                // Errors raised by the view model show up as alerts through the base page, which
                // posts them to the main thread.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
            }
            catch (System.Exception e)
            {
                e.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Runs on every appearance, so the list also refreshes when the user comes back
                // from another page.
                _viewModel.GetData();
            }
            catch (System.Exception e)
            {
                e.LogException();
            }
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (!(e.Item is MyEventListItemViewModel item))
                {
                    return;
                }

                await _viewModel.GoToSelectedItem(item);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                ((ListView) sender).SelectedItem = null;
            }
        }
    }
}
