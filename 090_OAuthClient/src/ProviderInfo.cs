/*
 * Holds static, process-wide provider data. It answers fixed property values by name and lists
 * connection-setting names grouped as password, secret, OAuth and empty. The key-list getters
 * return the static arrays themselves, so a caller that changes one changes it for every caller;
 * only GetAllSecretKeys builds a new array. Schema lookups are passed on to SchemaRegistry.
 */
using System;
using System.Collections;

namespace OAuthClient
{
    internal sealed class ProviderInfo
	{
		private static string[] extraKeys;

		private static string authProperties;

		/// <summary>
		/// Fills authProperties on first use while holding syncRoot. The text always ends with a
		/// comma.
		/// </summary>
		public static string GetAuthProperties()
		{
			lock (syncRoot)
			{
				if (authProperties == null)
				{
					authProperties = "oauth,assignedid,select,insert,update,delete,";
				}
				return authProperties;
			}
		}

		/// <summary>
		/// Built on the first call from an empty list, so it always yields a zero-length array.
		/// Unlike GetAuthProperties, it takes no lock.
		/// </summary>
		public static string[] GetExtraKeys()
		{
			if (extraKeys == null)
			{
				var array = new ArrayList();
				extraKeys = (string[])array.ToArray(typeof(string));
			}
			return extraKeys;
		}

		/// <summary>
		/// Returns null when C names no known schema family.
		/// </summary>
		public static TokenCursor LoadSchema(string C)
		{
			return SchemaRegistry.FindSchema(C);
		}

		public static string[] GetSecretKeys()
		{
			return secretKeys;
		}

		public static string[] GetPasswordKeys()
		{
			return passwordKeys;
		}

		/// <summary>
		/// Secret keys come first, then password keys: 26 + 11 = 37 names, in a new array on each
		/// call.
		/// </summary>
		public static string[] GetAllSecretKeys()
		{
			var array = new string[secretKeys.Length + passwordKeys.Length];
			Array.Copy(secretKeys, 0, array, 0, secretKeys.Length);
			Array.Copy(passwordKeys, 0, array, secretKeys.Length, passwordKeys.Length);
			return array;
		}

		public static string[] GetOAuthKeys()
		{
			return oauthKeys;
		}

		public static string[] GetEmptyKeys()
		{
			return emptyKeys;
		}

		public static void EnableFipsMode()
		{
			new SecurityConfig().j("UseFIPSCompliantAPI=true");
		}

		/// <summary>
		/// Compares p0 with each fixed name in turn through StringUtil2.kC and returns the first
		/// hit; a name not listed returns null. Most answers are constants, but NodeId, License,
		/// Location, Environment and DefaultLocation are worked out on each call.
		/// </summary>
		public static string GetProviderProperty(string p0)
		{
			if (StringUtil2.kC("Product", p0))
			{
				return productName;
			}
			if (StringUtil2.kC("Edition", p0))
			{
				return editionName;
			}
			if (StringUtil2.kC("Version", p0))
			{
				return "24.0.8973.0";
			}
			if (StringUtil2.kC("Datasource", p0))
			{
				return dataSourceName;
			}
			if (StringUtil2.kC("NodeId", p0))
			{
				return LicenseKeyCodec.GetMachineId();
			}
			if (StringUtil2.kC("HelpURL", p0))
			{
				return "https://help.example/DWK/ado/default.htm";
			}
			if (StringUtil2.kC("SKU", p0))
			{
				return "DWK";
			}
			if (StringUtil2.kC("Lang", p0))
			{
				return "en";
			}
			if (StringUtil2.kC("License", p0))
			{
				return LicenseManager.P();
			}
			if (StringUtil2.kC("Location", p0))
			{
				return System.Reflection.Assembly.GetExecutingAssembly().Location;
			}
			if (StringUtil2.kC("Environment", p0))
			{
				return Environment.Version.ToString();
			}
			if (StringUtil2.kC("DataSyncVersion", p0))
			{
				return "Starter";
			}
			if (StringUtil2.kC("DataSyncCategory", p0))
			{
				return "Source";
			}
			if (StringUtil2.kC("AppCfg", p0))
			{
				return "CHECK_COLUMN_SUPPORTED";
			}
			if (StringUtil2.kC("DefaultLocation", p0))
			{
				return GetDefaultLocation();
			}
			if (StringUtil2.kC("RealDB", p0))
			{
				return "false";
			}
			if (StringUtil2.kC("MarketingCategory", p0))
			{
				return "file";
			}
			if (StringUtil2.kC("WhiteLabel", p0))
			{
				return "false";
			}
			// SNO is the last name checked, and any exception from its license call gives null.
			if (!StringUtil2.kC("SNO", p0))
				return null;
			try
			{
				return LicenseManager.F((bool[])null, (bool[])null, (int[])null);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static ProviderLicense GetLicenseInfo()
		{
			return LicenseManager.u();
		}

		/// <summary>
		/// Returns the path with %APPDATA% left unexpanded.
		/// </summary>
		private static string GetDefaultLocation()
		{
			return "%APPDATA%\\CData\\REST Data Provider\\Schema";
		}

		public static string buildNumber = "8973";

		public static string dataSourceName = "REST";

		public static string productCode = "DWRKA";

		public static string namespaceName = "System.Data.CData.REST";

		public static string editionName = "ADO.NET Provider .NET Standard 2.0";

		public static string versionString = "24.0.8973.0";

		public static string productName = "CData ADO.NET Provider for REST 2024 (.NET Standard)";

		public static string[] syncSuffixes = new[] { "_ado", "_synch", "_datahubh" };

		private static string[] passwordKeys = new[]
				{
					"FirewallPassword",
					"OAuthJWTCertPassword",
					"OAuthJWTEncryptionKey",
					"OdaPassword",
					"Password",
					"ProxyPassword",
					"PWD",
					"SSHClientCertPassword",
					"SSHPassword",
					"SSLClientCertPassword",
					"SSOPassword"
				};

		private static string[] secretKeys = new[]
				{
					"AccessKey",
					"ApiKey",
					"AuthKey",
					"AuthToken",
					"AWSAccessKey",
					"AWSSecretKey",
					"AWSSessionToken",
					"AWSWebIdentityToken",
					"AzureAccessKey",
					"AzureSharedAccessSignature",
					"MFAToken",
					"OAuthAccessToken",
					"OAuthAccessTokenSecret",
					"OAuthClientSecret",
					"OAuthEncryptKey",
					"OAuthJWTCert",
					"OAuthRefreshToken",
					"OAuthVerifier",
					"OEMKey",
					"PKCEVerifier",
					"PLI",
					"SecretKey",
					"SSHClientCert",
					"SSLCert",
					"SSLClientCert",
					"SSLServerCert"
				};

		private static string[] oauthKeys = new[]
				{
					"OAuthAccessToken",
					"OAuthAccessTokenSecret",
					"OAuthExpiresIn",
					"OAuthRefreshContext",
					"OAuthRefreshToken",
					"OAuthTokenTimestamp"
				};

		private static string[] emptyKeys = new string[0];

		/// <summary>
		/// Only GetAuthProperties locks on syncRoot.
		/// </summary>
		private static readonly object syncRoot = new object();

		public static bool isEnabled = true;
	}
}
