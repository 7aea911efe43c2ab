/*
 * Shows a paged list of projects and lets the user open, create, rename or delete them. Projects
 * come from the projects service in pages of PROJECTS_PER_PAGE_COUNT. The first page replaces the
 * list when the view is created or refreshed, and later pages are appended by skipping the number
 * of items already held. State is a set of flags combined with bitwise or and and-not, and refresh
 * and load-more are allowed only while no flag is set. Rename and delete first check whether the
 * project is the active one being scanned, and messenger notifications update or drop the matching
 * item.
 */
namespace MelneLin.ViewModels.Alrinor;

using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Definitions;
using MelneLin.Helpers;
using MelneLin.ViewModels.Common;
using AutoMapper;
using DynamicData;
using SolbeRio.Definitions.Responses;
using SolbeRio.Definitions.Types;
using SolbeRio.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Diagnostics.CodeAnalysis;

public class RtcProjectsViewModel : PageViewModel
{
    /// <summary>
    /// Passed as the take count of every GetProjects call; after two loaded pages, Count is 30 and
    /// becomes the skip for the next request.
    /// </summary>
    public const int PROJECTS_PER_PAGE_COUNT = 15;

    private readonly IProjectsService _projectsService;
    private readonly IMapper _mapper;
    private readonly IScanService _scanService;
    private readonly ExtendedInteraction<BaseInteractionResult> _projectCreatedInteraction;
    /// <summary>
    /// A flags value: each operation sets its own bit and clears it when done, so several bits can
    /// be set at once and Default means nothing is in progress.
    /// </summary>
    private RtcProjectsViewState _state;
    /// <summary>
    /// Overwritten by every fetch from the service's CanLoadMore and read by the load-more
    /// predicate.
    /// </summary>
    private bool _isPossibleToLoadMore;

    public RtcProjectsViewModel(
        IProjectsService projectsService,
        IMapper mapper,
        IScanService scanService,
        AlrinorFacadeSubscriber alrinorFacadeSubscriber,
        IMvxNavigationService navigationService,
        IMvxMessenger messenger,
        ILogger<RtcProjectsViewModel> logger) : base(navigationService, logger)
    {
        AlrinorFacadeSubscriber = alrinorFacadeSubscriber;
        _projectsService = projectsService;
        _mapper = mapper;
        _scanService = scanService;

        ProjectTapCommand = new MvxAsyncCommand<ProjectItem>(ProjectTapActionAsync);
        ProjectLongTapCommand = new MvxAsyncCommand<ProjectItem>(ProjectLongTapActionAsync);
        RenameProjectCommand = new MvxAsyncCommand<ProjectItem>(EditProjectActionAsync);
        DeleteProjectCommand = new MvxAsyncCommand<ProjectItem>(DeleteProjectActionAsync);
        CreateProjectCommand = new MvxAsyncCommand(CreateProjectActionAsync);
        RefreshCommand = new MvxAsyncCommand(async () =>
        {
            // While this bit is set the command's predicate returns false, because State no longer
            // equals Default.
            State |= RtcProjectsViewState.RefreshingProjects;
            await ReloadProjectsAsync();
            State &= ~RtcProjectsViewState.RefreshingProjects;
        }, () => _state == RtcProjectsViewState.Default);
        // Needs both no busy flag and the last fetched page reporting further items.
        LoadMoreProjectsCommand = new MvxAsyncCommand(LoadMoreProjectsActionAsync, () => _state == RtcProjectsViewState.Default && _isPossibleToLoadMore);
        ProjectsCollection = new();
        _projectCreatedInteraction = new();

        // Keeping the token in Subscriptions keeps the handler alive, because MvvmCross drops a
        // subscription once its token is collected.
        Subscriptions.Add(messenger.Subscribe<RtcProjectMessage>(OnProjectMessage));
    }

    public IExtendedInteraction<BaseInteractionResult> ProjectCreatedInteraction => _projectCreatedInteraction;

    public IMvxAsyncCommand RefreshCommand { get; }

    public IMvxAsyncCommand LoadMoreProjectsCommand { get; }

    public AlrinorFacadeSubscriber AlrinorFacadeSubscriber { get; }

    public IMvxAsyncCommand<ProjectItem> ProjectTapCommand { get; }

    public IMvxAsyncCommand<ProjectItem> ProjectLongTapCommand { get; }

    public IMvxAsyncCommand<ProjectItem> RenameProjectCommand { get; }

    public IMvxAsyncCommand<ProjectItem> DeleteProjectCommand { get; }

    public IMvxAsyncCommand CreateProjectCommand { get; }

    public MvxObservableCollection<ProjectItem> ProjectsCollection { get; }

    public RtcProjectsViewState State
    {
        get => _state;
        private set => SetProperty(ref _state, value);
    }

    public bool IsPossibleToLoadMore
    {
        get => _isPossibleToLoadMore;
        private set => SetProperty(ref _isPossibleToLoadMore, value);
    }

    public override void ViewCreated()
    {
        base.ViewCreated();

        // The initial load runs on a pool thread and is not awaited, so ViewCreated returns before
        // the projects arrive.
        _ = Task.Run(async () =>
        {
            State |= RtcProjectsViewState.LoadingProjects;
            await ReloadProjectsAsync();
            State &= ~RtcProjectsViewState.LoadingProjects;
        });
    }

    /// <summary>
    /// Fetches from offset zero and swaps the whole collection. Through LoadProjectsAsync it also
    /// resets IsPossibleToLoadMore from the first page.
    /// </summary>
    private Task ReloadProjectsAsync()
        => PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(async () =>
            {
                var projects = await LoadProjectsAsync(0);

                ProjectsCollection.ReplaceWith(_mapper.Map<IEnumerable<ProjectItem>>(projects));

                await RaisePropertyChanged(() => ProjectsCollection);
            })
            .Build());

    private async Task LoadMoreProjectsActionAsync()
    {
        State |= RtcProjectsViewState.LoadMoreProjects;

        await PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(async () =>
            {
                // The count already shown is the skip, so 15 loaded items request items 15 through
                // 29.
                int loadedCount = ProjectsCollection.Count;

                IEnumerable<ProjectItemResponse> projects = await LoadProjectsAsync(loadedCount);

                ProjectsCollection.AddRange(_mapper.Map<IEnumerable<ProjectItem>>(projects));
            })
            .Build());

        State &= ~RtcProjectsViewState.LoadMoreProjects;
    }

    private async Task<IEnumerable<ProjectItemResponse>> LoadProjectsAsync(int skip)
    {
        // The blocking service call is moved off the calling thread and receives the page's
        // CancellationToken.
        var response = await Task.Run(() => _projectsService.GetProjects(skip, PROJECTS_PER_PAGE_COUNT, CancellationToken));

        IsPossibleToLoadMore = response.CanLoadMore;

        return response.Items;
    }

    private Task ProjectTapActionAsync(ProjectItem item)
    {
        return NavigationService.Navigate<RtcScansViewModel, RtcScansViewModel.NavParameter>(new RtcScansViewModel.NavParameter(item));
    }

    private async Task ProjectLongTapActionAsync(ProjectItem item)
    {
        // The sheet returns the index of the chosen button: 0 renames and 1 deletes. Any other
        // result, such as cancel, matches no case and does nothing.
        switch (await DialogService.ShowSheetAsync(new SheetConfig(
            new List<SheetButton>
            {
                new (TextProvider.GetText("RtcRename.Rename"), false),
                new (TextProvider.GetText("Common.Delete"), true)
            },
            TextProvider.GetText("Common.Cancel"))))
        {
            case 0:
                await EditProjectActionAsync(item);
                break;

            case 1:
                await DeleteProjectActionAsync(item);
                break;
        }
    }

    private async Task EditProjectActionAsync(ProjectItem item)
    {
        // Returns true after showing a warning when the project is being scanned into, and editing
        // is then skipped.
        bool isScanning = await NotifyIfScanningToProject(item);

        if (isScanning) return;

        await NavigationService.Navigate<RtcRenameViewModel, RtcRenameViewModel.NavParameter>(new RtcRenameViewModel.NavParameter(item));
    }

    private async Task DeleteProjectActionAsync(ProjectItem item)
    {
        bool isScanning = await NotifyIfScanningToProject(item);

        if (isScanning) return;

        await PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(async () =>
            {
                // The local item is removed only after the service delete returns. If the delete
                // throws, RemoveProjectAsync is not reached.
                await Task.Run(() =>
                    _projectsService.DeleteProject(item.InternalUuid));

                await RemoveProjectAsync(item);
            })
            .Build());
    }

    private async Task CreateProjectActionAsync()
    {
        State |= RtcProjectsViewState.CreatingProject;

        await PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(async () =>
            {
                // The new project goes to the top of the list, and the interaction is raised only
                // after the insert succeeds.
                var newItem = await Task.Run(() => _projectsService.CreateProject());

                ProjectsCollection.Insert(0, _mapper.Map<ProjectItem>(newItem));

                await RaisePropertyChanged(() => ProjectsCollection);

                _projectCreatedInteraction.Raise(new BaseInteractionResult(true));
            })
            .Build());

        State &= ~RtcProjectsViewState.CreatingProject;
    }

    /// <summary>
    /// The handler is async void because the messenger callback returns void. The item is matched
    /// by element-wise comparison of InternalUuid, and messages about projects not in the list are
    /// ignored.
    /// </summary>
    private async void OnProjectMessage(RtcProjectMessage message)
    {
        var changedProject = ProjectsCollection.FirstOrDefault(p => p.InternalUuid.SequenceEqual(message.InternalUuid));

        if (changedProject == null) return;

        switch (message.MessageType)
        {
            case RtcProjectMessageType.Updated:
                await PerformAsync(new ViewModelHandledAction.Builder()
                    .SetAction(async () =>
                    {
                        // The project is fetched again by id. A null result leaves the existing
                        // item in place.
                        var updatedProject = await Task.Run(() => _projectsService.GetProject(message.InternalUuid));

                        if (updatedProject == null) return;

                        ProjectsCollection.Replace(changedProject, _mapper.Map<ProjectItem>(updatedProject));

                        await RaisePropertyChanged(() => ProjectsCollection);
                    })
                    .Build());
                break;

            case RtcProjectMessageType.Deleted:
                await RemoveProjectAsync(changedProject);
                break;
        }
    }

    private Task RemoveProjectAsync(ProjectItem deletedProject)
    {
        ProjectsCollection.Remove(deletedProject);

        return RaisePropertyChanged(() => ProjectsCollection);
    }

    /// <summary>
    /// The scan state is queried only when the active project id matches, because &amp;&amp;
    /// short-circuits. The result stays false if the action ends before the assignment.
    /// </summary>
    private async Task<bool> NotifyIfScanningToProject(ProjectItem item)
    {
        bool isScanningToSelectedProject = false;

        await PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(async () =>
            {
                var activeProjectId = await Task.Run(() => _projectsService.GetActiveProjectId());

                isScanningToSelectedProject = activeProjectId?.SequenceEqual(item.InternalUuid) == true
                    && (await Task.Run(() => _scanService.GetState())).IsScanning();
            })
            .Build());

        if (isScanningToSelectedProject)
        {
            await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                new InfoDialogViewModel.NavParameter(
                    InfoDialogType.Warning,
                    TextProvider.GetText("RtcProject.IsBusyDialog.Title"),
                    TextProvider.GetText("RtcProject.IsBusyDialog.Message"),
                    TextProvider.GetText("Common.Dialog.GotIt")));
        }

        return isScanningToSelectedProject;
    }
}
