namespace MelneLin.Services.Interfaces
{
    /// <summary>
    /// The wrapper over Xamarin.Essentials as a whole; its parts are the IXamarinEssentials*
    /// interfaces it also implements.
    /// </summary>
    public interface IXamarinEssentialsWrapper
    {
    }
}
