/*
 * A byte logger that rejects every certificate: LogBytes writes false to accepted[0] and logs a
 * configuration error at level 1, and IsEnabled always returns true.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class RejectingValidator : IByteLogger
	{
		private RejectingValidator() { }
		public static RejectingValidator Instance = new RejectingValidator();

		public void LogBytes(ILogger logger, byte[] certificate, object context, bool[] accepted)
		{
			accepted[0] = false;
			logger.Log(1, LogEntry2.SslCertificate, "Cannot validate SSL connection due to configuration error. See the log for details.", Array.Empty<object>());
		}

		public bool IsEnabled()
		{
			return true;
		}
	}
}
