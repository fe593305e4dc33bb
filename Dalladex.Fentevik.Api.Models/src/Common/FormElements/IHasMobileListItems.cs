/*
 * Lets a form element expose a settable list of string items.
 */
using System.Collections.Generic;

namespace Dalladex.Fentevik.Api.Models.Common.FormElements
{
    public interface IHasMobileListItems
    {
        List<string> Items { get; set; }
    }
}
