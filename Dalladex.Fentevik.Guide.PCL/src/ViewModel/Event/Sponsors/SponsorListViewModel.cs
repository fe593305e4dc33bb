/*
 * Shows the event's sponsors sorted by name, with a live name search. GetData reads the helper's
 * cached sponsor list into _unfilteredSponsorList, and LoadSponsorList rebuilds SponsorList from
 * it whenever the data or FilterText changes. Each change of FilterText refilters at once, with no
 * delay. If a load is already running, GetData returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sponsors
{
	/// <summary>
	/// Sponsor list with a name search; rows open the sponsor through their own item command.
	/// </summary>
	public class SponsorListViewModel : BaseViewModel
	{
        #region Fields

        /// <summary>
        /// Changing it rebuilds the visible list through the setter.
        /// </summary>
        private string _filterText;
		private ObservableCollection<EventSponsorSummaryViewModel> _sponsorList = new ObservableCollection<EventSponsorSummaryViewModel>();
		private ICommand _refreshCommand;
		private bool _showSearchBar;
		/// <summary>
		/// The full list sorted by name; SponsorList is built from this.
		/// </summary>
		private List<EventSponsorSummaryViewModel> _unfilteredSponsorList = new List<EventSponsorSummaryViewModel>();

        #endregion

        #region Public Properties

		/// <summary>
		/// Without a loaded event the refresh command is never created.
		/// </summary>
		public SponsorListViewModel()
		{
			try
			{
				// Without a loaded event, the page goes back to the root.
				if (!SelectedEventHelper.Instance.IsLoaded())
				{
					NavigationService.GoToRootPage();
					return;
				}

				RefreshCommand = new Command(async () =>
				{
					try
					{
						// Asks the helper to reload its sponsor list before GetData reads it.
						SelectedEventHelper.Instance.ReloadSponsorList();
						await GetData();
					}
					catch (Exception ex)
					{
						ex.LogException();
					}
				});
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// Assigned only in the constructor here, though the setter still raises a change
		/// notification.
		/// </summary>
		public ICommand RefreshCommand
		{
			get { return _refreshCommand; }
			set { SetProperty(ref _refreshCommand, value); }
		}

		public ObservableCollection<EventSponsorSummaryViewModel> SponsorList
		{
			get { return _sponsorList; }
			set { SetProperty(ref _sponsorList, value); }
		}

		public bool ShowSearchBar
        {
            get { return _showSearchBar; }
            set
            {
                // Hiding the search bar clears the filter, which shows the whole list again.
                if (SetProperty(ref _showSearchBar, value) && !_showSearchBar)
                    FilterText = null;
            }
        }

		public string FilterText
        {
            get { return _filterText; }
            set
            {
                // Refilters only on a real change, so setting the same text again does nothing.
                if (SetProperty(ref _filterText, value))
                    LoadSponsorList();
            }
        }

        #endregion

		public async Task GetData()
		{
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				try
				{
					// A call made while a load runs is dropped rather than queued.
					if (IsBusy)
						return;

					IsBusy = true;

					List<EventSponsorSummaryViewModel> sponsorList = null;
					// The helper's SponsorList is read on a worker thread and stored in the local.
					await Task.Run(() => sponsorList = SelectedEventHelper.Instance.SponsorList);

					// A null list is reported using the helper's last fetch result and then shown
					// as empty.
					if (sponsorList == null)
					{
						_unfilteredSponsorList = new List<EventSponsorSummaryViewModel>();
						GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode);
					}
					else
					{
						// Ordered with the default string comparer, so names sort by the current
						// culture and null names come first.
						_unfilteredSponsorList = sponsorList.OrderBy(s => s.Name).ToList();
					}

					LoadSponsorList();
					IsLoaded = true;
				}
				catch (Exception ex)
				{
					ex.LogException();
					// On failure the master list becomes empty; SponsorList is not rebuilt here.
					_unfilteredSponsorList = new List<EventSponsorSummaryViewModel>();
				}
				finally
				{
					IsBusy = false;
				}
			});
		}

		private void LoadSponsorList()
		{
			try
			{
				// Search is a case-insensitive substring match on the name.
				var filteredSponsorList = string.IsNullOrEmpty(FilterText)
					? _unfilteredSponsorList
					: _unfilteredSponsorList.Where(x => x.Name != null && x.Name.ToLower().Contains(FilterText.ToLower()));

				// A fresh collection replaces the old one, so the binding sees one property change
				// rather than item changes.
				SponsorList = new ObservableCollection<EventSponsorSummaryViewModel>(filteredSponsorList);
			}
			catch (Exception ex)
			{
				ex.LogException();
				SponsorList = new ObservableCollection<EventSponsorSummaryViewModel>();
			}
		}
	}
}
