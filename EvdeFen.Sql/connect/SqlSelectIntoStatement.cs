namespace EvdeFen.Sql
{
	/// <summary>SELECT ... INTO table [IN database] FROM ...: the query and where its rows go. 087's cache statements make and
	/// read it; the engine's parser reads no SELECT INTO.</summary>
	public class SqlSelectIntoStatement : SqlSelectStatement
	{
		private SqlSelectStatement select;
		private SqlTable intoTable;
		private string intoDatabase;

		public SqlSelectIntoStatement(SqlSelectStatement select, SqlTable intoTable, string intoDatabase) : base(select == null ? null : select.GetDialectProcessor())
		{
			this.select = select;
			this.intoTable = intoTable;
			this.intoDatabase = intoDatabase;
			if (select != null)
			{
				SetTable(select.GetTable());
				SetColumns(select.GetColumns());
				SetCriteria(select.GetCriteria());
				SetGroupBy(select.GetGroupBy());
				SetHavingClause(select.GetHavingClause());
				SetOrderBy(select.GetOrderBy());
				SetLimitExpr(select.GetLimitExpr());
				SetOffsetExpr(select.GetOffsetExpr());
				SetDistinct(select.IsDistinct());
			}
		}

		public SqlSelectStatement GetSelectStatement()
		{
			return select;
		}

		public SqlTable GetSelectIntoTable()
		{
			return intoTable;
		}

		public string GetSelectIntoDatabase()
		{
			return intoDatabase;
		}

		public override object Clone()
		{
			return new SqlSelectIntoStatement(select == null ? null : (SqlSelectStatement)select.Clone(), intoTable == null ? null : (SqlTable)intoTable.Clone(), intoDatabase);
		}
	}

	/// <summary>RESET SCHEMA CACHE, RESET CONNECTION SCHEMA CACHE or RESET option (CREDENTIALS, ...): what a RESET clears.
	/// The engine's parser reads no RESET.</summary>
	public class SqlResetStatement : SqlStatement
	{
		private readonly bool schemaCache;
		private readonly bool connSchemaCache;
		private readonly string option;

		public SqlResetStatement(bool schemaCache, bool connSchemaCache, string option) : base(null)
		{
			this.schemaCache = schemaCache;
			this.connSchemaCache = connSchemaCache;
			this.option = option;
		}

		public bool GetResetSchemaCache() { return schemaCache; }
		public bool GetResetConnSchemaCache() { return connSchemaCache; }
		public string GetResetOption() { return option; }

		public override object Clone()
		{
			return new SqlResetStatement(schemaCache, connSchemaCache, option);
		}
	}

	public partial class SqlParser
	{
		public SqlSelectIntoStatement GetSelectInto()
		{
			return statement as SqlSelectIntoStatement;
		}

		public SqlResetStatement GetReset()
		{
			return statement as SqlResetStatement;
		}
	}
}
