using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// One group of a grouped ListView: the items under a header, with the header's key.
    /// </summary>
    public class ListViewGroupingClass<TKey, TItem> : ObservableCollection<TItem>
    {
        public ListViewGroupingClass(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }

        public TKey Key { get; }
    }
}
