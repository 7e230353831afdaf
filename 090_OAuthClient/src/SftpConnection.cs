using System;
using System.IO;

using EvdeFen.Sql;

using MelmeTro;

namespace OAuthClient {
	/// <summary>
	/// This class is the interface between MelmeTro library and SFTP protocol.
	/// </summary>
	internal sealed class SftpConnection : DAC, ConnectionSettings2.IFileListingSession, ConnectionSettings2.IFirewallOptions, ConnectionSettings2.IOptionSink {
		private readonly EvdeFen.Sql.ILogger logger;
		/// <summary>
		/// Populates this instance with the SFTP attributes.
		/// </summary>
		/// <param name="context">connection properties passed by the user when initializing the provider</param>	
		/// <remarks>
		/// <para>
		/// If a client certificate is specified with the Public_Key authentication mode,
		/// the certificate and an optional password are used.
		/// </para>
		/// <para>
		/// The following properties are used by this method:
		/// <list type="table">
		/// <listheader>
		/// <term>Property</term>
		/// <description>Usage</description>
		/// </listheader>
		/// <item>
		/// <term>host</term>
		/// <description>SFTP server domain</description>
		/// </item>
		/// <item>
		/// <term>port</term>
		/// <description>SFTP server port</description>
		/// </item>
		/// <item>
		/// <term>user</term>
		/// <description>
		/// SFTP server username.
		/// This can also be specified through the propertyName SSHUser.
		/// </description>
		/// </item>
		/// <item>
		/// <term>SSHAuthMode</term>
		/// <description>SFTP authentication mode.</description>
		/// </item>
		/// <item>
		/// <term>SSHClientCert</term>
		/// <description>
		/// SFTP client certificate for public key authentication.
		/// </description>
		/// </item>
		/// <item>
		/// <term>SSHClientCertType</term>
		/// <description>Client certificate type (base64, PFX, etc.)</description>
		/// </item>
		/// <item>
		/// <term>SSHClientCertPassword</term>
		/// <description>Client certificate password</description>
		/// </item>
		/// <item>
		/// <term>password</term>
		/// <description>
		/// SFTP password.
		/// This can also be specified through the property SSHPassword.
		/// </description>
		/// </item>
		/// <item>
		/// <term>Timeout</term>
		/// <description>How long to wait for responses, in seconds.</description>
		/// </item>
		/// </list>
		/// </para>
		/// </remarks>
		public SftpConnection(ConnectionContext context) {
			logger = context.GetLogger();
			M(true);
			
			c(context.GetSettingOrDefault("host", ""));
			// A non-numeric port throws FormatException.
			H(int.Parse(context.GetSettingOrDefault("port", "22")));
			x(StringUtil2.kq(StringUtil2.kq(context.GetConnectionProperty("user"), context.GetConnectionProperty("SSHUser")), "anonymous"));
			
			String authMode = context.GetConnectionProperty("SSHAuthMode");
			// With auth mode "None" neither certificate nor password is set.
			if (!StringUtil2.kC(authMode, "None")) {
				if (StringUtil2.kC(authMode, "Public_Key") && !StringUtil2.Tk(context.GetConnectionProperty("SSHClientCert"))) {
					int certType = StringUtil2.Ix(context.GetConnectionProperty("SSHClientCertType"));
					if(certType == -1) {
						throw new MelmeTro.MIRORELException("500", "The SSHClientCertType value '" + context.GetConnectionProperty("SSHClientCertType") + "' is invalid." );
					}
					String cert = context.GetConnectionProperty("SSHClientCert");
					if (StringUtil2.cT(cert)) {
						context.GetConnection().D(OperationKinds.DiskIoKeyword, "ReadFromLocalFile");
					}
					String certPassword = StringUtil2.kq(context.GetConnectionProperty("SSHClientCertPassword"), "");
					
					E(certType, cert, certPassword, "*");
				}
				// User and password both default to "anonymous".
				P(StringUtil2.kq(StringUtil2.kq(context.GetConnectionProperty("password"), context.GetConnectionProperty("SSHPassword")), "anonymous"));
			}
			
			B(StringUtil2.kW(context.GetConnectionProperty("Timeout"), 60));
			
			// The "." and ".." entries are left out of listings.
			dd("IgnoreEntries=.,..");
			dd("FileTimeFormat=yyyy-MM-dd'T'HH:mm:sszzzz");
			dd("LogSFTPFileData=true");
			dd("MaskSensitive=true");
			
			ConnectionSettings2.ConfigureSecurity(this, context);
			ConnectionSettings2.ConfigureFirewall(this, context);
		}
		public void SetProgressSink(object sink) {
			S((IRecordSink) sink);
		}
		public string GetModifiedTime(int index) {
			return g(index);
		}
		public string GetCreatedTime(int index) {
			return null;
		}

		/// <summary>
		/// Sets the current output stream to read the remote file in this protocol.
		/// </summary>
		/// <param name="output">the output stream where the result will be available</param>
		public void SetDownloadSink(BinaryValue output) {
			l((Stream) output);
		}
		/// <summary>
		/// Sets the current input stream to read the local file in this protocol.
		/// </summary>
		/// <param name="input">the input stream holding the data to send</param>
		public void SetUploadSink(BinaryValue input) {
			W((Stream) input);
		}
		/// <summary>
		/// Outputs the diagnostic information under the SFTP log category.
		/// </summary>
		/// <param name="level">the log level</param>
		/// <param name="message">message to log</param>
		/// <param name="details">the message details, not used</param>
		public override void Log2(int level, string message, string details) {
			if (logger != null) {
				logger.Log(ConnectionSettings2.MapFromLogLevel(level), LogCategory.Sftp, message);
			}
		}
		/// <summary>
		/// Handles SERVER error messages by setting the first flag for every error.
		/// </summary>
		public override void MarkComplete(byte[] data, string errorMessage, string property, string filePath, string remotePath, string localPath, bool[] flags) {
			// Every server error sets flags[0].
			flags[0] = true;
		}
	}
}
