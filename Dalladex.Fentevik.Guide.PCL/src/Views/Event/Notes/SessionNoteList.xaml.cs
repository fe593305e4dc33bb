/*
 * Lists the notes for one session and lets the user add or delete them. The constructor builds and
 * binds the view model from the session id and sets a title that names the session when one is
 * given. The list is reloaded every time the page appears, so notes saved on the add-note page
 * show up when the user returns. Adding opens the add-note page for the view model's selected
 * session. Deleting asks for confirmation, then reads the note id from the tapped button and
 * passes it to the view model. Every handler logs exceptions instead of throwing them.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using strings = Dalladex.Fentevik.Guide.PCL.LocalizedResources.strings;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Notes
{
    public partial class SessionNoteList : BaseContentPage
    {
        readonly SessionNoteListViewModel _listViewModel;

        public SessionNoteList(int sessionId, string selectedSessionTitle)
        {
            try
            {
                InitializeComponent();

                _listViewModel = new SessionNoteListViewModel(sessionId);
                _listViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _listViewModel;

                // A non-empty session title is placed into the localized NotesFor format string.
                // Without a title, the event's agenda display name is used, and the title is null
                // if no event info is loaded.
                Title = !string.IsNullOrEmpty(selectedSessionTitle) ? string.Format(strings.NotesFor, selectedSessionTitle) : SelectedEventHelper.Instance.EventInfo?.GetAgendaDisplayNameOrDefault();
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Command = new Command(NavigationService.GoToProfile), IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png"),
                        Order = ToolbarItemOrder.Secondary, Priority = 0
                    });
                }

                ToolbarItems.Add(new ToolbarItem { Command = new Command(NavigationService.GoToEventDashboardPage), IconImageSource = StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png") });
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // base.OnAppearing runs first, then the view model reloads its data.
                _listViewModel.GetData();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void AddNote_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // The new note is tied to the id held by the view model, not read again from the
                // constructor argument.
                NavigationService.GoToAddSessionNotePage(_listViewModel.SelectedSessionId);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private async void DeleteNote_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // The note id travels on the ImageButton's CommandParameter, so any other sender
                // is ignored before the user is asked anything.
                if (!(sender is ImageButton imageButton))
                {
                    return;
                }

                bool result = await DisplayAlert(strings.DeleteNote,strings.DeleteNoteMessage,strings.Delete,strings.Cancel);
                if (!result)
                {
                    return;
                }

                // Convert.ToInt32 turns a null parameter into 0, which the check below rejects. A
                // non-numeric parameter throws and is logged by the catch. For example, a
                // parameter of "7" deletes note 7.
                int noteId = Convert.ToInt32(imageButton.CommandParameter);
                if (noteId <= 0)
                {
                    return;
                }

                _listViewModel.DeleteSessionNote(noteId);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        void OnDisabledAddIconTapped(object sender, EventArgs e)
        {
            try
            {
                // Tapping the disabled add icon only shows an alert with a single OK button, and
                // no data is changed.
                DisplayAlert(strings.EventEndedTitle, strings.EventEndedNotesDescription, strings.Ok);
            }
            catch(Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
