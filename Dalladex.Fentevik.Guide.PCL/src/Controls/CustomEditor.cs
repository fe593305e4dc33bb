using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Controls
{
    /// <summary>
    /// Multi-line text input; its platform renderer gives it the app's own look.
    /// </summary>
    public class CustomEditor : Editor
    {
    }
}
