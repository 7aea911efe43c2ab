/*
 * Declares opening the file at a given path in a platform viewer.
 */
using System.Threading.Tasks;

namespace MelneLin.Services.Interfaces
{
    public interface IPlatformFileViewer
    {
        Task OpenFileAsync(string filePath);
    }
}
