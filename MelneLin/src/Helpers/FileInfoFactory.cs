using MelneLin.Definitions.Interfaces;
using MelneLin.Definitions.Models;
using MelneLin.Helpers.Interfaces;

namespace MelneLin.Helpers
{
    /// <summary>
    /// Creates <see cref="IFileInfo" /> wrappers for file paths.
    /// </summary>
    public class FileInfoFactory : IFileInfoFactory
    {
        #region IFileInfoFactory implementation

        /// <summary>
        /// Creates an instance of wrapper for the specified file path.
        /// </summary>
        /// <param name="filePath">A relative or absolute path to the file.</param>
        /// <returns>A new instance of <see cref="IFileInfo"/> for the specified path.</returns>
        public IFileInfo Create(string filePath)
        {
            // No check is made on the path here.
            return new FileInfoWrapper(filePath);
        }

        #endregion
    }
}
