using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    /// <summary>
    /// Cached icon image drawn in a single colour, TintColor.
    /// </summary>
    public class SvgCachedImageTinted : CachedImage
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SvgCachedImageTinted), Color.Default);

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
