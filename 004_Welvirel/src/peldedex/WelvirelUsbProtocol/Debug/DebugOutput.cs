using System;
using System.Diagnostics;

namespace peldedex.WelvirelUsbProtocol.Debug
{
    /// <summary>
    /// Writes the protocol library's messages to the debug output (the trace listeners) once
    /// SetDebugOutput has been called.
    /// </summary>
    public static class DebugOutput
    {
        private static bool s_isOutputSet;

        public static DebugLevel DebugLevel { get; set; } = DebugLevel.Standard;

        /// <summary>
        /// True at LOG_DEBUG: the remote objects then log every data packet they receive.
        /// </summary>
        public static bool LogDeviceConnection
        {
            get { return DebugLevel >= DebugLevel.LOG_DEBUG; }
        }

        public static void SetDebugOutput()
        {
            s_isOutputSet = true;
        }

        public static void WriteDebugMessage(string message, DebugLevel level)
        {
            if (s_isOutputSet && level <= DebugLevel)
            {
                Trace.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {message}");
            }
        }

        public static void WriteDebugException(Exception exception, DebugLevel level)
        {
            WriteDebugMessage(exception.ToString(), level);
        }
    }
}
