/*
 * Replaces the renderer for every plain Xamarin.Forms WebView and turns off multiple-window
 * support on its native control, so pages cannot open separate windows.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Dalladex.Fentevik.Guide.PCL.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(Dalladex.Fentevik.Guide.Android.Renderers.CustomWebViewRenderer))]

namespace Dalladex.Fentevik.Guide.Android.Renderers
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(
            ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // Prevent from opening new window in android
            if (e.NewElement != null)
            {
                // Runs only when a new element is attached, after the base call has created
                // Control.
                Control.Settings.SetSupportMultipleWindows(false);
            }
        }
    }
}
