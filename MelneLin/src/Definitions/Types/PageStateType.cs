/*
 * Page display states, where Content, not None, is 0, so an unset value reads as Content.
 */
namespace MelneLin.Definitions.Types
{
    public enum PageStateType
    {
        Content,
        Loading,
        Error,
        None
    }
}
