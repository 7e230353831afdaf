using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The engine's global option defaults (dialect, SQL support flags, replication settings): a connection
	/// that registers no options of its own reads these (SqlFunctions.QueryHandlers.cs ResolveOptionBuilder).
	/// Callers name the same store ConfigSource, Source, Instance, Default, DefaultOptions or b.
	/// </summary>
	internal static partial class ConfigHost
	{
		public static readonly DbOptionBuilder DefaultOptions = new DbOptionBuilder();

		public static DbOptionBuilder ConfigSource { get { return DefaultOptions; } }

		public static DbOptionBuilder Source { get { return DefaultOptions; } }

		public static DbOptionBuilder Instance { get { return DefaultOptions; } }

		public static DbOptionBuilder Default { get { return DefaultOptions; } }

		public static DbOptionBuilder b { get { return DefaultOptions; } }
	}
}
