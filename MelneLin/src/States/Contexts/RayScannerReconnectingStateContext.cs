/*
 * An empty marker that selects the Reconnecting state and its strategy.
 */
namespace MelneLin.States.Contexts
{
    public class RayScannerReconnectingStateContext : IRayScannerStateContext
    {
    }
}
