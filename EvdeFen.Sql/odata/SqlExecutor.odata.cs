using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace EvdeFen.Sql
{
	public partial class SqlExecutor
	{
		/// <summary>
		/// Runs both queries of a union and puts their rows together by position, under the left
		/// query's column names: UNION ALL keeps every row, UNION each distinct row once, EXCEPT the
		/// distinct left rows that the right does not return, INTERSECT those it returns too. Then the
		/// union's ORDER BY (a column name or position of the result), OFFSET and LIMIT apply.
		/// </summary>
		private DataTable Union(SqlSelectUnionStatement u)
		{
			DataTable left = Query(u.GetLeft());
			DataTable right = Query(u.GetRight());
			if (left.Columns.Count != right.Columns.Count)
			{
				throw new SqlParseException("The queries of " + SqlSelectUnionStatement.GetOperatorText(u.GetUnionType()) + " do not have the same number of columns.");
			}
			HashSet<string> rightKeys = new HashSet<string>();
			foreach (DataRow row in right.Rows)
			{
				rightKeys.Add(RowKey(row.ItemArray));
			}
			HashSet<string> seen = new HashSet<string>();
			List<object[]> rows = new List<object[]>();
			foreach (DataRow row in left.Rows)
			{
				string key = RowKey(row.ItemArray);
				UnionType t = u.GetUnionType();
				if (t == UnionType.UNION_ALL || (seen.Add(key) && (t == UnionType.UNION || (t == UnionType.EXCEPT) != rightKeys.Contains(key))))
				{
					rows.Add(row.ItemArray);
				}
			}
			if (u.GetUnionType() == UnionType.UNION || u.GetUnionType() == UnionType.UNION_ALL)
			{
				foreach (DataRow row in right.Rows)
				{
					if (u.GetUnionType() == UnionType.UNION_ALL || seen.Add(RowKey(row.ItemArray)))
					{
						rows.Add(row.ItemArray);
					}
				}
			}
			DataTable table = left.Clone();
			SqlCollection<SqlOrderSpec> order = u.GetOrderBy();
			int[] indexes = new int[order.Count];
			for (int i = 0; i < indexes.Length; i++)
			{
				indexes[i] = OrderIndex(order[i].GetExpr(), table);
			}
			// A stable sort keeps the union's order of equal keys.
			rows = new List<object[]>(System.Linq.Enumerable.OrderBy(rows, r => r, Comparer<object[]>.Create((a, b) =>
			{
				for (int i = 0; i < indexes.Length; i++)
				{
					int c = SqlValue.Compare(SqlValue.FromObject(a[indexes[i]]), SqlValue.FromObject(b[indexes[i]]));
					if (c != 0)
					{
						return order[i].IsAscending() ? c : -c;
					}
				}
				return 0;
			})));
			int offset = u.GetOffsetExpr() == null ? 0 : Convert.ToInt32(Eval(u.GetOffsetExpr(), null).GetValue(), CultureInfo.InvariantCulture);
			int limit = u.GetLimitExpr() == null ? int.MaxValue : Convert.ToInt32(Eval(u.GetLimitExpr(), null).GetValue(), CultureInfo.InvariantCulture);
			for (int i = offset; i < rows.Count && i - offset < limit; i++)
			{
				object[] values = rows[i];
				for (int j = 0; j < values.Length; j++)
				{
					values[j] = values[j] == DBNull.Value ? values[j] : ToType(values[j], table.Columns[j].DataType);
				}
				table.Rows.Add(values);
			}
			return table;
		}

		// With the outer row of a correlated sub-query (EXISTS, IN (SELECT ...)); a UNION runs without it.
		private DataTable Query(SqlQueryStatement q, Row outer = null)
		{
			SqlSelectUnionStatement u = q as SqlSelectUnionStatement;
			return u != null ? Union(u) : Select((SqlSelectStatement)q, outer);
		}

		private static string RowKey(object[] values)
		{
			return Key(System.Array.ConvertAll(values, SqlValue.FromObject));
		}

		/// <summary>The column of the union's result that ORDER BY names: by position (1 is the first) or by name.</summary>
		private static int OrderIndex(SqlExpression e, DataTable table)
		{
			if (e is SqlValueExpression v && !v.IsParameter() && v.GetValue().TryGetNumber(out double d) && d >= 1 && d <= table.Columns.Count)
			{
				return (int)d - 1;
			}
			if (e is SqlColumn c && c.GetName() != null && table.Columns.Contains(c.GetName()))
			{
				return table.Columns[c.GetName()].Ordinal;
			}
			throw new SqlParseException("ORDER BY of a union must name a column of its result: " + e + ".");
		}
	}
}
