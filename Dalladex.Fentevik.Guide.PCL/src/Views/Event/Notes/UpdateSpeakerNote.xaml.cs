/*
 * Edits the speaker note whose id the constructor receives. The page creates an
 * UpdateSpeakerNoteViewModel for that id, uses it as binding context and forwards its error event
 * to the base page. It sets a fixed title and the toolbar buttons. OnAppearing asks the view model
 * to load the note, and the save button asks it to store the edits with SaveSpeakerNotes. Every
 * member logs and swallows its exceptions.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Notes
{
    public partial class UpdateSpeakerNote : BaseContentPage
    {
        /// <summary>
        /// Holds the view model for the note being edited; it is assigned only in the constructor.
        /// </summary>
        private readonly UpdateSpeakerNoteViewModel _viewModel;

        public UpdateSpeakerNote(int speakerNoteId)
        {
            try
            {
                InitializeComponent();

                _viewModel = new UpdateSpeakerNoteViewModel(speakerNoteId);
                // Errors raised by the view model go to the base page's OnShowErrorMessage.
                _viewModel.ShowErrorMessageEvent += (s, a) => OnShowErrorMessage(s, a);
                BindingContext = _viewModel;
                Title = strings.UpdateNote;
                // The profile button is added only for users registered for the selected event.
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
                // The dashboard button is always present, after the optional profile button.
                ToolbarItems.Add(new ToolbarItem
                {
                    Command = new Command(NavigationService.GoToEventDashboardPage),
                    IconImageSource =
                        StringHelper.PrependFolderNameToUwpImageName("ic_home_blue.png")
                });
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

                // Reloads the note each time the page comes into view.
                _viewModel.GetData();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void SaveButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Hands the save to the view model, which works from the values bound to the page.
                _viewModel.SaveSpeakerNotes();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
