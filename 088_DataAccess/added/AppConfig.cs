using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The engine options that apply when a driver gives none of its own (l: the shared default builder).
	/// </summary>
	internal static class AppConfig
	{
		public static readonly DbOptionBuilder l = new DbOptionBuilder();
	}
}
