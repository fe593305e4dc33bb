/*
 * Builds one speaker row for a list. The row shows a circular cached photo, or a placeholder when
 * there is none, spanning the left column. The right column stacks the name, then the title and
 * organization when present, then a star rating if the selected event allows attendees to rate
 * speakers. The constructor captures the event id and the EventSpeakerId. OnTapped sends both to
 * SpeakerListItemTappedEvent. Construction reads SelectedEventHelper.Instance.EventInfo and
 * several application resources, so both must be available before a cell is created.
 */
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Xamarin.Forms;
using static Dalladex.Fentevik.Guide.PCL.Controls.SpeakerListItemViewCell;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class SpeakerListItemViewCell : ViewCell
    {
        public delegate void SpeakerListItemTappedEventHandler(object sender, int eventId, int speakerId);

        private int _eventId;
        private int _speakerId;

        public event SpeakerListItemTappedEventHandler SpeakerListItemTappedEvent;

        public SpeakerListItemViewCell(EventSpeakerSummaryModel speaker)
        {
            _eventId = speaker.EventId;
            // EventSpeakerId, not any other id, is what tap handlers receive as speakerId.
            _speakerId = speaker.EventSpeakerId;

            // Four star rows and two equal star columns. The photo column therefore takes half the
            // row width, even though the image requests only 60 units.
            var grid = new Grid
            {
                Padding = new Thickness(20, 10, 10, 10),
                RowSpacing = 2,
                ColumnSpacing = 5,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                BackgroundColor = Color.Transparent
            };

            var image = new FFImageLoading.Forms.CachedImage()
            {
                Source = string.IsNullOrEmpty(speaker.PhotoUri) ? StringHelper.PrependFolderNameToUwpImageName("placeholder.png") : speaker.PhotoUri,
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(0, 5, 10, 0),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                CacheDuration = (System.TimeSpan)Application.Current.Resources["ImageCacheDurationInDays"],
                Transformations = new System.Collections.Generic.List<FFImageLoading.Work.ITransformation> { new FFImageLoading.Transformations.CircleTransformation() }
            };
            // Column 0 only, rows 0 to 2. The fourth row is filled only when the rating lands
            // there.
            grid.Children.Add(image, 0, 1, 0, 3);

            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20,
                TextColor = (Color)Application.Current.Resources["CellTitleColor"],
                Text = speaker.Name,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            grid.Children.Add(nameLabel, 1, 0);

            // Despite its name, this holds the next free row index in column 1. Row 0 is already
            // taken by the name.
            int nextColumnNumber = 1;
            if (!string.IsNullOrEmpty(speaker.Title))
            {
                var titleLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 14,
                    TextColor = (Color)Application.Current.Resources["AccentTextColor"],
                    Text = speaker.Title,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                grid.Children.Add(titleLabel, 1, nextColumnNumber);
                // Moves the following item down one row only when a title was shown, so no blank
                // rows are left between items.
                nextColumnNumber++;
            }

            if (!string.IsNullOrEmpty(speaker.Organization))
            {
                var organizationLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 14,
                    TextColor = (Color)Application.Current.Resources["AccentTextColor"],
                    Text = speaker.Organization,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                grid.Children.Add(organizationLabel, 1, nextColumnNumber);
                nextColumnNumber++;
            }

            // The rating row follows the optional labels. With both title and organization it
            // lands in row 3; with only a title, in row 2; with neither, in row 1.
            if (SelectedEventHelper.Instance.EventInfo.AllowAttendeesToRateSpeakers)
            {
                var showRatingControl = new ShowRatingControl()
                {
                    Rating = speaker.Rating,
                    Margin = new Thickness(0, 2, 0, 0)
                };
                // nextColumnNumber is not advanced here because nothing is placed after the
                // rating.
                grid.Children.Add(showRatingControl, 1, nextColumnNumber);
            }

            View = grid;
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            SpeakerListItemTappedEvent?.Invoke(this, _eventId, _speakerId);
        }
    }
}
