/*
 * Picks the cell for each side-menu row by the item's destination. The two templates are created
 * once per selector and returned for every row.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;
using MenuItem = Dalladex.Fentevik.Guide.PCL.Models.MenuItem;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    /// <summary>
    /// Side menu rows: the profile entry shows the user's picture, every other entry its icon and
    /// title.
    /// </summary>
    public class MenuItemTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _menuItemTemplate = new DataTemplate(typeof(MenuListViewCell));
        private readonly DataTemplate _profileSettingsTemplate = new DataTemplate(typeof(MenuListProfileSettingsViewCell));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            try
            {
                // A null item or one that is not a MenuItem makes the comparison false, so it gets
                // the ordinary template.
                return (item as MenuItem)?.Destination == MenuItem.Destinations.Profile ? _profileSettingsTemplate : _menuItemTemplate;
            }
            catch (Exception ex)
            {
                ex.LogException();
                // Any failure is logged and the row falls back to the ordinary icon-and-title
                // cell.
                return _menuItemTemplate;
            }
        }
    }
}
