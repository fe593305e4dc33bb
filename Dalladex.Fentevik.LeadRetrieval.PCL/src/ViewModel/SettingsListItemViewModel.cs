/*
 * One row of the settings list: the setting it changes, a title and a description.
 */
namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    public class SettingsListItemViewModel
    {
        public SettingsListType Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
