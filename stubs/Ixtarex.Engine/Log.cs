// Stand-in for the Ixtarex engine's log (not the engine's source): writes each line to standard
// output. Ixtarex.Log serves the Ixtarex namespaces; Ixtarex.Engine.Log is the same log for code
// that reaches it through `using Ixtarex.Engine`.
using System;

namespace Ixtarex
{
    /// <summary>
    /// The engine log: one line a message.
    /// </summary>
    public class Log
    {
        protected Log()
        {
        }

        /// <summary>Receives every line; standard output by default.</summary>
        public static Action<string> Writer = Console.WriteLine;

        public static void Debug(string message, object category = null) { Write("debug", message, category, null); }
        public static void Info(string message, object category = null) { Write("info", message, category, null); }
        public static void Warning(string message, object category = null) { Write("warning", message, category, null); }
        public static void Error(string message, object category = null, object context = null, Exception exception = null) { Write("error", message, category, exception); }
        public static void Error(Exception exception) { Write("error", exception.Message, null, exception); }

        private static void Write(string level, string message, object category, Exception exception)
        {
            var line = level + ": " + (category != null ? "[" + category + "] " : "") + message;
            if (exception != null)
                line += " (" + exception.GetType().Name + ": " + exception.Message + ")";
            Writer?.Invoke(line);
        }
    }
}

namespace Ixtarex.Engine
{
    /// <summary>
    /// The engine log, as the engine namespace names it.
    /// </summary>
    public class Log : Ixtarex.Log
    {
        protected Log()
        {
        }
    }
}

namespace Ixtarex.Logs
{
    /// <summary>The area of the program a log line comes from.</summary>
    public enum LogCategory
    {
        General,
        Online,
    }
}
