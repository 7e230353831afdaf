using System;

using EvdeFen.Sql;

using MelmeTro;

namespace OAuthClient {
	/// <summary>
	/// HTTP object store client configured from connection properties for S3, GCS, OCS,
	/// S3-compatible and FTP types.
	/// </summary>
	internal class S3Connection : ConnectionBase, ConnectionSettings2.IFirewallOptions, ConnectionSettings2.IProxyOptions, ConnectionSettings2.IOptionSink, ConnectionSettings2.ISslOptions {
		private readonly EvdeFen.Sql.ILogger logger;
		private readonly CertificateChecker certificateChecker;
		private readonly ConnectionContext context;
		private readonly ItemList<String> sensitiveParams;
		private IHttpCallbacks callbacks;
		public S3Connection(ConnectionContext context) : this(context, false) {
		}
		/// <summary>
		/// Builds a new HTTP client and initializes it with the storage information.
		/// </summary>
		/// <param name="context">the connection properties</param>
		/// <param name="forUploadObject">
		/// True if the client will be used to perform an S3 object upload.
		/// It is used for Server-Side Encryption only.
		/// </param>
		public S3Connection(ConnectionContext context, bool forUploadObject) {
			this.context = context;
			logger = context.GetLogger();
			certificateChecker = new CertificateChecker(this, context);
			sensitiveParams = ConnectionSettings2.GetSensitiveParams(context);
			
			ConfigureProtocol(context);
			String encryption = context.GetAttributeOrDefault(@"ServerSideEncryption", @"");
			
			// Settings are applied in order; the pass-through settings later can override these
			// defaults.
			dd(@"UserAgent=EvdeFen Data Provider Engine - www.provider-engine.example - Accepts: gzip");
			dd(@"FollowRedirects=1");
			dd(@"KeepAlive=" + StringUtil2.Tc(StringUtil2.kd(context.GetConnectionProperty(@"UseHTTPKeepAlive"), true)));
			dd(@"SimpleUploadLimit=-1");
			
			// Encryption headers are added only for uploads; reads send none.
			if (forUploadObject) {
				if (StringUtil2.kC(encryption, @"S3-Managed Keys")) {
					dd(@"UseServerSideEncryption=true");
				} else if (StringUtil2.kC(encryption, @"Key Management Service Keys")) {
					// Empty KMS values are skipped by AddHeader, so only the properties that are
					// set become headers.
					AddHeader(@"x-amz-server-side-encryption", @"aws:kms");
					AddHeader(@"x-amz-server-side-encryption-aws-kms-key-id", context.GetConnectionProperty(@"SSEKey"));
					AddHeader(@"x-amz-server-side-encryption-aws-bucket-key-enabled", context.GetConnectionProperty(@"SSEEnableS3BucketKeys"));
					AddHeader(@"x-amz-server-side-encryption-context", context.GetConnectionProperty(@"SSEContext"));
				}
			}
			using (ItemEnumerator<String> names = context.GetSettingNames().a()) {
				while (names.MoveNext()) {
					String name = names.Current;
					// Credentials, paths and URLs are excluded so a user setting cannot replace
					// the values set explicitly.
					if (IsPassThroughSetting(name)) {
						dd(name + @"=" + context.GetSettingOrDefault(name, @""));
					}
				}
			}
			
			// The default timeout is 60.
			rV(context.GetIntAttribute(@"Timeout", 60));
			r(context.GetAttribute(@"AccessKey"));
			rQ(context.GetAttribute(@"SecretKey"));
			o(context.GetUriSetting(@"BucketName"));
			AddSetting(@"Region", @"Region");
			AddSetting(@"SecurityToken", @"SessionToken");
			AddSetting(@"UseVirtualHosting", @"UseVirtualHosting");
			
			// Under the platform condition V() the platform HTTP client is used.
			if (StringUtil2.V()) {
				StringUtil2.Eh(context.GetContext(), null);
				dd(@"UsePlatformHTTPClient=true");
			}
			
			if (!StringUtil2.Tk(context.GetAttribute(@"EncryptionPassword"))) {
				V(context.GetAttribute(@"EncryptionPassword"));
			}
			
			// Security, proxy, firewall and SSL are configured last, after all other settings.
			S3RequestConfigurator.ApplyAccessPolicy(context.GetContext(), this);
			ConnectionSettings2.ConfigureSecurity(this, context);
			ConnectionSettings2.ConfigureProxy(this, context);
			ConnectionSettings2.ConfigureFirewall(this, context);
			ConnectionSettings2.ConfigureSsl(this, context);
		}
		/// <summary>
		/// Sets the connection to use the given HTTP callbacks.
		/// </summary>
		public void SetDelegate(Object handler) {
			callbacks = (IHttpCallbacks) handler;
			N((IDriverLogSink) callbacks);
		}
		/// <summary>
		/// Passes the diagnostic information to the callbacks, or logs it when there are none.
		/// </summary>
		/// <param name="level">the log level</param>
		/// <param name="message">message to log</param>
		/// <param name="details">a set of details</param>
		public override void Log3(int level, String message, String details) {
			// Once callbacks are set, logging goes only to them.
			if (callbacks != null) {
				callbacks.Ub(level, message, details);
			} else {
				ConnectionSettings2.LogRequest(context, sensitiveParams, logger, level, message, details);
			}
		}
		/// <summary>
		/// Handles SERVER error messages.
		/// </summary>
		public override void WriteData(byte[] data, String errorCode, String errorMessage, String property, bool[] flags) {
			certificateChecker.ValidateCertificate(data, errorCode, errorMessage, property, flags);
		}
		/// <summary>
		/// Configures the HTTP protocol to be used. 
		/// </summary>
		/// <param name="context">the connection properties passed by the user when initializing the provider</param>
		private void ConfigureProtocol(ConnectionContext context) {
			// StorageBaseURL takes precedence over CustomURL.
			String url = StringUtil2.kq(context.GetAttribute(@"StorageBaseURL"), context.GetAttribute(@"CustomURL"));
			
			if (context.GetConnectionType() == (ConnectionType.FTP)) {
				rd(0);
				if (!StringUtil2.Tk(url)) {
					dd( @"URL=" + url);
				}
				return;
			}
			if (context.GetConnectionType() == (ConnectionType.S3)) {
				rd(255);
				// The URL and its scheme are applied only when one is configured.
				if (!StringUtil2.Tk(url)) {
					dd(@"URL=" + url);
					rG(url.StartsWith(@"https://"));
				}
				// The signing region is auto-detected only when no region is configured.
				dd(@"AutoDetectSigningRegion=" + StringUtil2.Tk(context.GetConnectionProperty(@"region")).ToString());
				return;
			}
			if (context.GetConnectionType() == (ConnectionType.GCS)) {
				rd(3);
				return;
			}
			if (context.GetConnectionType() == (ConnectionType.OCS)) {
				rd(8);
				dd(@"OracleNamespace=" + context.GetAttribute(@"OracleNamespace"));
				return;
			}
			if (context.GetConnectionType() == (ConnectionType.S3_COMPAT)) {
				rd(7);
			}
		}
		private void AddSetting(String property, String setting) {
			String value = context.GetAttribute(property);
			if (!StringUtil2.Tk(value)) {
				dd(setting + @"=" + value);
			}
		}
		/// <summary>
		/// Appends to the existing header block separated by CRLF, e.g. "a: 1\r\nb: 2".
		/// </summary>
		private void AddHeader(String name, String value) {
			if (!StringUtil2.Tk(value)) {
				TextBuilder2 headers = new TextBuilder2(o());
				if (headers.t() > 0) {
					headers.nwd( "\r\n");
				}
				headers.nwd(name).nwd( @": ").nwd(value);
				rN(headers.ToString());
			}
		}
		private bool IsPassThroughSetting(String name) {
			return !StringUtil2.ET(new string[]{
				@"AccessKey",
				@"SecretKey",
				@"RemotePath",
				@"User",
				@"Password",
				@"URL",
				@"BucketName",
				@"StorageBaseURL",
				@"RemoteFile"
			}, name, true);
		}
	}
}
