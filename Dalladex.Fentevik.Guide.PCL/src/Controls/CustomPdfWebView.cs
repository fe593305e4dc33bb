using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    /// <summary>
    /// Web view that shows the PDF file at Uri through the platform's PDF viewer page.
    /// </summary>
    public class CustomPdfWebView : WebView
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomPdfWebView), default(string));

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
    }
}
