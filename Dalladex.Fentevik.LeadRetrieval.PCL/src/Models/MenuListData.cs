/*
 * Builds the side menu as MenuItem entries in display order, chosen by a NavigationService root
 * page name. Titles are read from the localized strings once, at construction, so a later language
 * change shows only in a new instance.
 */
using System.Collections.Generic;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Models
{
    /// <summary>
    /// The side menu's entries for the root page shown: the lead pages only while capturing for
    /// an event, log in only while signed out.
    /// </summary>
    public class MenuListData : List<MenuItem>
    {
        public MenuListData(NavigationService.RootPageName rootPageName)
        {
            // The signed-out case returns early with only log in and settings.
            if (rootPageName == NavigationService.RootPageName.LogInEmailPage)
            {
                Add(new MenuItem { Title = strings.LogIn, Destination = MenuItem.Destinations.LogIn });
                Add(new MenuItem { Title = strings.Settings, Destination = MenuItem.Destinations.Settings });
                return;
            }

            if (rootPageName == NavigationService.RootPageName.CaptureLead)
            {
                Add(new MenuItem { Title = strings.LeadList, Destination = MenuItem.Destinations.LeadList });
                Add(new MenuItem { Title = strings.ExportLeads, Destination = MenuItem.Destinations.ExportLeads });
            }

            // Every root page except the log-in one ends with these three entries. The capture
            // page therefore gets five entries and any other page gets three.
            Add(new MenuItem { Title = strings.EventList, Destination = MenuItem.Destinations.EventList });
            Add(new MenuItem { Title = strings.Settings, Destination = MenuItem.Destinations.Settings });
            Add(new MenuItem { Title = strings.LogOut, Destination = MenuItem.Destinations.LogOut });
        }
    }
}
