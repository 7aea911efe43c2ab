/*
 * Declares file access by InternalFileType plus file name: reading text raw or as a generic
 * TResult, both possibly null, opening a Stream, and checking existence. Saving differs: it takes
 * a full path and a byte array instead.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;

namespace MelneLin.Services.Interfaces
{
    public interface IFileProvider
    {
        Task<TResult?> ReadAllTextAsync<TResult>(InternalFileType fileType, string fileName, CancellationToken token);
        Task<string?> ReadAllTextAsync(InternalFileType fileType, string fileName, CancellationToken token);
        Stream GetStream(InternalFileType fileType, string fileName);
        Task SaveFileAsync(string path, byte[] data, CancellationToken token);
        bool Exists(InternalFileType fileType, string fileName);
    }
}
