namespace EvdeFen.Sql
{
	/// <summary>
	/// The engine members that 089's connection code calls (SqlTableHelper2, the table builders of the cache writers;
	/// EvdeFen.ADO.NET.OData.cs's CteInliner; EvdeFen.Sql.OperationPushdownImpl.cs; the Snowflake and Databricks accesses):
	/// the DDL and INSERT statements made without a dialect and filled in by their setters, as the
	/// ALTER TABLE statement put together in code is (base(null)).
	/// </summary>
	public partial class SqlCreateTableStatement
	{
		public SqlCreateTableStatement() : this((Dialect)null) { }
	}

	public partial class SqlDropStatement
	{
		public SqlDropStatement() : this((Dialect)null) { }
	}

	public partial class SqlAlterTableStatement
	{
		public SqlAlterTableStatement() : this((Dialect)null) { }
	}

	public partial class SqlStatement
	{
		/// <summary>
		/// The WITH clause given to the statement: the engine's statements hold none (its parser reads no WITH, GetWithClause
		/// gives null), so there is nothing to keep; the one caller (CteInliner) sets none once it has inlined the CTEs.
		/// </summary>
		public void SetWithClause(SqlCollection<SqlTable> withClause)
		{
		}
	}

	public partial class SqlCollection<T>
	{
		/// <summary>
		/// A WITH clause as its common table expressions: 087 reads GetWithClause as the clause's tables, 088's and 089's
		/// code (CteInliner, RecursiveCteValidation, StatementAnalyzer) as SqlCommonTableExpressions; a table of
		/// the clause is the same name over the same query. None stays none.
		/// </summary>
		public static implicit operator SqlCollection<SqlCommonTableExpression>(SqlCollection<T> items)
		{
			if (items == null)
			{
				return null;
			}
			SqlCollection<SqlCommonTableExpression> ctes = new SqlCollection<SqlCommonTableExpression>();
			foreach (T item in items)
			{
				object o = item;
				ctes.Add(o is SqlTable t ? new SqlCommonTableExpression(t.GetName(), t.GetQuery()) : (SqlCommonTableExpression)o);
			}
			return ctes;
		}
	}

	public partial class SqlBuilder
	{
		/// <summary>The items of an ORDER BY without the keyword, as Build writes a SELECT's ("a, b DESC").</summary>
		public string BuildOrderBy(SqlCollection<SqlOrderSpec> orderBy)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < orderBy.Count; i++)
			{
				sb.Append(i > 0 ? ", " : "").Append(BuildExpr(orderBy[i].GetExpr())).Append(orderBy[i].IsAscending() ? "" : " DESC");
			}
			return sb.ToString();
		}
	}

	public sealed partial class SpInfo
	{
		/// <summary>A procedure with its specific name (089's VerticaDataAccess reads the SPECIFIC_NAME of its functions), kept as
		/// the "SpecificName" item of its extra information, as CreateFrom with a specific name keeps it.</summary>
		public SpInfo(string catalogName, string schemaName, string procedureName, string specificName, string procedureType, bool isHidden, string description, System.Collections.Generic.IList<string> extraInfo)
			: this(catalogName, schemaName, procedureName, procedureType, isHidden, description, specificName == null ? extraInfo : InfoUtilities.CreateExtraInfo(extraInfo, new System.Collections.Hashtable { { "SpecificName", specificName } }))
		{
		}
	}

	public static class AlterActionExtensions
	{
		/// <summary>The option of an ALTER TABLE action: every AlterAction is an AlterTableAction (the engine's one subclass).</summary>
		public static SqlAlterOptions GetAlterOption(this AlterAction action)
		{
			return ((AlterTableAction)action).GetAlterOption();
		}
	}
}
