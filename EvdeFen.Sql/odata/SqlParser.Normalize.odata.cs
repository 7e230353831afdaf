namespace EvdeFen.Sql
{
	/// <summary>
	/// The later three-argument form of Normalize that 089's statements call (StatementBase.Normalize/NormalizeWith;
	/// 088's LogicalCondition.cs calls it too): the statement normalized with the options and no metadata of the statement's
	/// tables, which the four-argument form (087's callers) hands the normalizer.
	/// </summary>
	public partial class SqlParser
	{
		public static void Normalize(SqlParser parser, IDataConnection connection, NormalizationOption options)
		{
			Normalize(parser, connection, null, options);
		}
	}
}
