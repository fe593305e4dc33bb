/*
 * Lets a form element flag an extra option and keep that option's string value.
 */
namespace Dalladex.Fentevik.Api.Models.Common.FormElements
{
    public interface IHasOtherOption
    {
        bool IncludeOtherOption { get; set; }

        string OtherValue { get; set; }
    }
}
