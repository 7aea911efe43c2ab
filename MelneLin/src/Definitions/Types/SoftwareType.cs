/*
 * Two software kinds, Studio and Cloud, where an unset value reads as Studio.
 */
namespace MelneLin.Definitions.Types
{
    public enum SoftwareType
    {
        Studio,
        Cloud
    }
}
