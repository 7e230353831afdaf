/*
 * Logs errors from an exception or a message, and typed messages.
 */
using System;
namespace MelmeTro {
	public interface MIRORELLogService {
		void LogError(Exception exception);
		void LogError(String message);
		void Log(String type, String message);
	}
}
