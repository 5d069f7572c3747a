/*
 * Writes an error entry to the Windows event log under a source, registering that source in the
 * named log first when it does not yet exist.
 */
using System.Diagnostics;

namespace VALNEVIK.Huxley.Library.Utilities
{
    public static class EventLogger
    {
        public static void LogError(string source, string message, string logName)
        {
            if (!EventLog.SourceExists(source))
            {
                EventLog.CreateEventSource(source, logName);
            }
            EventLog.WriteEntry(source, message, EventLogEntryType.Error);
        }
    }
}
