/*
 * Builds one sponsor row for a list. The row shows a cached logo, or a placeholder when there is
 * none, in the left column, with the name and an optional short description on the right. The
 * constructor copies the event and sponsor ids from the summary model. OnTapped sends them to
 * sponsorListItemTappedEvent. Colours and the cache duration come from application resources,
 * which must exist with matching types when the cell is built.
 */
using Dalladex.Fentevik.Guide.PCL.Helpers;
using static Dalladex.Fentevik.Guide.PCL.Controls.SponsorListItemViewCell;
using Dalladex.Fentevik.Api.Models.Guide;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    public class SponsorListItemViewCell : ViewCell
    {
        public delegate void SponsorListItemTappedEventHandler(object sender, int eventId, int sponsorId);

        /// <summary>
        /// Raised only from OnTapped, with the ids captured at construction.
        /// </summary>
        public event SponsorListItemTappedEventHandler sponsorListItemTappedEvent;

        private int _eventId;
        private int _sponsorId;

        public SponsorListItemViewCell(EventSponsorSummaryModel sponsor)
        {
            _eventId = sponsor.EventId;
            _sponsorId = sponsor.SponsorId;

            // Four star rows are declared, but only rows 0 and 1 ever receive content beside the
            // logo. The two equal star columns split the width in half.
            var grid = new Grid
            {
                Padding = new Thickness(20, 10, 10, 10),
                RowSpacing = 5,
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

            // Unlike the speaker cell, no circle transformation is applied, so logos keep their
            // own shape within the AspectFit bounds.
            var image = new FFImageLoading.Forms.CachedImage()
            {
                Source = string.IsNullOrEmpty(sponsor.LogoUri) ? StringHelper.PrependFolderNameToUwpImageName("placeholder.png") : sponsor.LogoUri,
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(0, 5, 10, 0),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                CacheDuration = (System.TimeSpan)Application.Current.Resources["ImageCacheDurationInDays"],
            };
            // Column 0, rows 0 to 2.
            grid.Children.Add(image, 0, 1, 0, 3);

            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20,
                TextColor = (Color)Application.Current.Resources["CellTitleColor"],
                Text = sponsor.Name,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            grid.Children.Add(nameLabel, 1, 0);

            // A null or empty description leaves row 1 of column 1 empty instead of moving
            // anything up.
            if (!string.IsNullOrEmpty(sponsor.ShortDescription))
            {
                var descriptionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 14,
                    TextColor = (Color)Application.Current.Resources["AccentTextColor"],
                    Text = sponsor.ShortDescription,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                grid.Children.Add(descriptionLabel, 1, 1);
            }

            View = grid;
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            // Without subscribers the tap has no effect beyond the base handling.
            sponsorListItemTappedEvent?.Invoke(this, _eventId, _sponsorId);
        }
    }
}
