namespace EvdeFen.Sql
{
	/// <summary>
	/// The engine's type codes under the SQL names that StatementValueCollector compares a column's type with (the codes are
	/// System.Data.DbType's values, as the engine's SqlTypeTable and 088's TypeNames read them; "float" is the single-precision
	/// type, as SqlTypeTable names "float real"). Held by no part; out with its caller.
	/// </summary>
	internal enum SqlType
	{
		DECIMAL = 7,
		INTEGER = 11,
		BIGINT = 12,
		FLOAT = 15,
		STRING = 16,
		TIME = 17
	}
}
