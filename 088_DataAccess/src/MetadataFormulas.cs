// The ten metadata formulas MetadataFormulaFactory makes by the name of a formula column: 087's src/SqlFunctions/MetadataFormulas.cs
// (following 090's twins there), under 088's names; sizes from 088's TypeNames as ModFormula takes them.
using EvdeFen.Sql;

namespace DataAccess
{
	internal static class MetadataFormulas
	{
		/// <summary>The value of the row's column of that name, read as the type given; null without metadata or column.</summary>
		public static object GetColumnValue(IResultSet resultSet, string columnName, int dataType)
		{
			if (resultSet == null || resultSet.GetMetadata() == null)
			{
				return null;
			}
			int index = new ColumnInfoCollection(resultSet.GetMetadata()).IndexOfColumn(columnName, null);
			return index > -1 ? resultSet.GetValue(index, dataType) : null;
		}

		public static int GetIntValue(IResultSet resultSet, string columnName)
		{
			return StringUtil.ParseInt((string)GetColumnValue(resultSet, columnName, 16), -1);
		}

		public static ResultDataType CreateResultDataType(FormulaEvaluationContext context, int dataType)
		{
			int[] sizes = TypeNames.GetDefaultPrecisionAndScale(context.GetConnection(), dataType, null, null, null, false);
			return new ResultDataType(dataType, sizes[0], sizes[1], sizes[2]);
		}

		/// <summary>The type codes that carry a precision and a scale (the numeric types).</summary>
		public static bool IsNumeric(int dataType)
		{
			switch (dataType)
			{
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
				case 21:
					return true;
			}
			return false;
		}
	}

	/// <summary>A parameter's direction as text: 0 and 2 INOUT, 3 and 4 OUT, 5 RETURN, anything else IN.</summary>
	internal sealed class ModeFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			switch (MetadataFormulas.GetIntValue(resultSet, "Direction"))
			{
				case 0: return "INOUT";
				case 2: return "INOUT";
				case 3: return "OUT";
				case 4: return "OUT";
				case 5: return "RETURN";
				default: return "IN";
			}
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 16));
		}
	}

	/// <summary>The table type, TABLE read as BASE TABLE.</summary>
	internal sealed class TableTypeFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			string tableType = (string)MetadataFormulas.GetColumnValue(resultSet, "TableType", 16);
			return StringUtil.Iq(tableType, "TABLE") ? "BASE TABLE" : tableType;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 16));
		}
	}

	/// <summary>A column's precision for the numeric types; null otherwise or when none is stored.</summary>
	internal sealed class NumericPrecisionFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int precision = MetadataFormulas.GetIntValue(resultSet, "NumericPrecision");
			int dataType = MetadataFormulas.GetIntValue(resultSet, "DataType");
			return precision > -1 && MetadataFormulas.IsNumeric(dataType) ? (object)precision : null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 11));
		}
	}

	/// <summary>A column's scale for the numeric types; null otherwise or when none is stored.</summary>
	internal sealed class NumericScaleFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int scale = MetadataFormulas.GetIntValue(resultSet, "NumericScale");
			int dataType = MetadataFormulas.GetIntValue(resultSet, "DataType");
			return scale > -1 && MetadataFormulas.IsNumeric(dataType) ? (object)scale : null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 11));
		}
	}

	/// <summary>A column's fractional-second precision: its scale for dates and timestamps (6 when none is stored) and times
	/// (0 when none); null for other types.</summary>
	internal sealed class DateTimePrecisionFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int scale = MetadataFormulas.GetIntValue(resultSet, "NumericScale");
			int dataType = MetadataFormulas.GetIntValue(resultSet, "DataType");
			if (dataType == 5 || dataType == 6)
			{
				return scale > -1 ? scale : 6;
			}
			if (dataType == 17)
			{
				return scale > -1 ? scale : 0;
			}
			return null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 11));
		}
	}

	/// <summary>A procedure parameter's precision for the numeric types; null otherwise or when none is stored.</summary>
	internal sealed class ProcNumericPrecisionFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int precision = MetadataFormulas.GetIntValue(resultSet, "NumericPrecision");
			int dataType = MetadataFormulas.GetIntValue(resultSet, "DataType");
			return precision > -1 && MetadataFormulas.IsNumeric(dataType) ? (object)precision : null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 11));
		}
	}

	/// <summary>A procedure parameter's scale for the numeric types; null otherwise or when none is stored.</summary>
	internal sealed class ProcNumericScaleFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int scale = MetadataFormulas.GetIntValue(resultSet, "NumericScale");
			int dataType = MetadataFormulas.GetIntValue(resultSet, "DataType");
			return scale > -1 && MetadataFormulas.IsNumeric(dataType) ? (object)scale : null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 11));
		}
	}

	/// <summary>A procedure parameter's fractional-second precision, as for a column.</summary>
	internal sealed class ProcDateTimePrecisionFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int scale = MetadataFormulas.GetIntValue(resultSet, "NumericScale");
			int dataType = MetadataFormulas.GetIntValue(resultSet, "DataType");
			if (dataType == 5 || dataType == 6)
			{
				return scale > -1 ? scale : 6;
			}
			if (dataType == 17)
			{
				return scale > -1 ? scale : 0;
			}
			return null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 11));
		}
	}

	/// <summary>The length of binary (1) and text (16) types (-1 when none is stored); null for other types.</summary>
	internal sealed class CharMaxLengthFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			int length = MetadataFormulas.GetIntValue(resultSet, "Length");
			int dataType = MetadataFormulas.GetIntValue(resultSet, "DataType");
			return dataType == 1 || dataType == 16 ? (object)length : null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 11));
		}
	}

	/// <summary>UNICODE for text columns, null for the others.</summary>
	internal sealed class CharSetNameFormula : FormulaBase
	{
		private ResultDataType resultType;

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			return MetadataFormulas.GetIntValue(resultSet, "DataType") == 16 ? "UNICODE" : null;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 16));
		}
	}
}
