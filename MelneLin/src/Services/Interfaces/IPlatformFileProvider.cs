/*
 * Declares platform file access by full path: reading all text asynchronously with cancellation,
 * opening a stream, and checking whether the file exists.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MelneLin.Services.Interfaces
{
    public interface IPlatformFileProvider
    {
        Task<String> ReadAllTextAsync(String filePath, CancellationToken token);
        Stream GetStream(String filePath);
        Boolean Exists(String filePath);
    }
}
