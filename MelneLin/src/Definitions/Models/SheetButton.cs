/*
 * Immutable action-sheet button: a title and a destructive flag that defaults to false.
 */
namespace MelneLin.Definitions.Models
{
    public class SheetButton
    {
        public SheetButton(string title, bool isDestructive = false)
        {
            Title = title;
            IsDestructive = isDestructive;
        }

        public string Title { get; }

        public bool IsDestructive { get; }
    }
}
