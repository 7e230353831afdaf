// What SqlBatchManager (the manager of a batch that stages its rows in the memory tables of the
// connection's bulk store) calls and no part holds, as in its readable twin
// 087's MemoryBatchManager: the batch checks of BatchParameterHelper (087's BatchValidator: N, the
// filter of a batched UPDATE/DELETE compares only key columns with "="; H, a value's null/empty
// handling by the statement's flags), UpdateStatementRewriter (087's BatchSqlModifier: the filter
// keeps only key columns), IdentifierEscaper.wu (a name between square brackets), SelectQueryExecutor
// (a statement of a parsed query, bound by its caller) and the connection's members in one line each.
using System;
using System.Globalization;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal static class BatchParameterHelper
	{
		private const string FilterMessage = "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.";

		/// <summary>
		/// An UPDATE or DELETE of a batch must filter on key columns (or columns valid in WHERE) compared with "="
		/// joined by AND, unless AllowNonKeyColumnInWhereClause (else AllowUpdatesWithoutKey) allows other filters.
		/// </summary>
		public static void N(SqlParser parser, IConnection connection)
		{
			bool allowed = connection.bm("AllowNonKeyColumnInWhereClause", connection.bJ(DbOptions.AllowUpdatesWithoutKey, false));
			if (allowed || parser == null || parser.GetStatement() == null || (StatementType.UPDATE != parser.GetStatementType() && StatementType.DELETE != parser.GetStatementType()))
			{
				return;
			}
			SqlStatement statement = parser.GetStatement();
			SqlTable table = statement.GetTable();
			CheckCriteria(statement.GetCriteria(), connection.t(table.GetCatalog(), table.GetSchema(), table.GetName()));
		}

		/// <summary>
		/// A value after the flags (SqlBatchManager's offsets): null is left out (4), else the explicit null
		/// marker or "" (1); an empty string is left out (8) or made null (2). Null means "leave the value out".
		/// </summary>
		public static object H(object value, int flags)
		{
			if (value == null)
			{
				if ((flags & 4) > 0)
				{
					return null;
				}
				value = BusContextBase.syncRoot;
				if ((flags & 1) > 0)
				{
					value = "";
				}
			}
			else if ("".Equals(value))
			{
				if ((flags & 8) > 0)
				{
					return null;
				}
				if ((flags & 2) > 0)
				{
					value = null;
				}
			}
			return value;
		}

		private static void CheckCriteria(SqlConditionNode node, ColumnInfoCollection columns)
		{
			if (node is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)node;
				string name = "";
				bool isValue = false;
				if (criteria.GetLeft() is SqlGeneralColumn)
				{
					name = ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
					isValue = criteria.GetRight() is SqlValueExpression;
				}
				else if (criteria.GetRight() is SqlGeneralColumn)
				{
					name = ((SqlGeneralColumn)criteria.GetRight()).GetColumnName();
					isValue = criteria.GetLeft() is SqlValueExpression;
				}
				ColumnInfo column = columns == null ? null : columns.GetColumnByName(name);
				bool isKey = column != null && (column.GetIsKey() || StringUtil2.kd(column.GetExtraInfo("IsValidInWhere"), false));
				if (!(isKey && criteria.GetOperator() == ComparisonType.EQUAL && isValue))
				{
					throw new MIRORELException("", ErrorFactory.c(FilterMessage, name));
				}
			}
			else if (node is SqlCondition && ((SqlCondition)node).GetLogicOp() == SqlLogicalOperator.And)
			{
				SqlCondition condition = (SqlCondition)node;
				if (condition.GetLeft() is SqlConditionNode)
				{
					CheckCriteria((SqlConditionNode)condition.GetLeft(), columns);
				}
				if (condition.GetRight() is SqlConditionNode)
				{
					CheckCriteria((SqlConditionNode)condition.GetRight(), columns);
				}
			}
			else
			{
				throw new MIRORELException("", ErrorFactory.c(FilterMessage, ""));
			}
		}
	}

	/// <summary>Takes the comparisons on columns that are not keys out of the filter; of two tests on one column, the "=" stays.</summary>
	internal sealed class UpdateStatementRewriter : SqlModifier
	{
		private readonly VariableDictionary<string, ColumnInfoCollection> tableColumns;
		private readonly SqlTable table;

		public UpdateStatementRewriter(VariableDictionary<string, ColumnInfoCollection> tableColumns, SqlTable table)
		{
			this.tableColumns = tableColumns;
			this.table = table;
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)node;
				SqlExpression left = this.Visit(condition.GetLeft());
				SqlExpression right = this.Visit(condition.GetRight());
				if (left != condition.GetLeft() || right != condition.GetRight())
				{
					if (left != null && right != null)
					{
						return new SqlCondition(left, condition.GetLogicOp(), right);
					}
					return (SqlConditionNode)(object)(left ?? right);
				}
				if (left is SqlCriteria && right is SqlCriteria)
				{
					SqlCriteria first = (SqlCriteria)left;
					SqlCriteria second = (SqlCriteria)right;
					if (first.GetLeft() is SqlGeneralColumn && second.GetLeft() is SqlGeneralColumn && string.Equals(((SqlGeneralColumn)first.GetLeft()).GetColumnName(), ((SqlGeneralColumn)second.GetLeft()).GetColumnName(), StringComparison.OrdinalIgnoreCase))
					{
						if (first.GetOperator() == ComparisonType.EQUAL)
						{
							return first;
						}
						if (second.GetOperator() == ComparisonType.EQUAL)
						{
							return second;
						}
					}
				}
				return condition;
			}
			if (!(node is SqlCriteria))
			{
				return base.Visit(node);
			}
			SqlCriteria criteria = (SqlCriteria)node;
			SqlExpression a = this.Visit(criteria.GetLeft());
			SqlExpression b = this.Visit(criteria.GetRight());
			if (a == criteria.GetLeft() && b == criteria.GetRight())
			{
				return criteria;
			}
			return a == null || b == null ? null : new SqlCriteria(a, criteria.GetOperator(), b);
		}

		protected override SqlColumn Visit(SqlColumn node)
		{
			if (CLAUSE_TYPE.CRITERIA == this._clause && node is SqlGeneralColumn)
			{
				string key = StringUtil2.nY(this.table.GetName());
				if (this.tableColumns.ContainsKey(key))
				{
					ColumnInfo column = this.tableColumns.N(key).GetColumnByName(node.GetColumnName());
					if (column == null || !column.GetIsKey())
					{
						return null;
					}
				}
			}
			return base.Visit(node);
		}
	}

	internal static class IdentifierEscaper
	{
		/// <summary>The name as it stands between square brackets (a "]" in it doubled).</summary>
		public static string wu(string name) { return SqlFunctions.QuoteHelper.uV(name); }
	}

	/// <summary>A statement of a parsed query; its caller gives the connection (F), the parser (nnU) and binds it (nQA).</summary>
	internal class SelectQueryExecutor : AdoStatement
	{
	}

	/// <summary>The statements of each kind that BatchOperationManager (src/BatchOperationManager.cs) runs: bound by their caller like SelectQueryExecutor.</summary>
	internal class InsertExecutor : AdoStatement
	{
	}

	internal class UpdateExecutor : AdoStatement
	{
	}

	internal class DeleteExecutor : AdoStatement
	{
	}

	internal class UpsertExecutor : AdoStatement
	{
	}

	/// <summary>The first form of IBatchOperationMgr and BatchPreparable's ResetLoadState (its ResetState) for the general manager.</summary>
	internal partial class BatchOperationManager
	{
		public void AddBatch(SqlParser parser) { this.AddBatch(null, parser); }

		public void AddBatch(SqlParser parser, QueryParameterCollection parameters) { this.AddBatch(null, parser, parameters); }

		public void ResetLoadState() { this.ResetState(); }
	}

	internal partial class QueryResultState
	{
		/// <summary>The rows the last statement gave back (LoadLastResults).</summary>
		public ItemList<MIRORELItem> B() { return this.LoadLastResults(); }
	}

	internal static class StatementColumns
	{
		/// <summary>
		/// Sets the columns of a statement: an INSERT's or UPDATE's list is filled again in place (EvdeFen.Sql gives
		/// them no setter), a query's goes to EvdeFen.Sql's SetColumns.
		/// </summary>
		public static void SetColumns(this SqlStatement statement, SqlCollection<SqlColumn> columns)
		{
			if (statement is SqlInsertStatement || statement is SqlUpdateStatement)
			{
				SqlCollection<SqlColumn> own = statement.GetColumns();
				own.Clear();
				for (int i = 0; i < columns.Size(); i++)
				{
					own.Add(columns.Get(i));
				}
				return;
			}
			SqlQueryStatementExtensions.SetColumns(statement, columns);
		}
	}

	internal abstract partial class AdoStatement
	{
		// The batch id (V), the two flags S and W and the rows flag Y that SqlBatchManager sets on the
		// statement of a batch: the data access chain that the statement runs on takes none of them, so
		// they are not kept.
		public void V(string batchId) { }

		public void S(bool value) { }

		public void W(bool value) { }

		public void Y(bool allowRows) { }
	}

	internal abstract partial class IConnection
	{
		private SessionSettings sessionSettings;

		/// <summary>The value formats of the connection (the culture in which values are written).</summary>
		public SessionSettings Tw() { return this.sessionSettings ?? (this.sessionSettings = new SessionSettings()); }

		internal SessionSettings d { get { return this.Tw(); } }

		public bool bm(string name, bool fallback) { return this.GetBoolProperty(name, fallback); }

		public int gi() { return this.GetVerbosity(); }

		/// <summary>Commits the access the connection runs on.</summary>
		public void P() { this.Uf().CommitTransaction(); }

		/// <summary>Rolls back the access the connection runs on.</summary>
		public void Z() { this.Uf().RollbackTransaction(); }

		/// <summary>The state of the last results.</summary>
		public QueryResultState Up() { return this.GetEvaluationContext(); }

		public void O(int level, LogCategory category, string format, params object[] args) { this.Log(level, category, format, args); }

		/// <summary>The columns of a table, from the access the connection runs on.</summary>
		public ColumnInfoCollection t(string catalog, string schema, string table) { return new ColumnInfoCollection(this.GetColumns(catalog, schema, table)); }

		/// <summary>The columns of the statement's table under its name (StringUtil2.nY), as UpdateStatementRewriter looks them up.</summary>
		public VariableDictionary<string, ColumnInfoCollection> Lw(SqlStatement statement)
		{
			VariableDictionary<string, ColumnInfoCollection> columns = new VariableDictionary<string, ColumnInfoCollection>();
			SqlTable table = statement == null ? null : statement.GetTable();
			if (table != null)
			{
				columns.Add(StringUtil2.nY(table.GetName()), this.t(table.GetCatalog(), table.GetSchema(), table.GetName()));
			}
			return columns;
		}
	}

	internal partial class SessionSettings
	{
		/// <summary>The culture in which the values are written.</summary>
		public CultureInfo a() { return this.culture; }
	}

	internal sealed partial class BulkRowsStore
	{
		/// <summary>
		/// Adds a row to a memory table: the columns it lacks come first (in the order the row's values follow them),
		/// then the key columns; one row, so 1.
		/// </summary>
		public int a(ColumnSet table, SqlCollection<SqlColumn> columns, ItemList<string> keyColumns, ItemList2 values, int rowIndex)
		{
			for (int i = 0; i < columns.Size(); i++)
			{
				table.AddSqlColumn(columns.Get(i));
			}
			if (keyColumns != null)
			{
				for (int i = 0; i < keyColumns.yC(); i++)
				{
					table.AddName(keyColumns.bf(i));
				}
			}
			table.AddDefaultItem(values);
			return 1;
		}
	}
}
