using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Downloads an S3 object using the EC2 instance profile credentials.
	/// </summary>
	sealed class S3ObjectDownloader : ITransferEvents, IS3ObjectDownloader
	{
		/// <summary>
		/// Becomes true only after setup returns, so a setup exception leaves it false and the next
		/// Download repeats the whole setup with a new CredentialRetriever.
		/// </summary>
		private bool build = false;
		/// <summary>
		/// Null when the URL contains no known prefix; Download then fails inside setup and the
		/// failure surfaces as a ProviderException.
		/// </summary>
		private readonly S3Location location = null;
		private CredentialRetriever target;
		/// <summary>
		/// Optional settings source; when null, setup applies only the bucket and the credential
		/// mode.
		/// </summary>
		private CacheContext page = null;
		/// <summary>
		/// Static, so it is shared by every instance; the static constructor sets it to false,
		/// which picks the branch without the firewall option.
		/// </summary>
		private static bool action;
		/// <summary>
		/// Stays null until setup reads it from the settings, so errors raised before that point
		/// are not logged.
		/// </summary>
		private ILogger logger = null;

		/// <summary>
		/// Initializes a new instance of the S3ObjectDownloader class.
		/// </summary>
		public S3ObjectDownloader(CacheContext @config, string bucket)
		{
			page = @config;
			location = S3Location.Parse(bucket);
		}

		/// <summary>
		/// Downloads the object at the configured location.
		/// </summary>
		public byte[] Download()
		{
			try
			{
				if (!build)
				{
					Task_initializeS3Uploader();
					build = true;
				}

				target.Di(location.GetObjectKey());
				return target.o();
			}
			catch (System.Exception ex)
			{
				if (logger != null)
				{
					logger.LogException(0, "AUTH", ex);
				}

				throw new ProviderException("S3Downloader", StringUtil.sw(ex), ex);
			}
		}

		/// <summary>
		/// The component is created with this object as its event sink, and the bucket and
		/// credential mode are set before any optional setting. Each setting from page is applied
		/// only when it is present and non-empty.
		/// </summary>
		private void Task_initializeS3Uploader()
		{
			this.target = new CredentialRetriever(this);
			this.target.D(location.Bucket);
			this.target.E(true);
			TrySelectBestComponentImpl();
			if (page == null)
			{
				return;
			}

			// Read first so that parse failures further down can be logged.
			logger = (ILogger) page.dH("logger");

			string firewall = page.dN("firewall_server");
			if (firewall != null && firewall.Length > 0)
			{
				this.target.h(firewall);
			}

			string firewallType = page.dN("firewall_type");
			// "NONE" counts the same as no firewall type.
			if (firewallType != null && firewallType.Length > 0 && !firewallType.Equals("NONE"))
			{
				this.target.b(firewallType);
			}

			string firewallUser = page.dN("firewall_user");
			if (firewallUser != null && firewallUser.Length > 0)
			{
				this.target.i(firewallUser);
			}

			string firewallPassword = page.dN("firewall_password");
			if (firewallPassword != null && firewallPassword.Length > 0)
			{
				this.target.f(firewallPassword);
			}

			string firewallPort = page.dN("firewall_port");
			if (firewallPort != null && firewallPort.Length > 0)
			{
				// A port that does not parse is logged and skipped, and the rest of the setup
				// still runs.
				try
				{
					this.target.T(StringUtil.Kh(firewallPort, 0));
				}
				catch (ProviderException ex)
				{
					if (logger != null)
					{
						logger.LogException(0, "AUTH", ex);
					}
				}
			}

			string proxyAuto = page.dN("proxy_auto");
			if (proxyAuto != null && proxyAuto.Length > 0)
			{
				try
				{
					this.target.DD(StringUtil.Id(proxyAuto, false));
				}
				catch (ProviderException ex)
				{
					if (logger != null)
					{
						logger.LogException(0, "AUTH", ex);
					}
				}
			}

			string proxyServer = page.dN("");
			if (proxyServer != null && proxyServer.Length > 0)
			{
				this.target.Du(proxyServer);
			}

			string proxySSLType = page.dN("proxy_ssltype");
			if (proxySSLType != null && proxySSLType.Length > 0)
			{
				// "AUTO" is sent as "AUTOMATIC"; any other value passes through unchanged.
				if (proxySSLType.Equals("AUTO"))
				{
					this.target.DG("AUTOMATIC");
				}
				else
				{
					this.target.DG(proxySSLType);
				}
			}

			string proxyServer2 = page.dN("proxy_server");
			if (proxyServer2 != null && proxyServer2.Length > 0)
			{
				this.target.Dx(proxyServer2);
			}

			string proxyUser = page.dN("proxy_user");
			if (proxyUser != null && proxyUser.Length > 0)
			{
				this.target.Db(proxyUser);
			}

			string proxyPassword = page.dN("proxy_password");
			if (proxyPassword != null && proxyPassword.Length > 0)
			{
				this.target.Dy(proxyPassword);
			}

			string proxyPort = page.dN("proxy_port");
			if (proxyPort != null && proxyPort.Length > 0)
			{
				try
				{
					this.target.DK(StringUtil.Kh(proxyPort, 0));
				}
				catch (ProviderException ex)
				{
					if (logger != null)
					{
						logger.LogException(0, "AUTH", ex);
					}
				}
			}

			string timeout = page.dN("timeout");
			if (timeout != null && timeout.Length > 0)
			{
				try
				{
					// The setting is in seconds and the component takes milliseconds, so "30"
					// becomes 30000.
					this.target.Dh(StringUtil.Kh(timeout, 0) * 1000);
				}
				catch (ProviderException ex)
				{
					if (logger != null)
					{
						logger.LogException(0, "AUTH", ex);
					}
				}
			}

			String iMDSversion;
			// If the first read throws, IMDSVersion=1 is set and the value is read again; a second
			// failure propagates to Download. The value read is then passed back to the component.
			try
			{
				iMDSversion = this.target.q();
			}
			catch (Exception)
			{
				this.target.Df("IMDSVersion=1");
				iMDSversion = this.target.q();
			}

			this.target.Dc(iMDSversion);
		}

		/// <summary>
		/// Makes the component use the EC2 instance profile credentials.
		/// </summary>
		private void TrySelectBestComponentImpl()
		{
			// UseEC2RoleCreds=true is set on both branches; only the static flag adds the firewall
			// option for credential retrieval.
			this.target.DP("AMAZON_S3");
			if (action)
			{
				this.target.Df("UseEC2RoleCreds=true");
				this.target.Df("UseFirewallForEC2CredsRetrieval=true");
			}
			else
			{
				this.target.Df("UseEC2RoleCreds=true");
			}
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnRequest(string component, string remoteFile, string localFile, string status)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnCancel(int Id)
		{
		}

		/// <summary>
		/// Logs the message.
		/// </summary>
		public void OnInfo(int Id, string logMessage)
		{
			if (logger != null)
			{
				logger.Log(0, "AUTH", logMessage);
			}
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnProgress(int Id, int percent, bool[] cancel)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnStatus(string component, string remoteFile)
		{
		}

		/// <summary>
		/// Logs the message.
		/// </summary>
		public void OnWarning(int Id, string data, string raw_data)
		{
			// Warnings are logged at level 5, the same level as debug messages, while info
			// messages use level 0.
			if (logger != null)
			{
				logger.Log(5, "AUTH", data);
			}
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnResponse(string component, string remoteFile)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnRetry(string component, string remoteFile, string localFile, long bytesRead, string status, string destDir, string transferId, string name, string data, bool first, bool second)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnSend(int Id, string localFileName, string remoteFileName, long numBytesTransferred, string serverError, string dataDirName, string locationInCache)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnHeader(string component, string remoteFile)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnTiming(int Id, long numBytesWritten, long totalBytesWritten, int flag)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnData(byte[] data, string fromAddress, string toAddress, string relayAddress, bool[] cancel)
		{
		}

		/// <summary>
		/// Logs the message.
		/// </summary>
		public void OnDebug(string logMessage)
		{
			if (logger != null)
			{
				logger.Log(5, "AUTH", logMessage);
			}
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnAbort(int Id)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnChunk(int Id, long numBytesRead, int flag, byte[] chunk)
		{
		}

		static S3ObjectDownloader()
		{
			action = false;
		}

		/// <summary>
		/// Holds the bucket, key hierarchy.
		/// </summary>
		internal sealed class S3Location
		{
			/// <summary>
			/// The text between the prefix and the first '/' after it.
			/// </summary>
			public readonly string Bucket;

			private readonly string _key;
			private readonly string _url;

			private S3Location(string url, string bucket, string key)
			{
				_url = url;
				Bucket = bucket;
				_key = key;
			}

			public static S3Location Parse(string url)
			{
				string compare = StringUtil.ax(url);
				int index = -1;
				for (int i = 0; i < S3Prefixes.Length; i++)
				{
					int pos = compare.IndexOf(StringUtil.ax(S3Prefixes[i]));
					if (pos != -1)
					{
						index = pos + S3Prefixes[i].Length;
						break;
					}
				}

				if (index == -1)
				{
					return null;
				}

				string hierarchyContext = StringSlicer.T(url, index);
				index = hierarchyContext.IndexOf('/');
				if (index == -1)
				{
					return new S3Location(url, hierarchyContext, "");
				}

				return new S3Location(url, StringSlicer.T(hierarchyContext, 0, index), StringSlicer.T(hierarchyContext, index + 1));
			}

			public static bool IsS3Url(string content)
			{
				if (content == null)
				{
					return false;
				}

				return StartsWithAny(content, S3Prefixes);
			}

			/// <summary>
			/// Splits at the last '/' and joins the parts again, so most keys come back unchanged.
			/// A leading slash is dropped, however: "/a.txt" gives location "" and returns "a.txt".
			/// </summary>
			public string GetObjectKey()
			{
				string values;
				string location = "";
				if (_key == null || _key.Length == 0)
				{
					values = "OAuthSettings.txt";
				}
				else
				{
					int slash = _key.LastIndexOf('/');
					if (slash == -1)
					{
						values = _key;
					}
					else
					{
						location = StringSlicer.T(_key, 0, slash);
						values = StringSlicer.T(_key, slash + 1);
					}
				}

				if (location.Length > 0)
				{
					return location + "/" + values;
				}

				return values;
			}

			/// <summary>
			/// Both sides pass through the same StringUtil.ax call before the comparison.
			/// </summary>
			private static bool StartsWithAny(string data, string[] keys)
			{
				for (int i = 0; i < keys.Length; i++)
				{
					string type = StringUtil.ax(data);
					string values = StringUtil.ax(keys[i]);
					if (type.StartsWith(values) && type.Length > values.Length)
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Shared by Parse and IsS3Url, which each test the entries in order.
			/// </summary>
			public static readonly string[] S3Prefixes = new string[]{"s3://"};
		}
	}
}
