/*
 * Shows the agenda one day at a time. GetData reads the cached session list from
 * SelectedEventHelper, derives the sorted distinct days, picks one, and then ApplyFilters builds
 * the visible list. ApplyFilters is the one place that list is filtered: changing the day,
 * applying or clearing the popup filters, toggling a favourite while favourites are filtered,
 * hiding the search bar and the search timer all lead to it. The popup's filter values live in the
 * helper, while the day list, selected index and search text live here. Search text takes effect
 * only when ApplyFilters next runs, normally from the timer 500 ms after typing.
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

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    /// <summary>
    /// The agenda: one day at a time, narrowed by a name search and by the filter popup's session
    /// type, favourites and tag, which are kept in SelectedEventHelper so they last while the
    /// event stays loaded.
    /// </summary>
    public class SessionListViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Set by the search box binding; changing it does not filter by itself.
        /// </summary>
        private string _filterText;
        private ObservableCollection<SessionListItemViewModel> _sessionListForSelectedDate = new ObservableCollection<SessionListItemViewModel>();
        /// <summary>
        /// Distinct start dates in ascending order; SessionDayNames and _selectedDayIndex both
        /// index into this same order.
        /// </summary>
        private List<DateTime> _sessionDays = new List<DateTime>();
        private List<string> _sessionDayNames = new List<string>();
        /// <summary>
        /// -1 means no day is chosen, and ApplyFilters then applies no day filter.
        /// </summary>
        private int _selectedDayIndex = -1;
        private bool _showSearchBar;
        private bool _isFilterApplied;
        /// <summary>
        /// Readonly and created first in the constructor, so it exists even when the page is sent
        /// back to the root.
        /// </summary>
        private readonly StoppableTimer _searchTimer;

        #endregion

        /// <summary>
        /// Carries the three popup filter values as they are stored in SelectedEventHelper.
        /// </summary>
        public delegate void NeedToOpenFilterPopupDelegate(SessionTypes sessionTypeFilter, FavoriteTypes favoriteTypeFilter, string tagFilter);

        /// <summary>
        /// Asks the page to open the filter popup with the current filters.
        /// </summary>
        public event NeedToOpenFilterPopupDelegate NeedToOpenFilterPopup;

        /// <summary>
        /// Raised after a load, so the page can scroll to the session that is on now.
        /// </summary>
        public event Action ScrollToSelectedSessionEvent;

        public SessionListViewModel()
        {
            try
            {
                // Typing waits half a second without a keystroke before the list is filtered.
                _searchTimer = new StoppableTimer(TimeSpan.FromMilliseconds(500), ApplyFilters);

                // Without a loaded event there is nothing to show, and both commands stay null on
                // this path.
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    NavigationService.GoToRootPage();
                    return;
                }

                RefreshCommand = new Command(async () =>
                {
                    try
                    {
                        // Asks the helper to reload its session list before GetData reads it;
                        // passing false skips the scroll event.
                        SelectedEventHelper.Instance.ReloadSessionList();
                        await GetData(false);
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                });

                OpenFilterPopupCommand = new Command(() =>
                {
                    // The popup starts from the filters stored in the helper, not from state in
                    // this view model.
                    NeedToOpenFilterPopup?.Invoke(SelectedEventHelper.Instance.SessionListFilterSessionType,
                        SelectedEventHelper.Instance.SessionListFilterFavoriteType,
                        SelectedEventHelper.Instance.SessionListFilterTag);
                });
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Public Properties

        public ICommand RefreshCommand { get; }

        public ICommand OpenFilterPopupCommand { get; }

        public ObservableCollection<SessionListItemViewModel> SessionListForSelectedDate
        {
            get => _sessionListForSelectedDate;
            set => SetProperty(ref _sessionListForSelectedDate, value);
        }

        public List<string> SessionDayNames
        {
            get => _sessionDayNames;
            set => SetProperty(ref _sessionDayNames, value);
        }

        public int SelectedDayIndex
        {
            get => _selectedDayIndex;
            set
            {
                // Filters only when the index really changes; GetData writes the field directly to
                // avoid a second pass.
                if (SetProperty(ref _selectedDayIndex, value))
                    ApplyFilters();
            }
        }

        /// <summary>
        /// True while the filter popup's choices narrow the list.
        /// </summary>
        public bool IsFilterApplied
        {
            get => _isFilterApplied;
            set => SetProperty(ref _isFilterApplied, value);
        }

        public bool ShowSearchBar
        {
            get => _showSearchBar;
            set
            {
                // Hiding the search bar clears the search, which shows the day's whole list again.
                if (SetProperty(ref _showSearchBar, value) && !_showSearchBar)
                {
                    // FilterText's setter does not filter, so ApplyFilters is called here
                    // explicitly; showing the bar leaves the list as it is.
                    FilterText = null;
                    ApplyFilters();
                }
            }
        }

        public string FilterText
        {
            get => _filterText;
            // A plain store: the list follows only on the next ApplyFilters, from the search timer
            // or another trigger.
            set => SetProperty(ref _filterText, value);
        }

        #endregion

        /// <summary>
        /// Loads the sessions, rebuilds the day list (keeping the chosen day when it is still
        /// there, else today in the event's time zone, else the first day) and shows that day.
        /// </summary>
        public async Task GetData(bool scrollToSelectedSession)
        {
            // The whole load, including the list and property updates, runs on the UI thread; only
            // the read of SessionList is moved off it.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    // A call made while a load is running is dropped, not queued.
                    if (IsBusy)
                        return;

                    IsBusy = true;

                    List<SessionListItemViewModel> sessionList = null;
                    // The helper's SessionList is read on a worker thread and stored in the local.
                    await Task.Run(() => sessionList = SelectedEventHelper.Instance.SessionList);

                    if (sessionList == null)
                    {
                        // A null list is reported using the helper's last fetch result and then
                        // shown as an empty agenda.
                        GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode);
                        sessionList = new List<SessionListItemViewModel>();
                    }

                    // Captured before _sessionDays is replaced, since the old index refers to the
                    // old day list.
                    var previouslySelectedDay = _selectedDayIndex >= 0 && _selectedDayIndex < _sessionDays.Count
                        ? _sessionDays[_selectedDayIndex]
                        : (DateTime?)null;

                    // Example: sessions starting on day 1 at 10:00, day 1 at 14:00 and day 2 at
                    // 09:00 give the days [day 1, day 2].
                    _sessionDays = sessionList.Select(s => s.StartDateInEventTimeZone.Date).Distinct().OrderBy(d => d).ToList();
                    // Each name is an abbreviated weekday, abbreviated month and day number,
                    // formatted in the app's string culture.
                    SessionDayNames = _sessionDays.Select(d => d.ToString("ddd, MMM d", strings.Culture)).ToList();

                    // Today's date in the event's time zone; when the conversion yields null,
                    // today is not considered.
                    var eventToday = DateTimeHelper.ConvertToRegionalDateTime(DateTime.UtcNow, SelectedEventHelper.Instance.EventInfo?.EventTimeZone)?.Date;
                    // Priority: the previously chosen day if it still has sessions, else the
                    // event's today if it has sessions, else the first day. With no sessions,
                    // FirstOrDefault gives DateTime.MinValue, IndexOf returns -1, and no day
                    // filter applies.
                    var dayToSelect = previouslySelectedDay.HasValue && _sessionDays.Contains(previouslySelectedDay.Value)
                        ? previouslySelectedDay.Value
                        : eventToday.HasValue && _sessionDays.Contains(eventToday.Value) ? eventToday.Value : _sessionDays.FirstOrDefault();

                    // Set without the setter's filtering, which runs once below.
                    _selectedDayIndex = _sessionDays.IndexOf(dayToSelect);
                    // The field was set directly, so the binding is told of the change by hand.
                    RaisePropertyChange(nameof(SelectedDayIndex));

                    ApplyFilters();
                    IsLoaded = true;

                    // Raised only after the list is rebuilt, so the page scrolls within the new
                    // items.
                    if (scrollToSelectedSession)
                        ScrollToSelectedSessionEvent?.Invoke();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    // Cleared even after an exception, so later loads are not dropped.
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Stores the choices in the helper first, so ApplyFilters and later popups see them, and
        /// then rebuilds the list.
        /// </summary>
        public void ApplyPopupFilter(SessionTypes sessionType, FavoriteTypes favoriteType, string tag)
        {
            try
            {
                SelectedEventHelper.Instance.SessionListFilterSessionType = sessionType;
                SelectedEventHelper.Instance.SessionListFilterFavoriteType = favoriteType;
                SelectedEventHelper.Instance.SessionListFilterTag = tag;
                ApplyFilters();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void ClearPopupFilter()
        {
            // Clearing means all sessions, all favourite states and no tag, which also turns
            // IsFilterApplied off.
            ApplyPopupFilter(SessionTypes.All, FavoriteTypes.All, null);
        }

        /// <summary>
        /// Restarts the search wait on each keystroke.
        /// </summary>
        public void ResetSearchTimer()
        {
            try
            {
                _searchTimer.Stop();
                _searchTimer.Start();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Changes the cached rows' IsFavorite at once and sends the change to the server without
        /// waiting for it.
        /// </summary>
        public void ToggleSessionIsFavorite(int sessionId, bool isFavorite)
        {
            try
            {
                // Both checks show a message and leave every row unchanged.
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

                // Both cached lists may hold the session; each copy gets the new state.
                foreach (var session in SelectedEventHelper.Instance.SessionList.Concat(SelectedEventHelper.Instance.AllowedSessionList)
                             .Where(s => s.EventSessionId == sessionId))
                {
                    // IsFavorite notifies, so rows already on screen update without rebuilding the
                    // list.
                    session.IsFavorite = isFavorite;
                }

                // The server update is fire-and-forget, like the other favourites.
                Task.Run(() => { GuideApiClient.UpdateFavoriteSession(sessionId, isFavorite); });

                // Only with the favourites filter on can the change alter which rows show, so only
                // then is the list rebuilt.
                if (SelectedEventHelper.Instance.SessionListFilterFavoriteType == FavoriteTypes.Favorites)
                    ApplyFilters();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Narrows in a fixed order: the source list by session type, then day, favourites, tag and
        /// title search, and then sorts.
        /// </summary>
        private void ApplyFilters()
        {
            try
            {
                var helper = SelectedEventHelper.Instance;
                // The Allowed type swaps in the helper's separate allowed list; a null list counts
                // as empty.
                IEnumerable<SessionListItemViewModel> sessions = (helper.SessionListFilterSessionType == SessionTypes.Allowed
                    ? helper.AllowedSessionList
                    : helper.SessionList) ?? new List<SessionListItemViewModel>();

                // Skipped when no day is chosen, so sessions from all days show.
                if (_selectedDayIndex >= 0 && _selectedDayIndex < _sessionDays.Count)
                {
                    var day = _sessionDays[_selectedDayIndex];
                    sessions = sessions.Where(s => s.StartDateInEventTimeZone.Date == day);
                }

                if (helper.SessionListFilterFavoriteType == FavoriteTypes.Favorites)
                    sessions = sessions.Where(s => s.IsFavorite);

                // Tag names must match exactly, including case.
                if (!string.IsNullOrEmpty(helper.SessionListFilterTag))
                    sessions = sessions.Where(s => s.Tags != null && s.Tags.Any(t => t.TagName == helper.SessionListFilterTag));

                // Search is a case-insensitive substring match on the title.
                if (!string.IsNullOrWhiteSpace(FilterText))
                    sessions = sessions.Where(s => s.Title != null && s.Title.ToLower().Contains(FilterText.Trim().ToLower()));

                // Only the three popup choices count here; the day and the search text do not.
                IsFilterApplied = helper.SessionListFilterSessionType != SessionTypes.All
                                  || helper.SessionListFilterFavoriteType != FavoriteTypes.All
                                  || !string.IsNullOrEmpty(helper.SessionListFilterTag);

                // Sorted by start time, with the later end first when starts are equal; for
                // example, 9:00–11:00 comes before 9:00–10:00.
                SessionListForSelectedDate = new ObservableCollection<SessionListItemViewModel>(
                    sessions.OrderBy(s => s.StartDateInEventTimeZone).ThenByDescending(s => s.EndDateInEventTimeZone));
            }
            catch (Exception ex)
            {
                ex.LogException();
                // On failure the agenda shows empty rather than keeping a stale list.
                SessionListForSelectedDate = new ObservableCollection<SessionListItemViewModel>();
            }
        }
    }
}
