/*
 * Common base for studio detail list items; it holds no state and cannot be created directly.
 */
namespace MelneLin.ViewModels.Studio
{
    public abstract class StudioDetailsBaseItem
    {
        protected StudioDetailsBaseItem()
        {
        }
    }
}
