/*
 * Two environments, where Staging is 0, so an unset value means Staging, not Production.
 */
namespace MelneLin.Definitions.Types
{
    public enum EnvironmentType
    {
        Staging,
        Production
    }
}
