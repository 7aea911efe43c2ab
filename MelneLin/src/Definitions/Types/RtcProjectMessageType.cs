/*
 * Message kinds for an updated or a deleted project.
 */
namespace MelneLin.Definitions.Types
{
    public enum RtcProjectMessageType
    {
        Updated,
        Deleted,
    }
}
