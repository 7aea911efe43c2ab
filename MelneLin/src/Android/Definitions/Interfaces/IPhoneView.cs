namespace MelneLin.Android.Definitions.Interfaces
{
    /// <summary>
    /// Marks a view meant for phones only; on a tablet the view lookup leaves it out.
    /// </summary>
    public interface IPhoneView
    {
    }
}
