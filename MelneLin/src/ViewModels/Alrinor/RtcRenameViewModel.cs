/*
 * Renames the project or scan passed in through the navigation parameter. Prepare seeds the
 * editable name from the item. The rename command rejects blank input with a
 * HumanReadableException, trims the name and calls the projects or scans service depending on the
 * item's runtime type. It then writes the name back onto the passed item and closes the page with
 * a NavBackParameter. PageStateType.Loading is shown while the command runs and Content
 * afterwards.
 */
namespace MelneLin.ViewModels.Alrinor;

using System.Threading.Tasks;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Definitions;
using MelneLin.Helpers;
using SolbeRio.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

public class RtcRenameViewModel : PageViewModel<RtcRenameViewModel.NavParameter, RtcRenameViewModel.NavBackParameter>
{
    private readonly IProjectsService _projectsService;
    private readonly IScansService _scansService;

    private string _newName;

    public RtcRenameViewModel(
        IProjectsService projectsService,
        IScansService scansService,
        IMvxNavigationService navigationService,
        ILogger<RtcRenameViewModel> logger) : base(navigationService, logger)
    {
        _projectsService = projectsService;
        _scansService = scansService;

        RenameCommand = new MvxAsyncCommand(RenameActionAsync);

        NavigateBackCommand = new MvxCommand(() => NavigationService.Close(this));
    }

    public IMvxAsyncCommand RenameCommand { get; }

    public override IMvxCommand NavigateBackCommand { get; }

    public string NewName
    {
        get => _newName;
        set => SetProperty(ref _newName, value);
    }

    public override void OnHardwareBackPressed()
    {
        _ = NavigationService.Close(this);
    }

    public override void Prepare(NavParameter parameter)
    {
        base.Prepare(parameter);

        // Sets the field directly, so no property-changed notification is raised for the initial
        // value.
        _newName = parameter.RenamableItem.Name;
    }

    private async Task RenameActionAsync()
    {
        State = PageStateType.Loading;

        await PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(async () =>
            {
                // Null, empty or whitespace-only names are rejected before any service call.
                if (string.IsNullOrWhiteSpace(_newName))
                    throw new HumanReadableException(TextProvider.GetText("RtcRename.EmptyName.Error"));

                // The trimmed value is stored back, so "  Site A " becomes "Site A" for both the
                // service and the item.
                _newName = _newName.Trim();

                // An item of any other IRenamableItem type skips both service calls but still has
                // its name updated and the page closed.
                switch (NavigationParameter.RenamableItem)
                {
                    case ProjectItem projectItem:
                        await Task.Run(() => _projectsService.RenameProject(projectItem.InternalUuid, _newName));
                        break;

                    case ScanItem scanItem:
                        await Task.Run(() => _scansService.RenameScan(scanItem.InternalUuid, _newName));
                        break;
                }

                // This mutates the same instance the caller passed, so any list holding that
                // object sees the new Name.
                NavigationParameter.RenamableItem.Name = _newName;

                // Closing happens inside the action, so the page closes only when validation and
                // the service call both succeed.
                await NavigationService.Close(this, new NavBackParameter());
            })
            .SetIsWithInteraction(true)
            .Build());

        State = PageStateType.Content;
    }

    public class NavParameter
    {
        public NavParameter(IRenamableItem renamableItem)
        {
            RenamableItem = renamableItem;
        }

        public IRenamableItem RenamableItem { get; }
    }

    public class NavBackParameter
    {
    }
}
