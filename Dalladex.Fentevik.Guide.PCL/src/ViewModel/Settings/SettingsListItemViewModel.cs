/*
 * Describes one row of the settings list; Language is the only defined row type.
 */
namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Settings
{
    public class SettingsListItemViewModel
    {
        public enum SettingsListItemType
        {
            Language = 0
        }

        public SettingsListItemType Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
