/*
 * Media file backed by a Xamarin.Essentials FileResult. It copies the result's path and name, and
 * opens content through the FileResult rather than File.OpenRead.
 */
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MelneLin.Definitions.Media
{
    public class XamarinEssentialsFile : MediaFile
    {
        private readonly FileResult _fileResult;

        public XamarinEssentialsFile(FileResult fileResult)
        {
            _fileResult = fileResult;
            Filepath = _fileResult.FullPath;
            Filename = _fileResult.FileName;
        }

        public override Task<Stream> OpenAsync()
        {
            return _fileResult.OpenReadAsync();
        }
    }
}
