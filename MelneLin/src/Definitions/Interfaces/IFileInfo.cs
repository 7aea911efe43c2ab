/*
 * Exposes only a file's length, typed long so sizes above int range fit.
 */
namespace MelneLin.Definitions.Interfaces
{
    public interface IFileInfo
    {
        long Length { get; }
    }
}
