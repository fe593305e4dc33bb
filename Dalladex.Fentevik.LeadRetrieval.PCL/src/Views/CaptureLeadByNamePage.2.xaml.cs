/*
 * Code-behind for a page that reloads registrations from its view model whenever it appears, and
 * hands tapped list items to the view model before clearing the list's selection.
 */
using Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CaptureLeadByNamePage : BaseContentPage
	{
		public CaptureLeadByNamePage()
		{
			InitializeComponent();
		}

		private async void CaptureLeadByNamePage_OnAppearing(object sender, EventArgs e)
		{
			// The cast throws if BindingContext is not a CaptureLeadByNameViewModel.
			await ((CaptureLeadByNameViewModel)BindingContext).GetRegistrations(true);
		}

		/// <summary>
		/// Setting SelectedItem to null removes the highlight from the row once the tap is handled.
		/// </summary>
		private void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			((CaptureLeadByNameViewModel)BindingContext).OnItemTapped(e.Item);
			((ListView)sender).SelectedItem = null;
		}
	}
}
