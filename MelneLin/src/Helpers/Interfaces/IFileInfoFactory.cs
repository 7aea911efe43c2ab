/*
 * Builds an IFileInfo for a given path, so callers read file length through the interface.
 */
using MelneLin.Definitions.Interfaces;

namespace MelneLin.Helpers.Interfaces
{
    public interface IFileInfoFactory
    {
        IFileInfo Create(string filePath);
    }
}
