/*
 * Lets the user pick a calibration file, sends it to the scanner through the maintenance service
 * and then makes it the active calibration. The constructor watches the scanner details in storage
 * and closes the page when the scanner turns busy or reports an error. SelectCalibrationFileAction
 * runs inside PerformAsync. It checks the picked file, buffers it in memory and sends a three-step
 * transfer: name, data, finish. It then reads back the stored file name and applies it with
 * SetNewRprAsync. A false result from any step throws, and the handler given to
 * WithExceptionHandle shows the error dialog.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using DynamicData.Binding;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Types;
using SelteDex.Interfaces;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Common;

namespace MelneLin.ViewModels.Ray
{
    public class RayCalibrationSettingsViewModel : PageViewModel
    {
        private readonly IMaintenanceOperationsService _maintenanceOperationsService;
        private readonly IMediaService _mediaService;

        public RayCalibrationSettingsViewModel(IRayScannerStorage rayScannerStorage,
                                               IMaintenanceOperationsService maintenanceOperationsService,
                                               IMediaService mediaService,
                                               IMvxNavigationService navigationService,
                                               ILogger<RayCalibrationSettingsViewModel> logger) : base(navigationService, logger)
        {
            _maintenanceOperationsService = maintenanceOperationsService;
            _mediaService = mediaService;

            SelectCalibrationFileCommand = new MvxAsyncCommand(SelectCalibrationFileAction);

            // WhenValueChanged from DynamicData also emits the current value on subscription by
            // default. So if the scanner is already busy or failing when the page is built, the
            // page closes right away, not only on a later change.
            Subscriptions.Add(rayScannerStorage
                             .WhenValueChanged(x => x.SdkScannerDetails)
                             .Subscribe(response =>
                             {
                                 if (response.IsBusy() || response.IsError())
                                 {
                                     NavigationService.Close(this);
                                 }
                             }));
        }
        
        public IMvxAsyncCommand SelectCalibrationFileCommand { get; }

        private async Task SelectCalibrationFileAction()
        {
	        await PerformAsync(new ViewModelHandledAction.Builder()
                                  .SetAction(async () =>
                                   {
                                       var file = await _mediaService.PickFileAsync();
               
                                       // A null pick ends the action with no dialog and no state
                                       // change.
                                       if (file == null)
                                       {
                                           return;
                                       }

                                       // The extension check is case-sensitive, so a name ending
                                       // in ".RPR" is rejected and the wrong-format dialog is
                                       // shown.
                                       if (!file.Filepath.EndsWith(".rpr"))
                                       {
                                           await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(isSuccess: false,
                                                                                                                                                                      title: TextProvider.GetText("RaySettingsWithFilePicker.WrongFileFormatDialog.Title"),
                                                                                                                                                                      message: TextProvider.GetText("RayCalibrationSettings.WrongFileFormatDialog.Message"),
                                                                                                                                                                      buttonText: TextProvider.GetText("Common.Dialog.PositiveButton")));
                                           return;
                                       }

                                       // Loading is set only after validation, so cancelled or
                                       // rejected picks never show the loading state.
                                       State = Definitions.Types.PageStateType.Loading;

                                       // The whole file is held as bytes because the same buffer
                                       // is sent in both the InProgress and the Finish requests.
                                       MemoryStream memoryStream = new MemoryStream();
               
                                       try
                                       {
                                           var fileStream = await file.OpenAsync();
                                           await fileStream.CopyToAsync(memoryStream);

                                           // The New request opens the transfer by sending the
                                           // file name as ASCII bytes, with Length set to the
                                           // name's character count rather than the file size.
                                           var beginTransferRequest = new TransferRequest { Data = Encoding.ASCII.GetBytes(file.Filename),
                                                                                            Length = file.Filename.Length,
                                                                                            Status = TransferRequestType.New };
               
                                           // Each step returns a bool. A false result throws
                                           // UpdateRayCalibrationException, which skips every
                                           // later step and ends in the error dialog, so the
                                           // device never gets a Finish or SetNewRpr after a
                                           // failed step.
                                           var isBeginTransferRequestHandled = await _maintenanceOperationsService.TransferAsync(beginTransferRequest, CancellationToken);
               
                                           if (!isBeginTransferRequestHandled)
                                           {
                                               throw new UpdateRayCalibrationException();
                                           }

                                           var fileData = memoryStream.ToArray();

                                           // All of the file content goes in this single
                                           // InProgress request, and Length is its byte count.
                                           var inProgressTransferRequest = new TransferRequest { Data = fileData,
                                                                                                 Length = memoryStream.Length, 
                                                                                                 Status = TransferRequestType.InProgress };
               
                                           var isInProgressTransferRequestHandled = await _maintenanceOperationsService.TransferAsync(inProgressTransferRequest, CancellationToken);
                                           
                                           if (!isInProgressTransferRequestHandled)
                                           {
                                               throw new UpdateRayCalibrationException();
                                           }

                                           // Finish sends the same bytes again but leaves Length
                                           // unset, so it keeps its default value.
                                           var endTransferRequest = new TransferRequest { Data = fileData, Status = TransferRequestType.Finish };
                                           var isEndTransferRequestHandled = await _maintenanceOperationsService.TransferAsync(endTransferRequest, CancellationToken);
               
                                           if (!isEndTransferRequestHandled)
                                           {
                                               throw new UpdateRayCalibrationException();
                                           }

                                           // The name stored on the device is queried back and
                                           // passed to SetNewRprAsync, rather than reusing the
                                           // picked file's name.
                                           string transferredFileName = await _maintenanceOperationsService.GetTransferredFileNameAsync(CancellationToken);
               
                                           var isCalibrationUpdated = await _maintenanceOperationsService.SetNewRprAsync(transferredFileName, CancellationToken);

                                           if (!isCalibrationUpdated)
                                           {
                                               throw new UpdateRayCalibrationException();
                                           }

                                           // The page closes only after the calibration update
                                           // reports success.
                                           await NavigationService.Close(this);
                                       }
                                       finally
                                       {
                                           // The buffer is disposed whether the sequence completes
                                           // or throws partway.
                                           if (memoryStream != null)
                                           {
                                               await memoryStream.DisposeAsync();
                                           }
                                       }
                                   })
                                  
                                  .SetIsWithInteraction(true)
                                  
                                  .WithExceptionHandle(_ =>
                                   {
                                       // The handler ignores the exception it receives and shows
                                       // the same generic error dialog whatever step failed.
                                       return NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(isSuccess: false,
                                                                                                                                                                   title: TextProvider.GetText("RayCalibrationSettings.ErrorDialog.Title"),
                                                                                                                                                                   message: TextProvider.GetText("RayCalibrationSettings.ErrorDialog.Message"),
                                                                                                                                                                   buttonText: TextProvider.GetText("Common.Dialog.PositiveButton")));
                                   })
                                  .Build());
            
	        // This line is reached after PerformAsync returns, so it also runs after the early
	        // returns for a cancelled or wrong-format pick, where State was never set to Loading.
	        State = Definitions.Types.PageStateType.Content;
        }
    }
}
