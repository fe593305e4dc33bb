/*
 * Edits one session note chosen by id. The constructor creates an UpdateSessionNoteViewModel for
 * that id, binds the page to it and relays its error event to the base page's error display. It
 * then sets the shared "update note" title and adds toolbar navigation buttons. Each time the page
 * appears, GetData reloads the note, and the save button calls SaveSessionNotes on the same view
 * model. Exceptions in each member are caught and logged.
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
    public partial class UpdateSessionNote : BaseContentPage
    {
        /// <summary>
        /// Readonly and set only in the constructor, so the appearing and save handlers both use
        /// the view model created for this note.
        /// </summary>
        private readonly UpdateSessionNoteViewModel _viewModel;

        public UpdateSessionNote(int sessionNoteId)
        {
            try
            {
                InitializeComponent();

                _viewModel = new UpdateSessionNoteViewModel(sessionNoteId);
                // Relays view model errors to the page so they can be shown through
                // OnShowErrorMessage.
                _viewModel.ShowErrorMessageEvent += (s, a) => OnShowErrorMessage(s, a);
                BindingContext = _viewModel;
                Title = strings.UpdateNote;
                // The profile button appears only for users registered for the selected event.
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
                // The home button is added whether or not the user is registered.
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

                // Data is fetched again on every appearance, not only the first.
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
                // Persists the bound note through the view model; any exception is logged, not
                // shown.
                _viewModel.SaveSessionNotes();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
