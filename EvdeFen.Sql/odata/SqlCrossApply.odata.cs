namespace EvdeFen.Sql
{
	/// <summary>
	/// The CROSS APPLY model that the OData driver's table-valued readers (SQLToResult's
	/// CrossApplyRewriter, StringSplitReader, DelimitedStringReader) read: the table-valued function
	/// applied (its first argument the column to expand, then the path and flags) and the columns it
	/// declares (its WITH clause). The engine's parser reads no CROSS APPLY, so only a statement put
	/// together in code holds one.
	/// </summary>
	public partial class SqlCrossApply
	{
		private SqlFormulaColumn tableValuedFunction;
		private SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

		public SqlCrossApply(SqlTable pseudoTable, SqlFormulaColumn tableValuedFunction, SqlCollection<SqlColumnDefinition> columnDefinitions) : this(pseudoTable)
		{
			this.tableValuedFunction = tableValuedFunction;
			if (columnDefinitions != null) this.columnDefinitions = columnDefinitions;
		}

		public SqlFormulaColumn GetTableValuedFunction()
		{
			return tableValuedFunction;
		}

		public SqlCollection<SqlColumnDefinition> GetColumnDefinitions()
		{
			return columnDefinitions;
		}

		/// <summary>The declared column of the name (names compare ignoring case), null when none.</summary>
		public SqlColumnDefinition GetColumnDef(string columnName)
		{
			foreach (SqlColumnDefinition definition in columnDefinitions)
			{
				if (string.Equals(definition.GetColumnName(), columnName, System.StringComparison.OrdinalIgnoreCase)) return definition;
			}
			return null;
		}

		public SqlColumnDefinition GetColumnDef(SqlColumn column)
		{
			return column == null ? null : GetColumnDef(column.GetColumnName());
		}

		/// <summary>
		/// Whether this CROSS APPLY declares the column; with andFollowing, also the CROSS APPLYs
		/// chained after it (the callers that ask for one node walk the chain themselves).
		/// </summary>
		public bool DeclaresColumn(SqlColumn column, bool andFollowing)
		{
			for (SqlCrossApply apply = this; apply != null; apply = andFollowing ? apply.GetCrossApply() : null)
			{
				if (apply.GetColumnDef(column) != null) return true;
			}
			return false;
		}
	}
}
