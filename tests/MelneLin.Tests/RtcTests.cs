/*
 * Drives the RTC new-scan, projects and rename view models with the project's scanner mocks and
 * small fakes defined here, then checks what reached the scan service, the project store and
 * navigation. The nested Navigation fake records the view model type of each parameterised
 * navigation and throws NotSupportedException for most other overloads, so a view model that takes
 * another route fails the test. ActiveProjects forwards listing and lookup to the mock project
 * service, reports a chosen active project id and records deletions; Battery returns whatever
 * status a test sets. An InfoDialogViewModel in Navigation.Shown is how these tests detect a
 * refused action.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Android.ViewModels.Alrinor;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Alrinor;
using MelneLin.ViewModels.Common;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Services.Mocks.SolbeRio;
using SolbeRio.Definitions.Graphics;
using SolbeRio.Definitions.Requests;
using SolbeRio.Definitions.Responses;
using SolbeRio.Interfaces;
using Xunit;

namespace MelneLin.Tests
{
    /// <summary>
    /// RTC projects and renames through their view models on the project's scanner mocks.
    /// </summary>
    public class RtcTests
    {
        /// <summary>Records the pages asked for; shows none of them.</summary>
        private sealed class Navigation : IMvxNavigationService
        {
            /// <summary>
            /// Only the parameterised Navigate overload adds to this list; Close calls succeed
            /// without being recorded.
            /// </summary>
            public readonly List<Type> Shown = new List<Type>();
            public Task<bool> Navigate(IMvxViewModel viewModel) => throw new NotSupportedException();
            public Task<bool> Navigate(Type viewModelType) => throw new NotSupportedException();
            public Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param) => throw new NotSupportedException();
            public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel => throw new NotSupportedException();
            public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel
            {
                Shown.Add(typeof(TViewModel));
                return Task.FromResult(true);
            }
            public Task<TResult> Navigate<TViewModel, TResult>() where TViewModel : IMvxViewModel => throw new NotSupportedException();
            public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel => throw new NotSupportedException();
            public Task<bool> Close(IMvxViewModel viewModel) => Task.FromResult(true);
            public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result) => Task.FromResult(true);
            public Task<bool> ChangePresentation(MvxPresentationHint hint) => throw new NotSupportedException();
        }

        /// <summary>The project mock with the given project as the scanner's active one.</summary>
        private sealed class ActiveProjects : IProjectsService
        {
            /// <summary>
            /// This backing mock serves only GetProjects and GetProject; the other members are
            /// handled by this fake itself.
            /// </summary>
            private readonly MockAlrinorRtcProjectsService _projects = new MockAlrinorRtcProjectsService();
            /// <summary>
            /// Returned as the scanner's active project id; the delete test sets it to decide
            /// whether the running scan goes into the project.
            /// </summary>
            public byte[] Active;
            /// <summary>
            /// Collects every id passed to DeleteProject, in call order.
            /// </summary>
            public readonly List<byte[]> Deleted = new List<byte[]>();
            public IEnumerable<PointCloud> GetScanPointCloud(byte[] scanInternalUuid, int simplifyDivider, CancellationToken cancellationToken) => throw new NotSupportedException();
            public PaginationResponse<ProjectItemResponse> GetProjects(int skip, int take, CancellationToken token) => _projects.GetProjects(skip, take, token);
            public byte[] GetActiveProjectId() => Active;
            public ProjectItemResponse GetActiveProject() => throw new NotSupportedException();
            public ProjectItemResponse GetProject(byte[] projectInternalUuid) => _projects.GetProject(projectInternalUuid);
            public ProjectItemResponse CreateProject() => throw new NotSupportedException();
            public void DeleteProject(byte[] projectInternalUuid) => Deleted.Add(projectInternalUuid);
            public void RenameProject(byte[] projectInternalUuid, string name) => throw new NotSupportedException();
            public void DeleteScan(byte[] scanInternalUuid) => throw new NotSupportedException();
        }

        private sealed class Battery : ISystemService
        {
            /// <summary>
            /// Stays null unless a test sets it; GetBatteryStatus returns it unchanged.
            /// </summary>
            public BatteryResponse Status;
            public BatteryResponse GetBatteryStatus() => Status;
            public MemoryResponse GetMemoryStatus() => throw new NotSupportedException();
        }

        private sealed class ScanSettings : IRtcScanSettingsProvider
        {
            /// <summary>
            /// Holds only this in-memory value, with no preferences behind it.
            /// </summary>
            public RtcScanSettings Settings { get; set; } = new RtcScanSettings { Resolution = RtcResolutionType.High };
        }

        /// <summary>
        /// The rows are a present battery with both sides at 50, an absent battery, and each side
        /// at 0 in turn; only the first row should start a scan.
        /// </summary>
        [Theory]
        [InlineData(true, 50, 50, true)]
        [InlineData(false, 50, 50, false)]
        [InlineData(true, 0, 50, false)]
        [InlineData(true, 50, 0, false)]
        public async Task ScanStartsOnlyWithBatteryOnBothSides(bool present, double lowSide, double highSide, bool started)
        {
            // The test reads the scan state straight from this mock after the command has run.
            var scanService = new MockAlrinorRtcScanService(new MockAlrinorRtcEventsService());
            var navigation = new Navigation();
            // TextProvider is set so that text lookups return their keys, with no localisation
            // resources needed.
            var viewModel = new RtcNewScanViewModel(new IdleFacade(), scanService,
                new Battery { Status = new BatteryResponse { IsPresented = present, LowSidePercent = lowSide, HighSidePercent = highSide } },
                new ScanSettings(), new TimeSpanService(), new AndroidDevice(), null, null, new MockScansService(), null, navigation,
                new MvxMessengerHub(), NullLogger<RtcNewScanViewModel>.Instance) { TextProvider = new KeyTextProvider() };
            // Prepare receives a one-byte project id before the command runs.
            viewModel.Prepare(new RtcNewScanViewModel.NavParameter(new byte[] { 1 }));

            await viewModel.ScanCommand.ExecuteAsync();
            // The state is read before Stop so that the assertion sees what the command did; Stop
            // then keeps the mock from scanning past the end of the test.
            var scanning = scanService.GetState().IsScanning();
            scanService.Stop();

            Assert.Equal(started, scanning);
            // A refused scan must show the info dialog, and a started scan must not.
            Assert.Equal(!started, navigation.Shown.Contains(typeof(InfoDialogViewModel)));
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public async Task ProjectIsDeletedUnlessScanningIntoIt(bool scanningIntoIt, bool deleted)
        {
            var projects = new ActiveProjects();
            var project = new ProjectItem { InternalUuid = new byte[] { 1, 2 }, Name = "Project 0" };
            var other = new ProjectItem { InternalUuid = new byte[] { 3, 4 }, Name = "Project 1" };
            // The active id is either the project being deleted or another project, which decides
            // whether the running scan counts as going into it.
            projects.Active = (scanningIntoIt ? project : other).InternalUuid;
            var scanService = new MockAlrinorRtcScanService(new MockAlrinorRtcEventsService());
            // A scan is started on the mock before the view model exists, so the delete command
            // sees a scan in progress in both cases.
            scanService.Scan(new ScanRequest());
            var navigation = new Navigation();
            var viewModel = new RtcProjectsViewModel(projects, null, scanService, null, navigation, new MvxMessengerHub(),
                NullLogger<RtcProjectsViewModel>.Instance) { TextProvider = new KeyTextProvider() };
            // Adds the project to the collection that the delete command works on.
            viewModel.ProjectsCollection.Add(project);

            await viewModel.DeleteProjectCommand.ExecuteAsync(project);
            scanService.Stop();

            // List.Contains compares byte arrays by reference, so this holds only if the view
            // model passes on the project's own InternalUuid array.
            Assert.Equal(deleted, projects.Deleted.Contains(project.InternalUuid));
            Assert.Equal(!deleted, navigation.Shown.Contains(typeof(InfoDialogViewModel)));
        }

        [Fact]
        public async Task BlankNameIsRefused()
        {
            var project = new ProjectItem { InternalUuid = new byte[] { 1 }, Name = "Project 0" };
            // RenameProject on ActiveProjects throws, so a blank name has to be refused before any
            // call to the store.
            var viewModel = new RtcRenameViewModel(new ActiveProjects(), null, new Navigation(), NullLogger<RtcRenameViewModel>.Instance)
            {
                TextProvider = new KeyTextProvider()
            };
            viewModel.Prepare(new RtcRenameViewModel.NavParameter(project));
            var errors = new List<string>();
            // Validation failures reach the view through RequestedFailure; every error message
            // raised there is collected.
            viewModel.ViewInteraction.RequestedFailure += (_, e) => errors.Add(e.Value.ErrorMessage);
            // The name is only spaces, so it must count as blank even though it is not an empty
            // string.
            viewModel.NewName = "  ";

            await viewModel.RenameCommand.ExecuteAsync();

            // Exactly one error with this key is expected, and the project's name must not change.
            Assert.Equal(new[] { "RtcRename.EmptyName.Error" }, errors);
            Assert.Equal("Project 0", project.Name);
        }
    }
}
