/*
 * Immutable software list entry that pairs a SoftwareType with a display name; studio groups
 * derive from it.
 */
using MelneLin.Definitions.Types;


namespace MelneLin.ViewModels.Studio
{
    public class SoftwareItemViewModel
    {
        public SoftwareItemViewModel(SoftwareType type, string name)
        {
            Type = type;
            Name = name;
        }

        public SoftwareType Type { get; }
        public string Name { get; }
    }
}
