// The formulas of a value, a column and a sub-query that FilterSpec builds, held by no part of 088: following
// 087's readable twins ValueFormula.cs, ColumnFormula.cs and SubQueryFormula.cs (089's FormulaFactory holds the same), a
// value's sizes by ColumnSizing.a as FormulaBase2 reads them.
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>A literal value: constant; a number is read by a converter of its own, any other value by the context's.</summary>
	internal sealed class ValueFormula : FormulaBase
	{
		private readonly SqlValue value;
		private ResultDataType cachedType;
		private IValueConverter numberConverter;

		public ValueFormula(SqlValue value)
		{
			this.value = value;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			if (value == null || value.GetValueType() == SqlValueType.NULL)
			{
				return null;
			}
			ResultDataType type = GetResultDataType(context);
			IValueConverter converter;
			if (value.GetValueType() == SqlValueType.NUMBER)
			{
				if (numberConverter == null)
				{
					numberConverter = new ValueConverterAdapter();
				}
				converter = numberConverter;
			}
			else
			{
				converter = context.GetConverter();
			}
			return converter.GetValueAsObject(value.GetOriginalValue(), type.DataType, type.Scale, null);
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				// A type carried on the value wins; otherwise the default sizes of its data type.
				if (value.GetResultDataType() != null)
				{
					cachedType = value.GetResultDataType();
				}
				else
				{
					int[] sizes = ColumnSizing.a(value.GetDataType(), null, null);
					cachedType = new ResultDataType(value.GetDataType(), sizes[0], sizes[1], sizes[2]);
				}
			}
			return cachedType;
		}

		public override bool ResultIsConstant()
		{
			return true;
		}
	}

	/// <summary>A column of the current row: found by its alias (and its table's alias, when both sides name one) among the
	/// row's columns once, then read at that place; its type is the context's metadata of the column.</summary>
	internal class ColumnFormula : FormulaBase
	{
		private readonly SqlColumn column;
		private int index = -1;
		private ResultDataType cachedType;

		public ColumnFormula(SqlColumn column)
		{
			this.column = column;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			return resultSet.GetValue(FindIndex(resultSet.GetMetadata()));
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				ColumnInfo metadata = context.GetMetadata(column);
				if (metadata == null)
				{
					throw ErrorFactory.Create("", "The column '{0}' was not found.", column.HasAlias() ? column.GetAlias() : column.GetColumnName());
				}
				cachedType = new ResultDataType(metadata.GetDataType(), metadata.GetColumnSize(), metadata.GetPrecision(), metadata.GetScale());
			}
			return cachedType;
		}

		private int FindIndex(ColumnInfo[] columns)
		{
			if (index == -1)
			{
				if (columns != null)
				{
					SqlTable table = column.GetTable();
					string alias = column.GetAlias();
					for (int i = 0; i < columns.Length; i++)
					{
						// A column is passed over only when both table aliases are there and differ.
						string tableAlias = table == null ? null : table.GetAlias();
						if (tableAlias != null && columns[i].GetTableAlias() != null && !StringUtil.Iq(tableAlias, columns[i].GetTableAlias()))
						{
							continue;
						}
						if (StringUtil.Iq(alias, columns[i].GetColumnAlias()))
						{
							index = i;
							break;
						}
					}
				}
				if (index == -1)
				{
					throw ErrorFactory.Create("Formula", "Unable to find the '{0}' column in the ResultSet.", column.HasAlias() ? column.GetAlias() : column.GetColumnName());
				}
			}
			return index;
		}
	}

	/// <summary>A scalar sub-query, read as the column of the row that holds its result.</summary>
	internal sealed class SubQueryFormula : ColumnFormula
	{
		public SubQueryFormula(SqlSubQueryColumn column) : base(column)
		{
		}
	}
}
