using System;

namespace SqlFunctions
{
	internal partial class LogChannel
	{
		/// <summary>The channel of a log target (ConnectConnection logs a licence error to its logfile): Find's, a fresh unregistered
		/// channel when the target is not open.</summary>
		public static LogChannel Create(String target) { return Find(target); }
	}
}
