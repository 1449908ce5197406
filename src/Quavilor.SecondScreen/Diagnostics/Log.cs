using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Quavilor.SecondScreen.Diagnostics
{
    /// <summary>
    /// The parts' log: each line carries the time, the calling class and member, and the message,
    /// and goes out through System.Diagnostics.Trace.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Writes one line; the class is taken from the caller's file name, which names its class.
        /// </summary>
        public static void Write(string message, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "")
        {
            string callerClass = callerFilePath.Substring(callerFilePath.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            if (callerClass.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
            {
                callerClass = callerClass.Substring(0, callerClass.Length - 3);
            }
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{callerClass}.{callerMemberName}] {message}");
        }

        /// <summary>
        /// Hides all but the first and last two characters of a device id, name or address, so
        /// that a log line tells two apart without showing them; null gives "null".
        /// </summary>
        public static string MaskString(string value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value.Length <= 4)
            {
                return new string('*', value.Length);
            }
            return value.Substring(0, 2) + new string('*', value.Length - 4) + value.Substring(value.Length - 2);
        }
    }
}
