using System;
using System.Text;

namespace EvdeFen.Sql
{
	// For 087's callers named on each member.
	public partial class SqlBuilder
	{
		/// <summary>A CROSS APPLY chain as SQL, each apply with its own leading space: " CROSS APPLY f(args) WITH (col TYPE, ...) AS
		/// alias", as QueryPlanner.AppendTableName appends it right after the table and CrossApplyFunction.BeginOpen after
		/// "FROM #DUMMY" to parse it again; null without a function (CrossApplyRewriter throws its error then).</summary>
		public string BuildCrossApply(SqlCrossApply apply)
		{
			if (apply == null || apply.GetTableValuedFunction() == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			for (SqlCrossApply a = apply; a != null && a.GetTableValuedFunction() != null; a = a.GetCrossApply())
			{
				sb.Append(" CROSS APPLY ").Append(Build(a.GetTableValuedFunction()));
				SqlCollection<SqlColumnDefinition> definitions = a.GetColumnDefinitions();
				if (definitions != null && definitions.Count > 0)
				{
					sb.Append(" WITH (");
					for (int i = 0; i < definitions.Count; i++)
					{
						// The column as CREATE TABLE writes it (Build(SqlStatement)), its leading space included.
						sb.Append(i > 0 ? "," : "").Append(dialect == null ? SqlFunctions.DialectUtilities.BuildColumnDefinition(definitions[i], options) : " " + dialect.BuildColumnDefinition(definitions[i]));
					}
					sb.Append(" )");
				}
				string alias = a.GetAlias();
				if (!string.IsNullOrEmpty(alias))
				{
					sb.Append(" AS ").Append(options.QuoteIdentifier(alias));
				}
			}
			return sb.ToString();
		}

		/// <summary>The FROM item of a table-valued function table (QueryPlanner.BuildParsers, as BuildTable writes the others):
		/// the VALUES derived table (VALUES_DERIVED_TABLE, its rows and column names, as ValuesResultSet reads them) as
		/// "(VALUES (..), (..)) AS alias (cols)", any other as "name(args) AS alias".</summary>
		public string BuildTableValueFunction(SqlTableValues function)
		{
			if (function == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			SqlCollection<SqlExpression> values = function.GetValues() ?? new SqlCollection<SqlExpression>();
			bool valuesTable = string.Equals(function.GetName(), "VALUES_DERIVED_TABLE", StringComparison.OrdinalIgnoreCase);
			if (valuesTable)
			{
				sb.Append("(VALUES ");
				for (int i = 0; i < values.Count; i++)
				{
					SqlExpression row = values[i];
					sb.Append(i > 0 ? ", " : "").Append('(').Append(row is SqlExpressionList list ? BuildList(new SqlCollection<SqlExpression>(list.GetExprList())) : BuildExpr(row)).Append(')');
				}
				sb.Append(')');
			}
			else
			{
				sb.Append(function.GetName()).Append('(').Append(BuildList(values)).Append(')');
			}
			if (!string.IsNullOrEmpty(function.GetAlias()))
			{
				sb.Append(" AS ").Append(options.QuoteIdentifier(function.GetAlias()));
			}
			SqlCollection<SqlExpression> columns = function.GetColumns();
			if (valuesTable && columns != null && columns.Count > 0)
			{
				sb.Append(" (");
				for (int i = 0; i < columns.Count; i++)
				{
					sb.Append(i > 0 ? ", " : "").Append(columns[i] is SqlColumn c ? options.QuoteIdentifier(c.GetColumnName()) : BuildExpr(columns[i]));
				}
				sb.Append(')');
			}
			return sb.ToString();
		}
	}

	public static partial class SqlUtilities
	{
		/// <summary>The semantic check of a SELECT before it is normalised and sent on (087's zJD.ApplyRewrites, 088's
		/// QueryExecutor3.ModifyQuery): an aggregate may not stand in a WHERE clause, of the query or of a query in its
		/// FROM (the planner checks GROUP BY and nested aggregates; the executor refuses one in WHERE only when it runs
		/// the query itself: "The aggregate ... is not allowed here").</summary>
		public static void CheckQuerySemantic(SqlQueryStatement query)
		{
			if (!(query is SqlSelectStatement select))
			{
				return;
			}
			if (select.GetCriteria() != null && SqlExecutor.HasAggregate(select.GetCriteria()))
			{
				throw new SqlParseException("An aggregate may not appear in the WHERE clause.");
			}
			for (SqlTable table = select.GetTable(); table != null; table = table.GetJoin() == null ? null : table.GetJoin().GetTable())
			{
				if (table.GetQuery() != null)
				{
					CheckQuerySemantic(table.GetQuery());
				}
			}
		}
	}
}
