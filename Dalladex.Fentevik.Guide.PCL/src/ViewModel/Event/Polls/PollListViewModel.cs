/*
 * Loads the signed-in user's polls for one session or for the whole event, splits them into
 * unanswered and answered lists, and pages the chosen list into SelectedPollList in blocks of 100.
 * GetData resets all three collections and the loaded counter, checks sign-in and registration,
 * fetches on a background task, sorts newest posted first, then hands off to LoadPollListItems.
 * The two Show commands switch the status, replace the visible list, reset the counter and load
 * the first block, while LoadMore appends the next block. _numListItemsLoaded is the shared offset
 * into the source list, and every load ends in UpdateDisplayMessage choosing the empty-state text.
 */
using System;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
	public class PollListViewModel : BaseViewModel
	{
		/// <summary>
		/// Chooses which source list, OpenPolls or SubmittedPolls, LoadPollListItems pages from;
		/// the constructor starts it at Open.
		/// </summary>
		private PollStatus _selectedPollStatus;

		private ObservableCollection<PollSummaryViewModel> _openPolls =
			new ObservableCollection<PollSummaryViewModel>();
		private ObservableCollection<PollSummaryViewModel> _submittedPolls =
			new ObservableCollection<PollSummaryViewModel>();
		private ObservableCollection<PollSummaryViewModel> _selectedPollList =
			new ObservableCollection<PollSummaryViewModel>();

		private string _displayMessage;

		/// <summary>
		/// Offset for the next Skip in LoadPollListItems; it must go back to 0 whenever
		/// SelectedPollList is replaced, or the first block of the new list would be skipped.
		/// </summary>
		private int _numListItemsLoaded;

		/// <summary>
		/// Zero or less selects the whole-event poll fetch in GetData instead of a single session.
		/// </summary>
		private int SelectedSessionId { get; }

		private string _selectedSessionTitle;
		public string SelectedSessionTitle
		{
			get => _selectedSessionTitle;
			set => SetProperty(ref _selectedSessionTitle, value);
		}

		public ObservableCollection<PollSummaryViewModel> OpenPolls
		{
			get => _openPolls;
			private set => SetProperty(ref _openPolls, value);
		}

		public ObservableCollection<PollSummaryViewModel> SubmittedPolls
		{
			get => _submittedPolls;
			private set => SetProperty(ref _submittedPolls, value);
		}

		public ObservableCollection<PollSummaryViewModel> SelectedPollList
		{
			get => _selectedPollList;
			set => SetProperty(ref _selectedPollList, value);
		}

		public PollStatus SelectedPollStatus
		{
			get => _selectedPollStatus;
			set => SetProperty(ref _selectedPollStatus, value);
		}

		public string DisplayMessage
		{
			get => _displayMessage;
			set => SetProperty(ref _displayMessage, value);
		}

		private Command _loadMore;
		public Command LoadMore
		{
			get => _loadMore;
			set => SetProperty(ref _loadMore, value);
		}

		private Command _refreshCommand;
		public Command RefreshCommand
		{
			get => _refreshCommand;
			set => SetProperty(ref _refreshCommand, value);
		}

		private Command _showOpenPollsCommand;
		public Command ShowOpenPollsCommand
		{
			get => _showOpenPollsCommand;
			set => SetProperty(ref _showOpenPollsCommand, value);
		}

		private Command _showSubmittedPollsCommand;
		public Command ShowSubmittedPollsCommand
		{
			get => _showSubmittedPollsCommand;
			set => SetProperty(ref _showSubmittedPollsCommand, value);
		}

		/// <summary>
		/// Leaves every command null and loads nothing.
		/// </summary>
		public PollListViewModel() { }

		/// <summary>
		/// Does not fetch data itself; RefreshCommand (GetData) must run for the lists to fill. An
		/// early return on the guards leaves all commands unset.
		/// </summary>
		public PollListViewModel(int selectedSessionId, string selectedSessionTitle)
		{
			if (!SettingsHelper.Instance.IsUserSignedIn())
			{
				NavigationService.LogOutAndGoToLogInEmailPage();
				return;
			}
			if (!SelectedEventHelper.Instance.IsLoaded())
			{
				NavigationService.GoToRootPage();
				return;
			}

			SelectedSessionId = selectedSessionId;
			SelectedSessionTitle = selectedSessionTitle;
			SelectedPollStatus = PollStatus.Open;

			RefreshCommand = new Command(GetData);
			ShowOpenPollsCommand = new Command(() =>
			{
				// Tapping the tab that is already shown does nothing, so the loaded items stay in
				// place.
				if (SelectedPollStatus == PollStatus.Open) return;
				SelectedPollStatus = PollStatus.Open;
				SelectedPollList = new ObservableCollection<PollSummaryViewModel>();
				_numListItemsLoaded = 0;
				LoadPollListItems();
			});
			ShowSubmittedPollsCommand = new Command(() =>
			{
				if (SelectedPollStatus == PollStatus.Submitted) return;
				SelectedPollStatus = PollStatus.Submitted;
				SelectedPollList = new ObservableCollection<PollSummaryViewModel>();
				_numListItemsLoaded = 0;
				LoadPollListItems();
			});
			LoadMore = new Command(LoadPollListItems);
		}

		public void GetData()
		{
			// Collection swaps happen on the main thread because the lists are bound; only the API
			// call is moved to a background task below.
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					IsBusy = true;
					DisplayMessage = null;
					// Resetting before the sign-in and registration checks means a refused user
					// sees empty lists with a message, not the polls of an earlier load.
					_numListItemsLoaded = 0;
					OpenPolls = new ObservableCollection<PollSummaryViewModel>();
					SubmittedPolls = new ObservableCollection<PollSummaryViewModel>();
					SelectedPollList = new ObservableCollection<PollSummaryViewModel>();

					if (!SettingsHelper.Instance.IsUserSignedIn())
					{
						DisplayMessage = LocalizedResources.strings.LogInRequiredToAccessPollsMessage;
						return;
					}
					if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
					{
						DisplayMessage = LocalizedResources.strings.RegistrationRequiredToAccessPollsMessage;
						return;
					}

					List<PollSummaryModel> pollApiModels = null;
					ResultCodes? dataFetchResultCode = null;
					await Task.Run(() =>
					{
						var apiResult = SelectedSessionId > 0 ? GuideApiClient.GetUserPollListForSession(SelectedSessionId) : GuideApiClient.GetUserPollListForEntireEvent();
						// A null result is treated the same as a general error.
						if (apiResult == null || apiResult.ResultCode == ResultCodes.GeneralError)
						{
							dataFetchResultCode = ResultCodes.GeneralError;
							return;
						}
						dataFetchResultCode = apiResult.ResultCode;
						if (dataFetchResultCode != ResultCodes.Success) return;

						//  If no data to fetch, nothing to do
						if (apiResult.Data == null) return;

						pollApiModels = apiResult.Data;
					});

					// After the error handler runs, flow still reaches LoadPollListItems so the
					// empty-state message is refreshed.
					if (dataFetchResultCode != ResultCodes.Success)
					{
						GeneralErrorApiResultHandle((ResultCodes?)dataFetchResultCode);
					}

					if (pollApiModels != null && pollApiModels.Count > 0)
					{
						// Newest posted first; with nullable dates LINQ's default comparer ranks
						// null lowest, so polls without a posted date sort to the end.
						var pollViewModels = new ObservableCollection<PollSummaryViewModel>(pollApiModels.ConvertApiPollListToViewModels().OrderByDescending(x => x.PostedOn));
						// HasResponded is a plain bool, so each poll lands in exactly one of the
						// two lists.
						OpenPolls = new ObservableCollection<PollSummaryViewModel>(pollViewModels.Where(x => x.HasResponded == false));
						SubmittedPolls = new ObservableCollection<PollSummaryViewModel>(pollViewModels.Where(x => x.HasResponded == true));
					}

					LoadPollListItems();
				}
				catch (Exception ex)
				{
					ex.LogException();
				}
				finally
				{
					IsBusy = false;
				}
			});
		}

		/// <summary>
		/// A null item is ignored rather than navigated.
		/// </summary>
		public static void GoToSelectedItem(PollSummaryViewModel item)
		{
			try
			{
				if (item == null) return;

				NavigationService.GoToPollDetailPage(item.EventId, item.PollId);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		private void LoadPollListItems()
		{
			try
			{
				var allItems = SelectedPollStatus == PollStatus.Submitted ? SubmittedPolls : OpenPolls;
				// Once the offset reaches the source count there is nothing left, which also
				// covers an empty source list.
				if (_numListItemsLoaded >= allItems.Count) return;

				// With 250 open polls: first call takes items 0–99, second 100–199, third
				// 150–249's last 50, and a fourth returns at the check above because 250 >= 250.
				var newItems = allItems.Skip(_numListItemsLoaded).Take(100).ToList();
				SelectedPollList.AddRange(newItems);
				// Explicit notification after the bulk add so bindings on SelectedPollList
				// refresh.
				RaisePropertyChange(nameof(SelectedPollList));
				// The offset comes from the visible count, which matches the source offset as long
				// as only this method adds to SelectedPollList.
				_numListItemsLoaded = SelectedPollList.Count;
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
			finally
			{
				// In finally so the message is updated on the early return and after an exception
				// too.
				UpdateDisplayMessage();
			}
		}

		private void UpdateDisplayMessage()
		{
			try
			{
				// Registration is checked first, so its message wins even when items are listed.
				if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
				{
					DisplayMessage = LocalizedResources.strings.RegistrationRequiredToAccessPollsMessage;
					return;
				}

				if (SelectedPollList.Count == 0)
				{
					// The empty text depends on the tab: the answered tab says the user has not
					// responded, the open tab says no polls are active.
					DisplayMessage = SelectedPollStatus == PollStatus.Submitted ? LocalizedResources.strings.HasNotRespondedToPolls : LocalizedResources.strings.NoPollsActiveMessage;
					return;
				}

				DisplayMessage = null;
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
	}
}
