// Stand-in for UnityEngine.Debug: the log goes to a writer that the player sets (standard error),
// or that a test reads.
using System;
using System.IO;

namespace UnityEngine {
    public static class Debug {
        public static TextWriter output = Console.Error;

        public static void Log(object message) { output.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Log("Exception: " + exception); }
    }
}
