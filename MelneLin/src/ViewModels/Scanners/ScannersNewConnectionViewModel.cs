/*
 * Offers two ways to connect a scanner: choose a new Ray or AlrinorRtc connection, or pick one of
 * up to three recently used scanners read from local repositories. On ViewCreated, each repository
 * gives its three most recently updated or created scanners, and the merged list keeps the newest
 * three overall. Both tap commands close this page first and then open the matching connect page.
 * Recent entries pass their serial number to that page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;
using MelneLin.Definitions;
using MelneLin.Helpers;
using Business.Definitions.Responses.MyBrinotro;
using Business.Definitions.Types.MyBrinotro;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Storage.Definitions.Entities;
using Storage.Interfaces;
using ScannerType = MelneLin.Definitions.Types.ScannerType;

namespace MelneLin.ViewModels.Scanners
{
    public class ScannersNewConnectionViewModel : PageViewModel
    {
        private readonly IRayScannerRepository _rayScannerRepository;
        private readonly IAlrinorRtcScannerRepository _alrinorRtcScannerRepository;

        public ScannersNewConnectionViewModel(IRayScannerRepository rayScannerRepository,
            IAlrinorRtcScannerRepository alrinorRtcScannerRepository,
            IMvxNavigationService navigationService,
            ILogger<ScannersNewConnectionViewModel> logger) : base(navigationService, logger)
        {
            _rayScannerRepository = rayScannerRepository;
            _alrinorRtcScannerRepository = alrinorRtcScannerRepository;
            NewConnectionTapCommand = new MvxAsyncCommand<ScannerItem>(NewConnectAction);
            RecentConnectionTapCommand = new MvxAsyncCommand<RecentConnectionItem>(LastScannerConnectAction);
            // A fixed pair of options, shown with Ray first and AlrinorRtc second.
            NewConnectionsCollection = new[] {new ScannerItem(ScannerType.Ray), new ScannerItem(ScannerType.AlrinorRtc)};
            RecentConnectionsCollection = new MvxObservableCollection<RecentConnectionItem>();
        }

        public IMvxAsyncCommand<ScannerItem> NewConnectionTapCommand { get; }
        public IMvxAsyncCommand<RecentConnectionItem> RecentConnectionTapCommand { get; }

        public IEnumerable<ScannerItem> NewConnectionsCollection { get; }
        public MvxObservableCollection<RecentConnectionItem> RecentConnectionsCollection { get; }
        
        public override void ViewCreated()
        {
            base.ViewCreated();
            PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(() =>
                {
                    var lastScanners = new List<RecentConnectionItem>();
                    
                    var rayScanners = _rayScannerRepository.Get();
                    // A null repository result skips this step. A scanner that was never updated
                    // is ranked by its CreatedAt. Taking three per type is enough, because the
                    // overall newest three can hold at most three of either type.
                    rayScanners?.OrderByDescending(x => x.UpdatedAt ?? x.CreatedAt)
                        .Take(3)
                        .ForEach(lastUpdatedRayScanner =>
                        {
                            lastScanners.Add(new RecentConnectionItem(ScannerType.Ray)
                            {
                                SerialNumber = lastUpdatedRayScanner.SerialNumber,
                                ConnectedAt = lastUpdatedRayScanner.UpdatedAt ?? lastUpdatedRayScanner.CreatedAt
                            });
                        });
                    
                    // Whatever DeleteAllUnknownScanners removes is gone before the read below, so
                    // it never appears among the recent entries.
                    _alrinorRtcScannerRepository.DeleteAllUnknownScanners();
                    var rtcScanners = _alrinorRtcScannerRepository.Get();
                    rtcScanners?.OrderByDescending(x => x.UpdatedAt ?? x.CreatedAt)
                        .Take(3)
                        .ForEach(lastUpdatedRtcScanner =>
                        {
                            lastScanners.Add(new RecentConnectionItem(ScannerType.AlrinorRtc)
                            {
                                SerialNumber = lastUpdatedRtcScanner.SerialNumber,
                                ConnectedAt = lastUpdatedRtcScanner.UpdatedAt ?? lastUpdatedRtcScanner.CreatedAt
                            });
                        });
                    
                    // For example, Ray entries at 10:00, 9:00 and 8:00 plus an AlrinorRtc entry at
                    // 9:30 give Ray 10:00, AlrinorRtc 9:30 and Ray 9:00. Items are appended, so
                    // the collection only gains entries here.
                    lastScanners.OrderByDescending(x => x.ConnectedAt)
                        .Take(3)
                        .ForEach(lastScanner => RecentConnectionsCollection.Add(lastScanner));

                    return Task.CompletedTask;
                })
                .Build());
        }
        
        private async Task NewConnectAction(ScannerItem item)
        {
            // This page closes before the next one is opened, so the connect page does not sit on
            // top of this one.
            await NavigationService.Close(this);
            
            // A type other than Ray or AlrinorRtc navigates nowhere, leaving the page closed.
            switch (item.Type)
            {
                case ScannerType.Ray:
                    await NavigationService.Navigate<Ray.RayConnectViewModel>();
                    break;
                case ScannerType.AlrinorRtc:
                    await NavigationService.Navigate<Alrinor.RtcConnectViewModel>();
                    break;
            }
        }

        private async Task LastScannerConnectAction(RecentConnectionItem item)
        {
            await NavigationService.Close(this);
            
            switch (item.Type)
            {
                case ScannerType.Ray:
                    // The local Ray type maps to the business-layer Ray type, and the response
                    // passed along carries only the type and the serial number.
                    await NavigationService.Navigate<Ray.RayConnectViewModel, Ray.RayConnectViewModel.NavParameter>(
                        new Ray.RayConnectViewModel.NavParameter(new ScannerItemResponse
                        {
                            ScannerType = Business.Definitions.Types.MyBrinotro.ScannerType.Ray,
                            SerialNumber = item.SerialNumber,
                        }));
                    break;
                case ScannerType.AlrinorRtc:
                    // The AlrinorRtc connect page receives only the serial number of the recent
                    // entry.
                    await NavigationService.Navigate<Alrinor.RtcConnectViewModel, Alrinor.RtcConnectViewModel.NavParameter>(
                        new Alrinor.RtcConnectViewModel.NavParameter(item.SerialNumber));
                    break;
            }
        }
    }

    /// <summary>
    /// A scanner option that also records when that scanner was last used: the repository's
    /// UpdatedAt, or CreatedAt if it was never updated. The merged recent list is ordered by this
    /// time.
    /// </summary>
    public class RecentConnectionItem : ScannerItem
    {
        public RecentConnectionItem(ScannerType type) : base(type) { }
        
        public DateTimeOffset ConnectedAt { get; set; }
    }
}
