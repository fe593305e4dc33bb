/*
 * Shows a rating as five star images, each full, half or empty, so the rating is drawn in
 * half-star steps. Changing the Rating bindable property calls GenerateDisplay, which rebuilds all
 * five images and the layout from scratch. UpdateStarsDisplay then asks GetStarFileName for each
 * star's image, and that method compares the doubled, rounded Rating with per-star thresholds.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class ShowRatingControl : ContentView
    {
        /// <summary>
        /// The change callback rebuilds the whole display, so every new value replaces all the
        /// images rather than updating them in place.
        /// </summary>
        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create(nameof(Rating), typeof(double), typeof(ShowRatingControl), 0.0, BindingMode.OneWay, null,
                (bindable, value, newValue) => ((ShowRatingControl)bindable).GenerateDisplay(), null, null, null);
        private List<Image> StarImages { get; set; }

        public ShowRatingControl()
        {
            GenerateDisplay();
        }

        public double Rating
        {
            // Returns the stored value doubled and rounded, not the stored value itself. For
            // example, 3.5 becomes 7. Math.Round rounds midpoints to even, so 1.25 gives 2.5,
            // which becomes 2.
            get { return (int)Math.Round((double)GetValue(RatingProperty) * 2); }
            set
            {
                SetValue(RatingProperty, value);
            }
        }

        private void GenerateDisplay()
        {
            StarImages = new List<Image>();
            for (int i = 0; i < 5; i++)
            {
                StarImages.Add(new Image());
            }

            var rootStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Padding = 0,
                Spacing = 0,
                Children = { StarImages[0], StarImages[1], StarImages[2], StarImages[3], StarImages[4] }
            };
            // Runs before Content is assigned; the images are already in the layout, so their
            // sources are set either way.
            UpdateStarsDisplay();
            Content = rootStackLayout;
        }

        public void UpdateStarsDisplay()
        {
            for (int i = 0; i < StarImages.Count; i++)
            {
                StarImages[i].Source = GetStarFileName(i);
            }
        }

        private string GetStarFileName(int position)
        {
            // Star i needs 2*(i+1) half-units to be full and one less to be half. With a Rating of
            // 7, stars 0 to 2 are full, star 3 is half (7 >= 7) and star 4 is empty.
            int starRating = (position + 1) * 2;
            if (Rating >= starRating)
            {
                return StringHelper.PrependFolderNameToUwpImageName("star_full_small.png");
            }
            if (Rating >= starRating - 1)
            {
                return StringHelper.PrependFolderNameToUwpImageName("star_half_small.png");
            }
            return StringHelper.PrependFolderNameToUwpImageName("star_empty_small.png");
        }
    }
}
