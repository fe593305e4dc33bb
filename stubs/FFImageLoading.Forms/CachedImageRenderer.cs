// Stand-in for FFImageLoading.Forms.Platform's CachedImageRenderer: the screen draws no pictures, so there is nothing to set up.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
