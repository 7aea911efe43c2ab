/*
 * Shows the preview images stored on the scanner. ViewCreated starts a background task that
 * fetches the file list and keeps names ending in "Preview.jpg". The task downloads each of those
 * files in turn and wraps it in a PreviewImageItem. It then adds the items to PreviewImageItems
 * sorted by the time parsed from their names. Tapping an item opens ScalableImageViewModel with
 * that item's bytes.
 */
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using SelteDex.Interfaces;
using MelneLin.Definitions;
using MelneLin.ViewModels.Common;

namespace MelneLin.ViewModels.Ray
{
    public class RayPreviewResultsViewModel : PageViewModel
    {
        private readonly IMaintenanceOperationsService _maintenanceOperationsService;

        public RayPreviewResultsViewModel(IMaintenanceOperationsService maintenanceOperationsService,
                                          IMvxNavigationService navigationService,
                                          ILogger<RayPreviewResultsViewModel> logger) : base(navigationService, logger)
        {
            _maintenanceOperationsService = maintenanceOperationsService;

            PreviewImageTapCommand = new MvxAsyncCommand<PreviewImageItem>(item => NavigationService.Navigate<ScalableImageViewModel, ScalableImageViewModel.NavParameter>(new ScalableImageViewModel.NavParameter(item.Data)));
            
            PreviewImageItems = new MvxObservableCollection<PreviewImageItem>();
        }

        public MvxObservableCollection<PreviewImageItem> PreviewImageItems { get; }
        
        public IMvxAsyncCommand<PreviewImageItem> PreviewImageTapCommand { get; }
        
        public override void ViewCreated()
        {
            base.ViewCreated();
            
            // The task is started but not awaited, so ViewCreated returns at once while loading
            // goes on in the background.
            Task.Run(async () =>
            {
	            State = Definitions.Types.PageStateType.Loading;
                
                await PerformAsync(new ViewModelHandledAction.Builder()
                                  .SetAction(async () =>
                                   {
                                       IEnumerable<string> filesList = await _maintenanceOperationsService.GetFilesListAsync(CancellationToken);

                                       // A null file list is treated like an empty one. The suffix
                                       // match is case-sensitive.
                                       var previewFilePaths = filesList?.Where(x => x.EndsWith("Preview.jpg")).ToList();

                                       // With no preview files the action returns early, and State
                                       // is still set to Content afterwards.
                                       if (previewFilePaths?.Any() != true)
                                       {
                                           return;
                                       }

                                       var previewImages = new List<PreviewImageItem>();

                                       foreach (var previewFilePath in previewFilePaths)
                                       {
                                           // Files are downloaded one at a time in list order. A
                                           // null result drops that file from the list.
                                           var fileData = await _maintenanceOperationsService.GetFileAsync(previewFilePath, CancellationToken);

                                           if (fileData != null)
                                           {
                                               previewImages.Add(new PreviewImageItem(previewFilePath, fileData));
                                           }
                                       }
                                       
                                       // Items whose CreateAt is null sort before dated ones.
                                       // Items with equal times keep their download order because
                                       // OrderBy is stable.
                                       PreviewImageItems.AddRange(previewImages.OrderBy(x => x.CreateAt));
                                   })
                                  .Build());
                
                State = Definitions.Types.PageStateType.Content;
            });
        }
    }
}
