/*
 * Root flyout page that pairs the menu with a detail page chosen by root page name, and turns menu
 * selections into NavigationService calls. The constructor builds both pages and then subscribes
 * to MessagingCenter. A profile image update rebuilds the menu, and a language change rebuilds
 * both the menu and the detail page. Each rebuild runs on the main thread and uses the root page
 * name the page was created with. LoadMenu replaces _menuPage each time it runs, so NavigateTo
 * works on the list of the menu currently shown.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Models;
using Dalladex.Fentevik.Guide.PCL.Views.Account;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Dashboard;
using Dalladex.Fentevik.Guide.PCL.Views.Menu;
using Dalladex.Fentevik.Guide.PCL.Views.MyEvents;
using Dalladex.Fentevik.Guide.PCL.Views.SearchEvents;
using Xamarin.Forms;
using MenuItem = Dalladex.Fentevik.Guide.PCL.Models.MenuItem;

namespace Dalladex.Fentevik.Guide.PCL.Views.Shared
{
    public class RootPage : FlyoutPage
    {
        /// <summary>
        /// The message keys are the member names taken through nameof, so renaming a member changes
        /// the key this page subscribes to.
        /// </summary>
        public enum Messages
        {
            ProfileImageUpdated,
            AppLanguageUpdated
        }

        private MenuPage _menuPage;
        public RootPage(NavigationService.RootPageName rootPageName)
        {
            Flyout = LoadMenu(rootPageName);
            // Popover makes the menu overlay the detail page; NavigateTo closes it by setting
            // IsPresented to false.
            FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
            LoadDetail(rootPageName);

            // Only messages sent with a string sender match this subscription; rebuilding creates
            // a fresh MenuPage for the same root page name.
            MessagingCenter.Subscribe<string>(this, nameof(Messages.ProfileImageUpdated), args =>
            {
                Device.BeginInvokeOnMainThread(() => { Flyout = LoadMenu(rootPageName); });
            });

            // Only messages sent by a SettingsViewModel match. Both pages are rebuilt so text read
            // from LocalizedResources at construction, such as the menu title, picks up the new
            // language.
            MessagingCenter.Subscribe<ViewModel.Settings.SettingsViewModel>(this, nameof(Messages.AppLanguageUpdated), args =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Flyout = LoadMenu(rootPageName);
                    LoadDetail(rootPageName);
                });
            });
        }

        /// <summary>
        /// Creates a new menu and hooks its selection to NavigateTo; the field is overwritten so
        /// NavigateTo clears the selection on the menu that is showing.
        /// </summary>
        private MenuPage LoadMenu(NavigationService.RootPageName rootPageName)
        {
            _menuPage = new MenuPage(rootPageName);
            _menuPage.MenuList.ItemSelected +=
                (sender, e) => NavigateTo(e.SelectedItem as MenuItem);
            return _menuPage;
        }

        /// <summary>
        /// Wraps the page for the given root in a NavigationPage and styles its bar. A value with
        /// no case leaves Detail as it was, and the cast below requires Detail to be a
        /// NavigationPage.
        /// </summary>
        private void LoadDetail(NavigationService.RootPageName rootPageName)
        {
            switch (rootPageName)
            {
                case NavigationService.RootPageName.MyEventsPage:
                    Detail = new NavigationPage(new MyEventsPage());
                    break;
                case NavigationService.RootPageName.EventDashboardPage:
                    Detail = new NavigationPage(new DashboardPage());
                    break;
                case NavigationService.RootPageName.SearchEventsPage:
                    Detail = new NavigationPage(new SearchEventsPage());
                    break;
                case NavigationService.RootPageName.LogInEmailPage:
                    Detail = new NavigationPage(new LogInEmailPage());
                    break;
            }

            var detailPage = ((NavigationPage) Detail);
            // The BarTextColor key must exist in the application resources; the indexer has no
            // fallback value.
            detailPage.BarTextColor = (Color) Application.Current.Resources["BarTextColor"];
            detailPage.BarBackgroundColor = Color.White;
        }

        private void NavigateTo(MenuItem menu)
        {
            // Clearing SelectedItem below raises ItemSelected again with a null item, and this
            // check ends that second call.
            if (menu == null)
            {
                return;
            }

            // Clearing the selection lets the same entry be chosen again later, because
            // ItemSelected fires only when the selection changes; setting IsPresented to false
            // closes the flyout before navigating.
            _menuPage.MenuList.SelectedItem = null;
            IsPresented = false;

            switch (menu.Destination)
            {
                case MenuItem.Destinations.Agenda:
                    NavigationService.GoToEventAgendaPage();
                    break;
                case MenuItem.Destinations.Speakers:
                    NavigationService.GoToEventSpeakerListPage();
                    break;
                case MenuItem.Destinations.Exhibitors:
                    NavigationService.GoToEventExhibitorListPage();
                    break;
                case MenuItem.Destinations.Sponsors:
                    NavigationService.GoToEventSponsorListPage();
                    break;
                case MenuItem.Destinations.Polls:
                    // Moderators of a loaded event go on to the page for posting polls, and
                    // everyone else goes to the polls page. IsLoaded is checked first, so
                    // IsModeratorForEvent is read only for a loaded event.
                    if (SelectedEventHelper.Instance.IsLoaded() && SelectedEventHelper.Instance.IsModeratorForEvent)
                    {
                        NavigationService.GoToPollSessionSelectionPage(NavigationService.PollSessionSelectionNextPage
                            .PostPollPage);
                    }
                    else
                    {
                        NavigationService.GoToPollSessionSelectionPage(NavigationService.PollSessionSelectionNextPage
                            .PollsPage);
                    }

                    break;
                case MenuItem.Destinations.Attendees:
                    NavigationService.GoToEventAttendeeListPage();
                    break;
                case MenuItem.Destinations.Surveys:
                    NavigationService.GoToSurveyListPage();
                    break;
                case MenuItem.Destinations.EventInfo:
                    NavigationService.GoToEventInfoPage();
                    break;
                case MenuItem.Destinations.EventFloorPlan:
                    NavigationService.GoToEventFloorPlanPage();
                    break;
                case MenuItem.Destinations.GamesAndPrizes:
                    NavigationService.GoToGamesAndPrizesPage();
                    break;
                case MenuItem.Destinations.MyRegistration:
                    NavigationService.MyRegistrationDetails();
                    break;
                case MenuItem.Destinations.EventMeetings:
                    NavigationService.GoToEventMeetingsListPage();
                    break;
                case MenuItem.Destinations.EventMessages:
                    NavigationService.GoToEventConversationListPage();
                    break;
                case MenuItem.Destinations.EventNotifications:
                    NavigationService.GoToEventNotificationListPage();
                    break;
                case MenuItem.Destinations.SearchEvents:
                    NavigationService.GoToSearchEventsPage();
                    break;
                case MenuItem.Destinations.Profile:
                    NavigationService.GoToProfile();
                    break;
                case MenuItem.Destinations.MyEvents:
                    NavigationService.GoToMyEventsPage();
                    break;
                case MenuItem.Destinations.Settings:
                    NavigationService.GoToSettingsPage();
                    break;
                case MenuItem.Destinations.SignIn:
                    NavigationService.GoToLogInEmailPage();
                    break;
                case MenuItem.Destinations.SignOut:
                    NavigationService.LogOutAndGoToLogInEmailPage();
                    break;
                case MenuItem.Destinations.AllNotes:
                    NavigationService.GoToNotesSummaryPage();
                    break;
                case MenuItem.Destinations.ReloadEvent:
                    NavigationService.ReloadEvent();
                    break;
                default:
                    // A destination with no case here throws from inside the ItemSelected handler.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
