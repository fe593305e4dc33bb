/*
 * Converts a size in density-independent pixels to physical pixels using the app's display
 * metrics, so 10 dp on a screen of density 2.0 becomes 20.
 */
using Android.App;
using Android.Util;
using Dalladex.Fentevik.Guide.PCL.Interfaces;
[assembly: Xamarin.Forms.Dependency(typeof(Dalladex.Fentevik.Guide.Android.Dependencies.NativeFont))]

namespace Dalladex.Fentevik.Guide.Android.Dependencies
{
    public class NativeFont : INativeFont
    {
        public float GetNativeSize(float size)
        {
            var metrics = Application.Context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, size, metrics);
        }
    }
}
