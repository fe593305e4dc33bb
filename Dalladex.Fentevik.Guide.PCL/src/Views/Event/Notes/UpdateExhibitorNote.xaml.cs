/*
 * Edits a single exhibitor note identified by the id passed to the constructor. The page builds an
 * UpdateExhibitorNoteViewModel, makes it the binding context and routes its error event to the
 * base page. It then sets a fixed title and the toolbar buttons. OnAppearing loads the note
 * through GetData, and the save button hands the edited values to SaveExhibitorNotes. Failures in
 * any member are logged, not rethrown.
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
    public partial class UpdateExhibitorNote : BaseContentPage
    {
        /// <summary>
        /// Created once in the constructor from the note id; stays null if InitializeComponent
        /// throws before it.
        /// </summary>
        private readonly UpdateExhibitorNoteViewModel _viewModel;

        public UpdateExhibitorNote(int exhibitorNoteId)
        {
            try
            {
                InitializeComponent();

                _viewModel = new UpdateExhibitorNoteViewModel(exhibitorNoteId);
                _viewModel.ShowErrorMessageEvent += (s, a) => OnShowErrorMessage(s, a);
                BindingContext = _viewModel;
                Title = strings.UpdateNote;
                // Adds the profile shortcut only when the user is registered for the selected
                // event.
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
                // The dashboard button is always added, so the toolbar has one or two items.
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

                // Loads the note's data on each appearance, after the base handler has run.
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
                // Saving is delegated entirely to the view model, which reads the values bound
                // from the page.
                _viewModel.SaveExhibitorNotes();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
