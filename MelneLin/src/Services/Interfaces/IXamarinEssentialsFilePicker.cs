/*
 * Declares picking Xamarin.Essentials FileResult values, either several or one, where each result
 * may be null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MelneLin.Services.Interfaces
{
    public interface IXamarinEssentialsFilePicker
    {
        Task<IEnumerable<FileResult>?> PickMultipleFilesAsync();
        Task<FileResult?> PickFileAsync();
    }
}
