using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Exhibitors
{
	/// <summary>
	/// One row in the exhibitor list, built from an API summary model.
	/// </summary>
	public class EventExhibitorSummaryViewModel : BaseViewModel
	{
        #region Fields

        private bool _isFavorite;
        private int _rating;

        #endregion

        #region Public Properties

        public int ExhibitorId { get; set; }

		public string ExhibitorName { get; set; }

		public string Description { get; set; }

		public string LogoUri { get; set; }

		public string BoothNumber { get; set; }

		public string GroupLabel { get; set; }

		public bool IsVisible { get; set; }

		public int Rating
        {
            get { return _rating; }
            set { _rating = value; RaisePropertyChange(nameof(Rating)); }
        }

		public bool IsFavorite
        {
            get { return _isFavorite; }
            set { _isFavorite = value; RaisePropertyChange(nameof(IsFavorite)); }
        }

		public Command ItemTappedCommand { get; }

        #endregion

        public EventExhibitorSummaryViewModel()
		{ }

		/// <summary>
		/// A null model leaves every property at its default and ItemTappedCommand null.
		/// </summary>
		public EventExhibitorSummaryViewModel(EventExhibitorSummaryModel apiEventExhibitor)
		{
			try
			{
				if (apiEventExhibitor == null)
					return;

				ExhibitorId = apiEventExhibitor.ExhibitorId;
				ExhibitorName = apiEventExhibitor.ExhibitorName;
				Description = apiEventExhibitor.Description;
				LogoUri = apiEventExhibitor.LogoUri;
				BoothNumber = apiEventExhibitor.BoothNumber;
				IsVisible = apiEventExhibitor.IsVisible;
				IsFavorite = apiEventExhibitor.IsFavorite;
				Rating = apiEventExhibitor.Rating;

				// The upper-cased first character of the name is the grouping key, as for
				// speakers.
				GroupLabel = string.IsNullOrEmpty(ExhibitorName) ? string.Empty : ExhibitorName[0].ToString().ToUpper();

				ItemTappedCommand = new Command(() => { NavigationService.GoToEventExhibitorDetailPage(ExhibitorId); });
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
	}
}
