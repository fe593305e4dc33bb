/*
 * Drives a grouped, searchable and paged speaker list. GetData takes the visible speakers from
 * SelectedEventHelper, sorted by name, into _unfilteredSpeakerList. LoadSpeakerListItems filters
 * that list by FilterText and the favorite flag, then fills GroupedSpeakerList in pages of 100
 * grouped by GroupLabel. Changing either filter restarts from the first page, and LoadMore adds
 * the next one. On iOS each page rebuilds the whole collection; on other platforms new items are
 * merged into the existing groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Speakers
{
	public class SpeakerListViewModel : BaseViewModel
	{
        #region Fields

        private string _filterText;
		private ObservableCollection<ListViewGroupingClass<string, EventSpeakerSummaryViewModel>> _groupedSpeakerList;
        private bool _isFavoriteFilterApplied;
		private bool _isListLoading;
		private ICommand _loadMore;
		/// <summary>
		/// Number of filtered items already shown; it is reset to 0 on reload and compared with the
		/// filtered count to stop paging.
		/// </summary>
		private int _numListItemsLoaded;
		private ICommand _refreshCommand;
		private bool _showSearchBar;
		/// <summary>
		/// Holds the same objects SpeakerList yielded, so favorite changes made on SpeakerList
		/// items show here too.
		/// </summary>
		private List<EventSpeakerSummaryViewModel> _unfilteredSpeakerList = new List<EventSpeakerSummaryViewModel>();

        #endregion

        #region Public Properties

		public SpeakerListViewModel()
		{
			try
			{
				// Without a loaded event the page goes back to the root and both commands stay
				// null.
				if (!SelectedEventHelper.Instance.IsLoaded())
				{
					NavigationService.GoToRootPage();
					return;
				}

				RefreshCommand = new Command(async () =>
				{
					try
					{
						// ReloadSpeakerList is called without awaiting, before GetData reads
						// SpeakerList.
						SelectedEventHelper.Instance.ReloadSpeakerList();
						await GetData();
					}
					catch (Exception ex)
					{
						ex.LogException();
					}
				});

				// Passing false keeps the loaded items and appends the next page.
				LoadMore = new Command(() => { LoadSpeakerListItems(false); });
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public ICommand RefreshCommand
		{
			get { return _refreshCommand; }
			set { SetProperty(ref _refreshCommand, value); }
		}

		public ICommand LoadMore
		{
			get { return _loadMore; }
			set { SetProperty(ref _loadMore, value); }
		}

		public ObservableCollection<ListViewGroupingClass<string, EventSpeakerSummaryViewModel>> GroupedSpeakerList
		{
			get { return _groupedSpeakerList; }
			set { SetProperty(ref _groupedSpeakerList, value); }
		}

		public bool IsUserRegisteredForEvent => SelectedEventHelper.Instance.IsUserRegisteredForEvent();

		public bool IsFavoriteFilterApplied
        {
            get { return _isFavoriteFilterApplied; }
            set
            {
                // Reloads from the first page only when SetProperty reports a change.
                if (SetProperty(ref _isFavoriteFilterApplied, value))
                    LoadSpeakerListItems(true);
            }
        }

		public bool ShowSearchBar
        {
            get { return _showSearchBar; }
            set
            {
                if (SetProperty(ref _showSearchBar, value))
                {
                    // Hiding the search bar clears the filter, and the FilterText setter then
                    // reloads the unfiltered list.
                    if (!_showSearchBar)
                        FilterText = null;
                }
            }
        }

		public string FilterText
        {
            get { return _filterText; }
            set
            {
                if (SetProperty(ref _filterText, value))
                    LoadSpeakerListItems(true);
            }
        }

        #endregion

		public async Task GetData()
		{
			// The whole load runs on the main thread; only the query is moved to a worker thread.
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				try
				{
					// A call made while a load is running returns at once and is not queued.
					if (IsBusy)
						return;

					IsBusy = true;

					await Task.Run(() =>
					{
						var eventSpeakerList = SelectedEventHelper.Instance.SpeakerList?.Where(e => e.IsVisible).OrderBy(e => e.Name);
						// Null here means the helper has no speaker list; that case is handled
						// just below.
						_unfilteredSpeakerList = eventSpeakerList == null ? null : new List<EventSpeakerSummaryViewModel>(eventSpeakerList);
					});

					if (_unfilteredSpeakerList == null)
					{
						_unfilteredSpeakerList = new List<EventSpeakerSummaryViewModel>();
						// Reports the helper's last fetch result code and continues with an empty
						// list.
						GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode);
					}

					foreach (var eventSpeaker in _unfilteredSpeakerList)
					{
						// Removing before adding leaves one subscription per speaker, even when
						// GetData runs again on the same objects.
						eventSpeaker.ShowErrorMessageEvent -= OnChildShowErrorMessage;
						eventSpeaker.ShowErrorMessageEvent += OnChildShowErrorMessage;
					}

					LoadSpeakerListItems(true);
					if (_unfilteredSpeakerList != null)
                    {
                        // If no speaker is a favorite, the favorite filter is cleared; the setter
                        // reloads only if it was on.
                        if (!_unfilteredSpeakerList.Any(m => m.IsFavorite))
                            IsFavoriteFilterApplied = false;
					}

					// IsLoaded is set only on the success path.
					IsLoaded = true;
				}
				catch (Exception ex)
				{
					ex.LogException();
					_unfilteredSpeakerList = new List<EventSpeakerSummaryViewModel>();
				}
				finally
				{
					IsBusy = false;
				}
			});
		}

        /// <summary>
        /// Requires a signed-in user who is registered for the event, checked in that order;
        /// otherwise it shows a message and changes nothing.
        /// </summary>
        public void ToggleSpeakerIsFavorite(int speakerId, bool isFavorite)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    ShowErrorMessage(strings.LogInRequired, strings.LogInRequiredForFeatureMessage);
                    return;
                }

                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ShowErrorMessage(strings.RegistrationRequiredTitle, $"{strings.RegistrationRequiredForAddToMyList}{Environment.NewLine}{Environment.NewLine}{strings.LogInAsDifferentUserMessage}");
                    return;
                }

                var selectedSpeaker = SelectedEventHelper.Instance.SpeakerList.FirstOrDefault(x => x.EventSpeakerId == speakerId);
                // An unknown speaker id is ignored.
                if (selectedSpeaker == null)
                    return;

                // The grouped list is not rebuilt here, so a change only shows through the item's
                // own change notification.
                selectedSpeaker.IsFavorite = isFavorite;

                // The API call is not awaited, so this method returns before it finishes and does
                // not check its outcome.
                Task.Run(() =>
                {
                    GuideApiClient.UpdateFavoriteSpeaker(speakerId, isFavorite);
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

		/// <summary>
		/// Appends the next page of up to 100 items and merges them into groups already shown.
		/// </summary>
		private void AddSpeakersToGroupedListForAndroidAndUwp(List<EventSpeakerSummaryViewModel> filteredSpeakerList)
		{
			try
			{
				if (filteredSpeakerList == null)
					return;

				// With 250 filtered items, successive calls load items 0–99, 100–199 and then
				// 200–249, leaving the count at 250.
				var speakersToLoad = filteredSpeakerList.Skip(_numListItemsLoaded).Take(100).ToList();
				_numListItemsLoaded += speakersToLoad.Count;
				var newGroupedList = speakersToLoad.OrderBy(speaker => speaker.Name)
					.GroupBy(speaker => speaker.GroupLabel)
					.Select(speakerGroup => new ListViewGroupingClass<string, EventSpeakerSummaryViewModel>(speakerGroup.Key, speakerGroup))
					.ToList();

				// The first load creates the collection; after a reload it is only cleared, so
				// groups are added to it.
				if (GroupedSpeakerList == null)
				{
					GroupedSpeakerList = new ObservableCollection<ListViewGroupingClass<string, EventSpeakerSummaryViewModel>>(newGroupedList);
					return;
				}

				foreach (var groupToLoad in newGroupedList)
				{
					// An existing group gets the new items appended, so a letter split across
					// pages stays one group.
					var currentGroup = GroupedSpeakerList.FirstOrDefault(eg => eg.Key == groupToLoad.Key);
					if (currentGroup == null)
						GroupedSpeakerList.Add(groupToLoad);
					else
						currentGroup.AddRange(groupToLoad);
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// Rebuilds the whole collection from the first _numListItemsLoaded + 100 items. For
		/// example, with 100 shown it takes 200 and sets the count to 200.
		/// </summary>
		private void RebuildGroupedSpeakerListForIos(List<EventSpeakerSummaryViewModel> filteredSpeakerList)
		{
			try
			{
				if (filteredSpeakerList == null)
					return;

				List<EventSpeakerSummaryViewModel> speakersToLoad = filteredSpeakerList.Take(_numListItemsLoaded + 100).ToList();
				_numListItemsLoaded = speakersToLoad.Count;

				List<ListViewGroupingClass<string, EventSpeakerSummaryViewModel>> newGroupedList = speakersToLoad.OrderBy(speaker => speaker.Name)
					.GroupBy(speaker => speaker.GroupLabel)
					.Select(speakerGroup => new ListViewGroupingClass<string, EventSpeakerSummaryViewModel>(speakerGroup.Key, speakerGroup))
					.ToList();

				GroupedSpeakerList = new ObservableCollection<ListViewGroupingClass<string, EventSpeakerSummaryViewModel>>(newGroupedList);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		private void LoadSpeakerListItems(bool reloadList)
		{
			try
			{
				// A call made while a load is in progress is dropped.
				if (_isListLoading)
					return;

				_isListLoading = true;

				if (reloadList)
				{
					_numListItemsLoaded = 0;
					GroupedSpeakerList?.Clear();
				}

				if (_unfilteredSpeakerList == null)
				{
					_unfilteredSpeakerList = new List<EventSpeakerSummaryViewModel>();
					GroupedSpeakerList = new ObservableCollection<ListViewGroupingClass<string, EventSpeakerSummaryViewModel>>();
					return;
				}

				// Case-insensitive substring match on Name, with a null name treated as empty; for
				// example, "AN" matches "Joanne". The favorite filter is applied after it.
				List<EventSpeakerSummaryViewModel> filteredSpeakerList = string.IsNullOrEmpty(FilterText) ? new List<EventSpeakerSummaryViewModel>(_unfilteredSpeakerList) : new List<EventSpeakerSummaryViewModel>(_unfilteredSpeakerList.Where(x => (x.Name ?? string.Empty).ToLower().Contains(FilterText.ToLower())));
				if (IsFavoriteFilterApplied)
				{
					filteredSpeakerList = filteredSpeakerList.Where(e => e.IsFavorite).ToList();
				}

				// Stops once every filtered item is shown. On a reload with no matches, the list
				// stays cleared.
				if (_numListItemsLoaded >= filteredSpeakerList.Count)
					return;

				if (Device.RuntimePlatform == Device.iOS)
					RebuildGroupedSpeakerListForIos(filteredSpeakerList);
				else
					AddSpeakersToGroupedListForAndroidAndUwp(filteredSpeakerList);
			}
			catch (Exception ex)
			{
				ex.LogException();
				// After an error the list is shown empty.
				GroupedSpeakerList = new ObservableCollection<ListViewGroupingClass<string, EventSpeakerSummaryViewModel>>();
			}
			finally
			{
				// Cleared in finally so an early return or exception does not block later loads.
				_isListLoading = false;
			}
		}

		private void OnChildShowErrorMessage(object sender, AlertEventArgs e)
		{
			try
			{
				// Forwards a speaker's alert to this page's error display; null arguments are
				// ignored.
				if (e == null)
					return;

				ShowErrorMessage(e.Title, e.Message);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
	}
}
