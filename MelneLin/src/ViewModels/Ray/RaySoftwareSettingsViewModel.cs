/*
 * Uploads a new software package to the Ray scanner and then restores the connection. The update
 * command picks a file and checks that it is a .zip holding both required service executables. It
 * then sends the filename, the file bytes and a confirmation through the maintenance service,
 * installs the transferred file and sets the next boot. State moves through upload, install,
 * restart and reconnect stages for the view to show. After a fixed wait, a registered retry policy
 * rejoins the stored Wi-Fi and the scanner state machine moves to reconnected; if the flow ends
 * while still reconnecting, it moves to disconnected instead.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Media;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.States.Contexts;
using MelneLin.States.Interfaces;
using MelneLin.ViewModels.Common;
using DynamicData.Binding;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using Polly.Registry;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Definitions.Types;
using SelteDex.Interfaces;

namespace MelneLin.ViewModels.Ray
{
    public class RaySoftwareSettingsViewModel : PageViewModel
    {
        private readonly IMaintenanceOperationsService _maintenanceOperationsService;
        private readonly IMediaService _mediaService;
        private readonly IReadOnlyPolicyRegistry<string> _policyRegistry;
        private readonly IRayScannerStateMachine _rayScannerStateMachine;
        private readonly IRayScannerStorage _rayScannerStorage;
        private readonly IPlatformNetworkService _platformNetworkService;

        /// <summary>
        /// Current stage of the update. If reconnection fails it stays at ConnectingToScanner, and
        /// the code after PerformAsync reads that to choose the outcome.
        /// </summary>
        private RaySoftwareSettingsStateType _state;

        public RaySoftwareSettingsViewModel(
            IMaintenanceOperationsService maintenanceOperationsService,
            IMediaService mediaService,
            IReadOnlyPolicyRegistry<string> policyRegistry,
            IRayScannerStateMachine rayScannerStateMachine,
            IRayScannerStorage rayScannerStorage,
            IPlatformNetworkService platformNetworkService,
            IMvxNavigationService navigationService,
            ILogger<RaySoftwareSettingsViewModel> logger)
            : base(navigationService, logger)
        {
            _maintenanceOperationsService = maintenanceOperationsService;
            _mediaService = mediaService;
            _policyRegistry = policyRegistry;
            _rayScannerStateMachine = rayScannerStateMachine;
            _rayScannerStorage = rayScannerStorage;
            _platformNetworkService = platformNetworkService;

            UpdateSoftwareCommand = new MvxAsyncCommand(UpdateSoftwareAction);

            // Watches the stored scanner details and closes this page on any busy or error value,
            // including one that arrives while an update is running.
            Subscriptions.Add(rayScannerStorage.WhenValueChanged(x => x.SdkScannerDetails)
                .Subscribe(response =>
                {
                    if (response.IsBusy() || response.IsError())
                    {
                        NavigationService.Close(this);
                    }
                })
            );
        }

        public IMvxAsyncCommand UpdateSoftwareCommand { get; }

        /// <summary>
        /// SetProperty raises a property change notification when the value differs, so each stage
        /// change reaches the view.
        /// </summary>
        public RaySoftwareSettingsStateType State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        /// <summary>
        /// Runs the whole upload inside PerformAsync with interaction enabled, and only
        /// UpdateRaySoftwareException gets its own error dialog here. After PerformAsync returns,
        /// State tells whether the flow stopped during reconnection.
        /// </summary>
        private async Task UpdateSoftwareAction()
        {
            await PerformAsync(
                new ViewModelHandledAction.Builder()
                    .SetAction(async () =>
                    {
                        MediaFile file = await _mediaService.PickFileAsync();
                        // A cancelled pick ends the action with State untouched, so the tail below
                        // resets it to Initial.
                        if (file == null)
                        {
                            return;
                        }

                        // Check if the file is a zip file and it contains correct release
                        if (!file.Filepath.EndsWith(".zip"))
                        {
                            // EndsWith here is case-sensitive, so a name ending in ".ZIP" also
                            // lands in this branch and gets the wrong-format dialog.
                            await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                                new InfoDialogViewModel.NavParameter(
                                    false,
                                    TextProvider.GetText("RaySettingsWithFilePicker.WrongFileFormatDialog.Title"),
                                    TextProvider.GetText("RaySoftwareSettings.WrongFileFormatDialog.Message"),
                                    TextProvider.GetText("Common.Dialog.PositiveButton")));
                            return;
                        }
                        
                        Stream i = await file.OpenAsync();
                        // The archive is opened only to inspect entry names. Entries are matched
                        // by the end of their full path, so the two executables may sit in any
                        // folder, and both must be present or the wrong-zip dialog is shown.
                        using (ZipArchive zip = new ZipArchive(i))
                        {
                            if (zip.Entries.FirstOrDefault(x => x.FullName.EndsWith("MaintService.exe")) == null ||
                                zip.Entries.FirstOrDefault(x => x.FullName.EndsWith("SurphaserService.exe")) == null)
                            {
                                await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                                    new InfoDialogViewModel.NavParameter(
                                        false,
                                        TextProvider.GetText("RaySoftwareSettings.WrongZipFile.Dialog.Title"),
                                        TextProvider.GetText("RaySoftwareSettings.WrongZipFile.Dialog.Message"),
                                        TextProvider.GetText("Common.Dialog.PositiveButton")));
                                return;
                            }
                        }
                        
                        // State changes only after validation passes, so a rejected file never
                        // shows upload progress.
                        State = RaySoftwareSettingsStateType.UploadingFile;

                        {
                            // The package is reopened and buffered whole in memory because each
                            // upload request carries a complete byte array. The finally block
                            // disposes the buffer on every exit, including thrown exceptions.
                            MemoryStream memoryStream = new MemoryStream();

                            try
                            {
                                await (await file.OpenAsync()).CopyToAsync(memoryStream);

                                // First transfer announces the file: the ASCII bytes of its name,
                                // Length set to the name's character count, flagged Initialized.
                                // For example, "fw.zip" gives 6 bytes with Length 6.
                                TransferRequest fileNameTransferRequest = new TransferRequest
                                {
                                    Data = Encoding.ASCII.GetBytes(file.Filename),
                                    Length = file.Filename.Length,
                                    Status = TransferRequestType.Initialized
                                };
                                var transferStatus = await _maintenanceOperationsService.TransferAsync(fileNameTransferRequest, CancellationToken);
                                // Each maintenance call reports success as a bool. Any false
                                // becomes UpdateRaySoftwareException, so the handler below shows
                                // the error dialog and no later step runs.
                                if (!transferStatus)
                                {
                                    throw new UpdateRaySoftwareException();
                                }

                                State = RaySoftwareSettingsStateType.InstallingSoftware;
                                byte[] fileData = memoryStream.ToArray();
                                // Second transfer sends the whole buffered package, with Length
                                // taken from the stream, flagged Upload.
                                TransferRequest fileTransferRequest = new TransferRequest {Data = fileData, Length = memoryStream.Length, Status = TransferRequestType.Upload};
                                transferStatus = await _maintenanceOperationsService.TransferAsync(fileTransferRequest, CancellationToken);
                                if (!transferStatus)
                                {
                                    throw new UpdateRaySoftwareException();
                                }

                                // The name reported back by the scanner, not the local filename,
                                // is what SetNewSoftAsync later installs.
                                var transferredFile = await _maintenanceOperationsService.GetTransferredFileNameAsync(CancellationToken);

                                // Confirmation resends the same bytes flagged Confirmed, without
                                // setting Length.
                                TransferRequest confirmTransfer = new TransferRequest {Data = fileData, Status = TransferRequestType.Confirmed};
                                transferStatus = await _maintenanceOperationsService.TransferAsync(confirmTransfer, CancellationToken);
                                if (!transferStatus)
                                {
                                    throw new UpdateRaySoftwareException();
                                }

                                var updateResult = await _maintenanceOperationsService.SetNewSoftAsync(transferredFile, CancellationToken);
                                if (!updateResult)
                                {
                                    throw new UpdateRaySoftwareException();
                                }

                                State = RaySoftwareSettingsStateType.RestartingScanner;
                                // Next-boot selection comes after the install call. A false result
                                // aborts with the error dialog before any reconnect is tried.
                                var banksResult = await _maintenanceOperationsService.SetNextBootAsync("0", CancellationToken);
                                if (!banksResult)
                                {
                                    throw new UpdateRaySoftwareException();
                                }

                                // Perform reconnect
                                State = RaySoftwareSettingsStateType.ConnectingToScanner;
                                // Fixed 10-second pause before reconnect attempts. It observes the
                                // page's CancellationToken, so cancellation ends it with an
                                // exception.
                                await Task.Delay(TimeSpan.FromSeconds(10), CancellationToken);

                                // Connect to previous wifi using polling mechanism
                                var isSuccess = await _policyRegistry.Get<Polly.IAsyncPolicy<bool>>(PolicyType.ReconnectToRayWifi.ToString()).ExecuteAsync(async (taskToken) =>
                                    await _platformNetworkService.ConnectToWifiAsync(new[] {_rayScannerStorage.WifiSsid}, _rayScannerStorage.WifiPassword, taskToken), CancellationToken);
                                // The policy registered under ReconnectToRayWifi wraps
                                // ConnectToWifiAsync with the stored SSID and password, and only
                                // its final result is checked. A false or any exception here
                                // leaves State at ConnectingToScanner.
                                if (!isSuccess)
                                {
                                    throw new NetworkException(NetworkExceptionType.WifiConnectionIssues);
                                }

                                // Resetting to Initial before the transition means a successful
                                // run is not reported as a failed reconnect by the check after
                                // PerformAsync.
                                State = RaySoftwareSettingsStateType.Initial;

                                await _rayScannerStateMachine.TransitToAsync(new RayScannerReconnectedStateContext(), CancellationToken);
                                
                                // The page is closed first and the success dialog is opened
                                // afterwards.
                                await NavigationService.Close(this);
                                
                                await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                                    new InfoDialogViewModel.NavParameter(
                                        true,
                                        TextProvider.GetText("RaySoftwareSettings.AfterUpdateDialog.Reconnected.Title"),
                                        TextProvider.GetText("RaySoftwareSettings.AfterUpdateDialog.Reconnected.Message"),
                                        TextProvider.GetText("Common.Dialog.PositiveButton")));
                            }
                            finally
                            {
                                await memoryStream.DisposeAsync();
                            }
                        }
                    })
                    .SetIsWithInteraction(true)
                    .WithExceptionHandle<UpdateRaySoftwareException>(_ => NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                        new InfoDialogViewModel.NavParameter(
                            false,
                            TextProvider.GetText("RaySoftwareSettings.ErrorDialog.Title"),
                            TextProvider.GetText("RaySoftwareSettings.ErrorDialog.Message"),
                            TextProvider.GetText("Common.Dialog.PositiveButton"))))
                    .Build());

            // If PerformAsync returns with State still at ConnectingToScanner, the reconnect stage
            // never finished. The scanner is then marked disconnected, the page closes and the
            // not-reconnected dialog appears.
            if (State == RaySoftwareSettingsStateType.ConnectingToScanner)
            {
                await _rayScannerStateMachine.TransitToAsync(new RayScannerDisconnectedStateContext(), CancellationToken);
                await NavigationService.Close(this);
                await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                    new InfoDialogViewModel.NavParameter(
                        false,
                        TextProvider.GetText("RaySoftwareSettings.AfterUpdateDialog.NotReconnected.Title"),
                        TextProvider.GetText("RaySoftwareSettings.AfterUpdateDialog.NotReconnected.Message"),
                        TextProvider.GetText("Common.Dialog.PositiveButton")));
            }
            else
            {
                // Any other state on return (a completed update, a cancelled pick, a rejected file
                // or an earlier failure) puts the view back to Initial.
                State = RaySoftwareSettingsStateType.Initial;
            }
        }
    }
}
