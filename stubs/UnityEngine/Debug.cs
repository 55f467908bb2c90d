// Stand-in for Unity's UnityEngine.Debug (the engine is not here): messages go to the console while logging is enabled.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        /// <summary>
        /// Unlike Unity, this stub also stores the exception in FrameLoop.LastException and prints
        /// it to the console.
        /// </summary>
        public static void LogException(Exception exception) { FrameLoop.LastException = exception; Write("Exception: ", exception); }

        static void Write(string kind, object message)
        {
            if (!unityLogger.logEnabled) return;
            Console.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
    }

    internal sealed class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
