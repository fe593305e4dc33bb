using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Helpers
{
    /// <summary>
    /// One group of a grouped ListView: Key is the group's header (GroupDisplayBinding), the items
    /// are its rows.
    /// </summary>
    public class ListViewGroupingClass<TKey, TItem> : ObservableCollection<TItem>
    {
        public TKey Key { get; }

        public ListViewGroupingClass(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }
    }
}
