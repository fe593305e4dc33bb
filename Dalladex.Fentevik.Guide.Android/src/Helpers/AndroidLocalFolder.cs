/*
 * Stores files either in the app's Personal special folder or in a subfolder of the public
 * Downloads directory, and resolves paths inside the Personal folder. SaveFileInLocalFolder and
 * DoesMatchingFileExistInLocalFolder both build their path through GetLocalFolderFilePathForFile,
 * so they always agree on where a file lives. The Downloads route asks for storage read and write
 * permission first. Every method catches exceptions, logs them and returns null or false instead
 * of throwing.
 */
using Android.OS;
using Dalladex.Fentevik.Guide.PCL;
using Dalladex.Fentevik.Guide.PCL.Helpers;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Java.IO;
using System;
using System.IO;
using System.Threading.Tasks;
using File = System.IO.File;
using Xamarin.Essentials;
using Android;
[assembly: Xamarin.Forms.Dependency(typeof(Dalladex.Fentevik.Guide.Android.Helpers.AndroidLocalFolder))]

namespace Dalladex.Fentevik.Guide.Android.Helpers
{
    public class AndroidLocalFolder : ILocalFolder
    {
        public async Task<string> SaveFileInLocalFolder(string fileName, Stream fileData)
        {
            try
            {
                // Null here means an empty name, an unavailable folder or an exception during path
                // building, so returning early keeps File.Open from being called with a null path.
                var localFolderFilePath = GetLocalFolderFilePathForFile(fileName);
                if (localFolderFilePath == null)
                {
                    return null;
                }

                // FileMode.Create truncates an existing file, so a shorter new file leaves no
                // trailing bytes from an older one.
                await using (FileStream streamToWriteTo = File.Open(localFolderFilePath, FileMode.Create))
                {
                    // CopyToAsync reads from the stream's current position, so the caller must
                    // pass a stream positioned at the start of the data.
                    await fileData.CopyToAsync(streamToWriteTo).ConfigureAwait(false);
                }

                return $"file:///{localFolderFilePath}";
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Writes to Downloads/FentevikGuide; both read and write permission are needed, and any
        /// existing file of that name is replaced.
        /// </summary>
        public async Task<bool> SaveFileInDownloadsFolder(string fileName, byte[] data)
        {
            try
            {
                // This may show system permission prompts; false means read or write access was
                // refused.
                if (!await CheckAndRequestStoragePermissions())
                {
                    // We don't have permissions
                    return false;
                }

                // The null-conditional turns an unavailable directory into null, which the next
                // check reports as failure.
                var filesFolder = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads)?.AbsolutePath;
                if (string.IsNullOrEmpty(filesFolder))
                {
                    return false;
                }

                var guideFilesFolder = new Java.IO.File(filesFolder + "/FentevikGuide");
                // Mkdir creates the subfolder when it is absent and leaves an existing one as it
                // is.
                guideFilesFolder.Mkdir();
                var localFile = new Java.IO.File(guideFilesFolder, fileName);
                if (localFile.Exists())
                {
                    localFile.Delete();
                }

                using var fileOutputStream = new FileOutputStream(localFile);
                await fileOutputStream.WriteAsync(data);
                fileOutputStream.Flush();
                fileOutputStream.Close();
                return true;

            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// Returns the full path for fileName inside the Personal special folder, for example
        /// "a.pdf" becomes that folder plus "/a.pdf". The file need not exist. Null is returned for
        /// an empty name, an unavailable folder or any exception.
        /// </summary>
        public string GetLocalFolderFilePathForFile(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return null;
                }

                // No special permissions are required to use this directory since its scoped right away
                var filesFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                if (string.IsNullOrEmpty(filesFolder))
                {
                    return null;
                }
                var localFile = System.IO.Path.Combine(filesFolder, fileName);
                return localFile;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        public bool DoesMatchingFileExistInLocalFolder(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }

                var localFolderFileName = GetLocalFolderFilePathForFile(fileName);
                // File.Exists returns false for a null path, so a failed path lookup reads as "no
                // matching file".
                return File.Exists(localFolderFileName);
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }

        /// <summary>
        /// Each permission is requested only when it is not already granted. Write permission is
        /// checked only after read permission is granted, so refusing read access ends the check
        /// with false.
        /// </summary>
        private static async Task<bool> CheckAndRequestStoragePermissions()
        {
            try
            {
                // Check Read Storage Permissions
                var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageRead>();
                }

                if (status != PermissionStatus.Granted)
                {
                    return false;
                }

                // Check Write Storage Permissions
                status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }

                return status == PermissionStatus.Granted;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }
    }
}
