/*
 * Declares initialization with an API key, reporting success as a bool, plus Clear.
 */
using System.Threading.Tasks;
using SolbeRio.DllImports;

namespace SolbeRio.Interfaces
{
    public interface IInitService
    {
        Task<bool> InitAsync(string apiKey);
        void Clear();
    }
}
