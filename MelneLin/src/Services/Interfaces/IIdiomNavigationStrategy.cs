/*
 * Declares navigation chosen by an IdiomNavigationStrategyType value, with an overload that also
 * passes a typed navigation parameter.
 */
using System.Threading.Tasks;
using MelneLin.Definitions.Types;

namespace MelneLin.Services.Interfaces
{
    public interface IIdiomNavigationStrategy
    {
        Task NavigateAsync(IdiomNavigationStrategyType strategyType);
        Task NavigateAsync<TNavParameter>(IdiomNavigationStrategyType strategyType, TNavParameter navParameter);
    }
}
