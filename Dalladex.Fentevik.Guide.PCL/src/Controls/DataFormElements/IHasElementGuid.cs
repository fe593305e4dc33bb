/*
 * Gives an element an optional Guid identifier that may be null.
 */
using System;
namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public interface IHasElementGuid
    {
        Guid? ElementId { get; }
    }
}
