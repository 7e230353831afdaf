using System;
using System.Globalization;
using System.IO;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>The path helpers of the cache manager (CacheConnectionManager).</summary>
	public static partial class StringUtil2
	{
		/// <summary>A cache location as a file: a folder (an existing one, or a path without extension) gets the default file name.</summary>
		public static string t(string location, string defaultFile)
		{
			if (Directory.Exists(location) || Path.GetExtension(location).Length == 0)
			{
				return Path.Combine(location, defaultFile);
			}
			return location;
		}

		/// <summary>A configured location with its environment variables expanded.</summary>
		public static string jR(string location)
		{
			return Environment.ExpandEnvironmentVariables(location.Trim());
		}

		/// <summary>A path under the application's folder: a file path (file) as it is, a folder only when it exists (else empty).</summary>
		public static string EB(string path, bool file)
		{
			if (string.IsNullOrEmpty(path))
			{
				return "";
			}
			string full = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, path));
			return file || Directory.Exists(full) ? full : "";
		}
	}

	internal partial class SessionSettings
	{
		/// <summary>The culture of a name, null for no name or an unknown one.</summary>
		public static CultureInfo ParseCulture(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			try
			{
				return CultureInfo.GetCultureInfo(name);
			}
			catch (CultureNotFoundException)
			{
				return null;
			}
		}
	}

	/// <summary>
	/// The security settings component (ProviderInfo.EnableFipsMode): it takes "Name=value" settings; UseFIPSCompliantAPI
	/// turns the use of FIPS-compliant algorithms on or off for the process, and a query gives it back.
	/// </summary>
	internal sealed class SecurityConfig
	{
		internal static bool UseFipsCompliantApi;

		public string j(string text)
		{
			SettingReader setting = new SettingReader(text);
			if (setting.a("UseFIPSCompliantAPI"))
			{
				if (setting.P())
				{
					return UseFipsCompliantApi ? "True" : "False";
				}
				UseFipsCompliantApi = setting.l();
				return "";
			}
			throw new MIRORELException("SecurityConfig", "Unknown setting: " + text + ".");
		}
	}
}
