/*
 * Appends every item of one list to another, in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalladex.Fentevik.Guide.PCL.Helpers.Extensions
{
    public static class IListExtension
    {
        /// <summary>
        ///     Adds a specified range of collection
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IList<T> range)
        {
            try
            {
                // A null or empty range does nothing. The target list is not checked, so a null
                // list throws at Add and is logged.
                if (range == null || !range.Any())
                {
                    return;
                }

                foreach (var item in range)
                {
                    list.Add(item);
                }
            }
            catch (Exception x)
            {
                // If Add fails partway, for example on a read-only list, the items already added
                // stay.
                x.LogException();
            }
        }
    }
}
