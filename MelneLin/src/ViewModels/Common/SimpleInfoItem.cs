/*
 * Plain mutable pair of a title and a value with no behavior of its own.
 */
namespace MelneLin.ViewModels.Common;

public class SimpleInfoItem
{
    public string Title { get; set; }
    public string Value { get; set; }
}
