/*
 * Edits a copy of the agenda's filters. The constructor marks the passed-in session type,
 * favourite type and tag, and the selection commands keep at most one choice marked in each list.
 * ApplyCommand reads the marked choices back and raises OnApply before NeedToClose. The tag list
 * is rebuilt from the event's shared tags, so marking happens on private copies. Nothing here
 * changes the stored filters; the host acts on OnApply or OnClear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Sessions
{
    /// <summary>
    /// The agenda's filter popup: one session type, one favourite type and at most one tag are
    /// chosen; Apply hands them back and Clear resets them.
    /// </summary>
    public class SessionsFilterPopupPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised after Apply and Clear, and by CloseCommand.
        /// </summary>
        public event Action NeedToClose;
        public event Action OnClear;
        /// <summary>
        /// Carries the marked session type, favourite type and tag name; the tag name is null when
        /// no tag is marked.
        /// </summary>
        public event Action<SessionTypes, FavoriteTypes, string> OnApply;

        /// <summary>
        /// The parameterless constructor, used by the XAML, leaves the lists empty and the commands
        /// null.
        /// </summary>
        public SessionsFilterPopupPageViewModel()
        { }

        public SessionsFilterPopupPageViewModel(SessionTypes sessionType, FavoriteTypes favoriteType, string selectedTag)
        {
            try
            {
                // Read once, when the popup opens.
                EventHasTicketsForSessions = SelectedEventHelper.Instance.EventHasTicketsForSessions;

                // Marks the entry equal to the passed-in type; a value matching neither entry
                // leaves both unmarked.
                SessionTypesList = new ObservableCollection<SessionTypesViewModel>
                {
                    new SessionTypesViewModel { Title = strings.AllSessions, SessionType = SessionTypes.All, IsSelected = sessionType == SessionTypes.All },
                    new SessionTypesViewModel { Title = strings.MySessions, SessionType = SessionTypes.Allowed, IsSelected = sessionType == SessionTypes.Allowed }
                };

                // Both entries share the all-sessions title and differ only by FavoriteType; their
                // SessionType is left unset.
                FavoriteTypesList = new ObservableCollection<SessionTypesViewModel>
                {
                    new SessionTypesViewModel { Title = strings.AllSessions, FavoriteType = FavoriteTypes.All, IsSelected = favoriteType == FavoriteTypes.All },
                    new SessionTypesViewModel { Title = strings.Favorites, FavoriteType = FavoriteTypes.Favorites, IsSelected = favoriteType == FavoriteTypes.Favorites }
                };

                // Copies, so that selecting in the popup does not mark the event's shared tags.
                SessionTags = (SelectedEventHelper.Instance.SessionTags ?? new List<SessionTagViewModel>())
                    .Select(t => new SessionTagViewModel { Name = t.Name, BackgroundColor = t.BackgroundColor, TextColor = t.TextColor, IsSelected = t.Name == selectedTag })
                    .ToList();

                // Each list behaves like a radio group through SelectOnly.
                SessionTypeSelectedCommand = new Command<SessionTypesViewModel>(selected => SelectOnly(SessionTypesList, selected));
                FavoriteTypeSelectedCommand = new Command<SessionTypesViewModel>(selected => SelectOnly(FavoriteTypesList, selected));
                TagSelectedCommand = new Command<SessionTagViewModel>(selected =>
                {
                    if (selected == null)
                        return;

                    // Tapping the chosen tag again unselects it, so no tag filter applies.
                    var select = !selected.IsSelected;
                    // Unmarks every tag and then sets the tapped one, so at most one tag is
                    // marked.
                    foreach (var tag in SessionTags)
                        tag.IsSelected = false;
                    selected.IsSelected = select;
                });

                ApplyCommand = new Command(() =>
                {
                    try
                    {
                        // With nothing marked, the session type falls back to All, and the
                        // favourite type on the next line does the same.
                        var selectedSessionType = SessionTypesList.FirstOrDefault(t => t.IsSelected)?.SessionType ?? SessionTypes.All;
                        var selectedFavoriteType = FavoriteTypesList.FirstOrDefault(t => t.IsSelected)?.FavoriteType ?? FavoriteTypes.All;
                        // No marked tag gives null, which means no tag filter.
                        var tagName = SessionTags.FirstOrDefault(t => t.IsSelected)?.Name;
                        OnApply?.Invoke(selectedSessionType, selectedFavoriteType, tagName);
                        // The popup closes only after OnApply has run; if a handler throws, the
                        // exception is logged and the popup stays open.
                        NeedToClose?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                });

                ClearCommand = new Command(() =>
                {
                    // The popup's own marks are left as they are; only the events are raised.
                    OnClear?.Invoke();
                    NeedToClose?.Invoke();
                });

                // Closes without raising OnApply or OnClear, so the filters stay as they were.
                CloseCommand = new Command(() => NeedToClose?.Invoke());
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The session type choice is offered only when some sessions need a ticket.
        /// </summary>
        public bool EventHasTicketsForSessions { get; }

        public ObservableCollection<SessionTypesViewModel> SessionTypesList { get; }

        public ObservableCollection<SessionTypesViewModel> FavoriteTypesList { get; }

        public List<SessionTagViewModel> SessionTags { get; }

        public ICommand SessionTypeSelectedCommand { get; }

        public ICommand FavoriteTypeSelectedCommand { get; }

        public ICommand TagSelectedCommand { get; }

        public ICommand ApplyCommand { get; }

        public ICommand ClearCommand { get; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Marks the chosen item and unmarks the rest; a null selection changes nothing. Items are
        /// compared by reference, so selected must be an item of choices for any item to stay
        /// marked.
        /// </summary>
        private static void SelectOnly(IEnumerable<SessionTypesViewModel> choices, SessionTypesViewModel selected)
        {
            if (selected == null)
                return;

            foreach (var choice in choices)
                choice.IsSelected = choice == selected;
        }
    }
}
