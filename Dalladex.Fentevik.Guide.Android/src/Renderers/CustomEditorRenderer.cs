/*
 * Gives the shared CustomEditor a native background of a gray border with rounded corners on
 * Android, set once when the native control exists.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Xamarin.Forms.Platform.Android;
[assembly: Xamarin.Forms.ExportRenderer(typeof(Dalladex.Fentevik.Guide.PCL.Controls.CustomEditor), typeof(Dalladex.Fentevik.Guide.Android.Renderers.CustomEditorRenderer))]

namespace Dalladex.Fentevik.Guide.Android.Renderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Editor> e)
        {
            try
            {
                base.OnElementChanged(e);
                if (Control == null)
                {
                    return;
                }

                var gd = new GradientDrawable();
                // GradientDrawable takes the radius of 4 and the stroke width of 2 in raw pixels,
                // not dp, so both look smaller on denser screens.
                gd.SetCornerRadius(4);
                gd.SetStroke(2, Color.Gray);
                Control.SetBackground(gd);
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
