/*
 * One side menu entry: a title, an icon path and the Destinations value that picks the page it
 * opens.
 */
namespace Dalladex.Fentevik.LeadRetrieval.PCL.Models
{
    public class MenuItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Destinations Destination { get; set; }

        public enum Destinations
        {
            LeadList,
            ExportLeads,
            LogIn,
            LogOut,
            EventList,
            Settings
        }
    }
}
