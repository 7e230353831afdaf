using System;

namespace SqlFunctions
{
	/// <summary>
	/// The provider's product metadata (Product, Version, RealDB, License, the data source name, the property lists of
	/// the connection string, ...). No part holds its values: every value reads as unset (an empty string, an empty
	/// list, or null where callers test for null). It holds no licence key; the licence check is LicenseValidator's.
	/// </summary>
	internal static class ConnectionDefaults
	{
		private static readonly string[] None = new string[0];

		/// <summary>Set once EnableFIPSMode is asked for.</summary>
		private static bool fipsMode;

		/// <summary>The provider name of the pooled default connection.</summary>
		internal static readonly string Default = "";

		/// <summary>The provider name of a connection opened without a pool.</summary>
		internal static readonly string ProviderInfo = "";

		/// <summary>The data source name that the connection reports.</summary>
		internal static readonly string DataSourceName = "";

		internal static readonly string ProductCode = "";

		internal static readonly string ProductVersion = "";

		internal static readonly string LicenseName = "";

		/// <summary>The product name in error hints.</summary>
		internal static readonly string eln = "";

		/// <summary>The edition under which the pool keeps connections.</summary>
		internal static readonly string elq = "";

		/// <summary>A product setting by name (Product, Version, RealDB, License, Location, ...); unset reads as "".</summary>
		internal static string Q(string name)
		{
			return "";
		}

		internal static string GetInfo(string name) { return Q(name); }

		internal static string GetSetting(string name) { return Q(name); }

		internal static string GetValue(string name) { return Q(name); }

		/// <summary>The functions that partial queries support.</summary>
		internal static string[] Q() { return None; }

		/// <summary>The connection properties of a category (19 fields a row); null when the category has none.</summary>
		internal static RowSegmentReader f(string category)
		{
			return null;
		}

		internal static RowSegmentReader GetProperties(string category) { return f(category); }

		/// <summary>The SQL capabilities, comma separated.</summary>
		internal static string f() { return ""; }

		/// <summary>The connection-key properties.</summary>
		internal static string[] d() { return None; }

		/// <summary>The sensitive properties.</summary>
		internal static string[] k() { return None; }

		/// <summary>The properties whose values are masked.</summary>
		internal static string[] w() { return None; }

		/// <summary>The OAuth properties.</summary>
		internal static string[] L() { return None; }

		/// <summary>The usage reporter; none is set.</summary>
		internal static TelemetryReporter e() { return null; }

		internal static TelemetryReporter GetTelemetryReporter() { return e(); }

		/// <summary>Turns FIPS mode on.</summary>
		internal static void H() { fipsMode = true; }
	}
}
