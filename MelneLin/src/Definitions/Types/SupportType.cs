/*
 * Support request kinds are help or idea, and Help is 0.
 */
namespace MelneLin.Definitions.Types
{
    public enum SupportType
    {
        Help, Idea
    }
}
