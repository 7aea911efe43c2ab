/*
 * Builds the app's logger factory, which sends Information and above to the console and, through
 * Serilog, to a daily log file under the app data directory. The file only gets events whose
 * SourceContext is one of the listed type names. A logger therefore reaches disk only when it is
 * created for one of those types. The type list is the only shared state, and it is read-only.
 */
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.File;

namespace MelneLin.Helpers
{
    public static class SharedLoggerFactory
    {
        #region Private helpers
        /// <summary>
        /// Only events whose SourceContext is exactly one of these full type names reach the log
        /// file, so a renamed or added type must be listed here as well.
        /// </summary>
        private static readonly string[] _sourceContextTypesToLog =
        {
            typeof(ViewModels.Ray.RayCalibrationSettingsViewModel).FullName,
            typeof(ViewModels.Ray.RayConnectViewModel).FullName,
            typeof(ViewModels.Ray.RayPreviewResultsViewModel).FullName,
            typeof(ViewModels.Ray.RayScanViewModel).FullName,
            typeof(ViewModels.Ray.RaySoftwareSettingsViewModel).FullName,
            typeof(ViewModels.Ray.RayTimeZoneSettingsViewModel).FullName,
            typeof(Definitions.BackgroundTasks.UpdateRaySdkInfoBackgroundTask).FullName,
            typeof(States.RayScannerStateMachine).FullName,
            typeof(SelteDex.Wcf.LoggingMessageInspector).FullName,
            typeof(SelteDex.MaintenanceOperationsService).FullName,
            typeof(SelteDex.ScannerCalculatorService).FullName,
            typeof(SelteDex.SpcMediaService).FullName,
            typeof(SelteDex.SpcModelService).FullName,
            typeof(SelteDex.SurphaserVersionReporterService).FullName
        };
        #endregion

        #region Public helpers
        /// <summary>
        /// The file sink starts a new file each day and keeps the last 31. Each file is capped at
        /// 1024*1024*1024 bytes (1 GiB). Because rollOnFileSizeLimit is false, events past the cap
        /// are dropped until the next day's file.
        /// </summary>
        public static ILoggerFactory Create()
        {
            // Serilog's provider records the logger's category name as SourceContext. A logger
            // made with ILogger<T> therefore carries T's full type name, which is what the filter
            // below checks.
            var loggerFactory = LoggerFactory.Create(builder =>
            {
                // The console gets Information and above through the builder minimum, which also
                // caps what reaches Serilog despite its Verbose setting.
                builder
                    .SetMinimumLevel(LogLevel.Information)
                    .AddConsole()
                    .AddSerilog(new LoggerConfiguration()
                                    .MinimumLevel.Verbose()
                                    .Filter.ByIncludingOnly(
                                        e =>
                                        {
                                            // Events with no SourceContext, such as those from a
                                            // plain untyped logger, are dropped.
                                            if (e.Properties?.TryGetValue("SourceContext", out var item) != true)
                                                return false;

                                            // Matching is exact and case-sensitive against the
                                            // whole name, so a namespace or category that differs
                                            // in any way is not logged.
                                            if (item is ScalarValue scalarValue && scalarValue.Value is string s)
                                                return _sourceContextTypesToLog.Contains(s);

                                            // SourceContext values that are not string scalars are
                                            // excluded.
                                            return false;
                                        }
                                    )
                                    .WriteTo.File(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory,
                                         "Logs", "RayLog.log"),
                                        restrictedToMinimumLevel: LogEventLevel.Verbose,
                                        outputTemplate: "{Timestamp:HH:mm:ss} [{Level:u3}] {SourceContext} {Message:lj}{NewLine}{Exception}{NewLine}",
                                        fileSizeLimitBytes: 1024 * 1024 * 1024,
                                        rollingInterval: RollingInterval.Day,
                                        retainedFileCountLimit: 31,
                                        rollOnFileSizeLimit: false
                                    ).CreateLogger()
                    );
            });

            // Nothing is cached, so each call builds a separate Serilog logger with its own file
            // sink on the same path.
            return loggerFactory;
        }
        #endregion
    }
}
