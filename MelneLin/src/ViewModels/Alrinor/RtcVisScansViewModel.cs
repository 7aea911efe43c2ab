/*
 * Page view model that loads point clouds for the scans of one group passed in navigation, pairs
 * each scan with its cloud as a selectable item, and keeps an all-selected flag in step with the
 * items. On view creation a background task sets the loading state, asks the scans service for the
 * clouds under a cancellation token, fills the collection and then watches item selection. The
 * token source is shared with CancelLoadPointClouds, which runs on connection loss and on view
 * destroy.
 */
using DynamicData;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Alrinor.Items;
using DynamicData.Binding;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Definitions.Graphics;
using SolbeRio.Interfaces;
using ReactiveUI;

namespace MelneLin.ViewModels.Alrinor
{
    public class RtcVisScansViewModel : PageViewModel<RtcVisScansViewModel.NavParameter>
    {
        private readonly IScansService _scansService;
        private string _errorTitle;
        private string _errorSubtitle;
        
        /// <summary>
        /// Created inside each load and set to null on cancel, so it is null whenever no load holds
        /// it.
        /// </summary>
        private CancellationTokenSource? _loadPointCloudsCts;

        public RtcVisScansViewModel(IScansService scansService, IAlrinorRtcFacade alrinorRtcFacade,
            IMvxNavigationService navigationService, ILogger<RtcVisScansViewModel> logger)
            : base(navigationService, logger)
        {
            _scansService = scansService;
            
            ScanTapCommand = new MvxCommand<RtcVisScanItem>(item => item.IsSelected = !item.IsSelected);
            // Goes through the setter: with two of three items selected the getter is false, so
            // all three become selected; only when all are selected does a tap clear them.
            AllScansTapCommand = new MvxCommand(() => AllScansSelected = !AllScansSelected);

            ScansCollection = new MvxObservableCollection<RtcVisScanItem>();

            // Kept in Subscriptions; a connection loss before the load creates its token source
            // finds nothing to cancel.
            Subscriptions.Add(Observable
                .FromEventPattern(h => alrinorRtcFacade.ConnectionLost += h, h => alrinorRtcFacade.ConnectionLost -= h)
                .Subscribe(_ => CancelLoadPointClouds()));
        }

        public IMvxCommand AllScansTapCommand { get; }
        public IMvxCommand<RtcVisScanItem> ScanTapCommand { get; }
        public MvxObservableCollection<RtcVisScanItem> ScansCollection { get; }

        public bool AllScansSelected
        {
            // All returns true on an empty collection, so this reads true until items are added.
            get => ScansCollection.All(scan => scan.IsSelected);
            set
            {
                // Each item change also feeds the throttled subscription; the raise below notifies
                // at once.
                ScansCollection.ForEach(scan => scan.IsSelected = value);
                RaisePropertyChanged(() => AllScansSelected);
            }
        }
        
        public string ErrorTitle { get => _errorTitle; private set => SetProperty(ref _errorTitle, value); }
        public string ErrorSubtitle { get => _errorSubtitle; private set => SetProperty(ref _errorSubtitle, value); }

        public override void ViewCreated()
        {
            base.ViewCreated();
            
            Task.Run(async () =>
            {
                State = PageStateType.Loading;

                await PerformAsync(new MelneLin.Definitions.ViewModelHandledAction.Builder()
                    .SetAction(async () =>
                    {
                        _loadPointCloudsCts = new CancellationTokenSource();
                        var loadPointCloudsCancellationToken = _loadPointCloudsCts.Token;
                        
                        // Passing the token to Task.Run as well keeps the work from starting if
                        // cancellation already happened.
                        var pointClouds = await Task.Run(() =>
                            _scansService.GetPointClouds(NavigationParameter.VisScansGroup.Scans.Select(x => x.InternalUuid).ToArray(),
                                        AlrinorRtcHelpers.GetPointCloudsSimplifyDivider(NavigationParameter.VisScansGroup
                                            .Size), loadPointCloudsCancellationToken), loadPointCloudsCancellationToken);
                        // Stops before any item is added when cancellation came during the service
                        // call.
                        loadPointCloudsCancellationToken.ThrowIfCancellationRequested();

                        // Zip pairs by position and stops at the shorter list: three scans with
                        // two clouds give two items.
                        ScansCollection.AddRange(NavigationParameter.VisScansGroup.Scans.Zip(pointClouds,
                            (scan, pointCloud) => new RtcVisScanItem(scan, pointCloud)));

                        // AutoRefresh emits on any item's IsSelected change; the 100 ms throttle
                        // on the main-thread scheduler folds a burst, such as select-all, into one
                        // notification.
                        Subscriptions.Add(ScansCollection.ToObservableChangeSet()
                            .AutoRefresh(vm => vm.IsSelected)
                            .Throttle(TimeSpan.FromMilliseconds(100), RxApp.MainThreadScheduler)
                            .Subscribe(_ => RaisePropertyChanged(() => AllScansSelected)));

                        await RaisePropertyChanged(() => ScansCollection);
                    })
                    .WithExceptionHandle<SolbeRioException>((_) =>
                    {
                        // Only SolbeRioException sets the error texts. The state still moves
                        // to Content afterwards, and the view is expected to show the error there.
                        ErrorTitle = TextProvider.GetText("RtcCommonScansRenderingError.Title");
                        ErrorSubtitle = TextProvider.GetText("RtcCommonScansRenderingError.Subtitle");
                        return Task.CompletedTask;
                    })
                    .Build());
                
                State = PageStateType.Content;
            });
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            
            CancelLoadPointClouds();
        }

        private void CancelLoadPointClouds()
        {
            // Cancel, dispose and clear in that order, so a second call does nothing.
            _loadPointCloudsCts?.Cancel();
            _loadPointCloudsCts?.Dispose();
            _loadPointCloudsCts = null;
        }

        /// <summary>
        /// Only VisScansGroup is read by this view model.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(ProjectItem projectItem, VisScansGroupItem visScansGroup)
            {
                ProjectItem = projectItem;
                VisScansGroup = visScansGroup;
            }

            public ProjectItem ProjectItem { get; }
            public VisScansGroupItem VisScansGroup { get; }
        }
    }
}
