/*
 * Points NLog at one log file in a given folder for all levels and hands out ILogger wrappers
 * named after the calling class.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using NLog.Config;
using NLog.Targets;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Logging
{
    public static class LogManager
    {
        public static void InitialiseForFileBasedLogging(string folder)
        {
            Directory.CreateDirectory(folder);
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(new FileTarget("file") { FileName = Path.Combine(folder, "HuxleyLibraryService.log") });
            NLog.LogManager.Configuration = configuration;
        }

        /// <summary>
        /// NoInlining keeps this method its own stack frame, so frame 1 is the caller whose type
        /// names the logger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILogger GetCurrentClassLogger()
        {
            return new NLogLogger(new StackFrame(1).GetMethod().DeclaringType.FullName);
        }
    }
}
