/*
 * Holds one speaker row for the grouped speaker list. It copies fields from an API summary model,
 * derives a one-letter group key from the name and builds a tap command that opens that speaker's
 * detail page.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Speakers
{
	public class EventSpeakerSummaryViewModel : BaseViewModel
	{
        #region Fields

        /// <summary>
        /// Backing field for IsFavorite, whose setter raises a change notification so a bound
        /// favorite toggle refreshes.
        /// </summary>
        private bool _isFavorite;

        #endregion

        #region Public Properties

        public int EventSpeakerId { get; set; }

		public string Name { get; set; }

		public string Title { get; set; }
		
        public string Organization { get; set; }

		public string PhotoUri { get; set; }

		public string GroupLabel { get; set; }

		public double Rating { get; set; }

		public bool IsVisible { get; set; }

		public bool IsFavorite
        {
            get { return _isFavorite; }
            set { _isFavorite = value; RaisePropertyChange(nameof(IsFavorite)); }
        }

		public Command ItemTappedCommand { get; }

        #endregion

        /// <summary>
        /// Leaves every property at its default and ItemTappedCommand null.
        /// </summary>
        public EventSpeakerSummaryViewModel()
		{ }

		public EventSpeakerSummaryViewModel(EventSpeakerSummaryModel apiEventSpeaker)
		{
			try
			{
				// A null model leaves the row empty, with no tap command.
				if (apiEventSpeaker == null)
					return;

				EventSpeakerId = apiEventSpeaker.EventSpeakerId;
				Name = apiEventSpeaker.Name;
				Title = apiEventSpeaker.Title;
				Organization = apiEventSpeaker.Organization;
				Rating = apiEventSpeaker.Rating;
				PhotoUri = apiEventSpeaker.PhotoUri;
				IsFavorite = apiEventSpeaker.IsFavorite;
				IsVisible = apiEventSpeaker.IsVisible;

				// GroupLabel is the first character of Name upper-cased by the current culture,
				// e.g. "maria" gives "M"; a null or empty name gives "".
				if (string.IsNullOrEmpty(Name) || Name.Length == 0)
					GroupLabel = string.Empty;
				else
					GroupLabel = Name[0].ToString().ToUpper();

				// The lambda reads EventSpeakerId when tapped, not when built.
				ItemTappedCommand = new Command(() => { NavigationService.GoToEventSpeakerDetailPage(EventSpeakerId); });
			}
			catch (Exception ex)
			{
				// After a failure the row keeps whatever fields were copied before it.
				ex.LogException();
			}
		}
	}
}
