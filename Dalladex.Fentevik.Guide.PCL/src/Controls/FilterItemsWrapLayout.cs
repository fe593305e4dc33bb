using System;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    /// <summary>
    /// Lays its children out left to right and starts a new row when the next one does not fit,
    /// with Spacing between children and between rows.
    /// </summary>
    public class FilterItemsWrapLayout : Layout<View>
    {
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(FilterItemsWrapLayout), 5.0,
                propertyChanged: (bindable, oldValue, newValue) => ((FilterItemsWrapLayout)bindable).InvalidateLayout());

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = ArrangeChildren(widthConstraint, heightConstraint, false, 0, 0);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            ArrangeChildren(width, height, true, x, y);
        }

        /// <summary>
        /// Walks the visible children row by row; places them when layout is set, and returns the
        /// size they take either way.
        /// </summary>
        private Size ArrangeChildren(double widthConstraint, double heightConstraint, bool layout, double x, double y)
        {
            double rowX = 0, rowY = 0, rowHeight = 0, usedWidth = 0;

            foreach (var child in Children)
            {
                if (!child.IsVisible)
                {
                    continue;
                }

                var childSize = child.Measure(widthConstraint, heightConstraint, MeasureFlags.IncludeMargins).Request;
                if (rowX > 0 && rowX + childSize.Width > widthConstraint)
                {
                    rowX = 0;
                    rowY += rowHeight + Spacing;
                    rowHeight = 0;
                }

                if (layout)
                {
                    LayoutChildIntoBoundingRegion(child, new Rectangle(x + rowX, y + rowY, childSize.Width, childSize.Height));
                }

                rowX += childSize.Width + Spacing;
                rowHeight = Math.Max(rowHeight, childSize.Height);
                usedWidth = Math.Max(usedWidth, rowX - Spacing);
            }

            return new Size(usedWidth, rowY + rowHeight);
        }
    }
}
