/*
 * Shows the Ray scanner's time zone and lets the user change it. When the view is created, a
 * background task loads the zone list from a JSON data file through a memory cache and fills the
 * collection. It then asks the maintenance service for the scanner's current zone and selects a
 * matching entry. Choosing an entry sends its code to the scanner and closes the page. State is a
 * flag set whose loading and updating bits are set and cleared independently around each
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using DynamicData.Binding;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using SelteDex.Interfaces;

namespace MelneLin.ViewModels.Ray
{
    public class RayTimeZoneSettingsViewModel : PageViewModel
    {
        private readonly IFileProvider _fileProvider;
        private readonly IMaintenanceOperationsService _maintenanceOperationsService;
        private readonly IMemoryCache _memoryCache;

        /// <summary>
        /// Position in TimeZonesCollection of the scanner's current zone; 0 when no entry matches.
        /// </summary>
        private int _currentTimeZoneIndex;
        /// <summary>
        /// Flag value, so the loading and updating bits can be set at the same time.
        /// </summary>
        private RayTimeZoneSettingsStateType _state;

        public RayTimeZoneSettingsViewModel(
            IRayScannerStorage rayScannerStorage,
            IFileProvider fileProvider,
            IMaintenanceOperationsService maintenanceOperationsService,
            IMemoryCache memoryCache,
            IMvxNavigationService navigationService,
            ILogger<RayTimeZoneSettingsViewModel> logger)
            : base(navigationService, logger)
        {
            _fileProvider = fileProvider;
            _maintenanceOperationsService = maintenanceOperationsService;
            _memoryCache = memoryCache;

            // The command takes a Func<int> rather than an index, so the index is read only when
            // the action runs.
            SelectCommand = new MvxAsyncCommand<Func<int>>(SelectAction);
            
            Subscriptions.Add(rayScannerStorage.WhenValueChanged(x => x.SdkScannerDetails)
                .Subscribe(response =>
                {
                    if (response.IsBusy() || response.IsError())
                    {
                        NavigationService.Close(this);
                    }
                })
            );
            
            // The collection starts empty and is filled by ViewCreated.
            TimeZonesCollection = new MvxObservableCollection<TimeZoneItem>();
            _state = RayTimeZoneSettingsStateType.Default;
        }

        public IMvxAsyncCommand<Func<int>> SelectCommand { get; }
        public MvxObservableCollection<TimeZoneItem> TimeZonesCollection { get; }

        public int CurrentTimeZoneIndex
        {
            get => _currentTimeZoneIndex;
            set => SetProperty(ref _currentTimeZoneIndex, value);
        }

        public RayTimeZoneSettingsStateType State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // Loading runs on a thread-pool task so ViewCreated returns at once. TimeZonesLoading
            // is set before PerformAsync and cleared after it returns.
            Task.Run(
                async () =>
                {
                    State |= RayTimeZoneSettingsStateType.TimeZonesLoading;
                    await PerformAsync(
                        new ViewModelHandledAction.Builder()
                            .SetAction(async () =>
                            {
                                // The key is built from the interface, method and file type names.
                                // The first call reads and deserializes timeZones.json, and later
                                // calls on the same cache get the stored list without rereading
                                // the file.
                                var timeZonesFromFile = await _memoryCache.GetOrCreateAsync(
                                    $"{nameof(IFileProvider)}.{nameof(_fileProvider.ReadAllTextAsync)}.{nameof(InternalFileType.Data)}.TimeZones",
                                    _ => _fileProvider.ReadAllTextAsync<IEnumerable<TimeZoneFileItem>>(InternalFileType.Data, "timeZones.json", CancellationToken));
                                // Each file entry becomes a TimeZoneItem, which parses its offset
                                // text, and AddRange adds the whole list in one call.
                                TimeZonesCollection.AddRange(timeZonesFromFile.Select(x => new TimeZoneItem(x.Offset, x.Cities, x.Code)).ToList());

                                var scannerTimeZone = await _maintenanceOperationsService.GetTimeZoneAsync(CancellationToken);
                                // Matches the zone code ignoring case, or else the first entry
                                // with the same offset; with neither the first entry is selected.
                                var currentTimeZone = TimeZonesCollection.FirstOrDefault(x => x.Code.Equals(scannerTimeZone.Zone, StringComparison.OrdinalIgnoreCase))
                                    ?? TimeZonesCollection.FirstOrDefault(x => x.Offset == scannerTimeZone.Gmt);
                                // IndexOf gives the matched item's position. For example, a zone
                                // found by code at the fourth entry sets index 3.
                                CurrentTimeZoneIndex = currentTimeZone != null
                                    ? TimeZonesCollection.IndexOf(currentTimeZone)
                                    : 0;
                            })
                            .SetIsWithInteraction(true)
                            .Build());
                    
                    State &= ~RayTimeZoneSettingsStateType.TimeZonesLoading;
                });
        }

        private async Task SelectAction(Func<int> item)
        {
            // |= sets only the TimeZoneUpdating bit and leaves a running TimeZonesLoading bit
            // intact. &= ~ afterwards clears just that bit.
            State |= RayTimeZoneSettingsStateType.TimeZoneUpdating;
            await PerformAsync(
                new ViewModelHandledAction.Builder()
                    .SetAction(async () =>
                    {
                        // The index function is invoked here, at execution time, and ElementAt
                        // throws for an index outside the collection.
                        TimeZoneItem timeZone = TimeZonesCollection.ElementAt(item.Invoke());
                        await _maintenanceOperationsService.SetTimeZoneAsync(timeZone.Code, CancellationToken);
                        // The page closes only after SetTimeZoneAsync completes; if that call
                        // throws, the close is skipped.
                        await NavigationService.Close(this);
                    })
                    .SetIsWithInteraction(true)
                    .Build());
            State &= ~RayTimeZoneSettingsStateType.TimeZoneUpdating;
        }
    }

    /// <summary>
    /// Display item for one time zone entry, built from offset text such as "-03:30" or "05:00"
    /// plus cities and a code.
    /// </summary>
    public class TimeZoneItem
    {
        public TimeZoneItem(string offsetStr, string cities, string code)
        {
            // Group 1 keeps only hh:mm, dropping an optional leading minus and trailing D. Text
            // that does not match yields an empty string, and ParseExact then throws
            // FormatException.
            string parsedOffset = Regex.Match(offsetStr, @"^(?:-)?(\d{2}:\d{2})(?:D)?$").Groups[1].Value;
            bool isNegative = offsetStr.StartsWith("-");
            // The hh\:mm format parses an unsigned span, so the sign is applied afterwards:
            // "-03:30" parses to 03:30 and becomes -03:30.
            Offset = TimeSpan.ParseExact(parsedOffset, @"hh\:mm", System.Globalization.CultureInfo.InvariantCulture);
            if (isNegative)
            {
                Offset *= -1;
            }

            // The label keeps the raw text. "05:30" gives "UTC+05:30", "-03:00" gives "UTC-03:00",
            // and a trailing D stays in the label.
            OffsetStr = "UTC" + (!isNegative ? "+" : string.Empty) + offsetStr;
            Code = code;
            // Falls back to the code when cities is null or empty.
            Description = !string.IsNullOrEmpty(cities) ? cities : code;
        }

        public TimeSpan Offset { get; }
        public string OffsetStr { get; }
        public string Code { get; }
        public string Description { get; }
    }
}
