namespace MelneLin.States.Contexts
{
    /// <summary>
    /// A context handed to the Ray scanner state machine; its type selects the state to go to.
    /// </summary>
    public interface IRayScannerStateContext
    {
    }
}
