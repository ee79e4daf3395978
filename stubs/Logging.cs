// Stand-in for the host's logging service (ICSharpCode.Core is not served by any registry):
// every line goes to standard error.
using System;

namespace ICSharpCode.Core
{
    public static class LoggingService
    {
        public static void Debug(string message) { Write("DEBUG", message); }

        public static void Info(string message) { Write("INFO", message); }

        public static void Error(string message) { Write("ERROR", message); }

        public static void Error(string message, Exception exception) { Write("ERROR", message + " " + exception); }

        static void Write(string level, string message)
        {
            Console.Error.WriteLine("{0:HH:mm:ss} [{1}] {2}", DateTime.Now, level, message);
        }
    }
}
