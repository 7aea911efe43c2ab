/*
 * Declares showing a dialog that resolves to a bool, showing a sheet that resolves to an int, and
 * closing the current sheet.
 */
using System.Threading.Tasks;
using MelneLin.Definitions.Models;

namespace MelneLin.Services.Interfaces
{
    public interface IDialogService
    {
        Task<bool> ShowDialogAsync(DialogConfig config);
        Task<int> ShowSheetAsync(SheetConfig config);
        Task CloseCurrentSheetAsync();
    }
}
