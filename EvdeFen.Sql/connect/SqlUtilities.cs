using System;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	/// <summary>Checks and small builders over parsed statements that 087's rewriters share.</summary>
	public static partial class SqlUtilities
	{
		private static readonly string[] aggregates = { "COUNT", "COUNT_DISTINCT", "SUM", "AVG", "MIN", "MAX", "STDEV" };

		/// <summary>The value that a constant holds (null for SQL NULL).</summary>
		public static object GetObjectFromSqlValue(SqlValue value)
		{
			return value == null || value.IsNull() ? null : value.GetValue();
		}

		public static SqlValue GetSqlValueFromObject(object value)
		{
			return SqlValue.FromObject(value);
		}

		/// <summary>The staging table of a table (Orders#Temp), in the same catalog and schema.</summary>
		public static SqlTable BuildTempTable(SqlTable table)
		{
			return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "#Temp");
		}

		/// <summary>The tables of a statement that the matcher accepts, in the form the matcher creates, as TableFinder
		/// collects them (a nested query or join is walked when the matcher unwinds it).</summary>
		public static SqlCollection<SqlTable> GetTables(SqlStatement statement, ITableMatch matcher)
		{
			SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
			if (statement != null)
			{
				statement.Accept(new TableFinder(tables, matcher));
			}
			return tables;
		}

		/// <summary>The tables that a statement reads: the table of its FROM and those it joins, in order.</summary>
		public static SqlCollection<SqlTable> GetSourceTables(SqlStatement statement)
		{
			SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
			for (SqlTable t = statement == null ? null : statement.GetTable(); t != null; t = t.GetJoin() == null ? null : t.GetJoin().GetTable())
			{
				tables.Add(t);
			}
			return tables;
		}

		/// <summary>The SQL type name of a column's type code (a System.Data.DbType value, as the drivers' ColumnInfo
		/// holds it) for a column definition; a code without a type of its own is created as VARCHAR.</summary>
		public static string GetSqlType(int dataType)
		{
			switch ((System.Data.DbType)dataType)
			{
				case System.Data.DbType.Int32: return "INT";
				case System.Data.DbType.Int64: return "BIGINT";
				case System.Data.DbType.Int16: return "SMALLINT";
				case System.Data.DbType.Byte: return "TINYINT";
				case System.Data.DbType.Boolean: return "BIT";
				case System.Data.DbType.Single: return "FLOAT";
				case System.Data.DbType.Double: return "DOUBLE";
				case System.Data.DbType.Decimal: return "DECIMAL";
				case System.Data.DbType.DateTime: return "TIMESTAMP";
				case System.Data.DbType.Date: return "DATE";
				case System.Data.DbType.Time: return "TIME";
				case System.Data.DbType.Binary: return "BINARY";
				case System.Data.DbType.Guid: return "UUID";
				default: return "VARCHAR";
			}
		}

		/// <summary>A statement without a real table (no FROM, or FROM DUAL).</summary>
		public static bool IsNoTable(string name)
		{
			return string.IsNullOrEmpty(name) || string.Equals(name, "dual", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The cache copy of a table (Orders#Cache).</summary>
		public static bool IsCacheTable(string name)
		{
			return HasSuffix(name, "#Cache");
		}

		/// <summary>The staging companion of a table (Orders#Temp).</summary>
		public static bool IsTempTable(string name)
		{
			return HasSuffix(name, "#Temp");
		}

		/// <summary>The deleted rows of a table (Orders#Deleted).</summary>
		public static bool IsDeletedTable(string name)
		{
			return HasSuffix(name, "#Deleted");
		}

		private static bool HasSuffix(string name, string suffix)
		{
			return name != null && name.Length > suffix.Length && name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsKnownAggragation(string functionName)
		{
			return functionName != null && Array.IndexOf(aggregates, functionName.ToUpperInvariant()) >= 0;
		}

		/// <summary>A column that holds a literal value (SELECT 1, 'a').</summary>
		public static bool IsConstantColumn(SqlColumn column)
		{
			return column is SqlConstantColumn;
		}

		/// <summary>A named table of the source with nothing joined to it.</summary>
		public static bool IsSimpleTable(SqlTable table)
		{
			return table != null && table.IsSourceTable() && !table.HasJoin() && !table.HasCrossApply();
		}

		/// <summary>Adds to result the elements of source that the comparer finds equal (CompareTo gives 0).</summary>
		public static void FetchElement<T>(SqlCollection<T> source, SqlCollection<T> result, ISqlElementComparable<T> comparer) where T : ISqlElement
		{
			foreach (T element in source)
			{
				if (comparer.CompareTo(element) == 0)
				{
					result.Add(element);
				}
			}
		}

		/// <summary>The conditions joined with AND or OR, left to right; null when there are none.</summary>
		public static SqlConditionNode JoinConditions(IEnumerable<SqlConditionNode> conditions, SqlLogicalOperator op)
		{
			SqlConditionNode result = null;
			foreach (SqlConditionNode c in conditions)
			{
				if (c != null)
				{
					result = result == null ? c : new SqlCondition(result, op, c);
				}
			}
			return result;
		}

		/// <summary>column op 'value', the value as a string literal.</summary>
		public static SqlCriteria CreateColumnCondition(string column, ComparisonType op, string value)
		{
			return new SqlCriteria(new SqlGeneralColumn(column), op, new SqlValueExpression(SqlValueType.STRING, value));
		}
	}
}
