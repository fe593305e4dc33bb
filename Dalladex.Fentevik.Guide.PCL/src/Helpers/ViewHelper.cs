/*
 * Gives the position and size of a Xamarin.Forms view as a System.Drawing.Rectangle.
 * GetBoundingRectangle accepts any object, GetAbsoluteBounds adds the view's offset to those of
 * each View ancestor, and ToSystemRectangle truncates the result to integers. Anything that is not
 * a View, or any exception, yields Rectangle.Empty.
 */
using System;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    public static class ViewHelper
    {
        public static System.Drawing.Rectangle GetBoundingRectangle(object element)
        {
            try
            {
                // The type pattern also rejects null, so null returns Empty without logging.
                if (!(element is View viewElement))
                {
                    return System.Drawing.Rectangle.Empty;
                }

                return viewElement.GetAbsoluteBounds().ToSystemRectangle();
            }
            catch (Exception ex)
            {
                ex.LogException();
                return System.Drawing.Rectangle.Empty;
            }
        }

        private static Xamarin.Forms.Rectangle GetAbsoluteBounds(this View element)
        {
            try
            {
                if (element == null) { return default(Xamarin.Forms.Rectangle); }

                // Sums X/Y up the parent chain; non-View parents such as
                // pages add nothing. Scroll offsets and transforms are not included.
                var absoluteX = element.X;
                var absoluteY = element.Y;
                var parent = element.Parent;
                while (parent != null)
                {
                    var parentView = parent as View;
                    if (parentView != null)
                    {
                        absoluteX += parentView.X;
                        absoluteY += parentView.Y;
                    }

                    parent = parent.Parent;
                }

                // Width and Height come from the element alone; only the origin is accumulated.
                return new Xamarin.Forms.Rectangle(absoluteX, absoluteY, element.Width, element.Height);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return default(Xamarin.Forms.Rectangle);
            }
        }

        private static System.Drawing.Rectangle ToSystemRectangle(this Xamarin.Forms.Rectangle rect)
        {
            try
            {
                // Casting truncates toward zero, so X 10.7 becomes 10 and Width 99.9 becomes 99.
                return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return System.Drawing.Rectangle.Empty;
            }
        }
    }
}
