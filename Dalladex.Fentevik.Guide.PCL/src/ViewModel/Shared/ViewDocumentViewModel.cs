/*
 * Prepares a PDF document for viewing. It copies the display name, file name and remote address
 * from the API model, then downloads the file to a local path through CommonHelper.FetchFileAsync.
 * LoadDocument reports success as a bool and sets DocumentLocalUri only when a non-empty local
 * path comes back.
 */
namespace Dalladex.Fentevik.Guide.PCL.ViewModel.Shared
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Api.Models.Guide;
    using Helpers;
    using Helpers.Extensions;

    public class ViewDocumentViewModel : BaseViewModel
    {
        private const string PdfFileExtension = ".pdf";

        public string DocumentDisplayName { get; set; }
        public string DocumentFileName { get; set; }
        public string DocumentRemoteUri { get; set; }
        public string DocumentLocalUri { get; set; }

        public ViewDocumentViewModel() { }

        public ViewDocumentViewModel(DocumentModel model)
        {
            try
            {
                if (model == null)
                {
                    return;
                }

                DocumentDisplayName = model.DocumentName;
                DocumentFileName = model.FileName;
                DocumentRemoteUri = model.DocumentUri;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public async Task<bool> LoadDocument()
        {
            try
            {
                // IsBusy is reset in the finally block, so every early return below also clears
                // it.
                IsBusy = true;

                if (string.IsNullOrEmpty(DocumentRemoteUri))
                {
                    return false;
                }

                // The check runs on the remote address, not the file name. An address ending in
                // .PDF passes, while one ending in .pdf?x=1 fails because the query stays part of
                // the extension.
                if (!IsPdfFile(DocumentRemoteUri))
                {
                    return false;
                }

                var localFilePath = await CommonHelper.FetchFileAsync(DocumentRemoteUri, DocumentFileName, true);
                if (string.IsNullOrEmpty(localFilePath))
                {
                    return false;
                }

                DocumentLocalUri = localFilePath;

                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private static bool IsPdfFile(string fileName)
        {
            try
            {
                // Any exception from Path.GetExtension is logged and treated as not a PDF.
                return string.Equals(Path.GetExtension(fileName), PdfFileExtension, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }
    }
}
