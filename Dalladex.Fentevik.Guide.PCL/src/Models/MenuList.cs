/*
 * Builds the side menu for a given root page as an ordered list of MenuItem entries. The
 * constructor reads the sign-in state from SettingsHelper and the current event from
 * SelectedEventHelper once, then calls one private builder chosen by the page. Each builder
 * appends entries with Add, so the list order is the menu order. A page not handled by the switch
 * leaves the list empty, and any exception is logged rather than thrown, which can leave a partly
 * filled list.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using System;
using System.Collections.Generic;

namespace Dalladex.Fentevik.Guide.PCL.Models
{
    public class MenuList : List<MenuItem>
    {
        public MenuList(NavigationService.RootPageName rootPageName)
        {
            try
            {
                var isUserSignedIn = SettingsHelper.Instance.IsUserSignedIn();
                var eventInfo = SelectedEventHelper.Instance.EventInfo;
                switch (rootPageName)
                {
                    case NavigationService.RootPageName.MyEventsPage:
                        MyEventsPageMenuItems(isUserSignedIn);
                        break;
                    case NavigationService.RootPageName.EventDashboardPage:
                        EventDashboardPageMenuItems(isUserSignedIn, eventInfo);
                        break;
                    case NavigationService.RootPageName.SearchEventsPage:
                        SearchEventsPageMenuItems(isUserSignedIn);
                        break;
                    case NavigationService.RootPageName.LogInEmailPage:
                        SignInPageMenuItems();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region "Private methods"
        /// <summary>
        /// Signed-in users get My Events, Search Events, an optional Reload Event, Settings and
        /// Sign Out in that order; signed-out users get Search Events, Settings and Sign In.
        /// </summary>
        private void MyEventsPageMenuItems(bool isUserSignedIn)
        {
            try
            {

                if (isUserSignedIn)
                {
                    Add(MenuItems.GetMyEventsMenuItem());
                    Add(MenuItems.GetSearchEventsMenuItem());

                    // The && stops before EventInfo is read when no event is loaded, so Reload
                    // appears only when an event is loaded and its guide app flag is set.
                    if (SelectedEventHelper.Instance.IsLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                    {
                        Add(MenuItems.GetReloadEventMenuItem());
                    }

                    Add(MenuItems.GetSettingsMenuItem());
                    Add(MenuItems.GetSignOutMenuItem());
                }
                else
                {
                    Add(MenuItems.GetSearchEventsMenuItem());
                    Add(MenuItems.GetSettingsMenuItem());
                    Add(MenuItems.GetSignInMenuItem());
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Gives the same entries as the My Events page, preceded by a Profile entry when the
        /// passed event info is non-null and the user is registered for the event; that profile
        /// check does not depend on sign-in state.
        /// </summary>
        private void EventDashboardPageMenuItems(bool isUserSignedIn, Api.Models.Guide.EventInfoModel eventInfo)
        {
            try
            {
                if (eventInfo != null && SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    Add(MenuItems.GetProfileMenuItem());
                }

                if (isUserSignedIn)
                {
                    Add(MenuItems.GetMyEventsMenuItem());
                    Add(MenuItems.GetSearchEventsMenuItem());

                    // The reload check reads EventInfo from the helper again instead of using the
                    // eventInfo parameter captured in the constructor.
                    if (SelectedEventHelper.Instance.IsLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                    {
                        Add(MenuItems.GetReloadEventMenuItem());
                    }

                    Add(MenuItems.GetSettingsMenuItem());
                    Add(MenuItems.GetSignOutMenuItem());
                }
                else
                {
                    Add(MenuItems.GetSearchEventsMenuItem());
                    Add(MenuItems.GetSettingsMenuItem());
                    Add(MenuItems.GetSignInMenuItem());
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Produces the same entries, in the same order, as the My Events page.
        /// </summary>
        private void SearchEventsPageMenuItems(bool isUserSignedIn)
        {
            try
            {
                if (isUserSignedIn)
                {
                    Add(MenuItems.GetMyEventsMenuItem());
                    Add(MenuItems.GetSearchEventsMenuItem());

                    if (SelectedEventHelper.Instance.IsLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                    {
                        Add(MenuItems.GetReloadEventMenuItem());
                    }

                    Add(MenuItems.GetSettingsMenuItem());
                    Add(MenuItems.GetSignOutMenuItem());
                }
                else
                {
                    Add(MenuItems.GetSearchEventsMenuItem());
                    Add(MenuItems.GetSettingsMenuItem());
                    Add(MenuItems.GetSignInMenuItem());
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Always gives the signed-out set, whether or not the user is signed in, because no
        /// sign-in state is passed here.
        /// </summary>
        private void SignInPageMenuItems()
        {
            try
            {
                Add(MenuItems.GetSearchEventsMenuItem());
                Add(MenuItems.GetSettingsMenuItem());
                Add(MenuItems.GetSignInMenuItem());
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
