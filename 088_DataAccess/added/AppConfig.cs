using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The engine options that apply when a driver gives none of its own (l: the shared default builder).
	/// </summary>
	internal static partial class AppConfig
	{
		public static readonly DbOptionBuilder l = new DbOptionBuilder();

		/// <summary>The same builder, under the name the statement code reads it by.</summary>
		public static DbOptionBuilder Current { get { return l; } }

		/// <summary>The same builder, under the name GoogleAnalyticsCommandBuilder reads the identifier quotes by.</summary>
		public static DbOptionBuilder Instance { get { return l; } }
	}
}
