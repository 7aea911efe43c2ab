/*
 * Base class for native wrappers that turns the library's last-error code into debug logging and
 * exceptions. Subclasses call CheckError after calls whose failure must stop the caller. They call
 * LogError after release calls, where a failure should only be recorded.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.DllImports.Enums;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
    internal abstract class LibraryInvoker
    {
        private readonly ILogger _logger;

        protected LibraryInvoker(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Throws SolbeRioException for any code other than none; the code is logged at debug level
        /// first, so even successful calls leave a trace.
        /// </summary>
        protected void CheckError([CallerMemberName] string? logActionName = null)
        {
            // Rtc360_Api_GetLastError takes no handle. CheckError must therefore run directly
            // after the native call it checks, before any other native call.
            var code = Api.Rtc360_Api_GetLastError();
            _logger.LogDebug(
                new StringBuilder()
                    .AppendLine($"Action: {logActionName}")
                    .Append($"Api error {code}"
                ).ToString());

            if (code == Rtc360_Error.Rtc360_Error_None)
                return;

            throw new SolbeRioException(code);
        }

        /// <summary>
        /// Logs the current error code at debug level without throwing, so teardown code can carry
        /// on after a failed release.
        /// </summary>
        protected void LogError([CallerMemberName] string? logActionName = null)
        {
            _logger.LogDebug(
                new StringBuilder()
                    .AppendLine($"Action: {logActionName}")
                    .Append($"Api error {Api.Rtc360_Api_GetLastError()}")
                    .ToString());
        }
    }
}
