/*
 * Lists events from an EventListViewModel, which starts loading its data in the constructor before
 * it becomes the binding context. A tap on a row holding an EventListItem is handed to the view
 * model's GoToSelectedItem, and other items are ignored.
 */
using System;
using System.CodeDom.Compiler;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.Models;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
    public partial class EventListPage : BaseContentPage
    {
        private readonly EventListViewModel _viewModel;

        public EventListPage()
        {
            try
            {
                InitializeComponent();

                _viewModel = new EventListViewModel();
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.GetData();

                BindingContext = _viewModel;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // A null item or an item of any other type ends the handler here; the finally
                // block still clears the selection.
                if (!(e.Item is EventListItem eventListViewItem))
                {
                    return;
                }

                _viewModel.GoToSelectedItem(eventListViewItem);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
            finally
            {
                // very important to prevent repeat tap
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
