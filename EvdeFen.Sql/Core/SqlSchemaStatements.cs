namespace EvdeFen.Sql
{
	/// <summary>
	/// CREATE SCHEMA or DROP SCHEMA, for 088's DataAccess.AggregatesAndModifiers, which picks CreateSchemaHandler by GetCreateSchema and
	/// DropSchemaHandler by GetDropSchema (089 keeps its own SqlCreateSchemaStatement, so the engine's takes another name).
	/// The engine's grammar reads no DDL (as with CREATE TABLE): a dialect that parses one hands it over.
	/// </summary>
	public class SqlSchemaStatement : SqlStatement
	{
		private bool drop;

		public SqlSchemaStatement(Dialect dialectProcessor, bool drop) : base(dialectProcessor)
		{
			this.drop = drop;
		}

		// DROP SCHEMA (true) or CREATE SCHEMA (false)
		public bool IsDrop()
		{
			return drop;
		}

		// 089's SqlCreateSchemaStatement.Clone
		public override object Clone()
		{
			SqlSchemaStatement s = new SqlSchemaStatement(dialectProcessor, drop);
			s.Copy(this);
			return s;
		}
	}

	public static class SqlParserSchemaKinds
	{
		// the parsed statement as CREATE SCHEMA, else null (as GetCreateTable)
		public static SqlSchemaStatement GetCreateSchema(this SqlParser parser)
		{
			SqlSchemaStatement s = parser.GetStatement() as SqlSchemaStatement;
			return s != null && !s.IsDrop() ? s : null;
		}

		// the parsed statement as DROP SCHEMA, else null
		public static SqlSchemaStatement GetDropSchema(this SqlParser parser)
		{
			SqlSchemaStatement s = parser.GetStatement() as SqlSchemaStatement;
			return s != null && s.IsDrop() ? s : null;
		}
	}
}
