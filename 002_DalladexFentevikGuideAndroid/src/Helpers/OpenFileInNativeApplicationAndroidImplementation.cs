using System;
using System.Threading.Tasks;
using Android.Content;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Interfaces;
using Xamarin.Essentials;
[assembly: Xamarin.Forms.Dependency(typeof(Dalladex.Fentevik.Guide.Android.Helpers.OpenFileInNativeApplicationAndroidImplementation))]

namespace Dalladex.Fentevik.Guide.Android.Helpers
{
    public class OpenFileInNativeApplicationAndroidImplementation : IOpenFileInNativeApplication
    {
        public async Task<bool> OpenFileInNativeApplication(string fileUri)
        {
            try
            {
                var localFolder = new AndroidLocalFolder();
                // Only the file name is used, so any local copy with the same name is opened,
                // whatever its source folder.
                var fileName = CommonHelper.GetFileNameFromPath(fileUri);
                if (localFolder.DoesMatchingFileExistInLocalFolder(fileName))
                {
                    fileUri = localFolder.GetLocalFolderFilePathForFile(fileName);

                    // The app reports failure when no installed app can handle the local file.
                    if (!await Launcher.CanOpenAsync(fileUri))
                    {
                        return false;
                    }

                    await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(fileUri) });
                    return true;
                }

                // Without a local copy, the URI opens in the browser; a malformed URI throws,
                // which is logged, and false is returned.
                await Browser.OpenAsync(new Uri(fileUri), BrowserLaunchMode.SystemPreferred);
                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }
    }
}
