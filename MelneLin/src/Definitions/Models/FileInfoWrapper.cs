/*
 * Adapts System.IO.FileInfo to IFileInfo and exposes only the file's length in bytes.
 * FileInfo.Length throws if the file does not exist.
 */
using System.IO;
using MelneLin.Definitions.Interfaces;

namespace MelneLin.Definitions.Models
{
    public class FileInfoWrapper : IFileInfo
    {
        private readonly FileInfo _fileInfo;

        public FileInfoWrapper(string filePath)
        {
            _fileInfo = new FileInfo(filePath);
        }

        public long Length => _fileInfo.Length;
    }
}
