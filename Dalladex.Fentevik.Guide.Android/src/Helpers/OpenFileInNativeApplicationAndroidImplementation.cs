/*
 * Opens a file given by URI. If a file of the same name exists in the app's local folder, that
 * copy goes to an installed viewer app. Otherwise the original URI opens in the browser. The
 * method returns true once the file is handed off, and false when no app can view the local file
 * or when any step throws.
 */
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
                var fileName = CommonHelper.GetFileNameFromPath(fileUri);
                // The match uses the file name only, so any local file with the same name is
                // opened in place of the remote one.
                if (localFolder.DoesMatchingFileExistInLocalFolder(fileName))
                {
                    fileUri = localFolder.GetLocalFolderFilePathForFile(fileName);

                    // This check keeps Launcher.OpenAsync from being called for a file type no
                    // installed app can show.
                    if (!CanOpenLocalFile(fileUri))
                    {
                        return false;
                    }

                    await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(fileUri) });
                    return true;
                }

                // A relative or malformed fileUri makes the Uri constructor throw, which ends in
                // the catch with false.
                await Browser.OpenAsync(new Uri(fileUri), BrowserLaunchMode.SystemPreferred);
                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        private static bool CanOpenLocalFile(string filePath)
        {
            var extension = System.IO.Path.GetExtension(filePath).TrimStart('.').ToLowerInvariant();
            var mimeType = global::Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension) ?? "*/*";
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(global::Android.Net.Uri.FromFile(new global::Java.IO.File(filePath)), mimeType);
            // MatchDefaultOnly keeps only activities that accept the default category, which is
            // what a plain view launch would reach.
            var activities = Xamarin.Essentials.Platform.AppContext.PackageManager.QueryIntentActivities(intent, global::Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            return activities != null && activities.Count > 0;
        }
    }
}
