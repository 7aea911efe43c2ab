/*
 * Declares one transition step whose context type is contravariant, so a strategy for a base
 * context also serves derived contexts.
 */
using System.Threading.Tasks;
using MelneLin.States.Contexts;

namespace MelneLin.States.Interfaces
{
    public interface IRayScannerStateStrategy<in TStateContext> where TStateContext : IRayScannerStateContext
    {
        Task TransitAsync(TStateContext state);
    }
}
