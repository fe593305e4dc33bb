/*
 * Contract for opening the camera or the photo gallery.
 */
using Dalladex.Fentevik.Api.Models;

namespace Dalladex.Fentevik.Guide.PCL.Interfaces
{
    public interface ICameraInterface
    {
        void BringUpCamera();

        void BringUpPhotoGallery();
    }
}
