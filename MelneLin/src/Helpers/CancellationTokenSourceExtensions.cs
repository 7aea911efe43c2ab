/*
 * Cancels, disposes and clears a cancellation source held in the caller's variable.
 */
using System.Threading;

namespace MelneLin.Helpers
{
    public static class CancellationTokenSourceExtensions
    {
        #region Public helpers
        /// <summary>
        /// Cancel runs before Dispose because cancelling a disposed source throws. Passing by ref
        /// nulls the caller's field, and a null source is skipped.
        /// </summary>
        public static void CancelAndClear(ref CancellationTokenSource cancellationTokenSource)
        {
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = null;
        }
        #endregion
    }
}
