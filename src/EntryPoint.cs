/*
 * Starts the library service host process. Main maps the service type to its installer type and
 * hands that map, with a logger, to ServiceApplication, returning whatever exit code its Run
 * produces. The logger is created lazily, and creating it first points file-based logging at a
 * Diagnostics folder under the machine-wide common application data folder. Any exception from Run
 * is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VALNEVIK.Huxley.VersionIndependent.Utilities.CommandLineApplication;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.VersionIndependent.Utilities.ServiceApplication;

namespace VALNEVIK.Huxley.Library.WindowsService
{
    internal static class EntryPoint
    {
        /// <summary>
        /// Lazy defers logging setup until the first Logger access, which is the first line of
        /// Main, so file logging is configured before Main writes anything.
        /// </summary>
        private static readonly Lazy<ILogger> LazyLogger = new Lazy<ILogger>(CreateLogger);
        private static ILogger Logger { get { return LazyLogger.Value; } }

        private static ILogger CreateLogger()
        {
            var commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var diagnosticsFolderName = Path.Combine(commonApplicationData, @"VALNEVIK\AccountRight\Diagnostics");

            // Logging is configured first so that the logger fetched on the next line writes into
            // the diagnostics folder.
            LogManager.InitialiseForFileBasedLogging(diagnosticsFolderName);
            return LogManager.GetCurrentClassLogger();
        }

        private static int Main(string[] args)
        {
            Logger.Debug("Entering - Main(String[] args)");
            try
            {
                // OS Service Startup Point for the Huxley Library Service
                // This is the OS entry point for the Huxley Library Service system.
                var serviceTypes = new Dictionary<Type, Type>
                {
                    {typeof(HuxleyLibraryWindowsService), typeof(ProjectInstaller)}
                };

                // Each key is a service class and its value is the installer class paired with it;
                // here there is one pair.
                var app = new ServiceApplication(serviceTypes, Logger);
                return app.Run(args);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Caught Exception while running the Service Application", ex);
                // A bare throw keeps the original stack trace, and the finally block still logs
                // the exit from Main.
                throw;
            }
            finally
            {
                Logger.Debug("Leaving  - Main()");
            }
        }
    }
}
