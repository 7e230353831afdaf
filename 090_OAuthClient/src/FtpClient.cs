/*
 * Configures an FTP or FTPS client from the connection context and routes its callbacks back into
 * the program. The constructor sets host, port, user, password, timeout and mode, then hands the
 * client to the ConnectionSettings2 helpers for SSL, security and firewall settings. Afterwards,
 * messages go to the scheduler set through SetProgressSink when there is one, otherwise to the
 * logger, and certificate checks go to CertificateChecker.
 */
using System;

namespace OAuthClient
{
	internal sealed class FtpClient : OptionsAdapter, ConnectionSettings2.IFileListingSession, ConnectionSettings2.IFirewallOptions, ConnectionSettings2.ISslOptions, ConnectionSettings2.IOptionSink
	{
		private readonly EvdeFen.Sql.ILogger logger;

		private readonly CertificateChecker certificateChecker;

		private IScheduler scheduler;

		public FtpClient(ConnectionContext context)
		{
			this.logger = context.GetLogger();
			this.certificateChecker = new CertificateChecker(this, context);
			this.SetEnabled(true);
			this.SetRetries(2);
			this.SetAddress(context.GetSettingOrDefault("host", ""));
			// int.Parse throws on a port setting that is not a whole number; the default is 21.
			this.SetPort(int.Parse(context.GetSettingOrDefault("port", "21")));
			// Any casing of true counts, since the value is lowered first.
			if ("true".Equals(context.GetAttributeOrDefault("secure", "").ToLower()))
			{
				this.SetMode(0);
			}
			this.SetCharset(context.GetAttribute("user"));
			base.SetHost(context.GetAttribute("password"));
			this.SetTimeout(context.GetIntAttribute("Timeout", 60));
			// For plain FTP, SetMode(3) here replaces the SetMode(0) the secure attribute may have
			// set; the FTPS branch sets the mode by name instead.
			if (context.GetConnectionType() == ConnectionType.Ftp)
			{
				this.SetMode(3);
			}
			else
			{
				string sslMode = StringUtil2.kq(context.GetAttribute("SSLMode"), StringUtil2.kq(context.GetConnectionProperty("SSLMode"), "Automatic"));
				if (StringUtil2.kC(sslMode, "IMPLICIT"))
				{
					// IMPLICIT mode forces port 990, replacing any configured port.
					this.SetPort(990);
				}
				this.SetModeByName(sslMode);
				ConnectionSettings2.ConfigureSsl(this, context);
			}
			this.AddOption("MaskSensitive=true");
			ConnectionSettings2.ConfigureSecurity(this, context);
			ConnectionSettings2.ConfigureFirewall(this, context);
		}

		public void SetProgressSink(object sink)
		{
			// The sink must be an IScheduler, or the cast throws InvalidCastException.
			this.scheduler = (IScheduler)sink;
			this.SetListener(this.scheduler);
		}

		public void BeginListing()
		{
			base.Stop();
		}

		public override void OnOptionValueReceived(int code, string message)
		{
			if (this.scheduler != null)
			{
				this.scheduler.ScheduleNote(code, message);
				return;
			}
			ConnectionSettings2.LogMessage(this.logger, code, message);
		}

		public override void OnOptionBlockReceived(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			this.certificateChecker.ValidateCertificate(certificate, subject, issuer, status, accept);
		}

		public string GetModifiedTime(int index)
		{
			// No modification or creation time is offered; both getters return null for any index.
			return null;
		}

		public string GetCreatedTime(int index)
		{
			return null;
		}

		public void SetDownloadSink(BinaryValue sink)
		{
			base.AttachStream(sink);
		}

		public void SetUploadSink(BinaryValue source)
		{
			base.AttachStreamAsync(source);
		}
	}
}
