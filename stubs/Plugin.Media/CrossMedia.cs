// Stand-in for Plugin.Media's CrossMedia: the camera and gallery hand back the picture file named by FENTEVIK_MEDIA_FILE, or nothing (as when the user cancels) where it is unset.
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        private class MediaImplementation : IMedia
        {
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Hand("gallery"));

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Hand("camera"));

            private static MediaFile Hand(string source)
            {
                var path = Environment.GetEnvironmentVariable("FENTEVIK_MEDIA_FILE");
                if (string.IsNullOrEmpty(path))
                {
                    Console.Out.WriteLine("[" + source + "] cancelled (FENTEVIK_MEDIA_FILE is not set)");
                    return null;
                }
                Console.Out.WriteLine("[" + source + "] picture " + path);
                return new MediaFile(path);
            }
        }
    }
}
