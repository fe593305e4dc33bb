/*
 * Builds the page for writing a new note about one speaker. The constructor creates the view model
 * for the given speaker id, sends the view model's error event to the page's shared error handler,
 * binds the view model, and adds toolbar shortcuts. The save handler hands the actual saving to
 * the view model. Failures during construction or saving are logged, not rethrown.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Notes
{
    public partial class AddSpeakerNote : BaseContentPage
    {
        readonly AddSpeakerNoteViewModel _viewModel;

        public AddSpeakerNote(int speakerId = 0)
        {
            try
            {
                InitializeComponent();
                // When the caller omits speakerId it defaults to 0, and the value is passed
                // through unchanged.
                _viewModel = new AddSpeakerNoteViewModel(speakerId);
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;

                Title = LocalizedResources.strings.AddNote;

                // Only users registered for the selected event get the profile shortcut, and it is
                // placed in the secondary menu. The dashboard shortcut below is added for every
                // user.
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

        private void SaveButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // A failed save is caught and logged, so the exception does not leave this
                // handler.
                _viewModel.SaveSpeakerNotes();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
