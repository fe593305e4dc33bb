/*
 * Holds one answer option's share of a poll's responses for display: its caption, its response
 * count and its percentage, plus device-dependent font sizes and text color. The constructor and
 * Update both derive the percentage through CalculatePercentageSelected, and the
 * PercentageSelected setter also notifies PercentageSelectedCaption because that text is computed
 * from it.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
	public class PollResponsesOptionViewModel : BaseViewModel
	{
		/// <summary>
		/// Phones get the smaller sizes; every other idiom gets 22.
		/// </summary>
		public int SubTitleFontSize => Device.Idiom == TargetIdiom.Phone ? 18 : 22;
		public int AccentFontSize => Device.Idiom == TargetIdiom.Phone ? 16 : 22;

		//  Need to do this in c# because iPad does 
		//  not support changing color on tapped event
		public Color FontColor => Device.Idiom == TargetIdiom.Phone ?
									(Color)Application.Current.Resources["TextColor"] : 
									(Color)Application.Current.Resources["HiResTextColor"];

		private string _caption;
		public string Caption
		{
			get => _caption;
			set
			{
				_caption = value;
				RaisePropertyChange(nameof(Caption));
			}
		}

		private int _responseCountForOption;
		public int ResponseCountForOption
		{
			get => _responseCountForOption;
			set
			{
				_responseCountForOption = value;
				RaisePropertyChange(nameof(ResponseCountForOption));
			}
		}

		private double _percentageSelected;
		public double PercentageSelected
		{
			get => _percentageSelected;
			set
			{
				_percentageSelected = value;
				RaisePropertyChange(nameof(PercentageSelected));
				RaisePropertyChange(nameof(PercentageSelectedCaption));
			}
		}

		/// <summary>
		/// Below 1 percent no caption is shown; F0 rounds to whole numbers, so 1 response of 3
		/// (33.33) reads "33%".
		/// </summary>
		public string PercentageSelectedCaption => PercentageSelected >= 1 ? $"{PercentageSelected:F0}%" : null;

		public PollResponsesOptionViewModel() { }

		public PollResponsesOptionViewModel(string caption, int responseCountForOption, int totalPollResponses)
		{
			try
			{
				Caption = caption;
				ResponseCountForOption = responseCountForOption;
				PercentageSelected = CalculatePercentageSelected(responseCountForOption, totalPollResponses);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// Keeps the caption and recomputes count and percentage when new totals arrive.
		/// </summary>
		public void Update(int responseCountForOption, int totalPollResponses)
		{
			try
			{
				ResponseCountForOption = responseCountForOption;
				PercentageSelected = CalculatePercentageSelected(responseCountForOption, totalPollResponses);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		private static double CalculatePercentageSelected(int responseCountForOption, int totalPollResponses)
		{
			try
			{
				// The multiplication is integer and the division is double: 1 response of 3 gives
				// 100 / 3.0 = 33.33. A total of zero returns 0, which leaves the caption null.
				return totalPollResponses != 0 ? responseCountForOption * 100 / (double)totalPollResponses : 0;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return 0;
			}
		}
	}
}
