using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Interfaces;
using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// Fetching, saving and opening the event's documents through the platform's ILocalFolder and
    /// IOpenFileInNativeApplication.
    /// </summary>
    public static class CommonHelper
    {
        private const string PdfFileExtension = ".pdf";

        private static readonly HttpClient HttpClient = new HttpClient {Timeout = TimeSpan.FromSeconds(60)};

        /// <summary>
        /// Downloads the file into the app's local folder under fileName, or under the name in the
        /// URI when none is given. Returns the "file:///" URI of the copy when returnFileUri is set
        /// (what a web view loads), else its plain path (what sharing takes); null on failure.
        /// </summary>
        public static async Task<string> FetchFileAsync(string fileUri, string fileName, bool returnFileUri)
        {
            try
            {
                if (string.IsNullOrEmpty(fileUri))
                {
                    return null;
                }

                fileName = string.IsNullOrEmpty(fileName) ? GetFileNameFromPath(fileUri) : fileName;
                var localFolder = DependencyService.Get<ILocalFolder>();

                using (var response = await HttpClient.GetAsync(fileUri).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }

                    using (var fileData = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        var localFileUri = await localFolder.SaveFileInLocalFolder(fileName, fileData).ConfigureAwait(false);
                        if (string.IsNullOrEmpty(localFileUri))
                        {
                            return null;
                        }

                        return returnFileUri ? localFileUri : localFolder.GetLocalFolderFilePathForFile(fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Saves the document in the device's downloads folder; false when it could not be
        /// fetched or written.
        /// </summary>
        public static async Task<bool> DownloadDocument(DocumentModel documentModel)
        {
            try
            {
                if (string.IsNullOrEmpty(documentModel?.DocumentUri))
                {
                    return false;
                }

                var fileName = string.IsNullOrEmpty(documentModel.FileName) ? GetFileNameFromPath(documentModel.DocumentUri) : documentModel.FileName;
                var data = await HttpClient.GetByteArrayAsync(documentModel.DocumentUri).ConfigureAwait(false);

                return await DependencyService.Get<ILocalFolder>().SaveFileInDownloadsFolder(fileName, data).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// A PDF opens in the app's own viewer page; any other file is fetched to the local folder
        /// and handed to another app, or to the browser when it could not be fetched. False when
        /// nothing could open it.
        /// </summary>
        public static async Task<bool> OpenFileInPdfViewerOrNativeApplication(DocumentModel documentModel)
        {
            try
            {
                if (string.IsNullOrEmpty(documentModel?.DocumentUri))
                {
                    return false;
                }

                var fileName = string.IsNullOrEmpty(documentModel.FileName) ? GetFileNameFromPath(documentModel.DocumentUri) : documentModel.FileName;
                if (string.Equals(Path.GetExtension(fileName), PdfFileExtension, StringComparison.InvariantCultureIgnoreCase))
                {
                    NavigationService.GoToViewPdfPage(documentModel);
                    return true;
                }

                var localFileUri = await FetchFileAsync(documentModel.DocumentUri, fileName, true);
                return await DependencyService.Get<IOpenFileInNativeApplication>().OpenFileInNativeApplication(localFileUri ?? documentModel.DocumentUri);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// The last segment of a path or URI without its query, e.g. "https://x/docs/a%20b.pdf?v=2"
        /// gives "a b.pdf"; null for an empty path.
        /// </summary>
        public static string GetFileNameFromPath(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }

                var endIndex = path.IndexOfAny(new[] {'?', '#'});
                var withoutQuery = endIndex >= 0 ? path.Substring(0, endIndex) : path;
                var lastSeparatorIndex = withoutQuery.LastIndexOfAny(new[] {'/', '\\'});

                return Uri.UnescapeDataString(withoutQuery.Substring(lastSeparatorIndex + 1));
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }
    }
}
