namespace DataAccess
{
	// Written for ProviderSettings's "License" and "SNO" settings and GetLicenseStatus, as 090's LicenseManager (P, F, u;
	// 090_OAuthClient/added/LicenseManager.cs) answers its ProviderInfo's: no key, no
	// verification material; there is no licence in force and nothing here lets anything pass the check.
	internal static partial class LicenseValidator
	{
		// 090's LicenseManager.P: the licence text; none is in force
		internal static string S() { return "No valid license"; }

		// 090's LicenseManager.F: the serial number of the licence in force; there is none
		internal static string f(bool[] trial, bool[] expired, int[] daysLeft)
		{
			throw new System.ComponentModel.LicenseException(typeof(LicenseValidator), null, "No license is installed.");
		}

		// 090's LicenseManager.u: the licence in force, or null when there is none
		internal static VersionChecker a() { return null; }
	}

	/// <summary>The FIPS switch set from a setting text (ProviderSettings.EnableFipsCompliance; 090's SecurityConfig.j): the components' base knows UseFIPSCompliantAPI.</summary>
	internal sealed class ConnectionStringApplier : EmptyBytes
	{
		public ConnectionStringApplier() : base(null)
		{
		}

		public string b(string setting) { return Qj(new SettingRequest(setting)); }
	}
}
