using System;

namespace SqlFunctions
{
	internal partial class LogChannel
	{
		/// <summary>The channel of a log target (ConnectConnection logs a licence error to its logfile): Find's, a fresh unregistered
		/// channel when the target is not open.</summary>
		public static LogChannel Create(String target) { return Find(target); }

		/// <summary>The channel of a log file that rolls past a size (GetRotating: Acquire's size and file count) and the channel
		/// of a target already open (Get: Find), under the names the connection's logger uses.</summary>
		public static LogChannel GetRotating(String target, int level, String maxSize, int fileCount) { return Acquire(target, level, maxSize, fileCount); }

		public static LogChannel Get(String target) { return Find(target); }

		/// <summary>The same two under the short names of the connection (T: a rolling log file, as 088's twin calls
		/// LogHandle.Acquire) and of the certificate log lines (w: the channel of a log id).</summary>
		public static LogChannel T(String target, int level, String maxSize, int fileCount) { return Acquire(target, level, maxSize, fileCount); }

		public static LogChannel w(String target) { return Find(target); }
	}
}
