using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>The short names that the driver calls on the engine's ProviderException: G, its code (compared with
	/// "404", written after "Code: "), and P, its message (a hint is appended to it).</summary>
	internal static class ProviderExceptionNames
	{
		public static string G(this ProviderException e) { return e.GetCode(); }

		public static string P(this ProviderException e) { return e.Message; }

		/// <summary>Attaches details to the exception (Localizer: the stack trace of its cause), as 088's twin's SetDetails.</summary>
		public static void G(this ProviderException e, string details) { e.Data["Details"] = details; }
	}
}
