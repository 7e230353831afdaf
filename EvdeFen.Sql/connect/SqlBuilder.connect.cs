using System;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Writes whole statements, tables, column lists and conditions back as SQL text (087 sends the
	/// rewritten statement on with it), with the builder's rebuild options for names and parameters.
	/// </summary>
	public partial class SqlBuilder
	{
		private SqlStatement statement;

		/// <summary>A builder for a dialect named by text ("Sqlite", "mysql", "oracle"; case ignored): its quotes and
		/// parameters; any other name writes the default SQL form.</summary>
		public static SqlBuilder CreateBuilder(string dialectName)
		{
			SqlBuilder b = new SqlBuilder(null);
			if (string.Equals(dialectName, "Sqlite", StringComparison.OrdinalIgnoreCase))
			{
				b.options = RebuildOptions.SQLite;
			}
			else if (string.Equals(dialectName, MYSQL_DIALECT, StringComparison.OrdinalIgnoreCase))
			{
				b.options = RebuildOptions.MySQL;
			}
			else if (string.Equals(dialectName, ORACLE_DIALECT, StringComparison.OrdinalIgnoreCase))
			{
				b.options = RebuildOptions.Oracle;
			}
			return b;
		}

		public void SetStatement(SqlStatement s)
		{
			statement = s;
		}

		/// <summary>The statement, with the parts given to the builder (SetTable, SetColumns, SetValues, SetCriteria,
		/// SetUpdateColumns, SetCreateColumns, SetLimitOrTop) in place of its own; the statement itself stays as it is.</summary>
		public string Build()
		{
			SqlStatement s = statement;
			if (s == null || !(partTable != null || columns != null || values != null || updateColumns != null || createColumns != null || criteriaSet || limitSet))
			{
				return Build(s);
			}
			s = (SqlStatement)s.Clone();
			if (partTable != null)
			{
				s.SetTable(partTable);
			}
			if (criteriaSet)
			{
				s.SetCriteria(criteria);
			}
			if (columns != null && s is SqlSelectStatement select)
			{
				select.SetColumns(columns);
			}
			if (s is SqlInsertStatement insert)
			{
				if (columns != null)
				{
					insert.GetColumns().Clear();
					insert.GetColumns().AddRange(columns);
				}
				if (values != null)
				{
					insert.GetValues().Clear();
					insert.GetValues().Add(values.ConvertAll(c => c.GetValueExpr() ?? c).ToArray());
				}
			}
			if (updateColumns != null && s is SqlUpdateStatement update)
			{
				update.SetColumns(updateColumns);
			}
			if (createColumns != null && s is SqlCreateTableStatement create)
			{
				create.SetColumnDefinition(createColumns);
			}
			if (limitSet && s is SqlSelectStatement limited)
			{
				limited.SetLimitExpr(limit);
				limited.SetOffsetExpr(offset);
			}
			return Build(s);
		}

		private SqlTable partTable;
		private SqlCollection<SqlColumn> columns;
		private SqlCollection<SqlColumn> values;
		private SqlCollection<SqlColumn> updateColumns;
		private SqlCollection<SqlColumnDefinition> createColumns;
		private SqlConditionNode criteria;
		private bool criteriaSet;
		private SqlExpression limit;
		private SqlExpression offset;
		private bool limitSet;

		/// <summary>The select list (or the columns of an INSERT) that Build() writes in place of the statement's own.</summary>
		public void SetColumns(SqlCollection<SqlColumn> c)
		{
			columns = c;
		}

		public void SetTable(SqlTable t)
		{
			partTable = t;
		}

		/// <summary>The values of an INSERT: each column's value expression.</summary>
		public void SetValues(SqlCollection<SqlColumn> v)
		{
			values = v;
		}

		/// <summary>The WHERE written in place of the statement's (null writes none).</summary>
		public void SetCriteria(SqlConditionNode c)
		{
			criteria = c;
			criteriaSet = true;
		}

		public void SetCreateStatement(SqlCreateTableStatement s)
		{
			statement = s;
		}

		public void SetCreateColumns(SqlCollection<SqlColumnDefinition> definitions)
		{
			createColumns = definitions;
		}

		public void SetUpdateStatement(SqlUpdateStatement s)
		{
			statement = s;
		}

		/// <summary>The SET list of an UPDATE: each column set to its value expression (a parameter marker when it has none).</summary>
		public void SetUpdateColumns(SqlCollection<SqlColumn> c)
		{
			updateColumns = c;
		}

		/// <summary>The row limit (TOP or LIMIT, as the dialect writes it) and offset of a SELECT.</summary>
		public void SetLimitOrTop(SqlExpression limitExpr, SqlExpression offsetExpr)
		{
			limit = limitExpr;
			offset = offsetExpr;
			limitSet = true;
		}

		public Dialect GetDialectProcessor()
		{
			return dialect;
		}

		public RebuildOptions GetBuildOptions()
		{
			return options;
		}

		public string Build(SqlStatement s)
		{
			if (s == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			if (s is SqlSelectStatement sel)
			{
				string top = dialect == null ? null : dialect.BuildLimitOffset(sel.GetLimitExpr(), sel.GetOffsetExpr());
				sb.Append("SELECT ").Append(sel.IsDistinct() ? "DISTINCT " : "").Append(top == null ? "" : top + " ").Append(BuildColumns(sel.GetColumns()));
				if (sel.GetTable() != null)
				{
					sb.Append(" FROM ").Append(BuildTable(sel.GetTable()));
				}
				AppendWhere(sb, sel.GetCriteria());
				if (sel.GetGroupBy() != null && sel.GetGroupBy().Count > 0)
				{
					sb.Append(" GROUP BY ").Append(BuildList(sel.GetGroupBy()));
				}
				if (sel.GetHavingClause() != null)
				{
					sb.Append(" HAVING ").Append(BuildCriteria(sel.GetHavingClause()));
				}
				if (sel.GetOrderBy() != null && sel.GetOrderBy().Count > 0)
				{
					sb.Append(" ORDER BY ").Append(BuildOrderBy(sel.GetOrderBy()));
				}
				if (top == null && sel.GetLimitExpr() != null && options.GetUseLimit())
				{
					sb.Append(" LIMIT ").Append(BuildExpr(sel.GetLimitExpr()));
				}
				if (top == null && sel.GetOffsetExpr() != null && options.GetUseOffset())
				{
					sb.Append(" OFFSET ").Append(BuildExpr(sel.GetOffsetExpr()));
				}
			}
			else if (s is SqlCreateTableStatement create)
			{
				sb.Append("CREATE ");
				if (!string.IsNullOrEmpty(create.GetTableType()))
				{
					sb.Append(create.GetTableType()).Append(' ');
				}
				sb.Append("TABLE ").Append(create.GetCreateIfNotExists() ? "IF NOT EXISTS " : "").Append(BuildTable(create.GetTable())).Append(" (");
				SqlCollection<SqlColumnDefinition> definitions = create.GetColumnDefinitions();
				for (int i = 0; i < definitions.Count; i++)
				{
					sb.Append(i > 0 ? "," : "").Append(dialect == null ? SqlFunctions.DialectUtilities.BuildColumnDefinition(definitions[i], options) : " " + dialect.BuildColumnDefinition(definitions[i]));
				}
				string constraint = dialect == null ? null : dialect.BuildTableConstraint(definitions);
				if (!string.IsNullOrEmpty(constraint))
				{
					sb.Append(", ").Append(constraint);
				}
				sb.Append(" )");
				if (!string.IsNullOrEmpty(create.GetCommitType()))
				{
					sb.Append(" ON COMMIT ").Append(create.GetCommitType());
				}
			}
			else if (s is SqlDropStatement drop)
			{
				sb.Append("DROP ").Append(drop.DropTargetType()).Append(drop.GetDropIfExist() ? " IF EXISTS " : " ").Append(BuildTable(drop.GetTable()));
			}
			else if (s is SqlInsertStatement ins)
			{
				sb.Append("INSERT INTO ").Append(BuildTable(ins.GetTable())).Append(" (");
				for (int i = 0; i < ins.GetColumns().Count; i++)
				{
					sb.Append(i > 0 ? ", " : "").Append(options.QuoteIdentifier(ins.GetColumns()[i].GetColumnName()));
				}
				sb.Append(") VALUES ").Append(string.Join(", ", ins.GetValues().ConvertAll(row => "(" + BuildList(new SqlCollection<SqlExpression>(row)) + ")")));
			}
			else if (s is SqlUpsertStatement ups)
			{
				sb.Append("UPSERT INTO ").Append(BuildTable(ups.GetTable())).Append(" (");
				for (int i = 0; i < ups.GetColumns().Count; i++)
				{
					sb.Append(i > 0 ? ", " : "").Append(options.QuoteIdentifier(ups.GetColumns()[i].GetColumnName()));
				}
				sb.Append(')').Append(ups.GetSelect() != null ? " " + Build(ups.GetSelect()) : " VALUES (" + BuildList(ups.GetValues()) + ")");
			}
			else if (s is SqlUpdateStatement upd)
			{
				sb.Append("UPDATE ").Append(BuildTable(upd.GetTable())).Append(" SET ");
				for (int i = 0; i < upd.GetColumns().Count; i++)
				{
					sb.Append(i > 0 ? ", " : "").Append(options.QuoteIdentifier(upd.GetColumns()[i].GetColumnName())).Append(" = ").Append(BuildExpr(upd.GetValues()[i]));
				}
				AppendWhere(sb, upd.GetCriteria());
			}
			else if (s is SqlDeleteStatement del)
			{
				sb.Append("DELETE FROM ").Append(BuildTable(del.GetTable()));
				AppendWhere(sb, del.GetCriteria());
			}
			else
			{
				return s is SqlSelectUnionStatement u ? u.Build(this) : s.ToString();
			}
			return sb.ToString();
		}

		private void AppendWhere(StringBuilder sb, SqlConditionNode criteria)
		{
			if (criteria != null)
			{
				sb.Append(" WHERE ").Append(BuildCriteria(criteria));
			}
		}

		private string BuildList(SqlCollection<SqlExpression> list)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < list.Count; i++)
			{
				sb.Append(i > 0 ? ", " : "").Append(BuildExpr(list[i]));
			}
			return sb.ToString();
		}

		/// <summary>A FROM item: the quoted name (or the nested query) with its alias, then its joins.</summary>
		public string BuildTable(SqlTable t)
		{
			if (t == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			if (t.IsNestedQueryTable())
			{
				sb.Append('(').Append(Build(t.GetQuery())).Append(')');
			}
			else if (t.IsNestedJoinTable())
			{
				sb.Append('(').Append(BuildTable(t.GetNestedJoin())).Append(')');
			}
			else
			{
				if (t.GetCatalog() != null)
				{
					sb.Append(options.QuoteIdentifier(t.GetCatalog())).Append('.');
				}
				if (t.GetSchema() != null)
				{
					sb.Append(options.QuoteIdentifier(t.GetSchema())).Append('.');
				}
				sb.Append(options.QuoteIdentifier(t.GetName()));
			}
			if (dialect != null)
			{
				sb.Append(dialect.BuildTableAlias(t));
			}
			else if (t.HasAlias())
			{
				sb.Append(" AS ").Append(options.QuoteIdentifier(t.GetAlias()));
			}
			SqlJoin j = t.GetJoin();
			if (j != null)
			{
				sb.Append(' ').Append(JoinKeyword(j.GetJoinType())).Append(' ').Append(BuildTable(j.GetTable()));
				if (j.GetCondition() != null)
				{
					sb.Append(" ON ").Append(BuildCriteria(j.GetCondition()));
				}
			}
			return sb.ToString();
		}

		private static string JoinKeyword(JoinType type)
		{
			switch (type)
			{
				case JoinType.LEFT: return "LEFT OUTER JOIN";
				case JoinType.RIGHT: return "RIGHT OUTER JOIN";
				case JoinType.FULL: return "FULL OUTER JOIN";
				case JoinType.CROSS: return "CROSS JOIN";
				case JoinType.NATURAL: return "NATURAL JOIN";
				default: return "INNER JOIN";
			}
		}

		/// <summary>A select list: each column with its alias.</summary>
		public string BuildColumns(SqlCollection<SqlColumn> columns)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; columns != null && i < columns.Count; i++)
			{
				SqlColumn c = columns[i];
				sb.Append(i > 0 ? ", " : "").Append(Build(c));
				// A plain column's alias equal to its name (as the rewriters passing on GetAlias give it) is not written.
				if (c.WrittenAlias() != null && !(c is SqlWildcardColumn) && !(c is SqlGeneralColumn && string.Equals(c.WrittenAlias(), c.GetName(), StringComparison.Ordinal)))
				{
					// A generated alias may hold the close quote (a table's "t" in a sub-query): doubled, as SQL escapes it.
					sb.Append(" AS ").Append(options.QuoteIdentifier(SqlFunctions.QuoteHelper.j(c.WrittenAlias(), options)));
				}
			}
			return sb.ToString();
		}

		public string BuildExpr(SqlExpression e)
		{
			if (e is SqlConditionNode n)
			{
				return BuildCriteria(n);
			}
			if (e is SqlSubQueryExpression q)
			{
				return "(" + Build(q.GetQuery()) + ")";
			}
			if (e is SqlValueExpression v && !v.IsParameter())
			{
				return Literal(v.GetValue());
			}
			return Build(e);
		}

		private static string Literal(SqlValue v)
		{
			if (v == null || v.IsNull())
			{
				return "NULL";
			}
			switch (v.GetValueType())
			{
				case SqlValueType.NUMBER:
				case SqlValueType.DOUBLE:
					return v.GetValueAsString("NULL");
				case SqlValueType.BOOLEAN:
					return v.GetValueAsBool(false) ? "TRUE" : "FALSE";
				default:
					return "'" + v.GetValueAsString("").Replace("'", "''") + "'";
			}
		}

		/// <summary>A condition tree as SQL (AND/OR in parentheses, NOT, comparisons, IN lists, EXISTS and sub-queries).</summary>
		public string BuildCriteria(SqlConditionNode node)
		{
			if (node is SqlCondition c)
			{
				return "(" + BuildCriteria(c.GetLeft()) + (c.GetLogicOp() == SqlLogicalOperator.Or ? " OR " : " AND ") + BuildCriteria(c.GetRight()) + ")";
			}
			if (node is SqlConditionNot not)
			{
				return "NOT (" + BuildCriteria(not.GetCondition()) + ")";
			}
			if (node is SqlConditionExists ex)
			{
				return "EXISTS (" + Build(ex.GetSubQuery()) + ")";
			}
			if (node is SqlConditionInSelect ins)
			{
				string op = ins.GetOperator() == ComparisonType.IN || ins.GetOperator() == ComparisonType.NOT_IN ? SqlCriteria.OperatorText(ins.GetOperator()) : SqlCriteria.OperatorText(ins.GetOperator()) + (ins.IsAll() ? " ALL" : " ANY");
				return BuildExpr(ins.GetLeft()) + " " + op + " (" + Build(ins.GetRightQuery()) + ")";
			}
			if (node is SqlCriteria cr)
			{
				string left = BuildExpr(cr.GetLeft());
				if (cr.GetValues() != null)
				{
					return left + " " + cr.GetOperatorAsString() + " (" + BuildList(cr.GetValues()) + ")";
				}
				if (cr.GetRight() == null)
				{
					return left;
				}
				return left + " " + cr.GetOperatorAsString() + " " + BuildExpr(cr.GetRight());
			}
			return node == null ? "" : node.ToString();
		}
	}

	public partial class SqlCriteria
	{
		private SqlExpression escape;

		/// <summary>The ESCAPE expression of a LIKE, null when there is none (the parser reads none; the drivers'
		/// rewriters carry it over from the comparison they rewrite).</summary>
		public SqlExpression GetEscape()
		{
			return escape;
		}

		/// <summary>left op right with the operator word of a CUSTOM comparison and a LIKE's ESCAPE expression, as the
		/// drivers' rewriters rebuild a comparison.</summary>
		public SqlCriteria(SqlExpression left, ComparisonType op, string customOp, SqlExpression right, SqlExpression escape) : this(left, op, right)
		{
			this.customOp = customOp;
			this.escape = escape;
		}

		public SqlCriteria(SqlExpression left, ComparisonType op, string customOp, SqlExpression right) : this(left, op, customOp, right, null)
		{
		}

		private string customOp;

		/// <summary>left customOp right: a comparison by an operator word that the dialect knows (CUSTOM).</summary>
		public SqlCriteria(SqlExpression left, string customOp, SqlExpression right) : this(left, ComparisonType.CUSTOM, right)
		{
			this.customOp = customOp;
		}

		/// <summary>The operator word of a CUSTOM comparison, null for the standard ones.</summary>
		public string GetCustomOp()
		{
			return customOp;
		}

		public string GetOperatorAsString()
		{
			return op == ComparisonType.CUSTOM && customOp != null ? customOp : OperatorText(op);
		}

		internal static string OperatorText(ComparisonType type)
		{
			switch (type)
			{
				case ComparisonType.EQUAL: return "=";
				case ComparisonType.NOT_EQUAL: return "<>";
				case ComparisonType.BIGGER: return ">";
				case ComparisonType.BIGGER_EQUAL: return ">=";
				case ComparisonType.SMALLER: return "<";
				case ComparisonType.SMALLER_EQUAL: return "<=";
				case ComparisonType.LIKE: return "LIKE";
				case ComparisonType.NOT_LIKE: return "NOT LIKE";
				case ComparisonType.IN: return "IN";
				case ComparisonType.NOT_IN: return "NOT IN";
				case ComparisonType.IS: return "IS";
				case ComparisonType.IS_NOT: return "IS NOT";
				case ComparisonType.CONTAINS: return "CONTAINS";
				default: return type.ToString();
			}
		}
	}

	public partial class SqlConditionNot
	{
		public SqlConditionNot(SqlExpression condition) : this((SqlConditionNode)condition)
		{
		}
	}

	public partial class RebuildOptions
	{
		/// <summary>DB2: double-quoted identifiers, positional parameters, schema names, upper-case identifiers stored.</summary>
		public static readonly RebuildOptions DB2 = new RebuildOptions("\"{0}\"", "?", false, true, true, false, false) { storesUpperCaseIdentifiers = true };

		/// <summary>The options of a source's data provider (087's DataProvider passes an eighth flag, always false,
		/// that no option reads).</summary>
		public RebuildOptions(string identifierFormat, string parameterFormat, bool useDbPropertyComponents, bool separateAtAndColon, bool useSchemaName, bool concatAsFunction, bool trailingShiftPositions, bool unused) : this(identifierFormat, parameterFormat, useDbPropertyComponents, separateAtAndColon, useSchemaName, concatAsFunction, trailingShiftPositions)
		{
		}

		private bool storesUpperCaseIdentifiers;
		private bool storesLowercaseIdentifiers;
		private bool useLimit = true;
		private bool useOffset = true;

		public bool GetStoresUpperCaseIdentifiers() { return storesUpperCaseIdentifiers; }
		public void SetStoresUpperCaseIdentifiers(bool b) { storesUpperCaseIdentifiers = b; }
		public bool GetStoresLowercaseIdentifiers() { return storesLowercaseIdentifiers; }
		public void SetStoresLowercaseIdentifiers(bool b) { storesLowercaseIdentifiers = b; }
		public bool GetUseLimit() { return useLimit; }
		public void SetUseLimit(bool b) { useLimit = b; }
		public bool GetUseOffset() { return useOffset; }
		public void SetUseOffset(bool b) { useOffset = b; }

		/// <summary>The opening and closing quote of identifiers, read from the identifier format ("[{0}]" gives [ and ]).</summary>
		public string[] GetOpenCloseQuote()
		{
			int i = identifierFormat.IndexOf("{0}", StringComparison.Ordinal);
			return new string[] { identifierFormat.Substring(0, i), identifierFormat.Substring(i + 3) };
		}
	}

	public partial class SqlJoin
	{
		/// <summary>A join over each row of the left side (the parser reads no such join).</summary>
		public bool IsEach()
		{
			return false;
		}

		/// <summary>Whether the join is an outer one (LEFT, RIGHT or FULL).</summary>
		public bool HasOuter()
		{
			return type == JoinType.LEFT || type == JoinType.RIGHT || type == JoinType.FULL;
		}
	}

	public partial class SqlValue
	{
		public bool GetValueAsBool(bool defaultValue)
		{
			if (IsNull())
			{
				return defaultValue;
			}
			if (value is bool b)
			{
				return b;
			}
			double d;
			if (TryGetNumber(out d))
			{
				return d != 0;
			}
			bool r;
			return bool.TryParse(GetValueAsString(""), out r) ? r : defaultValue;
		}

		public int GetValueAsInt(int defaultValue)
		{
			double d;
			return !IsNull() && TryGetNumber(out d) ? (int)d : defaultValue;
		}
	}

	public partial class SqlTable
	{
		/// <summary>The name a column refers to the table by: its alias, else its name.</summary>
		public string GetValidName()
		{
			return GetValueName();
		}

		/// <summary>A table of the data source (not a nested query, nested join or table-valued function).</summary>
		public bool IsSourceTable()
		{
			return query == null && nestedJoin == null && !functionValue;
		}

		public bool HasCrossApply()
		{
			return crossApply != null;
		}
	}

	public partial class SqlSelectStatement
	{
		private bool eachGroupBy;

		/// <summary>The tables of the FROM clause (the main table; those joined to it follow its join chain).</summary>
		public SqlCollection<SqlTable> GetTables()
		{
			SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
			if (GetTable() != null)
			{
				tables.Add(GetTable());
			}
			return tables;
		}

		public void SetTables(SqlCollection<SqlTable> tables)
		{
			SetTable(tables == null || tables.Count == 0 ? null : tables[0]);
		}

		public void SetGroupByClause(SqlCollection<SqlExpression> groupBy, bool each)
		{
			SetGroupBy(groupBy);
			eachGroupBy = each;
		}

		public bool GetEachGroupBy()
		{
			return eachGroupBy;
		}

		/// <summary>SELECT * (one wildcard column and nothing else).</summary>
		public bool IsAsteriskQuery()
		{
			return GetColumns().Count == 1 && GetColumns()[0] is SqlWildcardColumn;
		}
	}
}
