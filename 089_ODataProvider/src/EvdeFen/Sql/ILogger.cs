using System;

namespace EvdeFen.Sql
{
    /// <summary>
    /// A log module names the source of a message. Build appends the module's text to the given
    /// StringBuilder instead of returning a new string.
    /// </summary>
    public interface ILogModule
    {
        string Name();
        void Build(System.Text.StringBuilder s);
    }

    /// <summary>
    /// Only the overloads taking an ILogModule are current. Every overload taking a string code is
    /// marked Obsolete, and calling one raises a compiler warning. The code carries a
    /// four-character group id and a four-character message id.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Call this before building costly arguments, so that formatting and byte copies are
        /// skipped when the level or module is off.
        /// </summary>
        bool IsEnabled(int level, ILogModule module);
        /// <summary>
        /// Keep dynamic content in args rather than concatenating it into message, as the obsolete
        /// format overloads also require, so that static text and values stay apart.
        /// </summary>
        void Log(int level, ILogModule module, string message, params object[] args);
        /// <summary>
        /// Only bytes from offset to offset + length - 1 are logged. For a 100-byte buffer, offset
        /// 10 and length 20 log bytes 10 through 29, and offset + length must not exceed
        /// message.Length.
        /// </summary>
        void Log(int level, ILogModule module, byte[] message, int offset, int length);
        /// <summary>
        /// Logs the exception against the module at the given level. The obsolete LogException
        /// takes a verbosity and a code instead.
        /// </summary>
        void Log(int level, ILogModule module, Exception ex);
        /// <summary>
        /// Log the message at specified level
        /// </summary>
        /// <code>
        /// Level.INFO a message like "Connection established."
        /// Level.VERBOSE a message like "Parsing url by RE: ."
        /// Level.DEBUG;
        /// Level.TRACE;
        /// Level.ALL; all of the log messages
        /// </code>
        /// <param name="logLevel">the log level from managed internal.Logger.Level</param>
        /// <param name="code">the module defined log code in plain syntax for: group id and message id, length 4 for both</param>
        /// <param name="message">the message to log</param>
        /// <since>2.8.0</since>
        [Obsolete]
        void Log(int logLevel, string code, string message);
        /// <summary>
        /// Log the message at specified level
        /// </summary>
        /// <param name="logLevel">the log level from managed internal.Logger.Level</param>
        /// <param name="code">the module defined log code in plain syntax for: group id and message id, length 4 for both</param>
        /// <param name="message">the message to log</param>
        /// <param name="module">the log module name, e.g. Connection, Provider</param>
        /// <param name="subModule">the log submodule name, e.g. Connection.HttpDataConnection."</param>
        /// <since>2.8.0</since>
        [Obsolete]
        void Log(int logLevel, string code, string message, string module, string subModule);
        /// <summary>
        /// Log the message at specified level
        /// </summary>
        /// <param name="logLevel">the log level from managed internal.Logger.Level</param>
        /// <param name="code">the module defined log code in plain syntax for: group id and message id, length 4 for both</param>
        /// <param name="message">the message to log</param>
        /// <since>2.8.0</since>
        [Obsolete]
        void Log(int logLevel, string code, byte[] message);
        /// <summary>
        /// Log the message at specified level
        /// </summary>
        /// <param name="logLevel">the log level from managed internal.Logger.Level</param>
        /// <param name="code">the module defined log code in plain syntax for: group id and message id, length 4 for both</param>
        /// <param name="message">the message to log</param>
        /// <param name="module">the log module name, e.g. Connection, Provider</param>
        /// <param name="subModule">the log submodule name, e.g. Connection.HttpDataConnection."</param>
        /// <since>2.8.0</since>
        [Obsolete]
        void Log(int logLevel, string code, byte[] message, string module, string subModule);
        /// <summary>
        /// Log the message at specified level
        /// </summary>
        /// <param name="logLevel">the log level from managed internal.Logger.Level</param>
        /// <param name="code">the module defined log code in plain syntax for: group id and message id, length 4 for both</param>
        /// <param name="message">the message to log</param>
        /// <param name="offset">the starting position of byte content</param>
        /// <param name="length">the bytes length to log</param>
        /// <since>2.8.0</since>
        [Obsolete]
        void Log(int logLevel, string code, byte[] message, int offset, int length);
        /// <summary>
        /// Log the message at specified level
        /// </summary>
        /// <param name="logLevel">the log level from managed internal.Logger.Level</param>
        /// <param name="code">the module defined log code in plain syntax for: group id and message id, length 4 for both</param>
        /// <param name="message">the message to log</param>
        /// <param name="offset">the starting position of byte content</param>
        /// <param name="length">the bytes length to log</param>
        /// <param name="module">the log module name, e.g. Connection, Provider</param>
        /// <param name="subModule">the log submodule name, e.g. Connection.HttpDataConnection."</param>
        /// <since>2.8.0</since>
        [Obsolete]
        void Log(int logLevel, string code, byte[] message, int offset, int length, string module, string subModule);
        /// <summary>
        /// Log the message at specified level, this method must be used together with formatting techniques in order to differentiate dynamic content from static content
        /// </summary>
        /// <param name="logLevel">the log level from managed internal.Logger.Level</param>
        /// <param name="code">the module defined log code in plain syntax for: group id and message id, length 4 for both</param>
        /// <param name="format">the message to log</param>
        /// <param name="args">the dynamic content passed to the message formatter</param>
        [Obsolete]
        void Log(int logLevel, string code, string format, string[] args);
        /// <summary>
        /// Log the message at specified level, this method must be used together with formatting techniques in order to differentiate dynamic content from static content
        /// </summary>
        /// <param name="logLevel">the log level from managed internal.Logger.Level</param>
        /// <param name="code">the module defined log code in plain syntax for: group id and message id, length 4 for both</param>
        /// <param name="format">the message to log</param>
        /// <param name="module">the log module name, e.g. Connection, Provider</param>
        /// <param name="subModule">the log submodule name, e.g. Connection.HttpDataConnection."</param>
        /// <since>2.8.0</since>
        [Obsolete]
        void Log(int logLevel, string code, string format, string[] args, string module, string subModule);
        /// <summary>
        /// Log the exception stack trace using debug verbosity level
        /// </summary>
        /// <param name="ex">the exception to be logged.</param>
        /// <since>2.8.0</since>
        [Obsolete]
        void LogException(int verbosity, string code, Exception ex);
    }
}
