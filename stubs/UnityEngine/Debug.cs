// Stand-in for the Unity engine: Debug, the log; one line a message on standard output.
using System;

namespace UnityEngine
{
    /// <summary>Writes log lines to standard output; warnings and errors are prefixed "[Warning] " / "[Error] ".</summary>
    public static class Debug
    {
        public static void Log(object message) { Write("", message); }

        public static void Log(object message, Object context) { Write("", message); }

        public static void LogWarning(object message) { Write("[Warning] ", message); }

        public static void LogError(object message) { Write("[Error] ", message); }

        public static void LogError(object message, Object context) { Write("[Error] ", message); }

        public static void LogException(Exception exception) { Write("[Error] ", exception); }

        private static void Write(string prefix, object message)
        {
            string text;
            if (message is Exception e)
            {
                e = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                string trace = e.StackTrace ?? "";
                int nl = trace.IndexOf('\n');
                text = e.GetType().Name + ": " + e.Message + " " + (nl >= 0 ? trace.Substring(0, nl) : trace).Trim();
            }
            else
            {
                text = message == null ? "Null" : message.ToString();
            }
            Console.WriteLine(prefix + text);
        }
    }
}
