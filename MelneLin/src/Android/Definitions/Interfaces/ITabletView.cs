namespace MelneLin.Android.Definitions.Interfaces
{
    /// <summary>
    /// Marks a view meant for tablets only; on a phone the view lookup leaves it out.
    /// </summary>
    public interface ITabletView
    {
    }
}
