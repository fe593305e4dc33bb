/*
 * Contract for opening a file URI in a native application; it returns a boolean.
 */
using System.Threading.Tasks;

namespace Dalladex.Fentevik.Guide.PCL.Interfaces
{
    public interface IOpenFileInNativeApplication
    {
        Task<bool> OpenFileInNativeApplication(string fileUri);
    }
}
