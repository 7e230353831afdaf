using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Runs a parsed statement against a driver's tables held as DataTables: SELECT (columns,
	/// WHERE, joins, GROUP BY with aggregates, HAVING, ORDER BY, DISTINCT, LIMIT/OFFSET) returns
	/// a new table; INSERT, UPDATE and DELETE change the driver's table and return the number of
	/// rows they touched. The driver gives the tables and stores the changes.
	/// </summary>
	public partial class SqlExecutor
	{
		private readonly Func<SqlTable, DataTable> tables;
		private readonly QueryParameterCollection parameters;

		public SqlExecutor(Func<SqlTable, DataTable> tables, QueryParameterCollection parameters)
		{
			this.tables = tables;
			this.parameters = parameters ?? new QueryParameterCollection();
		}

		/// <summary>One row of the FROM clause: the row of each table, by the name that qualifies it.</summary>
		private sealed class Row
		{
			public readonly List<KeyValuePair<string, DataRow>> Parts = new List<KeyValuePair<string, DataRow>>();
			public List<Row> Group;
		}

		private sealed class Source
		{
			public string Name;
			public DataTable Table;
		}

		public DataTable ExecuteQuery(SqlParser parser)
		{
			SqlSelectStatement select = parser.GetSelect();
			if (parser.GetStatement() is SqlSelectUnionStatement u) return Union(u);
			if (select == null)
			{
				throw new SqlParseException("The statement is not a query: " + parser.GetOriginal());
			}
			return Select(select, null);
		}

		public int ExecuteUpdate(SqlParser parser)
		{
			SqlStatement s = parser.GetStatement();
			if (s is SqlInsertStatement ins)
			{
				return Insert(ins);
			}
			if (s is SqlUpdateStatement upd)
			{
				return Update(upd);
			}
			if (s is SqlDeleteStatement del)
			{
				return Delete(del);
			}
			throw new SqlParseException("The statement does not change rows: " + parser.GetOriginal());
		}

		private DataTable Table(SqlTable t)
		{
			DataTable table = tables(t);
			if (table == null)
			{
				throw new SqlParseException("Table not found: " + t.GetName() + ".");
			}
			return table;
		}

		private int Insert(SqlInsertStatement s)
		{
			DataTable table = Table(s.GetTable());
			foreach (SqlExpression[] values in s.GetValues())
			{
				DataRow row = table.NewRow();
				for (int i = 0; i < values.Length; i++)
				{
					DataColumn column = s.GetColumns().Count > 0 ? Column(table, s.GetColumns()[i].GetName()) : table.Columns[i];
					row[column] = ToColumnValue(Eval(values[i], null), column);
				}
				table.Rows.Add(row);
			}
			return s.GetValues().Count;
		}

		private int Update(SqlUpdateStatement s)
		{
			DataTable table = Table(s.GetTable());
			string name = s.GetTable().GetValueName();
			List<KeyValuePair<DataRow, SqlValue[]>> changes = new List<KeyValuePair<DataRow, SqlValue[]>>();
			foreach (DataRow dr in table.Select())
			{
				Row r = new Row();
				r.Parts.Add(new KeyValuePair<string, DataRow>(name, dr));
				if (s.GetCriteria() != null && !Test(s.GetCriteria(), r))
				{
					continue;
				}
				SqlValue[] values = new SqlValue[s.GetValues().Count];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = Eval(s.GetValues()[i], r);
				}
				changes.Add(new KeyValuePair<DataRow, SqlValue[]>(dr, values));
			}
			// The rows change once all are read, so that a sub-query sees the table as it was (as DELETE does).
			foreach (KeyValuePair<DataRow, SqlValue[]> change in changes)
			{
				for (int i = 0; i < change.Value.Length; i++)
				{
					DataColumn column = Column(table, s.GetColumns()[i].GetName());
					change.Key[column] = ToColumnValue(change.Value[i], column);
				}
			}
			return changes.Count;
		}

		private int Delete(SqlDeleteStatement s)
		{
			DataTable table = Table(s.GetTable());
			string name = s.GetTable().GetValueName();
			List<DataRow> gone = new List<DataRow>();
			foreach (DataRow dr in table.Rows)
			{
				Row r = new Row();
				r.Parts.Add(new KeyValuePair<string, DataRow>(name, dr));
				if (s.GetCriteria() == null || Test(s.GetCriteria(), r))
				{
					gone.Add(dr);
				}
			}
			foreach (DataRow dr in gone)
			{
				table.Rows.Remove(dr);
			}
			return gone.Count;
		}

		private static DataColumn Column(DataTable table, string name)
		{
			DataColumn c = table.Columns[name];
			if (c == null)
			{
				throw new SqlParseException("Column not found: " + name + ".");
			}
			return c;
		}

		private static object ToColumnValue(SqlValue v, DataColumn column)
		{
			if (v == null || v.IsNull())
			{
				return DBNull.Value;
			}
			object o = v.GetValue();
			if (column.DataType == typeof(object) || column.DataType.IsInstanceOfType(o))
			{
				return o;
			}
			return Convert.ChangeType(o, column.DataType, CultureInfo.InvariantCulture);
		}

		private DataTable Select(SqlSelectStatement s, Row outer)
		{
			List<Source> sources = new List<Source>();
			List<Row> rows = From(s.GetTable(), sources, outer);
			if (s.GetCriteria() != null)
			{
				rows = rows.FindAll(r => Test(s.GetCriteria(), r));
			}
			bool aggregate = s.GetGroupBy().Count > 0 || s.GetColumns().Exists(c => HasAggregate(c)) || s.GetHavingClause() != null;
			if (aggregate)
			{
				rows = Group(rows, s.GetGroupBy());
				if (s.GetHavingClause() != null)
				{
					rows = rows.FindAll(r => Test(s.GetHavingClause(), r));
				}
			}
			List<SqlColumn> columns = new List<SqlColumn>();
			foreach (SqlColumn c in s.GetColumns())
			{
				if (c is SqlWildcardColumn)
				{
					foreach (Source src in sources)
					{
						if (c.GetTable() != null && !string.Equals(c.GetTable().GetValueName(), src.Name, StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}
						foreach (DataColumn dc in src.Table.Columns)
						{
							columns.Add(new SqlGeneralColumn(new SqlTable(null, null, src.Name, src.Name), dc.ColumnName));
						}
					}
				}
				else
				{
					columns.Add(c);
				}
			}
			List<KeyValuePair<Row, SqlValue[]>> result = new List<KeyValuePair<Row, SqlValue[]>>();
			foreach (Row r in rows)
			{
				SqlValue[] values = new SqlValue[columns.Count];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = Eval(columns[i], r);
				}
				result.Add(new KeyValuePair<Row, SqlValue[]>(r, values));
			}
			if (s.IsDistinct())
			{
				HashSet<string> seen = new HashSet<string>();
				result = result.FindAll(p => seen.Add(Key(p.Value)));
			}
			if (s.GetOrderBy().Count > 0)
			{
				Dictionary<KeyValuePair<Row, SqlValue[]>, SqlValue[]> keys = new Dictionary<KeyValuePair<Row, SqlValue[]>, SqlValue[]>();
				foreach (KeyValuePair<Row, SqlValue[]> p in result)
				{
					SqlValue[] k = new SqlValue[s.GetOrderBy().Count];
					for (int i = 0; i < k.Length; i++)
					{
						k[i] = OrderValue(s.GetOrderBy()[i].GetExpr(), p, columns);
					}
					keys[p] = k;
				}
				// A stable sort keeps the source order of equal keys.
				result = new List<KeyValuePair<Row, SqlValue[]>>(System.Linq.Enumerable.OrderBy(result, p => p, Comparer<KeyValuePair<Row, SqlValue[]>>.Create((a, b) =>
				{
					for (int i = 0; i < s.GetOrderBy().Count; i++)
					{
						int c = SqlValue.Compare(keys[a][i], keys[b][i]);
						if (c != 0)
						{
							return s.GetOrderBy()[i].IsAscending() ? c : -c;
						}
					}
					return 0;
				})));
			}
			int offset = s.GetOffsetExpr() == null ? 0 : Convert.ToInt32(Eval(s.GetOffsetExpr(), null).GetValue(), CultureInfo.InvariantCulture);
			int limit = s.GetLimitExpr() == null ? int.MaxValue : Convert.ToInt32(Eval(s.GetLimitExpr(), null).GetValue(), CultureInfo.InvariantCulture);
			DataTable table = new DataTable("Result");
			for (int i = 0; i < columns.Count; i++)
			{
				string name = ColumnName(columns[i], i);
				string unique = name;
				for (int n = 1; table.Columns.Contains(unique); n++)
				{
					unique = name + n;
				}
				table.Columns.Add(unique, ColumnType(result, i));
			}
			for (int i = offset; i < result.Count && i - offset < limit; i++)
			{
				object[] values = new object[columns.Count];
				for (int j = 0; j < values.Length; j++)
				{
					SqlValue v = result[i].Value[j];
					values[j] = v == null || v.IsNull() ? DBNull.Value : ToType(v.GetValue(), table.Columns[j].DataType);
				}
				table.Rows.Add(values);
			}
			return table;
		}

		private static string Key(SqlValue[] values)
		{
			StringBuilder sb = new StringBuilder();
			foreach (SqlValue v in values)
			{
				sb.Append(v == null || v.IsNull() ? "\u0001" : v.GetValueAsString("")).Append('\u0000');
			}
			return sb.ToString();
		}

		private SqlValue OrderValue(SqlExpression e, KeyValuePair<Row, SqlValue[]> p, List<SqlColumn> columns)
		{
			// ORDER BY 2 names the second column; ORDER BY alias names a column of the result.
			if (e is SqlValueExpression v && !v.IsParameter() && v.GetValue().TryGetNumber(out double d))
			{
				int index = (int)d - 1;
				if (index < 0 || index >= columns.Count)
				{
					throw new SqlParseException("ORDER BY position " + (index + 1) + " is out of range.");
				}
				return p.Value[index];
			}
			if (e is SqlGeneralColumn g && g.GetTable() == null)
			{
				for (int i = 0; i < columns.Count; i++)
				{
					if (columns[i].WrittenAlias() != null && string.Equals(columns[i].WrittenAlias(), g.GetName(), StringComparison.OrdinalIgnoreCase))
					{
						return p.Value[i];
					}
				}
			}
			return Eval(e, p.Key);
		}

		private static string ColumnName(SqlColumn c, int index)
		{
			if (c.WrittenAlias() != null)
			{
				return c.WrittenAlias();
			}
			if (c is SqlFormulaColumn f)
			{
				return f.GetName() + (index + 1);
			}
			return c.GetName() ?? "Column" + (index + 1);
		}

		private static Type ColumnType(List<KeyValuePair<Row, SqlValue[]>> result, int index)
		{
			Type type = null;
			foreach (KeyValuePair<Row, SqlValue[]> p in result)
			{
				SqlValue v = p.Value[index];
				if (v == null || v.IsNull())
				{
					continue;
				}
				Type t = v.GetValue().GetType();
				if (type == null)
				{
					type = t;
				}
				else if (type != t)
				{
					bool numeric = IsNumber(type) && IsNumber(t);
					type = numeric ? typeof(double) : typeof(object);
				}
			}
			return type ?? typeof(object);
		}

		private static bool IsNumber(Type t)
		{
			return t == typeof(int) || t == typeof(long) || t == typeof(double) || t == typeof(decimal) || t == typeof(float) || t == typeof(short);
		}

		private static object ToType(object o, Type t)
		{
			return t == typeof(object) || t.IsInstanceOfType(o) ? o : Convert.ChangeType(o, t, CultureInfo.InvariantCulture);
		}

		private List<Row> From(SqlTable t, List<Source> sources, Row outer)
		{
			List<Row> rows = new List<Row>();
			if (t == null)
			{
				rows.Add(outer ?? new Row());
				return rows;
			}
			Source first = Load(t);
			sources.Add(first);
			foreach (DataRow dr in first.Table.Rows)
			{
				rows.Add(Extend(outer, first.Name, dr));
			}
			for (SqlTable left = t; left.HasJoin(); left = left.GetJoin().GetTable())
			{
				SqlJoin join = left.GetJoin();
				Source right = Load(join.GetTable());
				sources.Add(right);
				List<Row> joined = new List<Row>();
				DataRow nulls = null;
				foreach (Row r in rows)
				{
					bool matched = false;
					foreach (DataRow dr in right.Table.Rows)
					{
						Row candidate = Extend(r, right.Name, dr);
						if (join.GetCondition() == null || Test(join.GetCondition(), candidate))
						{
							joined.Add(candidate);
							matched = true;
						}
					}
					if (!matched && join.GetJoinType() == JoinType.LEFT)
					{
						joined.Add(Extend(r, right.Name, nulls ??= NullRow(right.Table)));
					}
				}
				if (join.GetJoinType() == JoinType.RIGHT || join.GetJoinType() == JoinType.FULL)
				{
					throw new SqlParseException("RIGHT and FULL joins are not supported.");
				}
				rows = joined;
			}
			return rows;
		}

		private Source Load(SqlTable t)
		{
			if (t.IsNestedQueryTable())
			{
				return new Source { Name = t.GetAlias(), Table = Query(t.GetQuery()) };
			}
			return new Source { Name = t.GetValueName(), Table = Table(t) };
		}

		// The null side of a LEFT JOIN: a row of the right table's columns, each NULL, so that its columns read as NULL, qualified or not.
		private static DataRow NullRow(DataTable t)
		{
			DataTable n = new DataTable();
			foreach (DataColumn dc in t.Columns)
			{
				n.Columns.Add(dc.ColumnName, dc.DataType);
			}
			return n.NewRow();
		}

		private static Row Extend(Row r, string name, DataRow dr)
		{
			Row n = new Row();
			if (r != null)
			{
				n.Parts.AddRange(r.Parts);
			}
			n.Parts.Add(new KeyValuePair<string, DataRow>(name, dr));
			return n;
		}

		private List<Row> Group(List<Row> rows, SqlCollection<SqlExpression> groupBy)
		{
			List<Row> groups = new List<Row>();
			Dictionary<string, Row> byKey = new Dictionary<string, Row>();
			foreach (Row r in rows)
			{
				SqlValue[] k = new SqlValue[groupBy.Count];
				for (int i = 0; i < k.Length; i++)
				{
					k[i] = Eval(groupBy[i], r);
				}
				string key = Key(k);
				if (!byKey.TryGetValue(key, out Row g))
				{
					g = new Row();
					g.Parts.AddRange(r.Parts);
					g.Group = new List<Row>();
					byKey[key] = g;
					groups.Add(g);
				}
				g.Group.Add(r);
			}
			if (groups.Count == 0 && groupBy.Count == 0)
			{
				// An aggregate over no rows still gives one row: COUNT(*) = 0, SUM = NULL.
				groups.Add(new Row { Group = new List<Row>() });
			}
			return groups;
		}

		// Also SqlUtilities.CheckQuerySemantic's test of a WHERE clause (connect/SqlBuilder.CrossApply.cs).
		internal static bool HasAggregate(SqlExpression e)
		{
			if (e is SqlFormulaColumn f)
			{
				return f.IsAggregate() || f.GetParameters().Exists(p => HasAggregate(p));
			}
			if (e is SqlOperationExpression o)
			{
				return HasAggregate(o.GetLeft()) || HasAggregate(o.GetRight());
			}
			if (e is SqlCondition n)
			{
				return HasAggregate(n.GetLeft()) || HasAggregate(n.GetRight());
			}
			if (e is SqlConditionNot nn)
			{
				return HasAggregate(nn.GetCondition());
			}
			if (e is SqlCriteria k)
			{
				return HasAggregate(k.GetLeft()) || HasAggregate(k.GetRight()) || (k.GetValues() != null && k.GetValues().Exists(HasAggregate));
			}
			if (e is SqlColumn c && c.GetExpr() != null && c.GetExpr() != c)
			{
				return HasAggregate(c.GetExpr());
			}
			return false;
		}

		// WHERE, HAVING, ON and CASE WHEN keep a row or branch only on TRUE.
		private bool Test(SqlConditionNode node, Row r)
		{
			return Truth(node, r) == true;
		}

		// SQL's three-valued logic: null is UNKNOWN (C#'s bool? | & ! follow SQL's truth tables).
		private bool? Truth(SqlConditionNode node, Row r)
		{
			switch (node)
			{
				case SqlCondition c:
					return c.GetLogicOp() == SqlLogicalOperator.Or ? Truth(c.GetLeft(), r) | Truth(c.GetRight(), r) : Truth(c.GetLeft(), r) & Truth(c.GetRight(), r);
				case SqlConditionNot n:
					return !Truth(n.GetCondition(), r);
				case SqlConditionExists e:
					return Query(e.GetSubQuery(), r).Rows.Count > 0;
				case SqlConditionInSelect q:
					{
						DataTable t = Query(q.GetRightQuery(), r);
						if (t.Rows.Count == 0)
						{
							// IN over no rows is FALSE and NOT IN is TRUE, whatever the left side.
							return q.GetOperator() == ComparisonType.NOT_IN;
						}
						return In(Eval(q.GetLeft(), r), t.Rows.Cast<DataRow>().Select(dr => SqlValue.FromObject(dr[0])), q.GetOperator());
					}
				case SqlCriteria c:
					return Compare(c, r);
			}
			throw new SqlParseException("Unsupported condition: " + node + ".");
		}

		// [NOT] IN over a list's or a sub-query's values (taken one by one, up to the first match): UNKNOWN for a NULL left
		// side, and, without a match, when a NULL stands among the values.
		private static bool? In(SqlValue left, IEnumerable<SqlValue> items, ComparisonType op)
		{
			if (left.IsNull())
			{
				return null;
			}
			bool sawNull = false;
			foreach (SqlValue item in items)
			{
				if (SqlValue.Compare(left, item) == 0)
				{
					return op != ComparisonType.NOT_IN;
				}
				sawNull |= item.IsNull();
			}
			return sawNull ? null : op == ComparisonType.NOT_IN;
		}

		private bool? Compare(SqlCriteria c, Row r)
		{
			SqlValue left = Eval(c.GetLeft(), r);
			switch (c.GetOperator())
			{
				case ComparisonType.IS:
					return left.IsNull();
				case ComparisonType.IS_NOT:
					return !left.IsNull();
				case ComparisonType.IN:
				case ComparisonType.NOT_IN:
					return In(left, c.GetValues().Select(v => Eval(v, r)), c.GetOperator());
			}
			SqlValue right = Eval(c.GetRight(), r);
			if (left.IsNull() || right.IsNull())
			{
				return null;
			}
			switch (c.GetOperator())
			{
				case ComparisonType.EQUAL: return SqlValue.Compare(left, right) == 0;
				case ComparisonType.NOT_EQUAL: return SqlValue.Compare(left, right) != 0;
				case ComparisonType.BIGGER: return SqlValue.Compare(left, right) > 0;
				case ComparisonType.BIGGER_EQUAL: return SqlValue.Compare(left, right) >= 0;
				case ComparisonType.SMALLER: return SqlValue.Compare(left, right) < 0;
				case ComparisonType.SMALLER_EQUAL: return SqlValue.Compare(left, right) <= 0;
				case ComparisonType.LIKE: return Like(left.GetValueAsString(""), right.GetValueAsString(""));
				case ComparisonType.NOT_LIKE: return !Like(left.GetValueAsString(""), right.GetValueAsString(""));
				case ComparisonType.CONTAINS: return left.GetValueAsString("").IndexOf(right.GetValueAsString(""), StringComparison.OrdinalIgnoreCase) >= 0;
			}
			throw new SqlParseException("Unsupported comparison: " + c.GetOperator() + ".");
		}

		/// <summary>% matches any text, _ one character; case-insensitive.</summary>
		public static bool Like(string text, string pattern)
		{
			string rx = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
			return Regex.IsMatch(text, rx, RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		private SqlValue Eval(SqlExpression e, Row r)
		{
			switch (e)
			{
				case null:
					return SqlValue.GetNullValueInstance();
				case SqlValueExpression v:
					return v.IsParameter() ? Parameter(v.GetParameterName()) : v.GetValue();
				case SqlFormulaColumn f:
					return Function(f, r);
				case SqlOperationExpression o:
					return SqlOperationExpression.Evaluate(o.GetOperator(), Eval(o.GetLeft(), r), Eval(o.GetRight(), r));
				case SqlConditionNode n:
					{
						bool? t = Truth(n, r);
						return t == null ? SqlValue.GetNullValueInstance() : new SqlValue(SqlValueType.BOOLEAN, t.Value);
					}
				case SqlSubQueryExpression q:
					{
						DataTable t = Select((SqlSelectStatement)q.GetQuery(), r);
						return t.Rows.Count == 0 ? SqlValue.GetNullValueInstance() : SqlValue.FromObject(t.Rows[0][0]);
					}
				case SqlColumn c when c.GetExpr() != null && c.GetExpr() != c:
					return Eval(c.GetExpr(), r);
				case SqlColumn c:
					return Field(c, r);
			}
			if (e.IsEvaluatable())
			{
				return e.Evaluate();
			}
			throw new SqlParseException("Unsupported expression: " + e + ".");
		}

		private SqlValue Parameter(string name)
		{
			string bare = name.TrimStart('@', ':', '?');
			foreach (QueryParameter p in parameters)
			{
				if (p.GetName() != null && string.Equals(p.GetName().TrimStart('@', ':', '?'), bare, StringComparison.OrdinalIgnoreCase))
				{
					return SqlValue.FromObject(p.GetOriginalValue());
				}
			}
			throw new SqlParseException("No value was given for the parameter " + name + ".");
		}

		private static SqlValue Field(SqlColumn c, Row r)
		{
			if (r == null)
			{
				throw new SqlParseException("Column " + c.GetName() + " is not allowed here.");
			}
			string qualifier = c.GetTable() == null ? null : c.GetTable().GetValueName();
			DataColumn found = null;
			DataRow foundRow = null;
			// The innermost query's tables come last, so they are searched first.
			for (int i = r.Parts.Count - 1; i >= 0; i--)
			{
				KeyValuePair<string, DataRow> part = r.Parts[i];
				if (qualifier != null && !string.Equals(qualifier, part.Key, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				DataColumn dc = part.Value.Table.Columns[c.GetName()];
				if (dc != null)
				{
					found = dc;
					foundRow = part.Value;
					break;
				}
			}
			if (found == null)
			{
				throw new SqlParseException("Column not found: " + (qualifier != null ? qualifier + "." : "") + c.GetName() + ".");
			}
			return SqlValue.FromObject(foundRow[found]);
		}

		private SqlValue Function(SqlFormulaColumn f, Row r)
		{
			SqlCollection<SqlExpression> args = f.GetParameters();
			string name = f.GetName().ToUpperInvariant();
			if (f.IsAggregate())
			{
				List<Row> group = r == null ? null : r.Group;
				if (group == null)
				{
					throw new SqlParseException("The aggregate " + name + " is not allowed here.");
				}
				if (name == "COUNT" && (args.Count == 0 || args[0] is SqlWildcardColumn))
				{
					return new SqlValue(SqlValueType.NUMBER, (long)group.Count);
				}
				List<SqlValue> values = new List<SqlValue>();
				HashSet<string> seen = new HashSet<string>();
				foreach (Row g in group)
				{
					SqlValue v = Eval(args[0], g);
					if (!v.IsNull() && (!f.IsDistinct() || seen.Add(v.GetValueAsString(""))))
					{
						values.Add(v);
					}
				}
				switch (name)
				{
					case "COUNT":
						return new SqlValue(SqlValueType.NUMBER, (long)values.Count);
					case "MIN":
					case "MAX":
						{
							SqlValue best = null;
							foreach (SqlValue v in values)
							{
								if (best == null || (name == "MIN" ? SqlValue.Compare(v, best) < 0 : SqlValue.Compare(v, best) > 0))
								{
									best = v;
								}
							}
							return best ?? SqlValue.GetNullValueInstance();
						}
				}
				if (values.Count == 0)
				{
					return SqlValue.GetNullValueInstance();
				}
				bool integral = true;
				double sum = 0;
				long isum = 0;
				foreach (SqlValue v in values)
				{
					if (!v.TryGetNumber(out double d))
					{
						throw new SqlParseException("The value " + v + " is not a number in " + name + ".");
					}
					object o = v.GetValue();
					integral &= o is int || o is long || o is short || o is byte;
					sum += d;
					if (integral)
					{
						isum += Convert.ToInt64(o, CultureInfo.InvariantCulture);
					}
				}
				if (name == "SUM")
				{
					return integral ? new SqlValue(SqlValueType.NUMBER, isum) : new SqlValue(SqlValueType.DOUBLE, sum);
				}
				return new SqlValue(SqlValueType.DOUBLE, sum / values.Count);
			}
			if (name == "CASE")
			{
				// The operand (null in a searched CASE), WHEN/THEN pairs, then the ELSE if one is left: the first WHEN that holds gives the value.
				SqlValue operand = args[0] == null ? null : Eval(args[0], r);
				int w = 1;
				for (; w + 1 < args.Count; w += 2)
				{
					SqlValue when = Eval(args[w], r);
					if (operand == null ? when.GetValueAsBool(false) : !operand.IsNull() && !when.IsNull() && SqlValue.Compare(operand, when) == 0)
					{
						return Eval(args[w + 1], r);
					}
				}
				return w < args.Count ? Eval(args[w], r) : SqlValue.GetNullValueInstance();
			}
			SqlValue[] a = new SqlValue[args.Count];
			for (int i = 0; i < a.Length; i++)
			{
				a[i] = Eval(args[i], r);
			}
			switch (name)
			{
				case "UPPER":
				case "UCASE":
					return a[0].IsNull() ? a[0] : new SqlValue(SqlValueType.STRING, a[0].GetValueAsString("").ToUpperInvariant());
				case "LOWER":
				case "LCASE":
					return a[0].IsNull() ? a[0] : new SqlValue(SqlValueType.STRING, a[0].GetValueAsString("").ToLowerInvariant());
				case "LEN":
				case "LENGTH":
					return a[0].IsNull() ? a[0] : new SqlValue(SqlValueType.NUMBER, (long)a[0].GetValueAsString("").Length);
				case "TRIM":
					return a[0].IsNull() ? a[0] : new SqlValue(SqlValueType.STRING, a[0].GetValueAsString("").Trim());
				case "COALESCE":
				case "ISNULL":
				case "IFNULL":
					foreach (SqlValue v in a)
					{
						if (!v.IsNull())
						{
							return v;
						}
					}
					return SqlValue.GetNullValueInstance();
				case "ABS":
					return a[0].TryGetNumber(out double abs) ? new SqlValue(SqlValueType.DOUBLE, Math.Abs(abs)) : SqlValue.GetNullValueInstance();
				case "ROUND":
					{
						int digits = a.Length > 1 && a[1].TryGetNumber(out double dg) ? (int)dg : 0;
						return a[0].TryGetNumber(out double x) ? new SqlValue(SqlValueType.DOUBLE, Math.Round(x, digits, MidpointRounding.AwayFromZero)) : SqlValue.GetNullValueInstance();
					}
				case "CONCAT":
					{
						StringBuilder sb = new StringBuilder();
						foreach (SqlValue v in a)
						{
							sb.Append(v.GetValueAsString(""));
						}
						return new SqlValue(SqlValueType.STRING, sb.ToString());
					}
			}
			throw new SqlParseException("Unknown function " + name + ".");
		}
	}
}
