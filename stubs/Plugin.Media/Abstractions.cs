// Stand-in for Plugin.Media.Abstractions: the media interface, the picture file and the options the app passes.
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    /// <summary>
    /// Only Full and Small here; Plugin.Media's PhotoSize also has Medium, Large, Custom and
    /// MaxWidthHeight.
    /// </summary>
    public enum PhotoSize
    {
        Full,
        Small
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; }

        public bool SaveMetaData { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public bool? AllowCropping { get; set; }

        public CameraDevice DefaultCamera { get; set; }

        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; }

        public bool SaveMetaData { get; set; }
    }
}
