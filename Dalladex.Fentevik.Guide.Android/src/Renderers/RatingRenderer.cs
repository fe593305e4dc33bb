/*
 * Draws a RatingControl as a horizontal row of five star images, each tagged with its index, where
 * the first Value stars use the filled drawable. _starState records which index currently shows a
 * filled image and is written only by GetStarIcon, so every image swap goes through it. A tap on
 * an editable star and an outside change of Value both end in UpdateStars. UpdateStars stores the
 * new value and either fills the stars up to the chosen index or empties the ones above it.
 * IsReadOnly is copied into _isReadOnly and checked on each tap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.Controls;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android;
[assembly: Xamarin.Forms.ExportRenderer(typeof(RatingControl), typeof(Dalladex.Fentevik.Guide.Android.Renderers.RatingRenderer))]

namespace Dalladex.Fentevik.Guide.Android.Renderers
{
    /// <summary>
    /// Horizontal Stack View to position Image in horizontal for rating.
    /// </summary>
    class RatingRenderer : ViewRenderer<RatingControl, LinearLayout>
    {
        #region private members

        /// <summary>
        /// To verify the view is Read-Only/Editable view.
        /// </summary>
        private bool _isReadOnly;

        /// <summary>
        /// To store filled/Unfilled Stars array.
        /// </summary>
        private readonly Dictionary<int, bool> _starState;

        /// <summary>
        /// Declare number of stars.
        /// </summary>
        private readonly int _noOfStars = 5;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context.</param>
        public RatingRenderer(Context context) : base(context)
        {
            // Keys 0 to 4 are added by GetStarIcon when InitializeUiComponent builds the row.
            _starState = new Dictionary<int, bool>();
        }

        #endregion

        #region protected methods

        protected override void OnElementChanged(ElementChangedEventArgs<RatingControl> e)
        {
            try
            {
                base.OnElementChanged(e);
                // A detached element leaves the current row unchanged.
                if (e.NewElement == null)
                {
                    return;
                }
                // The row is built only once; a later element change does not rebuild it.
                if (Control == null)
                {
                    var horizontalLayout = new LinearLayout(Context)
                    {
                        Orientation = Orientation.Horizontal
                    };
                    SetNativeControl(horizontalLayout);
                    InitializeUiComponent();
                }
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }

        /// <summary>
        /// To handle changes.
        /// Handle Native control changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event Arguments.</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Set star value when value property changed
                if (e.PropertyName == RatingControl.ValueProperty.PropertyName)
                {
                    var ratingView = sender as RatingControl;
                    if (ratingView != null)
                    {
                        var value = ratingView.Value;
                        // Converts the 1-based Value to a star index; Value 4 gives index 3, and
                        // Value 0 gives -1.
                        UpdateStars(value - 1); //index start from zero
                    }
                }

                // Set readonly value
                if (e.PropertyName == RatingControl.IsReadOnlyProperty.PropertyName)
                {
                    _isReadOnly = Element.IsReadOnly;
                }
                base.OnElementPropertyChanged(sender, e);
            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// To initialize UI components.
        /// </summary>
        private void InitializeUiComponent()
        {
            try
            {
                Control.Orientation = Orientation.Horizontal;
                Control.SetGravity(GravityFlags.Left);
                // Starts in sync with the element; later changes arrive through
                // OnElementPropertyChanged.
                _isReadOnly = Element.IsReadOnly;
                // Looping stars count
                for (var i = 0; i < _noOfStars; i++)
                {
                    // With Value 3, indices 0, 1 and 2 are filled and indices 3 and 4 are empty.
                    var isFilled = i < Element.Value;
                    var starImage = GetStarIcon(i, isFilled);
                    // Inserted at position i, so a child's position in the layout equals its tag
                    // and its key in _starState.
                    Control.AddView(starImage, i);
                }
            }
            catch (Exception exc)
            {
                exc.LogException();
            }

        }

        private void UpdateStars(int tag)
        {
            try
            {
                // When the value differs, this raises a Value property change that reaches
                // OnElementPropertyChanged and calls this method again with the same index.
                Element.SetValue(RatingControl.ValueProperty, tag + 1);
                // Index -1, which comes from Value 0, stores the value and returns before
                // _starState is read.
                if (tag < 0)
                {
                    return;
                }

                // Example with Value 3: tapping index 1 finds it filled and empties index 2,
                // leaving two stars. Tapping index 3 finds it empty and fills 0 to 3. Tapping
                // index 2 keeps three stars, because nothing above it is filled.
                if (_starState[tag])
                {
                    UnFillStars(tag);
                }
                else
                {
                    FillStars(tag);
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        private void FillStars(int tag)
        {
            try
            {
                for (var i = 0; i <= tag; i++)
                {
                    // Only stars showing the other image are replaced; each is removed and a new
                    // image is inserted at the same index.
                    if (_starState[i] == false)
                    {
                        var filledStar = GetStarIcon(i, true);
                        Control.GetChildAt(i).RemoveFromParent();
                        Control.AddView(filledStar, i);
                    }
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        private void UnFillStars(int tag)
        {
            try
            {
                // Walks down from the last star to the one after the chosen index, so the chosen
                // star stays filled.
                for (var i = _noOfStars - 1; i > tag; i--)
                {
                    if (_starState[i] == true)
                    {
                        var unFilledStar = GetStarIcon(i, false);
                        Control.GetChildAt(i).RemoveFromParent();
                        Control.AddView(unFilledStar, i);
                    }
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }

        /// <summary>
        /// To get star Icon.
        /// </summary>
        /// <param name="tag">Tag.</param>
        /// <param name="isFilled">Star filled or not.</param>
        /// <returns>Image view.</returns>
        private ImageView GetStarIcon(int tag, bool isFilled)
        {
            try
            {
                var starImage = new ImageView(Context);
                starImage.SetImageResource(isFilled ? Resource.Drawable.yellowstar : Resource.Drawable.star);
                // Recording the state here keeps _starState matched to the image that is shown.
                _starState[tag] = isFilled;
                starImage.Tag = tag;
                // Each new image needs its own click handler, because images are replaced rather
                // than redrawn.
                starImage.Click += OnStarImageViewOnClick;
                return starImage;
            }
            catch (Exception exception)
            {
                exception.LogException();
                return null;
            }
        }

        /// <summary>
        /// To handle click event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="args">Event Arguments.</param>
        private void OnStarImageViewOnClick(object sender, EventArgs args)
        {
            try
            {
                // Taps are ignored in read-only mode.
                if (!_isReadOnly)
                {
                    var image = sender as ImageView;
                    if (image == null) 
                    {
                        return;
                    } 
                    // The tag was set to the star index in GetStarIcon.
                    var tag = (int)image.Tag;
                    UpdateStars(tag);
                }
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
        }
        #endregion
    }
}
