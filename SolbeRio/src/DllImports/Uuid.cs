using System.Linq;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.DllImports
{
    /// <summary>
    /// Reads a native uuid.
    /// </summary>
    internal sealed class Uuid
    {
        private readonly Rtc360_Uuid _uuid;

        internal Uuid(Rtc360_Uuid uuid)
        {
            _uuid = uuid;
        }

        /// <summary>
        /// The null uuid (all bytes zero) stands for "none".
        /// </summary>
        internal bool IsNull() => _uuid.bytes == null || _uuid.bytes.All(b => b == 0);
    }
}
