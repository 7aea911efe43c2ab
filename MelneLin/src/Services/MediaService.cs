/*
 * Gets photos and files from the user behind permission checks. ChooseMediaAsync lists three
 * localized options in a sheet and runs the handler whose position matches the returned index;
 * PickFileAsync is a separate single-file entry point. Each handler asks the permissions service
 * for what it needs in a fixed order. It throws HumanReadableException with a localized message at
 * the first permission not granted, so nothing is captured or picked in that case. Photos come
 * from the platform media service, while file-picker results are wrapped in XamarinEssentialsFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Media;
using MelneLin.Definitions.Models;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MvvmCross.Localization;
using Xamarin.Essentials;
using Permissions = Xamarin.Essentials.Permissions;

namespace MelneLin.Services
{
    public class MediaService : IMediaService
    {
        private readonly IDialogService _dialogService;
        private readonly IPlatformMediaService _platformMediaService;
        private readonly IPermissionsService _permissionsService;
        private readonly IXamarinEssentialsFilePicker _filePicker;
        private readonly IMvxTextProvider _textProvider;

        public MediaService(
            IDialogService dialogService,
            IPlatformMediaService platformMediaService,
            IPermissionsService permissionsService,
            IXamarinEssentialsFilePicker filePicker,
            IMvxTextProvider textProvider)
        {
            _dialogService = dialogService;
            _platformMediaService = platformMediaService;
            _permissionsService = permissionsService;
            _filePicker = filePicker;
            _textProvider = textProvider;
        }

        public async Task<IEnumerable<MediaFile>> ChooseMediaAsync()
        {
            // The list order is the contract with the sheet: index 0 captures a photo, 1 picks a
            // photo and 2 picks several files.
            var variants = new List<(string Text, Func<Task<IEnumerable<MediaFile>>> Action)>
            {
                (_textProvider.GetText("Media.Action.CapturePhoto"), Take),
                (_textProvider.GetText("Media.Action.PickPhoto"), PickPhoto),
                (_textProvider.GetText("Media.Action.PickMultipleFiles"), PickMultipleFilesAsync)
            };

            var index = await _dialogService.ShowSheetAsync(new SheetConfig(variants.Select(x => x.Text), _textProvider.GetText("Common.Cancel")));
            // ElementAtOrDefault turns any index outside 0 to 2 into a default tuple whose Text
            // and Action are both null.
            var selectedVariant = variants.ElementAtOrDefault(index);
            // For that default tuple the check fails and null is returned instead of calling a
            // handler; any valid index carries a non-null Action, so its handler runs.
            return selectedVariant.Text != null || selectedVariant.Action != null
                ? await selectedVariant.Action()
                : null;
        }

        public async Task<MediaFile> PickFileAsync()
        {
            var result = await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.StorageRead>();
            if (result != PermissionStatus.Granted)
            {
                throw new HumanReadableException(_textProvider.GetText("Permissions.StorageRead.NotGranted"));
            }

            var file = await _filePicker.PickFileAsync();
            // A null result from the picker is passed back as null instead of being wrapped.
            return file == null ? null : new XamarinEssentialsFile(file);
        }

        private async Task<IEnumerable<MediaFile>> Take()
        {
            // Camera is checked before storage write, so a refused camera stops the flow before
            // the storage prompt appears.
            var resultCamera = await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.Camera>();
            if (resultCamera != PermissionStatus.Granted)
            {
                throw new HumanReadableException(_textProvider.GetText("Permissions.Camera.NotGranted"));
            }

            var resultStorage = await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.StorageWrite>();
            if (resultStorage != PermissionStatus.Granted)
            {
                throw new HumanReadableException(_textProvider.GetText("Permissions.StorageWrite.NotGranted"));
            }

            var file = await _platformMediaService.CapturePhotoAsync();
            // The single captured file is wrapped in an array so all sheet handlers share one
            // return type.
            return new[] { file };
        }

        private async Task<IEnumerable<MediaFile>> PickPhoto()
        {
            // Photos permission comes first, then storage read; either refusal throws before the
            // platform picker opens.
            var resultPhotos = await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.Photos>();
            if (resultPhotos != PermissionStatus.Granted)
            {
                throw new HumanReadableException(_textProvider.GetText("Permissions.Photos.NotGranted"));
            }

            var resultStorage = await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.StorageRead>();
            if (resultStorage != PermissionStatus.Granted)
            {
                throw new HumanReadableException(_textProvider.GetText("Permissions.StorageRead.NotGranted"));
            }

            var file = await _platformMediaService.PickPhotoAsync();
            return new[] { file };
        }

        private async Task<IEnumerable<MediaFile>> PickMultipleFilesAsync()
        {
            var resultStorage = await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.StorageRead>();
            if (resultStorage != PermissionStatus.Granted)
            {
                throw new HumanReadableException(_textProvider.GetText("Permissions.StorageRead.NotGranted"));
            }

            var files = await _filePicker.PickMultipleFilesAsync();
            // A null picker result yields null; otherwise each picked file is wrapped and the
            // sequence is materialized into a list.
            return files?.Select(x => new XamarinEssentialsFile(x)).ToList();
        }
    }
}
