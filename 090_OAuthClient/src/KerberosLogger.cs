/*
 * Forwards Kerberos log calls to an ILogger under the [Kerberos] category when one is set: errors
 * at level 0, warnings at level 3 and messages at their given level. The source argument is not
 * logged.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class KerberosLogger : IKerberosLogger
	{
		private ILogger logger;
		public void LogError(int code, string message)
		{
			if(this.logger != null)
			{
				this.logger.Log(0, (ILogModule)LogCategory.Unspecified.WithMessage("[Kerberos]"), "Error code: " + code + "Error message: " + message);
			}
		}
		public void LogMessage(int level, string message, string source)
		{
			if(this.logger != null)
			{
				this.logger.Log(level, (ILogModule)LogCategory.Unspecified.WithMessage("[Kerberos]"), message);
			}
		}
		public void LogWarning(int code, string message)
		{
			if(this.logger != null)
			{
				this.logger.Log(3, (ILogModule)LogCategory.Unspecified.WithMessage("[Kerberos]"), message);
			}
		}
	}
}
