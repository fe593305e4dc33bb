/*
 * Shows a PDF on Android by loading the bundled pdf.js viewer page from the app assets and passing
 * the document address to it as the URL-encoded file query parameter. OnElementChanged sets up the
 * native WebView and loads the first address. OnElementPropertyChanged reloads the viewer when Uri
 * changes to a non-empty value. Both read the element cached in _customPdfWebView.
 */
using System;
using System.ComponentModel;
using Dalladex.Fentevik.Guide.PCL.Controls;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using System.Net;
using Android.Content;
using Xamarin.Forms.Platform.Android;
[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomPdfWebView), typeof(Dalladex.Fentevik.Guide.Android.Renderers.CustomPdfWebViewRenderer))]

namespace Dalladex.Fentevik.Guide.Android.Renderers
{
    public class CustomPdfWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Cached element, set in OnElementChanged and read later by OnElementPropertyChanged.
        /// </summary>
        private CustomPdfWebView _customPdfWebView;

        public CustomPdfWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            try
            {
                // The base call creates the native WebView, so Control can only be used after it.
                base.OnElementChanged(e);
                // Check if control and Element not null
                if(Control == null) return;
                // Elements of any other WebView type get no settings and no load.
                if (!(Element is CustomPdfWebView)) return;
                // Get Element Value
                _customPdfWebView = (CustomPdfWebView)Element;
                if(_customPdfWebView == null) return;

                // To Enable JavaScript
                Control.Settings.JavaScriptEnabled = true;
                Control.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.AllowContentAccess = true;
                // Together with file access from file URLs, this lets the viewer script read a
                // local PDF; universal access stays off, so file pages cannot read content from
                // other origins.
                Control.Settings.AllowFileAccess = true;
                Control.Settings.AllowFileAccessFromFileURLs = true;
                Control.Settings.AllowUniversalAccessFromFileURLs = false;

                // Load Uri
                if (!string.IsNullOrEmpty(_customPdfWebView.Uri))
                {
                    // Load URI
                    Control.LoadUrl("file:///android_asset/pdfjs/web/viewer.html?file=" + WebUtility.UrlEncode(_customPdfWebView.Uri));
                }
            }
            catch (Exception exc)
            {
                // A failure here is logged and swallowed, which can leave the view empty.
                exc.LogException();
            }
        }

        /// <summary>
        /// To handle property changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event Arguments.</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Handle property changes over here.
            if(e.PropertyName == nameof(CustomPdfWebView.Uri) && !string.IsNullOrEmpty(_customPdfWebView.Uri))
            {
                // Example: a Uri of /sdcard/a.pdf becomes ...?file=%2Fsdcard%2Fa.pdf, so slashes
                // and other reserved characters stay inside the one query value.
                Control.LoadUrl("file:///android_asset/pdfjs/web/viewer.html?file=" + WebUtility.UrlEncode(_customPdfWebView.Uri));
            }
        }
    }
}
