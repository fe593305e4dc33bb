/*
 * Lists the sessions a user may choose for polls, then opens either the user's poll list or the
 * moderator poll list for the chosen session, depending on NextPage. The constructor sends the
 * user to the root page when no event is loaded or when a target other than the polls page is
 * requested by a non-moderator. GetData, bound to RefreshCommand, checks sign-in, runs
 * UpdateSessionList on a background task, then reports error codes and the no-polls message.
 * UpdateSessionList picks the moderator or user endpoint, applies the moderator and registration
 * checks and sorts the sessions.
 */
using System;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Polls
{
	public class PollSessionSelectionViewModel : BaseViewModel
	{
		public int EventId { get; set; }
		/// <summary>
		/// Decides both which endpoint UpdateSessionList calls and where GoToNextPage navigates.
		/// </summary>
		private NavigationService.PollSessionSelectionNextPage NextPage { get; set; }

		private ObservableCollection<SessionListItemViewModel> _sessionList = new ObservableCollection<SessionListItemViewModel>();
		public ObservableCollection<SessionListItemViewModel> SessionList
		{
			get => _sessionList;
			set
			{
				_sessionList = value;
				RaisePropertyChange(nameof(SessionList));
			}
		}

		private string _noPollsAvailableMessage;
		public string NoPollsAvailableMessage
		{
			get => _noPollsAvailableMessage;
			set
			{
				_noPollsAvailableMessage = value;
				RaisePropertyChange(nameof(NoPollsAvailableMessage));
			}
		}

		private string _mustBeRegisteredUserMessage;
		public string MustBeRegisteredUserMessage
		{
			get => _mustBeRegisteredUserMessage;
			set
			{
				_mustBeRegisteredUserMessage = value;
				RaisePropertyChange(nameof(MustBeRegisteredUserMessage));
			}
		}

		private bool _showMustBeRegisteredUserMessage;
		public bool ShowMustBeRegisteredUserMessage
		{
			get => _showMustBeRegisteredUserMessage;
			set
			{
				_showMustBeRegisteredUserMessage = value;
				RaisePropertyChange(nameof(ShowMustBeRegisteredUserMessage));
			}
		}

		public Command RefreshCommand { get; set; }

		public PollSessionSelectionViewModel() { }

		public PollSessionSelectionViewModel(NavigationService.PollSessionSelectionNextPage nextPage)
		{
			try
			{
				// Any target other than PollsPage requires moderator rights for the loaded event.
				if (!SelectedEventHelper.Instance.IsLoaded() || (nextPage != NavigationService.PollSessionSelectionNextPage.PollsPage &&
									!SelectedEventHelper.Instance.IsModeratorForEvent))
				{
					NavigationService.GoToRootPage();
					return;
				}

				EventId = SelectedEventHelper.Instance.EventInfo.EventId;
				NextPage = nextPage;
				RefreshCommand = new Command(GetData);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public void GetData()
		{
			Device.BeginInvokeOnMainThread(async () => {
				try
				{
					IsBusy = true;
					// Cleared on every refresh so an old message does not linger; the registration
					// banner is hidden through its flag below rather than by clearing its text.
					NoPollsAvailableMessage = null;
					if (!SettingsHelper.Instance.IsUserSignedIn())
					{
						ShowMustBeRegisteredUserMessage = true;
						MustBeRegisteredUserMessage = LocalizedResources.strings.LogInRequiredToAccessPollsMessage;
						return;
					}

					ShowMustBeRegisteredUserMessage = false;
					// The session list call runs off the UI thread here, like the poll list fetch
					// which uses Task.Run.
					var resultCode = await Task.Run(() => UpdateSessionList());
					// The error handler runs first, and the empty-list message is still applied
					// afterwards.
					if (resultCode != ResultCodes.Success) GeneralErrorApiResultHandle(resultCode);
					if (SessionList.Count < 1) NoPollsAvailableMessage = LocalizedResources.strings.NoPollsActiveMessage;
				}
				catch (Exception ex)
				{
					ex.LogException();
					// On an exception the list is emptied and reported as a general error.
					SessionList = new ObservableCollection<SessionListItemViewModel>();
					GeneralErrorApiResultHandle(ResultCodes.GeneralError);
				}
				finally
				{
					IsBusy = false;
				}
			});
		}

		private ResultCodes UpdateSessionList()
		{
			try
			{
				// Moderators heading to PollsPage use the same user endpoint as everyone else;
				// only other targets use the moderator list.
				var showAllSessionsOptionForModerator = SelectedEventHelper.Instance.IsModeratorForEvent && NextPage != NavigationService.PollSessionSelectionNextPage.PollsPage;
				// Cleared first, so every early return below leaves an empty list.
				SessionList = new ObservableCollection<SessionListItemViewModel>();

				var apiResult = showAllSessionsOptionForModerator ? GuideApiClient.GetAllowedSessionsForModerator(EventId) :
																	GuideApiClient.GetAllowedSessionsForUser(EventId);
				if (apiResult?.Data == null || apiResult.ResultCode != ResultCodes.Success)
				{
					// A null result maps to GeneralError; otherwise the server code is returned,
					// including Success when Data is null.
					return apiResult?.ResultCode ?? ResultCodes.GeneralError;
				}

				if (showAllSessionsOptionForModerator)
				{
					// The server's moderator flag is checked as well as the local one, and a
					// refusal returns with the list left empty.
					if (!apiResult.Data.IsUserModeratorForEvent)
					{
						NoPollsAvailableMessage = LocalizedResources.strings.NotAModeratorMessage;
						return apiResult.ResultCode;
					}
				}
				else if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
				{
					ShowMustBeRegisteredUserMessage = true;
					MustBeRegisteredUserMessage = LocalizedResources.strings.RegistrationRequiredToAccessPollsMessage +
					                              System.Environment.NewLine + System.Environment.NewLine +
						                          LocalizedResources.strings.LogInAsDifferentUserMessage;
					return apiResult.ResultCode;
				}

				// A missing session list is a successful load with no sessions.
				if (apiResult.Data.AllowedSessionList == null) return ResultCodes.Success;
				var allowedSessionItems = apiResult.Data.AllowedSessionList.ToList().ConvertApiEventSessionSummaryToViewModels();
				if (allowedSessionItems == null) return ResultCodes.GeneralError;
				// Earliest start first; two sessions both starting at 9:00 and ending at 10:00 and
				// 11:00 list the 11:00 one first.
				var items = new ObservableCollection<SessionListItemViewModel>(allowedSessionItems.OrderBy(x => x.StartDateInEventTimeZone)
																				.ThenByDescending(x => x.EndDateInEventTimeZone));
				SessionList = items;
				return apiResult.ResultCode;
			}
			catch (Exception ex)
			{
				ex.LogException();
				return ResultCodes.GeneralError;
			}
		}

		public void GoToNextPage(SessionListItemViewModel item)
		{
			try
			{
				if (item == null) return;

				// Any other NextPage value navigates nowhere.
				switch (NextPage)
				{
					case NavigationService.PollSessionSelectionNextPage.PostPollPage:
						NavigationService.GoToModeratorPollListPage(item.EventSessionId, item.Title);
						break;
					case NavigationService.PollSessionSelectionNextPage.PollsPage:
						NavigationService.GoToPollsPage(item.EventSessionId, item.Title);
						break;
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}
	}
}
