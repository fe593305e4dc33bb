/*
 * Drives the event dashboard: the constructor creates and binds the view model, and each
 * appearance may first show the event's welcome image, then asks the view model to reload its
 * data. The welcome image appears at most once while the shared SelectedEventHelper flag stays
 * set, because the flag is raised before the popup is queued. A tapped dashboard row carries a
 * MenuItem whose Destination is mapped to one NavigationService call. The popup is pushed on the
 * main thread, held for five seconds, then popped only if it is still on top. Each handler catches
 * and logs exceptions, so a failed tap or load leaves the page as it was.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Models;
using Dalladex.Fentevik.Guide.PCL.ViewModel.Event.EventDashboard;
using Dalladex.Fentevik.Guide.PCL.Views.Event.WelcomePage;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using MenuItem = Dalladex.Fentevik.Guide.PCL.Models.MenuItem;

namespace Dalladex.Fentevik.Guide.PCL.Views.Event.Dashboard
{
    public partial class DashboardPage : BaseContentPage
    {
        /// <summary>
        /// Kept as a field because OnAppearing reloads this same instance each time the page is
        /// shown.
        /// </summary>
        private readonly EventDashboardViewModel _viewModel;
        /// <summary>
        /// In milliseconds, passed to Task.Delay, so the welcome popup stays up for 5000 ms, which
        /// is five seconds.
        /// </summary>
        private const int WelcomeImageDisplayPeriod = 5000;

        public DashboardPage()
        {
            InitializeComponent();
            _viewModel = new EventDashboardViewModel();
            // Errors the view model reports are routed to the base page's OnShowErrorMessage
            // handler.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // All three must hold: the event enables the image, it has a non-empty image URI,
                // and it has not yet been shown; a null EventInfo would throw here and skip
                // GetData below.
                if (SelectedEventHelper.Instance.EventInfo.GuideAppShowWelcomeImage
                    && !string.IsNullOrEmpty(SelectedEventHelper.Instance.EventInfo.GuideAppWelcomeImageUri)
                    && !SelectedEventHelper.Instance.HasWelcomeImageBeenShown)
                {
                    // Set before the popup is queued, so an OnAppearing that runs while the popup
                    // is still visible does not queue a second one.
                    SelectedEventHelper.Instance.HasWelcomeImageBeenShown = true;
                    // Only queues the popup and returns, so GetData below starts without waiting
                    // for the five-second display.
                    ShowEventWelcomeImage();
                }

                // Runs on every appearance, so coming back to the dashboard refreshes its data.
                _viewModel.GetData();
            }
            catch (Exception exception)
            {
                // Logged only; the page shows whatever data it already had.
                exception.LogException();
            }
        }

        private void DashboardRow_OnTapped(object sender, EventArgs eventArgs)
        {
            try
            {
                // Taps whose parameter is not a MenuItem are ignored.
                if (!(eventArgs is TappedEventArgs tappedEventArgs) || !(tappedEventArgs.Parameter is MenuItem menuItem))
                {
                    return;
                }

                GoToSelectedPage(menuItem.Destination);
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Static, because it relies only on NavigationService and the SelectedEventHelper
        /// singleton and not on this page.
        /// </summary>
        private static void GoToSelectedPage(MenuItem.Destinations destination)
        {
            try
            {
                switch (destination)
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
                    case MenuItem.Destinations.Photos:
                        NavigationService.GoToEventPhotosPage();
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
                        // The sign-in entry opens the login page with a null argument.
                        NavigationService.GoToLogInEmailPage(null);
                        break;
                    case MenuItem.Destinations.SignOut:
                        NavigationService.LogOutAndGoToLogInEmailPage();
                        break;
                    case MenuItem.Destinations.Polls:
                        // As from the side menu: moderators pick a session to post polls in, others to answer them.
                        NavigationService.GoToPollSessionSelectionPage(SelectedEventHelper.Instance.IsModeratorForEvent
                            ? NavigationService.PollSessionSelectionNextPage.PostPollPage
                            : NavigationService.PollSessionSelectionNextPage.PollsPage);
                        break;
                    case MenuItem.Destinations.AllNotes:
                        NavigationService.GoToNotesSummaryPage();
                        break;
                    case MenuItem.Destinations.MoreInfo:
                        NavigationService.GoToMoreInfoPage();
                        break;
                    case MenuItem.Destinations.ReloadEvent:
                        NavigationService.ReloadEvent();
                        break;
                    default:
                        // Any destination without a case throws, and the catch below logs it, so
                        // the tap does nothing.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// Returns before the popup is shown; the work is queued for the main thread.
        /// </summary>
        private static void ShowEventWelcomeImage()
        {
            try
            {
                // The lambda's await runs inside LaunchPopup's own try block, so its failures are
                // logged there.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await LaunchPopup();
                });
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private static async Task LaunchPopup()
        {
            try
            {
                // The popup binds against the selected event's info rather than this page's view
                // model.
                var welcomePage = new WelcomeImagePage { BindingContext = SelectedEventHelper.Instance.EventInfo };
                await PopupNavigation.Instance.PushAsync(welcomePage, true);
                // The popup stays at least this long unless the user closes it first.
                await Task.Delay(WelcomeImageDisplayPeriod);
                // Unless the user closed it already: then the popup on top is another one.
                if (PopupNavigation.Instance.PopupStack.LastOrDefault() == welcomePage)
                    await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception exception)
            {
                // Covers push, delay and pop failures alike; the flag set in OnAppearing stays set
                // even when showing fails.
                exception.LogException();
            }
        }
    }
}
