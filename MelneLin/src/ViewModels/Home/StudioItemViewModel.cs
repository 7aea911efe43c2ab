/*
 * A studio software entry: the major-version group name plus all application responses in that
 * group, which are passed to the studio details screen on tap.
 */
using System.Collections.Generic;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Studio;
using Business.Definitions.Responses.MyBrinotro;


namespace MelneLin.ViewModels.Home
{
   public class StudioItemViewModel : SoftwareItemViewModel
{
    public StudioItemViewModel(string name, IEnumerable<ApplicationItemResponse> versions) : base(SoftwareType.Studio, name)
    {
        Versions = versions;
    }

    public IEnumerable<ApplicationItemResponse> Versions { get; }
}
}
