using System.Threading.Tasks;
using MelneLin.States.Contexts;
using MelneLin.States.Interfaces;

namespace MelneLin.States
{
    /// <summary>
    /// A base implementation of <see cref="IRayScannerStateStrategy{TContext}"/>.
    /// </summary>
    /// <typeparam name="TStateContext">A <see cref="IRayScannerStateContext"/> a strategy transits to.</typeparam>
    public class RayScannerStateStrategy<TStateContext> : IRayScannerStateStrategy<TStateContext>
        where TStateContext : IRayScannerStateContext
    {
        /// <inheritdoc />
        public virtual Task TransitAsync(TStateContext state)
        {
            // Default transition does nothing; subclasses override only the states that need side
            // effects.
            return Task.CompletedTask;
        }
    }
}
