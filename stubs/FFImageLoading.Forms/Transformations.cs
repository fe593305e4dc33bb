// Stand-in for FFImageLoading's transformations: the circle crop that CachedImage applies to a picture.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : FFImageLoading.Work.ITransformation
    {
    }
}
