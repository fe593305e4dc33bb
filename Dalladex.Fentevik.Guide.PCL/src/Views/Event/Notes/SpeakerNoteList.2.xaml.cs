/*
 * Shows the notes for one speaker in a Xamarin.Forms page whose binding context is a
 * SpeakerNoteListViewModel created from the speaker id. The constructor subscribes the page to the
 * view model's error event, sets the title and adds toolbar buttons. OnAppearing reloads the list
 * through GetData. Tap and click handlers either navigate or pass a note id to the view model for
 * deletion. Each member wraps its work in a try/catch that logs the exception rather than
 * rethrowing it.
 */
using System;

using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Notes
{
    public partial class SpeakerNoteList : BaseContentPage
    {
        /// <summary>
        /// Assigned only in the constructor; if InitializeComponent throws first, it stays null,
        /// and the later handlers' NullReferenceException is caught and logged.
        /// </summary>
        private readonly SpeakerNoteListViewModel _listViewModel;

        public SpeakerNoteList(int speakerId, string selectedSpeakerName)
        {
            try
            {
                InitializeComponent();

                _listViewModel = new SpeakerNoteListViewModel(speakerId);
                // Forwards the view model's error notifications to the base page's
                // OnShowErrorMessage with the same sender and arguments.
                _listViewModel.ShowErrorMessageEvent += (s, a) => OnShowErrorMessage(s, a);
                BindingContext = _listViewModel;
                // A non-empty name goes into the NotesFor resource format, so "Ada" gives that
                // text with "Ada" inserted; otherwise the event's speakers display name is used,
                // and the title is null when EventInfo is null.
                Title = !string.IsNullOrEmpty(selectedSpeakerName)
                    ? string.Format(LocalizedResources.strings.NotesFor, selectedSpeakerName)
                    : SelectedEventHelper.Instance.EventInfo?.GetSpeakersDisplayNameOrDefault();
                // Only registered users get the profile button, placed first as a primary item
                // with priority 0.
                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    ToolbarItems.Add(new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                        Command = new Command(NavigationService.GoToProfile),
                        IconImageSource =
                            StringHelper.PrependFolderNameToUwpImageName("ic_profile_blue.png")
                    });
                }
                // The home button is added in every case, after the profile button when that one
                // is present.
                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource =
                        StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Runs on every appearance, so the list is fetched again when the page is shown
                // after navigating back to it.
                _listViewModel.GetData();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void AddNote_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // Takes the speaker id from the view model rather than from the constructor
                // argument.
                NavigationService.GoToAddSpeakerNotePage(_listViewModel.SelectedSpeakerId);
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
                // The note id comes from the button's CommandParameter, so any sender that is not
                // an ImageButton is ignored.
                if (!(sender is ImageButton imageButton))
                {
                    return;
                }

                // DisplayAlert returns true for the Delete button and false for Cancel; cancelling
                // leaves the note untouched.
                if (!await DisplayAlert(LocalizedResources.strings.DeleteNote,
                    LocalizedResources.strings.DeleteNoteMessage, LocalizedResources.strings.Delete,
                    LocalizedResources.strings.Cancel))
                {
                    return;
                }

                // A null parameter converts to 0 and is then rejected by the check below; a
                // non-numeric string throws FormatException, which the catch logs.
                var speakerNoteId = Convert.ToInt32(imageButton.CommandParameter);
                if (speakerNoteId < 1)
                {
                    return;
                }
                _listViewModel.DeleteSpeakerNote(speakerNoteId);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Shows an event-ended notice instead of opening the add page; the alert is not awaited,
        /// so the handler returns at once.
        /// </summary>
        private void OnDisabledAddIconTapped(object sender, EventArgs e)
        {
            try
            {
                DisplayAlert(LocalizedResources.strings.EventEndedTitle,
                    LocalizedResources.strings.EventEndedNotesDescription, LocalizedResources.strings.Ok);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
