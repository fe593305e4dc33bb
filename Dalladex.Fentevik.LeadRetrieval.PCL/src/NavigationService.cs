/*
 * Routes the app between screens with static methods. Root changes (login, event list, capture
 * lead) replace Application.Current.MainPage with a new RootPage, which drops the old page and its
 * stack. Other screens are pushed onto the Detail navigation stack of the current FlyoutPage.
 * These pushes assume the MainPage is a FlyoutPage; if it is not, the cast throws and the
 * exception is only logged. Push methods first ask IsPageAlreadyShown so the same page is not
 * stacked twice. Each public method catches and logs exceptions instead of throwing to callers.
 */
using System;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Dalladex.Fentevik.LeadRetrieval.PCL.Views;
using Dalladex.Fentevik.LeadRetrieval.PCL.Views.Account;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL
{
    public static class NavigationService
    {
        /// <summary>
        /// Picks the root in this order: a user who is not signed in goes to login; a loaded event
        /// whose leads app flag is true goes to capture lead; anything else goes to the event list.
        /// Passing false skips refreshing EventList, for callers that already hold fresh data.
        /// </summary>
        public static void GoToHomePage(bool reloadEventList = true)
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    GoToLogInEmailPage();
                    return;
                }

                if (reloadEventList)
                {
                    EventList.Instance.ReloadEventList();
                }

                // Only an explicit true enables capture. A false or missing flag falls through to
                // the event list.
                if (SelectedEvent.Instance.IsLoaded() && SelectedEvent.Instance.Event.IsLeadsAppEnabled == true)
                {
                    ChangeRootPage(RootPageName.CaptureLead);
                }
                else //user doesn't have any event or has an assigned event with Leads Retrieval app disabled
                {
                    ChangeRootPage(RootPageName.EventList);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// Signing out comes first, so every route into the login page also clears the stored
        /// session. The optional email is passed on to the RootPage.
        /// </summary>
        public static void GoToLogInEmailPage(string email = null)
        {
            try
            {
                Settings.Instance.SignOut();

                ChangeRootPage(RootPageName.LogInEmailPage, email);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public static void GoToLogInPasswordPage(string email)
        {
            try
            {
                // If a LogInPasswordPage is already on top of the stack, nothing happens, so
                // repeated requests do not stack duplicates. The other push methods below use the
                // same guard.
                if (IsPageAlreadyShown(typeof(LogInPasswordPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new LogInPasswordPage(email));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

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

        public static void GoToPasswordResetEmailSentPage(string email)
        {
            try
            {
                if (IsPageAlreadyShown(typeof(PasswordResetEmailSentPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new PasswordResetEmailSentPage(email));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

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

        public static void GoToActivationEmailSentPage(string email)
        {
            try
            {
                if (IsPageAlreadyShown(typeof(ActivationEmailSentPage)))
                {
                    return;
                }

                // The root is reset to login first. After this call, Application.Current.MainPage
                // is the new RootPage, so the confirmation page is pushed onto the new root's
                // stack, not the old one.
                ChangeRootPage(RootPageName.LogInEmailPage);

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ActivationEmailSentPage(email));
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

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

        public static void GoToEmailNotAllowedForExhibitorPage()
        {
            try
            {
                if (IsPageAlreadyShown(typeof(EmailNotAllowedForExhibitorPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new EmailNotAllowedForExhibitorPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public static void GoToCaptureLeadPage()
        {
            try
            {
                // Both capture pages count as "already on capture". If either one is on top, the
                // root is not rebuilt.
                if (IsPageAlreadyShown(typeof(CaptureLeadPage)) || IsPageAlreadyShown(typeof(CaptureLeadByNamePage)))
                {
                    return;
                }

                // This rebuilds the whole root instead of pushing, so any pages stacked above the
                // old root are dropped.
                ChangeRootPage(RootPageName.CaptureLead);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public static void GoToExhibitorEventListPage()
        {
            try
            {
                if (IsPageAlreadyShown(typeof(EventListPage)))
                {
                    return;
                }

                ChangeRootPage(RootPageName.EventList);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public static void GoToLeadListPage()
        {
            try
            {
                // Lead pages need a session. A user who is not signed in is sent to login, which
                // also calls SignOut.
                if (!Settings.Instance.IsUserSignedIn())
                {
                    GoToLogInEmailPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(LeadListPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new LeadListPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public static void GoToExportLeadsPage()
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    GoToLogInEmailPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(ExportLeadsPage)))
                {
                    return;
                }

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ExportLeadsPage());
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public static void GoToLeadDetailsPage(Api.Models.LeadRetrieval.LeadDetailsModel leadDetailsModel)
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    GoToLogInEmailPage();
                    return;
                }

                if (IsPageAlreadyShown(typeof(LeadDetailsPage)))
                {
                    return;
                }

                var page = new LeadDetailsPage(leadDetailsModel);

                ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(page);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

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
        /// Declared async void, so callers cannot await the pop. An exception from PopAsync can
        /// only be handled by the catch here.
        /// </summary>
        public static async void PopNavigationStack()
        {
            try
            {
                // The stack must hold more than one page, so the root page is never popped. For
                // example, a stack of [EventListPage] does nothing, while [EventListPage,
                // LeadListPage] pops LeadListPage. If any link in the chain is null, the count is
                // null and the comparison is false.
                if (((FlyoutPage)Application.Current.MainPage)?.Detail?.Navigation?.NavigationStack?.Count > 1)
                {
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private static bool IsPageAlreadyShown(Type type)
        {
            try
            {
                // Using "as" instead of a cast means a MainPage that is not a FlyoutPage yields
                // null here, not an exception.
                var navigationStack = (Application.Current.MainPage as FlyoutPage)?.Detail?.Navigation?.NavigationStack;
                // Only the top page is checked, and its type must match exactly. With a stack of
                // [EventListPage, LeadListPage], asking about LeadListPage gives true and asking
                // about EventListPage gives false. An empty or null stack gives false.
                return navigationStack?.Count > 0 && navigationStack[navigationStack.Count - 1].GetType() == type;
            }
            catch (Exception e)
            {
                e.LogException();
                // Returning true on failure makes the caller skip navigation, so a broken stack is
                // not pushed onto.
                return true;
            }
        }

        /// <summary>
        /// There is no try/catch here. Exceptions reach the catch of the calling Go* method.
        /// </summary>
        private static void ChangeRootPage(RootPageName rootPageName, string email = null)
        {
            Application.Current.MainPage = new RootPage(rootPageName, email);
        }

        /// <summary>
        /// Tells RootPage which root screen to build.
        /// </summary>
        public enum RootPageName
        {
            EventList,
            CaptureLead,
            LogInEmailPage
        }
    }
}
