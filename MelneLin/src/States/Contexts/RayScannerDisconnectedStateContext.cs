/*
 * An empty marker whose type alone selects the Disconnected state.
 */
namespace MelneLin.States.Contexts
{
    public class RayScannerDisconnectedStateContext : IRayScannerStateContext
    {
    }
}
