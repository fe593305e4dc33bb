/*
 * Routes the guide app's screen changes through static methods. Each method checks the app state
 * and then either replaces the whole main page or pushes a page onto the detail navigation stack
 * of the current FlyoutPage. Most methods share one shape: a guard that needs a signed-in user or
 * a loaded selected event, then an early return when IsPageAlreadyShown finds the same page type
 * on top of the stack, then the push, with every exception logged and swallowed. ChangeRootPage is
 * the only place that assigns Application.Current.MainPage, and choosing the log-in email root
 * there also signs the user out. State is shared through the SettingsHelper, SelectedEventHelper,
 * SelectedMeetingHelper and EventListHelper singletons: these methods read them, and only
 * LaunchApp, ReloadEvent and ChangeRootPage change them.
 */
using System;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Views.MyEvents;
using Dalladex.Fentevik.Guide.PCL.Views.Account;
using Dalladex.Fentevik.Guide.PCL.Views.Event;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Attendee;
using Dalladex.Fentevik.Guide.PCL.Views.Event.AttendeeList;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Dashboard;
using Dalladex.Fentevik.Guide.PCL.Views.Event.EventInfo;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Exhibitors;
using Dalladex.Fentevik.Guide.PCL.Views.Event.GamesAndPrizes;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Messages;
using Dalladex.Fentevik.Guide.PCL.Views.Event.MoreInfo;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Notifications;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Polls;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Profile;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Questions;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Sessions;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Shared;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Speakers;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Sponsors;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Meetings;
using Dalladex.Fentevik.Guide.PCL.Views.Event.MyRegistration;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Notes;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Photos;
using Dalladex.Fentevik.Guide.PCL.Views.Event.Surveys;
using Dalladex.Fentevik.Guide.PCL.Views.SearchEvents;
using Dalladex.Fentevik.Guide.PCL.Views.Settings;
using Dalladex.Fentevik.Guide.PCL.Views.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL
{
    /// <summary>
    /// All navigation in the Mobile app should path through NavigationService so navigation can easily
    /// be redirected to Sign In page if user is not logged in or not on a specific page if an error happens.
    /// </summary>
    public static class NavigationService
    {
        #region Root Pages
        /// <summary>
        /// Startup path: restores the last viewed event, re-authenticates a saved user and picks
        /// the first root page. Example: with LastEventId 42 and no event loaded, Load(42) runs. If
        /// the user is signed in and LogIn returns Data 0, the user is logged out to the log-in
        /// email page. Otherwise the root is the dashboard when event 42 loaded with the guide app
        /// enabled, and My Events when it did not.
        /// </summary>
        public static void LaunchApp()
        {
            try
            {
                // Load the last event the user was viewing
                if (SettingsHelper.Instance.LastEventId > 0 && !SelectedEventHelper.Instance.IsLoaded())
                {
                    // Load is skipped when an event is already loaded or when LastEventId is zero
                    // or negative, so the IsLoaded checks below see whatever event was there
                    // before.
                    SelectedEventHelper.Instance.Load(SettingsHelper.Instance.LastEventId);
                }

                // A signed-in user must pass LogIn before any root is chosen. A signed-out user
                // still gets the dashboard for a loaded, guide-enabled event, and otherwise lands
                // on the log-in email page, whose ChangeRootPage call also runs SignOut.
                if (SettingsHelper.Instance.IsUserSignedIn())
                {
                    // Log the user in using saved credentials
                    var loginResult = GuideApiClient.LogIn();
                    // Go to login Email page if there was an error
                    if (loginResult == null || loginResult.Data < 1)
                    {
                        // A null result or a Data value below 1, for example 0, counts as a failed
                        // log-in; LogOutAndGoToLogInEmailPage then clears the saved sign-in
                        // through ChangeRootPage.
                        LogOutAndGoToLogInEmailPage();
                        // Returning here keeps the root page from being replaced a second time by
                        // the branch below.
                        return;
                    }

                    // The event lists are reloaded only after a successful log-in and before the
                    // root page is chosen.
                    EventListHelper.Instance.ReloadMyEventLists();

                    // Set the Root Page to the app
                    ChangeRootPage((SelectedEventHelper.Instance.IsLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                        ? RootPageName.EventDashboardPage
                        : RootPageName.MyEventsPage);
                }
                else
                {
                    // Set the Root Page to the app
                    ChangeRootPage((SelectedEventHelper.Instance.IsLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                        ? RootPageName.EventDashboardPage
                        : RootPageName.LogInEmailPage);
                }


            }
            catch (Exception e)
            {
                // An exception from Load, LogIn or ReloadMyEventLists ends here and is logged; in
                // that case ChangeRootPage is never reached and no new root page is set.
                e.LogException();
            }
        }

        /// <summary>
        /// Reloads the selected event from LastEventId and rebuilds the root page. It never looks
        /// at sign-in state, so without a usable event it falls back to My Events even for a
        /// signed-out user, unlike LaunchApp, which would pick the log-in email page.
        /// </summary>
        public static void ReloadEvent()
        {
            try
            {
                // Load the last event the user was viewing
                if (SettingsHelper.Instance.LastEventId > 0)
                {
                    // There is no IsLoaded guard here, unlike LaunchApp, so Load runs again
                    // whenever LastEventId is positive, even if an event is already loaded.
                    SelectedEventHelper.Instance.Load(SettingsHelper.Instance.LastEventId);
                }

                // Set the Root Page to the app
                ChangeRootPage((SelectedEventHelper.Instance.IsLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                    ? RootPageName.EventDashboardPage
                    : RootPageName.MyEventsPage);
            }
            catch (Exception e)
            {
                // A failure while loading is logged, and ChangeRootPage is skipped, so the current
                // page stays in place.
                e.LogException();
            }
        }


        /// <summary>
        /// Rebuilds the root page from the current state without loading anything. Every event-page
        /// guard in this class falls back to it. Unlike LaunchApp and ReloadEvent it ignores
        /// IsGuideAppEnabled, so any loaded event leads to the dashboard.
        /// </summary>
        public static void GoToRootPage()
        {
            try
            {
                if (SettingsHelper.Instance.IsUserSignedIn())
                {
                    // A signed-in user goes to the dashboard when an event is loaded, and to My
                    // Events when none is.
                    ChangeRootPage(SelectedEventHelper.Instance.IsLoaded()
                        ? RootPageName.EventDashboardPage
                        : RootPageName.MyEventsPage);
                }
                else
                {
                    // A signed-out user with no event goes to the log-in email page, and
                    // ChangeRootPage then calls SignOut. So an event-page guard that fires with no
                    // event and no user ends on the log-in screen.
                    ChangeRootPage(SelectedEventHelper.Instance.IsLoaded() 
                        ? RootPageName.EventDashboardPage 
                        : RootPageName.LogInEmailPage);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the state checks are logged here; exceptions raised inside
                // ChangeRootPage are already caught and logged there.
                e.LogException();
            }
        }

        /// <summary>
        /// Makes the event search the root page. There is no sign-in or event check, so this works
        /// for signed-out users too.
        /// </summary>
        public static void GoToSearchEventsPage()
        {
            try
            {
                // The check looks at the top of the current root's detail stack, so it avoids
                // building a fresh RootPage when search is already the page on screen.
                if (IsPageAlreadyShown(typeof(SearchEventsPage)))
                {
                    return;
                }

                // Go to Search Events Page
                ChangeRootPage(RootPageName.SearchEventsPage);
            }
            catch (Exception e)
            {
                // A failure in the check or in building the root is logged, and the current page
                // stays.
                e.LogException();
            }
        }
        #endregion

        #region Master Detail Pages
        #region Account Pages
        /// <summary>
        /// Pushes the log-in email page and passes the optional email, null by default, to its
        /// constructor. Only the duplicate-page guard applies, with no sign-in or event check.
        /// </summary>
        public static void GoToLogInEmailPage(string email = null)
        {
            // A second tap while this page is on top does nothing.
            if (IsPageAlreadyShown(typeof(LogInEmailPage)))
            {
                return;
            }

            ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new LogInEmailPage(email));
        }

        /// <summary>
        /// Pushes the password step of the log-in for the given email. Like the other account
        /// pages, it has no sign-in or event guard.
        /// </summary>
        public static void GoToLogInPasswordPage(string email)
        {
            try
            {
                // Only the top page's type is compared, so the password page can be reached again
                // when it sits deeper in the stack.
                if (IsPageAlreadyShown(typeof(LogInPasswordPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new LogInPasswordPage(email));
            }
            catch (Exception e)
            {
                // A failed cast of MainPage to FlyoutPage or a failed push ends here and is
                // logged.
                e.LogException();
            }
        }

        /// <summary>
        /// Logging out is done entirely by ChangeRootPage: when the target is LogInEmailPage it
        /// calls SettingsHelper.Instance.SignOut before building the new root. This method
        /// therefore both clears the sign-in and resets all navigation.
        /// </summary>
        public static void LogOutAndGoToLogInEmailPage()
        {
            try
            {
                // Change RootPage to LogInEmail Page
                ChangeRootPage(RootPageName.LogInEmailPage);
            }
            catch (Exception e)
            {
                // A failure is logged, and the user may then be neither signed out nor moved.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the profile page, which needs a signed-in user but no loaded event.
        /// </summary>
        public static void GoToProfile()
        {
            try
            {
                // The sign-in check comes before the duplicate check, so a signed-out user is
                // logged out even when Profile is already on top.
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    // Return to Login Email page if user is not logged in
                    LogOutAndGoToLogInEmailPage();
                    // Returning keeps Profile from being pushed onto the new root that the logout
                    // just requested.
                    return;
                }

                // Profile is the page's own class name; it matches only an exact Profile instance
                // on top of the stack.
                if (IsPageAlreadyShown(typeof(Profile)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new Profile());
            }
            catch (Exception e)
            {
                // A failure in the guard or the push is logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the note export page. It has the same sign-in gate as Profile and needs no loaded
        /// event.
        /// </summary>
        public static void GoToExportNotesPage()
        {
            try
            {
                // A signed-out user is logged out instead of being shown the export page.
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    // Return to Login Email page if user is not logged in
                    LogOutAndGoToLogInEmailPage();
                    return;
                }

                // Exporting twice in a row from the export page itself does not stack a second
                // copy.
                if (IsPageAlreadyShown(typeof(ExportNotesPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ExportNotesPage());
            }
            catch (Exception e)
            {
                // Errors are logged; the caller gets no signal that navigation failed.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the page for sending a notification. The only gates are sign-in and the duplicate
        /// check.
        /// </summary>
        public static void GoToSendNotificationPage()
        {
            try
            {
                // A signed-out user goes through LogOutAndGoToLogInEmailPage, which rebuilds the
                // root page instead of pushing.
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    // Return to Login Email page if user is not logged in
                    LogOutAndGoToLogInEmailPage();
                    return;
                }

                // The type check keeps a repeated request from stacking a second
                // SendNotificationPage.
                if (IsPageAlreadyShown(typeof(SendNotificationPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SendNotificationPage());
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }
        #endregion

        /// <summary>
        /// Makes My Events the root page instead of pushing it, so the whole current detail back
        /// stack is replaced by a new RootPage.
        /// </summary>
        public static void GoToMyEventsPage()
        {
            try
            {
                // A signed-out user cannot reach My Events and is logged out to the log-in email
                // page.
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    // Return to Login Email page if user is not logged in
                    LogOutAndGoToLogInEmailPage();
                    return;
                }

                // Only the top of the current detail stack is checked; if My Events is lower in
                // the stack, the root is still rebuilt.
                if (IsPageAlreadyShown(typeof(MyEventsPage)))
                {
                    return;
                }

                // Go to My Events Page
                ChangeRootPage(RootPageName.MyEventsPage);
            }
            catch (Exception e)
            {
                // Errors are logged and the current root stays.
                e.LogException();
            }
        }
        #region Event Pages
        /// <summary>
        /// Makes the event dashboard the root page, which needs a loaded event.
        /// </summary>
        public static void GoToEventDashboardPage()
        {
            try
            {
                // With no event loaded, GoToRootPage sends a signed-in user to My Events and
                // others to log-in email, never back to the dashboard, so this fallback cannot
                // loop.
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // When the dashboard is already on top, the root is not rebuilt.
                if (IsPageAlreadyShown(typeof(DashboardPage)))
                {
                    return;
                }

                // Go to Dashboard Page
                ChangeRootPage(RootPageName.EventDashboardPage);
            }
            catch (Exception e)
            {
                // Errors are logged and the current root stays.
                e.LogException();
            }
        }

        /// <summary>
        /// Opens the event's floor plan in ViewPdfPage, built from the event's
        /// ExhibitorsFloorPlanUri.
        /// </summary>
        public static void GoToEventFloorPlanPage()
        {
            try
            {
                // Without a loaded event there is no EventInfo to read the URI from, so the user
                // is sent to the root page first.
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // A null or empty floor plan URI ends the call with no navigation and no message.
                if (string.IsNullOrEmpty(SelectedEventHelper.Instance.EventInfo.ExhibitorsFloorPlanUri))
                {
                    return;
                }

                // The URI is read again after the check; both reads go to the same
                // SelectedEventHelper.Instance.EventInfo.
                var url = SelectedEventHelper.Instance.EventInfo.ExhibitorsFloorPlanUri;

                // The document is named with the localized FloorPlan string and points at the
                // event's URI; ViewPdfPage receives only this model.
                var documentModel = new DocumentModel
                {
                    DocumentName = LocalizedResources.strings.FloorPlan,
                    DocumentUri = url
                };

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ViewPdfPage(documentModel));
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the games and prizes page when the loaded event has games turned on.
        /// </summary>
        public static void GoToGamesAndPrizesPage()
        {
            try
            {
                // The event must be loaded before EventInfo.AreGamesEnabled can be read.
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // When games are off for the event, the request is dropped silently.
                if (!SelectedEventHelper.Instance.EventInfo.AreGamesEnabled)
                {
                    return;
                }

                // The duplicate check runs last, after both event conditions have passed.
                if (IsPageAlreadyShown(typeof(GamesAndPrizesPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new GamesAndPrizesPage());
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the event information page for the loaded event; the page takes no arguments.
        /// </summary>
        public static void GoToEventInfoPage()
        {
            try
            {
                // Every page from here on needs SelectedEventHelper to hold an event; otherwise
                // the user goes back to the root page.
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(EventInfoPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new EventInfoPage());
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// The agenda is the session list page for the loaded event.
        /// </summary>
        public static void GoToEventAgendaPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(SessionListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SessionListPage());
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes one session's detail page for sessionId.
        /// </summary>
        public static void GoToEventSessionDetailPage(int sessionId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // The duplicate check compares types only, not ids: with SessionPage(5) on top, a
                // call for session 7 returns without navigating.
                if (IsPageAlreadyShown(typeof(SessionPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SessionPage(sessionId));
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the speaker list for the loaded event.
        /// </summary>
        public static void GoToEventSpeakerListPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(SpeakerListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SpeakerListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes a speaker detail page for the given event person id.
        /// </summary>
        public static void GoToEventSpeakerDetailPage(int eventPersonId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // The type-only comparison means another speaker cannot be opened directly from a
                // SpeakerPage on top.
                if (IsPageAlreadyShown(typeof(SpeakerPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SpeakerPage(eventPersonId));
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the attendee list for the loaded event.
        /// </summary>
        public static void GoToEventAttendeeListPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(AttendeeListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new AttendeeListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Shows attendee selection as a popup instead of a page on the flyout detail stack.
        /// </summary>
        public static void GoToAttendeeSelectionPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // This duplicate check reads the detail NavigationStack, the same as for stacked
                // pages.
                if (IsPageAlreadyShown(typeof(AttendeeSelectionPopupPage)))
                {
                    return;
                }

                // The popup goes through Rg.Plugins.Popup's PopupNavigation singleton, and the
                // task it returns is not awaited.
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AttendeeSelectionPopupPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes an attendee's detail page and hands it the list item view model the caller
        /// already holds, so the same instance is shared.
        /// </summary>
        public static void GoToEventAttendeeDetailPage(ViewModel.Event.AttendeeList.AttendeeListItemViewModel attendeeListItemViewModel)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // The page class has the same name as its namespace, so it is written out in full
                // both here and in the push below.
                if (IsPageAlreadyShown(typeof(Views.Event.Attendee.Attendee)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new Views.Event.Attendee.Attendee(attendeeListItemViewModel));
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the exhibitor list for the loaded event.
        /// </summary>
        public static void GoToEventExhibitorListPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(ExhibitorListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ExhibitorListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }


        /// <summary>
        /// Pushes the notes summary page for the loaded event.
        /// </summary>
        public static void GoToNotesSummaryPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(NotesSummary)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new NotesSummary());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the session note list. Both parameters have defaults, 0 and an empty string,
        /// which are passed through to the page unchanged.
        /// </summary>
        public static void GoToSessionNoteListPage(int selectedSessionId = 0, string selectedSessionTitle = "")
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(SessionNoteList)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SessionNoteList(selectedSessionId, selectedSessionTitle));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the add-session-note page; sessionId defaults to 0 and is passed through
        /// unchanged.
        /// </summary>
        public static void GoToAddSessionNotePage(int sessionId = 0)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // A second add request while the add page is on top does nothing.
                if (IsPageAlreadyShown(typeof(AddSessionNote)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new AddSessionNote(sessionId));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the add-speaker-note page; speakerId defaults to 0 and is passed through.
        /// </summary>
        public static void GoToAddSpeakerNotePage(int speakerId = 0)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(AddSpeakerNote)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new AddSpeakerNote(speakerId));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the add-exhibitor-note page; exhibitorId defaults to 0 and is passed through.
        /// </summary>
        public static void GoToAddExhibitorNotePage(int exhibitorId = 0)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(AddExhibitorNote)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new AddExhibitorNote(exhibitorId));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the speaker note list with optional id and name, defaulting to 0 and an empty
        /// string.
        /// </summary>
        public static void GoToSpeakerNoteListPage(int selectedSpeakerId = 0, string selectedSpeakerName = "")
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(SpeakerNoteList)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SpeakerNoteList(selectedSpeakerId, selectedSpeakerName));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the exhibitor note list with optional id and name, defaulting to 0 and an empty
        /// string.
        /// </summary>
        public static void GoToExhibitorNoteListPage(int selectedExhibitorId = 0, string selectedExhibitorName = "")
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(ExhibitorNoteList)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ExhibitorNoteList(selectedExhibitorId, selectedExhibitorName));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes an exhibitor detail page for eventExhibitorId.
        /// </summary>
        public static void GoToEventExhibitorDetailPage(int eventExhibitorId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // As with the other detail pages, a second exhibitor is not opened over an
                // ExhibitorPage already on top.
                if (IsPageAlreadyShown(typeof(ExhibitorPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ExhibitorPage(eventExhibitorId));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes a PDF viewer for any document. The method is async void, so callers cannot await
        /// it, but awaiting PushAsync here keeps errors from the push inside this try block.
        /// </summary>
        public static async void GoToViewPdfPage(DocumentModel documentModel)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // Unlike GoToEventFloorPlanPage, this path is guarded against stacking a second
                // ViewPdfPage.
                if (IsPageAlreadyShown(typeof(ViewPdfPage)))
                {
                    return;
                }

                // The push is awaited, so a failed push is caught and logged below instead of
                // being lost in an unobserved task.
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ViewPdfPage(documentModel));
            }
            catch (Exception e)
            {
                // Errors from the guards or the awaited push are logged.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the sponsor list for the loaded event.
        /// </summary>
        public static void GoToEventSponsorListPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(SponsorListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SponsorListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the event photo list for the loaded event.
        /// </summary>
        public static void GoToEventPhotosPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(PhotoListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new PhotoListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes a sponsor detail page for eventSponsorId; the duplicate check is by type only.
        /// </summary>
        public static void GoToEventSponsorDetailPage(int eventSponsorId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(SponsorPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SponsorPage(eventSponsorId));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        

        /// <summary>
        /// Pushes the meeting details page, which reads the meeting already chosen in
        /// SelectedMeetingHelper and takes no arguments.
        /// </summary>
        public static void GoToMeetingDetailsPage()
        {
            try
            {
                // Both the event and the meeting must be loaded. Example: with the event loaded
                // but no meeting chosen, GoToRootPage picks the dashboard for both signed-in and
                // signed-out users, because an event is loaded.
                if (!SelectedEventHelper.Instance.IsLoaded() || !SelectedMeetingHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(MeetingDetailsPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new MeetingDetailsPage());
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the add-meeting page, optionally passing an attendee email (null by default)
        /// through to it.
        /// </summary>
        public static void GoToAddMeeting(string attendeeEmail = null)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // The duplicate check runs before the registration check, so a repeated tap on the
                // add page is ignored even for an unregistered user.
                if (IsPageAlreadyShown(typeof(AddMeetingPage)))
                {
                    return;
                }

                // A user who is not registered for the event is sent to the meeting list instead.
                // If the meeting list is already on top, that call returns and the user stays
                // where they are.
                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    // Return to EventMeetingsListPage if user is not registered for the event
                    GoToEventMeetingsListPage();
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new AddMeetingPage(attendeeEmail));
            }
            catch (Exception e)
            {
                // Errors are logged and the call ends quietly.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the meeting update page, with the same two-part guard as the details page: the
        /// event and the meeting must both be loaded.
        /// </summary>
        public static void GoToUpdateMeetingPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded() || !SelectedMeetingHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(UpdateMeetingPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new UpdateMeetingPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the user's registration details for the loaded event.
        /// </summary>
        public static void MyRegistrationDetails()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(MyRegistrationDetailsPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new MyRegistrationDetailsPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Opens the question page in moderation mode: the second constructor argument is false.
        /// </summary>
        public static void GoToModerateQuestionsPage(int sessionId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // The same page type serves both modes, so this check also matches a page opened
                // by GoToAnswerQuestionsPage.
                if (IsPageAlreadyShown(typeof(ModerateQuestionsPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ModerateQuestionsPage(sessionId, false));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }


        /// <summary>
        /// Opens the same ModerateQuestionsPage as the moderation path, with the second argument
        /// set to true.
        /// </summary>
        public static void GoToAnswerQuestionsPage(int sessionId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // Because both modes share a type, an answer request is ignored while a moderation
                // page for any session is on top, and the reverse also holds.
                if (IsPageAlreadyShown(typeof(ModerateQuestionsPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ModerateQuestionsPage(sessionId, true));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }


        /// <summary>
        /// Pushes the page for answering one question. The session id, question id, question text
        /// and attendee name are all passed through unchanged.
        /// </summary>
        public static void GoToAnswerQuestionPage(int sessionId, int questionId, string question, string attendeeName)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(AnswerQuestionPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new AnswerQuestionPage(sessionId, questionId, question, attendeeName));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Tells the poll session selection page which page to open after a session is picked;
        /// navigation only forwards the value to that page.
        /// </summary>
        public enum PollSessionSelectionNextPage
        {
            PostPollPage,
            PollsPage,
        }
        /// <summary>
        /// Pushes the session picker for polls and forwards nextPage to its constructor.
        /// </summary>
        public static void GoToPollSessionSelectionPage(PollSessionSelectionNextPage nextPage)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(PollSessionSelectionPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new PollSessionSelectionPage(nextPage));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the poll list for one session, passing the session id and title through.
        /// </summary>
        public static void GoToPollsPage(int selectedSessionId, string selectedSessionTitle)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(PollListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new PollListPage(selectedSessionId, selectedSessionTitle));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the moderator's poll list for one session, passing the session id and title
        /// through.
        /// </summary>
        public static void GoToModeratorPollListPage(int selectedSessionId, string selectedSessionTitle)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(ModeratorPollListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ModeratorPollListPage(selectedSessionId, selectedSessionTitle));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes a poll detail page. eventId comes from the caller, not from SelectedEventHelper,
        /// although a loaded event is still required.
        /// </summary>
        public static void GoToPollDetailPage(int eventId, int pollId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(PollDetailPage)))
                {
                    return;
                }

                // The page is built before the push; a constructor exception lands in the catch
                // below like a push failure.
                var pollResponsePage = new PollDetailPage(eventId, pollId);

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(pollResponsePage);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the moderator draft poll page. pollId is optional and nullable and is forwarded
        /// unchanged with the session id and title.
        /// </summary>
        public static void GoToNewPollPage(int sessionId, string sessionTitle, int? pollId = null)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // Every draft poll request is dropped while a ModeratorDraftPollPage is on top,
                // whatever pollId it holds.
                if (IsPageAlreadyShown(typeof(ModeratorDraftPollPage)))
                {
                    return;
                }

                var pollResponsePage = new ModeratorDraftPollPage(sessionId, sessionTitle, pollId);

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(pollResponsePage);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes a moderator's view of a posted poll for pollId.
        /// </summary>
        public static void GoToModeratorPostedPollDetailPage(int pollId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(ModeratorPostedPollDetailPage)))
                {
                    return;
                }

                var pollResponsePage = new ModeratorPostedPollDetailPage(pollId);

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(pollResponsePage);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the responses page and shares the caller's ModeratorPostedPollDetailViewModel
        /// instance with it.
        /// </summary>
        public static void GoToModeratorPostedPollResponsesPage(ViewModel.Event.Polls.ModeratorPostedPollDetailViewModel pollDetailViewModel)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(ModeratorPostedPollResponsesPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ModeratorPostedPollResponsesPage(pollDetailViewModel));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        #endregion

        /// <summary>
        /// Account pages from here on have no sign-in or event guard, so they work while the user
        /// is signed out; only the duplicate check applies.
        /// </summary>
        public static void GoToCreateAccountPage(string email)
        {
            try
            {
                if (IsPageAlreadyShown(typeof(CreateAccountPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new CreateAccountPage(email));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the page shown for an email that is not registered; it takes no arguments.
        /// </summary>
        public static void GoToEmailNotRegisteredPage()
        {
            try
            {
                if (IsPageAlreadyShown(typeof(EmailNotRegisteredPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new EmailNotRegisteredPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the forgot-password page for the given email.
        /// </summary>
        public static void GoToForgotPasswordPage(string email)
        {
            try
            {
                if (IsPageAlreadyShown(typeof(ForgotPasswordPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ForgotPasswordPage(email));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Resets to the log-in email root, which also signs the user out, and then pushes the
        /// activation notice on top.
        /// </summary>
        public static void GoToActivationEmailSentPage(string email)
        {
            try
            {
                if (IsPageAlreadyShown(typeof(ActivationEmailSent)))
                {
                    return;
                }

                // MainThread.BeginInvokeOnMainThread runs its action at once when called on the
                // main thread. In that case the new RootPage is already MainPage when the push
                // below runs, and the notice sits over the log-in email page.
                ChangeRootPage(RootPageName.LogInEmailPage);

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ActivationEmailSent(email));
            }
            catch (Exception e)
            {
                // A failure in either step is logged, so the root may already have changed without
                // the notice being shown.
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the activation-required page for the given email; unlike the sent-email page, it
        /// keeps the current root.
        /// </summary>
        public static void GoToActivationRequiredPage(string email)
        {
            try
            {
                if (IsPageAlreadyShown(typeof(ActivationRequiredPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ActivationRequiredPage(email));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the notice that a password reset email was sent, over the current stack.
        /// </summary>
        public static void GoToPasswordResetEmailSentPage(string email)
        {
            try
            {
                if (IsPageAlreadyShown(typeof(PasswordResetEmailSent)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new PasswordResetEmailSent(email));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the meeting list. GoToAddMeeting also falls back here when the user is not
        /// registered for the event.
        /// </summary>
        public static void GoToEventMeetingsListPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                // When the list is already on top, the fallback from GoToAddMeeting ends here and
                // nothing moves.
                if (IsPageAlreadyShown(typeof(MeetingListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new MeetingListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the conversation list. GoToConversationDetailPage also falls back here for users
        /// not registered for the event.
        /// </summary>
        public static void GoToEventConversationListPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(ConversationListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ConversationListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes a conversation with the given recipient email. The user must be registered for
        /// the loaded event.
        /// </summary>
        public static void GoToConversationDetailPage(string recipientEmail)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(ConversationDetailPage)))
                {
                    return;
                }

                // The registration check comes after the duplicate check. An unregistered user is
                // sent to the conversation list, or stays put if it is already on top.
                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    // Return to ConversationList if user is not registered for event
                    GoToEventConversationListPage();
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ConversationDetailPage(recipientEmail));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the notification list for the loaded event.
        /// </summary>
        public static void GoToEventNotificationListPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(NotificationListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new NotificationListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the settings page with only the duplicate guard, so it is reachable with no user
        /// or event.
        /// </summary>
        public static void GoToSettingsPage()
        {
            try
            {
                if (IsPageAlreadyShown(typeof(SettingsPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SettingsPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the survey list for the loaded event.
        /// </summary>
        public static void GoToSurveyListPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(SurveyListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new SurveyListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes a survey detail page. As with polls, the event id comes from the caller, while
        /// the guard still needs a loaded event.
        /// </summary>
        public static void GoToSurveyDetailPage(int eventId, int surveyId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(SurveyDetailPage)))
                {
                    return;
                }

                // The local variable name says poll, but it holds a SurveyDetailPage, which is
                // what gets pushed.
                var pollResponsePage = new SurveyDetailPage(eventId, surveyId);

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(pollResponsePage);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        
        #endregion


        #region Helpers
        /// <summary>
        /// Reports whether the page on top of the current detail stack has exactly this type.
        /// Subclasses do not match, and pages lower in the stack are ignored. Example: with
        /// [Dashboard, SessionListPage, SessionPage], a check for SessionListPage returns false, so
        /// a second session list gets pushed.
        /// </summary>
        private static bool IsPageAlreadyShown(Type type)
        {
            try
            {
                // The cast assumes MainPage is a FlyoutPage. If it is not, the cast throws and the
                // catch below decides the result.
                var pageList = ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.NavigationStack;

                // Return false if there are no pages in the stack
                if (pageList.Count <= 0)
                {
                    // An empty stack means nothing is shown yet, so navigation goes ahead.
                    return false;
                }

                // Get last page in the stack (this is the View being shown)
                var detailPage = pageList[pageList.Count - 1];

                // Return if this View is already being shown
                return detailPage.GetType() == type;
            }
            catch (Exception e)
            {
                // On any error this returns true, so the caller treats the page as already shown
                // and navigates nowhere. For example, a MainPage that is not a FlyoutPage blocks
                // every push guarded by this check.
                e.LogException();

                // The app does not need to go the the same page over and over
                return true;
            }
        }

        /// <summary>
        /// Replaces Application.Current.MainPage with a new RootPage for the named root, discarding
        /// the whole current flyout and its detail stack. It is the only place in this class where
        /// MainPage is assigned.
        /// </summary>
        private static void ChangeRootPage(RootPageName rootPageName)
        {
            try
            {
                // Choosing the log-in email root always signs the user out first. This is why
                // LogOutAndGoToLogInEmailPage, GoToActivationEmailSentPage and the signed-out
                // branches of LaunchApp and GoToRootPage all clear the sign-in.
                if (rootPageName == RootPageName.LogInEmailPage)
                {
                    // SignOut runs before the new page is built, so the log-in root is created
                    // with the user already signed out.
                    SettingsHelper.Instance.SignOut();
                }

                // The assignment is marshalled to the UI thread because callers such as LaunchApp
                // may run on other threads. On the main thread the action runs immediately.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // The enum value is all the new RootPage receives; which page it shows is
                    // decided inside RootPage.
                    Application.Current.MainPage = new RootPage(rootPageName);
                });
            }
            catch (Exception e)
            {
                // Errors from SignOut or from scheduling the assignment are logged; an exception
                // thrown later inside the queued action is not caught here.
                e.LogException();
            }
        }


        /// <summary>
        /// Pushes the edit page for an existing session note by its id.
        /// </summary>
        public static void GoToUpdateSessionNote(int sessionNoteId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(UpdateSessionNote)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new UpdateSessionNote(sessionNoteId));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the edit page for an existing speaker note by its id.
        /// </summary>
        public static void GoToUpdateSpeakerNote(int speakerNoteId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(UpdateSpeakerNote)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new UpdateSpeakerNote(speakerNoteId));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }


        /// <summary>
        /// Pushes the edit page for an existing exhibitor note by its id.
        /// </summary>
        public static void GoToUpdateExhibitorNote(int exhibitorNoteId)
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(UpdateExhibitorNote)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new UpdateExhibitorNote(exhibitorNoteId));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Pushes the more-info page for the loaded event.
        /// </summary>
        public static void GoToMoreInfoPage()
        {
            try
            {
                if (!SelectedEventHelper.Instance.IsLoaded())
                {
                    // Return to root page if a selected event is not loaded
                    GoToRootPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(MoreInfoPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new MoreInfoPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }



        /// <summary>
        /// Goes back one page in the flyout detail stack. It is async void, so callers cannot await
        /// it, but the awaited pop is still covered by the catch.
        /// </summary>
        public static async void PopNavigationStack()
        {
            try
            {
                // The null-conditional chain covers a null MainPage, Detail or Navigation. A count
                // above 1 keeps the first page of the detail stack in place: with only the root
                // page left, nothing is popped.
                if (((FlyoutPage)Application.Current.MainPage)?.Detail?.Navigation?.NavigationStack != null &&
                    ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.NavigationStack.Count > 1)
                {
                    // The pop is awaited inside the try, so a failing PopAsync is logged instead
                    // of going unobserved.
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
                }
            }
            catch (Exception e)
            {
                // A MainPage that is not a FlyoutPage makes the cast throw, and the error is
                // logged here.
                e.LogException();
            }
        }
        #endregion

        /// <summary>
        /// Names the four pages ChangeRootPage can make the root. The values 0 to 3 are set
        /// explicitly, and only the enum value is passed to the RootPage constructor.
        /// </summary>
        public enum RootPageName
        {
            MyEventsPage = 0,
            EventDashboardPage = 1,
            SearchEventsPage = 2,
            LogInEmailPage = 3,
        }
    }
}
