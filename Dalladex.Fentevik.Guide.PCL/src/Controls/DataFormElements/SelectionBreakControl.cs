/*
 * Renders a selection-break element as an empty, 30-unit-tall layout used as Content, which works
 * as vertical spacing between questions. Setup errors are logged.
 */
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls.DataFormElements
{
    public class SelectionBreakControl : DataFormElementControl<MobileSelectionBreakFormElement>
    {
        public SelectionBreakControl(MobileSelectionBreakFormElement mobileSelectionBreakFormElement) : base(mobileSelectionBreakFormElement)
        {
            try
            {
                if (FormElement == null || FormElement.InvisibleToAttendee)
                {
                    return;
                }

                var selectionBreakStackLayout = new StackLayout
                {
                    HeightRequest = 30
                };

                Content = selectionBreakStackLayout;
            }
            catch(System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
