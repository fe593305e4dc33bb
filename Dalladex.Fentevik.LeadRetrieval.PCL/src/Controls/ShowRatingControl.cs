/*
 * Shows a row of five star images for a bindable rating, each one full, half or empty. Any change
 * to Rating rebuilds the images through GenerateDisplay, which then calls UpdateStarsDisplay to
 * choose each image from the doubled Rating.
 */
using System;
using System.Collections.Generic;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers;
using Xamarin.Forms;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Controls {

    class ShowRatingControl : ContentView {
        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create("Rating",
                                    typeof (double),
                                    typeof (ShowRatingControl),
                                    0.0, BindingMode.TwoWay,
                                    propertyChanged: (bindable,
                                                      value,
                                                      newValue) => {
                                        // Each change rebuilds all five images and replaces
                                        // Content, rather than only updating their sources.
                                        var c = bindable as ShowRatingControl;
                                        c.GenerateDisplay();
                                    });

        List<Image> StarImages { get; set; }

        public ShowRatingControl() {
            // Building here means StarImages exists before UpdateStarsDisplay runs; the default of
            // 0.0 shows five empty stars.
            GenerateDisplay();
        }

        public double Rating {
            get {
                // Returns the stored value doubled and rounded to whole half-star units, not the
                // stored value; 3.4 gives 7. Math.Round rounds halves to even, so 1.25 gives 2.
                return (int) Math.Round((double) GetValue(RatingProperty)*2);
            }
            set {
                SetValue(RatingProperty, value);
            }
        }

        void GenerateDisplay() {
            StarImages = new List<Image>();
            for (var i = 0; i < 5; i++) {
                StarImages.Add(new Image());
            }
            var grid = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, Padding = 0, Spacing = 0 };
            grid.Children.Add(StarImages[0]);
            grid.Children.Add(StarImages[1]);
            grid.Children.Add(StarImages[2]);
            grid.Children.Add(StarImages[3]);
            grid.Children.Add(StarImages[4]);

            UpdateStarsDisplay();

            Content = grid;
        }

        public void UpdateStarsDisplay() {
            for (var i = 0; i < StarImages.Count; i++) {
                StarImages[i].Source = GetStarFileName(i);
            }
        }

        string GetStarFileName(int position) {
            // The star at position i is full when the half-star count reaches 2(i+1), and half
            // when it reaches one less; with 7, positions 0-2 are full, 3 is half and 4 is empty.
            int currentStarValue = (position + 1)*2;
            if (Rating >= currentStarValue) {
                return StringHelper.PrependFolderNameToUwpImageName("star_full_small.png");
            } else if (Rating>=currentStarValue-1) {
                return StringHelper.PrependFolderNameToUwpImageName("star_half_small.png");
            } else {
                return StringHelper.PrependFolderNameToUwpImageName("star_empty_small.png");
            }
        }
    }
}
