/*
 * Shows the notes menu and opens the exhibitor, session or speaker note list the user picks. The
 * view model reloads its data every time the page appears. A tapped row's MenuItem destination is
 * passed to a static switch, which makes the matching navigation call. Rows that are not MenuItems
 * do nothing.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Models;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.Notes;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = Dalladex.Fentevik.Guide.PCL.Models.MenuItem;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Notes
{
    public partial class NotesSummary : BaseContentPage
    {
        readonly NotesSummaryViewModel _viewModel;

        public NotesSummary()
        {
            InitializeComponent();
            _viewModel = new NotesSummaryViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;

            Title = LocalizedResources.strings.Notes;
            // Only users registered for the selected event get the profile shortcut, and it goes
            // into the secondary menu. The dashboard shortcut is added for every user.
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

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                _viewModel.GetData();
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// The finally block clears the list's selection whether navigation succeeds, fails or is
        /// skipped, so the tapped row does not stay selected.
        /// </summary>
        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // A null item, or any item that is not a MenuItem, fails the type pattern and
                // returns before navigation. The finally block still runs.
                if (!(e.Item is MenuItem menuItem))
                {
                    return;
                }

                GoToSelectedPage(menuItem.Destination);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
            finally
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        /// <summary>
        /// Maps each of the three known destinations to its own note list page. Errors are logged
        /// here, so the caller never sees an exception from navigation.
        /// </summary>
        private static void GoToSelectedPage(MenuItem.Destinations destination)
        {
            try
            {
                switch (destination)
                {
                    case MenuItem.Destinations.ExhibitorNotes:
                        NavigationService.GoToExhibitorNoteListPage();
                        break;

                    case MenuItem.Destinations.SessionNotes:
                        NavigationService.GoToSessionNoteListPage();
                        break;

                    case MenuItem.Destinations.SpeakerNotes:
                        NavigationService.GoToSpeakerNoteListPage();
                        break;

                    default:
                        // An unmapped destination throws here, and the catch below logs it. The
                        // result is that no navigation happens and nothing is rethrown to
                        // OnItemTapped.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
    }
}
