/*
 * Contract for saving a stream locally or bytes to downloads, resolving local file paths and
 * checking whether a file exists.
 */
using System.IO;
using System.Threading.Tasks;

namespace Dalladex.Fentevik.Guide.PCL
{
    public interface ILocalFolder
    {
        Task<string> SaveFileInLocalFolder(string fileName, Stream fileData);

        Task<bool> SaveFileInDownloadsFolder(string fileName, byte[] data);

        string GetLocalFolderFilePathForFile(string fileName);

        bool DoesMatchingFileExistInLocalFolder(string fileName);
    }
}
