/*
 * Turns a file type and name into a platform-specific relative path, then hands reading, stream
 * access and existence checks to the platform file provider. On iOS, the Data, Localization and
 * license types get folder prefixes, and the license types also get ".txt". On other platforms
 * only License and LicenseAndroid are rewritten. The generic read parses the text as JSON.
 * SaveFileAsync writes the given path directly through File, bypassing both the mapping and the
 * platform provider.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace MelneLin.Services
{
    public class FileProvider : IFileProvider
    {
        private readonly IPlatformFileProvider _platformFileProvider;

        public FileProvider(
            IPlatformFileProvider platformFileProvider
        )
        {
            _platformFileProvider = platformFileProvider;
        }

        public async Task<TResult> ReadAllTextAsync<TResult>(InternalFileType fileType, string fileName, CancellationToken token)
        {
            // The text is parsed into TResult with Newtonsoft.Json, so malformed JSON surfaces as
            // a Newtonsoft exception.
            return JsonConvert.DeserializeObject<TResult>(await ReadAllTextAsync(fileType, fileName, token));
        }

        public Task<string> ReadAllTextAsync(InternalFileType fileType, string fileName, CancellationToken token)
        {
            return _platformFileProvider.ReadAllTextAsync(GetFilePath(fileType, fileName), token);
        }

        public Stream GetStream(InternalFileType fileType, string fileName)
        {
            return _platformFileProvider.GetStream(GetFilePath(fileType, fileName));
        }

        public Task SaveFileAsync(string path, byte[] data, CancellationToken token)
        {
            return File.WriteAllBytesAsync(path, data, token);
        }

        public bool Exists(InternalFileType fileType, string fileName)
        {
            return _platformFileProvider.Exists(GetFilePath(fileType, fileName));
        }

        /// <summary>
        /// On iOS, LicenseIos with "Xamarin.FFImageLoading" becomes
        /// "Data/Licenses/iOS/Xamarin.FFImageLoading.txt". On Android, Data with "x.json" stays
        /// "x.json". LicenseIos on Android and LicenseAndroid on iOS keep the bare name with no
        /// extension.
        /// </summary>
        private string GetFilePath(InternalFileType fileType, string fileName)
        {
            var filePath = fileName;

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                filePath = fileType switch
                {
                    InternalFileType.Data => $"Data/{filePath}",
                    InternalFileType.Localization => $"Localization/{filePath}",
                    InternalFileType.License => $"Data/Licenses/{fileName}.txt",
                    InternalFileType.LicenseIos => $"Data/Licenses/iOS/{fileName}.txt",
                    _ => filePath,
                };
            }
            else
            {
                filePath = fileType switch
                {
                    InternalFileType.License => $"Licenses/{fileName}.txt",
                    InternalFileType.LicenseAndroid => $"Licenses/{fileName}.txt",
                    _ => filePath,
                };
            }

            return filePath;
        }
    }
}
