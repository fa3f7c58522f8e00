/*
 * Declares the logging contract used across the tool: error, info, warning and debug-only message
 * methods, plus settable LogLevel and DebugMode properties whose effect each implementation
 * decides.
 */
namespace Common {
    public interface ILogger {
        void Error(System.Exception ex, bool logStackTrace = false);
        void Error(string message, System.Exception ex, bool logStackTrace = false);
        void Error(string message);
        void Info(string message);
        void Info(string format, params object[] args);
        int LogLevel { get; set; }
        void Info(string format, int level);

        bool DebugMode { get; set; }
        void InfoDebug(string message);

        void Warn(string message);
        void Warn(string format, params object[] args);

    }
}
