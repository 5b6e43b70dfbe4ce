using System;
using System.Diagnostics;

namespace Intel.Utilities
{
    // Writes the messages of the service and its setup to the event log.
    static public class ExceptionHandling
    {
        // Event source the messages are written under
        private const string EventSource = "Intel.Utilities";

        static public void Log(EventLogEntryType type, string message)
        {
            EventLog.WriteEntry(EventSource, message, type);
        }

        static public void Log(EventLogEntryType type, string message, Exception ex)
        {
            // The exception goes on its own line after the message, written in its ToString form.
            Log(type, String.Format("{0}{1}{2}", message, Environment.NewLine, ex));
        }
    }
}
