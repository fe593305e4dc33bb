using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sponsors
{
	/// <summary>
	/// One row in the sponsor list, built from an API summary model.
	/// </summary>
	public class EventSponsorSummaryViewModel : BaseViewModel
	{
        public int SponsorId { get; set; }

		public string Name { get; set; }

		public string LogoUri { get; set; }

		public string ShortDescription { get; set; }

		public Command ItemTappedCommand { get; }

        public EventSponsorSummaryViewModel()
		{ }

		/// <summary>
		/// A null model leaves every property at its default and ItemTappedCommand null.
		/// </summary>
		public EventSponsorSummaryViewModel(EventSponsorSummaryModel apiEventSponsor)
		{
			try
			{
				if (apiEventSponsor == null)
					return;

				SponsorId = apiEventSponsor.SponsorId;
				Name = apiEventSponsor.Name;
				LogoUri = apiEventSponsor.LogoUri;
				ShortDescription = apiEventSponsor.ShortDescription;

				ItemTappedCommand = new Command(() => { NavigationService.GoToEventSponsorDetailPage(SponsorId); });
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
	}
}
