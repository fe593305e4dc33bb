/*
 * Sets up the export-leads page by loading its XAML layout, wiring the view model's error event to
 * this page, and binding the page to that view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalladex.Fentevik.LeadRetrieval.PCL.Models;
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel;
using Dalladex.Fentevik.LeadRetrieval.PCL.Controls;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
	public partial class ExportLeadsPage : BaseContentPage
	{
		public ExportLeadsPage()
		{
			// Builds the XAML-defined controls, which must exist before the binding context is
			// set.
			InitializeComponent();
			var viewModel = new ExportLeadsViewModel();
			viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
			BindingContext = viewModel;
		}
	}
}
