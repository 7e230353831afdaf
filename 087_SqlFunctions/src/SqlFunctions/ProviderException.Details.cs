using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>ProviderException's details under the names that only the callers of the short names use (ProviderExceptionNames.G attaches them).</summary>
	internal static class ProviderExceptionShortNames
	{
		/// <summary>The details attached to the exception (a script's error item keeps them as "_details"), null when none.</summary>
		public static string Q(this ProviderException e) { return e.Data["Details"] as string; }

		public static void SetDetails(this ProviderException e, string details) { e.G(details); }
	}
}
