// Stand-in for the Openlabs.Mgcxm library's logger: writes each line to the console.
namespace Openlabs.Mgcxm.Internal {
    public static class Logger {
        public static void Debug(string message) => Write("DEBUG", message);
        public static void Info(string message) => Write("INFO", message);
        public static void Warning(string message) => Write("WARN", message);
        public static void Error(string message) => Write("ERROR", message);
        public static void Exception(string message, Exception exception) => Write("ERROR", $"{message}: {exception}");

        internal static void Write(string level, string message) => Console.WriteLine($"[{level}] {message}");
    }

    /// <summary>
    /// A logger whose lines carry the name of the part that writes them.
    /// </summary>
    public sealed class LoggerSink {
        private readonly string _name;

        public LoggerSink(string name) {
            _name = name;
        }

        public void Error(string message) => Logger.Write("ERROR", $"[{_name}] {message}");
    }
} // namespace Openlabs.Mgcxm.Internal
