/*
 * An empty marker that the state machine maps to Connected, though it runs its own strategy.
 */
namespace MelneLin.States.Contexts
{
    public class RayScannerReconnectedStateContext : IRayScannerStateContext
    {
    }
}
