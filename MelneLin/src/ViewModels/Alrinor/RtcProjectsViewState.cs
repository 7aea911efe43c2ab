/*
 * Bit flags for a projects view, so states combine: LoadingProjects | RefreshingProjects is 5, and
 * Default is 0.
 */
using System;

namespace MelneLin.ViewModels.Alrinor
{
    [Flags]
    public enum RtcProjectsViewState
    {
        Default = 0,
        LoadingProjects = 1 << 0,
        CreatingProject = 1 << 1,
        RefreshingProjects = 1 << 2,
        LoadMoreProjects = 1 << 3
    }
}
