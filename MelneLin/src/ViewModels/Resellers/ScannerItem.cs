/*
 * Wraps a read-only name, set once by the constructor and stored unchecked, including null.
 */
namespace MelneLin.ViewModels.Resellers
{
    public class ScannerItem
    {
        public ScannerItem(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
