using System;

namespace Proxy.Interface.Log
{
    /// <summary>
    /// Interface for proxy log proxy.
    /// </summary>

    public interface IPrxLog
    {
        /// <summary>
        /// Logger context.
        /// </summary>
        IntPtr LoggerContext { get; set; }

        /// <summary>
        /// Write error log proxy.
        /// </summary>
        /// <param name="format">String format.</param>
        /// <param name="arguments">Input arguments.</param>
        void WriteError(string format, params object[] arguments);

        /// <summary>
        /// To write error log proxy with the given module name and thread id.
        /// </summary>
        /// <param name="module">Module name.</param>
        /// <param name="threadId">Thread id.</param>
        /// <param name="format">String format.</param>
        /// <param name="arguments">Input arguments.</param>
        void WriteError(string module, int threadId, string format, params object[] arguments);

        /// <summary>
        /// To write warning log proxy.
        /// </summary>
        /// <param name="format">String format.</param>
        /// <param name="arguments">Input arguments.</param>
        void WriteWarning(string format, params object[] arguments);

        /// <summary>
        /// To write warning log proxy with the given module name and thread id.
        /// </summary>
        /// <param name="module">Module name.</param>
        /// <param name="threadId">Thread id.</param>
        /// <param name="format">String format.</param>
        /// <param name="arguments">Input arguments.</param>
        void WriteWarning(string module, int threadId, string format, params object[] arguments);

        /// <summary>
        /// To write debug log proxy.
        /// </summary>
        /// <param name="format">String format.</param>
        /// <param name="arguments">Input arguments.</param>
        void WriteDebug(string format, params object[] arguments);


        /// <summary>
        /// To write debug log proxy with the given module name and thread id.
        /// </summary>
        /// <param name="module">Module name.</param>
        /// <param name="threadId">Thread id.</param>
        /// <param name="format">String format.</param>
        /// <param name="arguments">Input arguments.</param>
        void WriteDebug(string module, int threadId, string format, params object[] arguments);

        /// <summary>
        /// To write info log proxy.
        /// </summary>
        /// <param name="format">String format.</param>
        /// <param name="arguments">Input arguments.</param>
        void WriteInfo(string format, params object[] arguments);

        /// <summary>
        /// To write info log proxy with the given module name and thread id.
        /// </summary>
        /// <param name="module">Module name.</param>
        /// <param name="threadId">Thread id.</param>
        /// <param name="format">String format.</param>
        /// <param name="arguments">Input arguments.</param>
        void WriteInfo(string module, int threadId, string format, params object[] arguments);

        /// <summary>
        /// To write exception log proxy.
        /// </summary>
        /// <param name="ex">Exception</param>
        void WriteException(Exception ex);

        /// <summary>
        /// To write exception log proxy with the given module name and thread id.
        /// </summary>
        /// <param name="module">Module name.</param>
        /// <param name="threadId">Thread id.</param>
        /// <param name="ex">Exception.</param>
        void WriteException(string module, int threadId, Exception ex);

        /// <summary>
        /// To enquiry the current log level.
        /// </summary>
        /// <param name="level">Log level.</param>
        bool IsLogLevelEnable(LogLevel level);
    }

    /// <summary>
    /// Represent the log level.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Fatal level for debug mode.
        /// </summary>
        DebugFatal = 0x00000001,
        /// <summary>
        /// Error level for debug mode.
        /// </summary>
        DebugError = 0x00000002,
        /// <summary>
        /// Warn level for debug mode.
        /// </summary>
        DebugWarn = 0x00000004,
        /// <summary>
        /// Debug level for debug mode.
        /// </summary>
        DebugDebug = 0x00000008,
        /// <summary>
        /// Info level for debug mode.
        /// </summary>
        DebugInfo = 0x00000020,
        /// <summary>
        /// Trace mode for debug mode.
        /// </summary>
        DebugTrace = 0x00000040,
        /// <summary>
        /// None log level. (Separator)
        /// </summary>
        None = 0,
        /// <summary>
        /// Error log level.
        /// </summary>
        Error = 0x00000002,
        /// <summary>
        /// Warnnig log level.
        /// </summary>
        Warning = 0x00000004,
        /// <summary>
        /// Info log level.
        /// </summary>
        Info = 0x00000020,
        /// <summary>
        /// Debug log level.
        /// </summary>
        Debug = 0x00000008
    }
}
