/*
 * Abstract media file whose default OpenAsync opens Filepath synchronously for reading and wraps
 * the stream in a completed task.
 */
using System.IO;
using System.Threading.Tasks;

namespace MelneLin.Definitions.Media
{
    public abstract class MediaFile
    {
        public string Filename { get; set; }
        public string Filepath { get; set; }

        public virtual Task<Stream> OpenAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(Filepath));
        }
    }
}
