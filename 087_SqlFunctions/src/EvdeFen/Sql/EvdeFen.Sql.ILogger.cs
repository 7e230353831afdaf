using System;
namespace EvdeFen.Sql
{
	/// <summary>
	/// Every message form comes in a pair: one plain overload and one that also takes module and
	/// subModule, which tag the entry as module::submodule. Byte-array messages are read as UTF-8
	/// by default. The offset and length overloads log only that slice, so offset 4 with length 10
	/// covers bytes 4 through 13. The format and args overloads let the implementation skip
	/// formatting for levels it filters out, so pass the arguments instead of a pre-built string on
	/// frequent calls. LogException takes a verbosity, not a log level. IDataConnection.GetLogger
	/// can return null, so callers check the logger before calling any of these.
	/// </summary>
	public interface ILogger
	{
		/// <summary>
		/// Logs a string message using the specified log level. This method should use the error
		/// code to consult the error profile to log the corresponding verbose message. Clients should
		/// use IUIStateManager's GetError method to get the UIError for a particular error message. The
		/// implementation of this method should use the verbosity and the error priority to screen out
		/// any error messages that should not be included in the log.
		/// </summary>
		/// <param name="logLevel">severity level to log at</param>
		/// <param name="code">The error code of the error (general text for statistical messages)</param>
		/// <param name="message">A the verbose message to log. This should be a translated message in the driver's language</param>
		void Log(int logLevel, string code, string message);
		/// <summary>
		/// Logs a string message using the specified log level. This method takes module name and sub
		/// module name so the message log be logged with specific tag module::submodule in platform logging system.
		/// This method should use the error code to consult the error profile to log the corresponding
		/// verbose message. Clients should use IUIStateManager's GetError method to get the UIError for
		/// a particular error message. The implementation of this method should use the verbosity and
		/// the error priority to screen out any error messages that should not be included in the log.
		/// </summary>
		/// <param name="logLevel">severity level to log at</param>
		/// <param name="code">The error code of the error (general text for statistical messages)</param>
		/// <param name="message">A the verbose message to log. This should be a translated message in the driver's language</param>
		/// <param name="module">module name</param>
		/// <param name="subModule">submodule name</param>
		void Log(int logLevel, string code, string message, string module, string subModule);
		/// <summary>
		/// Logs a string message using the specified log level as a byte array. This method should use
		/// the error code to consult the error profile to log the corresponding verbose message.
		/// Clients should use IUIStateManager's GetError method to get the UIError for a particular
		/// error message. The implementation of this method should use the verbosity and the error
		/// priority to screen out any error messages that should not be included in the log.
		/// 
		/// The byte array is encoded with UTF-8 by default. Logger will decode it automatically on writing to log files.
		/// </summary>
		/// <param name="logLevel">severity level to log at</param>
		/// <param name="code">The error code of the error (general text for statistical messages)</param>
		/// <param name="message">A the verbose message to log. This should be a translated message in the driver's language</param>
		void Log(int logLevel, string code, byte[] message);
		/// <summary>
		/// Logs a string message using the specified log level as a byte array. This method takes module
		/// name and sub module name so the message log be logged with specific tag module::submodule
		/// in platform logging system. This method should use the error code to consult the error
		/// profile to log the corresponding verbose message. Clients should use IUIStateManager's
		/// GetError method to get the UIError for a particular error message. The implementation of
		/// this method should use the verbosity and the error priority to screen out any error messages
		/// that should not be included in the log.
		/// 
		/// The byte array is encoded with UTF-8 by default. Logger will decode it automatically on writing the log files.
		/// </summary>
		/// <param name="logLevel">severity level to log at</param>
		/// <param name="code">The error code of the error (general text for statistical messages)</param>
		/// <param name="message">A the verbose message to log. This should be a translated message in the driver's language</param>
		/// <param name="module">module name</param>
		/// <param name="subModule">submodule name</param>
		void Log(int logLevel, string code, byte[] message, string module, string subModule);
		/// <summary>
		/// Logs a string message using the specified log level as a byte array. This method should use
		/// the error code to consult the error profile to log the corresponding verbose message.
		/// Clients should use IUIStateManager's GetError method to get the UIError for a particular
		/// error message. The implementation of this method should use the verbosity and the error
		/// priority to screen out any error messages that should not be included in the log.
		/// 
		/// The byte array is encoded with UTF-8 by default. Logger will decode it automatically on writing the log files.
		/// </summary>
		/// <param name="logLevel">severity level to log at</param>
		/// <param name="code">The error code of the error (general text for statistical messages)</param>
		/// <param name="message">Message to log</param>
		/// <param name="offset">Starting position of data to log</param>
		/// <param name="length">Length of data to log</param>
		void Log(int logLevel, string code, byte[] message, int offset, int length);
		/// <summary>
		/// Logs a string message using the specified log level as a byte array with the specified module
		/// and sub module name. This method should use the error code to consult the error profile to
		/// log the corresponding verbose message.  Clients should use IUIStateManager's GetError
		/// method to get the UIError for a particular error message. The implementation of this method
		/// should use the verbosity and the error priority to screen out any error messages that should
		/// not be included in the log.
		/// </summary>
		/// <param name="logLevel">severity level to log at</param>
		/// <param name="code">The error code of the error (general text for statistical messages)</param>
		/// <param name="message">Message to log</param>
		/// <param name="offset">Starting position of data to log</param>
		/// <param name="length">Length of data to log</param>
		/// <param name="module">module name</param>
		/// <param name="subModule">submodule name</param>
		void Log(int logLevel, string code, byte[] message, int offset, int length, string module, string subModule);
		/// <summary>
		/// Log a message without gathering the full message string.   This allows for building
		/// the full formatted message on demand as opposed to always by this method.
		/// Building the full formatted string may not always be necessary as a some implementations
		/// ignore certain priority level calls.
		/// </summary>
		/// <param name="logLevel">severity level to log at</param>
		/// <param name="code">The error code of the error (general text for statistical messages)</param>
		/// <param name="format">The format of the verbose message to log. This should be a translated message in the driver's language</param>
		/// <param name="args">The arguments to be placed into the slots within the format string</param>
		void Log(int logLevel, string code, string format, string[] args);
		/// <summary>
		/// Log a message without gathering the full message string.   This allows for building
		/// the full formatted message on demand as opposed to always by this method.
		/// Building the full formatted string may not always be necessary as a some implementations
		/// ignore certain priority level calls.
		/// 
		/// This method allows you to specify a module and submodule to conceptually cluster disconnected
		/// log statements so that they may be filtered, or otherwise handled as a coherent whole.
		/// </summary>
		/// <param name="logLevel">severity level to log at</param>
		/// <param name="code">The error code of the error (general text for statistical messages)</param>
		/// <param name="format">The format of the verbose message to log. This should be a translated message in the driver's language</param>
		/// <param name="args">The arguments to be placed into the slots within the format string</param>
		/// <param name="module">module name</param>
		/// <param name="subModule">submodule name</param>
		void Log(int logLevel, string code, string format, string[] args, string module, string subModule);
		/// <summary>
		/// Logs an exception based on the verbosity and error priority.
		/// </summary>
		/// <param name="verbosity">The verbosity of the logging mechanism.</param>
		/// <param name="code">The error code of the error.</param>
		/// <param name="ex">The exception object that has been thrown.</param>
		void LogException(int verbosity, string code, Exception ex);
	}
}
