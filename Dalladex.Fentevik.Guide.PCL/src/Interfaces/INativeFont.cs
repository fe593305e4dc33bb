/*
 * Contract that maps a font size to a native size.
 */
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Interfaces
{
    public interface INativeFont
    {
        float GetNativeSize(float size);
    }
}
