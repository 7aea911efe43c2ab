/*
 * Support root states, either master or detail, where Master is the default 0.
 */
namespace MelneLin.Definitions.Types
{
    public enum SupportRootState
    {
        Master,
        Detail,
    }
}
