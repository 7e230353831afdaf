// The metadata formulas that FormulaProvider.cs makes by the name of a formula column (MODEFORMULA, TABLETYPEFORMULA,
// METADATACOLUMNNUMERICPRECISION, ...): held by no file of 087; following their readable twins in 090
// (src/OdbcProviderServices.cs's ParameterModeFormula and TableTypeFormula, src/NumericPrecisionFormula.cs,
// NumericScaleFormula.cs, DecimalScaleFormula.cs, PrecisionFormula.cs, ScaleFormula.cs, DecimalScaleDefaultFormula.cs,
// LengthFormula.cs and UnicodeCharsetFormula.cs), each under the name that 090's SchemaBuilder gives its column
// ("ModeFormula", "TableTypeFormula", "MetaDataColumnNumericPrecision", ...: its DATETIME_PRECISION of the Columns
// collection, which it labels MetaDataProcedureParameterDateTimePrecision, takes DecimalScaleFormula, the one of the
// ProcedureParameters collection DecimalScaleDefaultFormula). 088's MetadataFormulaFactory makes the same ten by the same
// names. A row's value is read by its column name as text (MetadataFormulas.GetColumnValue), the result type's sizes come
// from the connection (SqlMetadataHelpers.ComputeColumnSizes, as SumFormula and CastFormula size theirs).
using EvdeFen.Sql;

namespace SqlFunctions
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
			return StringUtil2.ParseInt((string)GetColumnValue(resultSet, columnName, 16), -1);
		}

		public static ResultDataType CreateResultDataType(FormulaEvaluationContext context, int dataType)
		{
			int[] sizes = SqlMetadataHelpers.ComputeColumnSizes(context.GetConnection(), dataType, null, null, null, false);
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
			return StringUtil2.ch(tableType, "TABLE") ? "BASE TABLE" : tableType;
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return resultType ?? (resultType = MetadataFormulas.CreateResultDataType(context, 16));
		}
	}

	/// <summary>A column's precision for the numeric types; null otherwise or when none is stored.</summary>
	internal sealed class ColumnNumericPrecisionFormula : FormulaBase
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
	internal sealed class ColumnNumericScaleFormula : FormulaBase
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
	internal sealed class ColumnDateTimePrecisionFormula : FormulaBase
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
	internal sealed class ProcedureParameterNumericPrecisionFormula : FormulaBase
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
	internal sealed class ProcedureParameterNumericScaleFormula : FormulaBase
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
	internal sealed class ProcedureParameterDateTimePrecisionFormula : FormulaBase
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
	internal sealed class CharacterMaximumLengthFormula : FormulaBase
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
	internal sealed class CharacterSetNameFormula : FormulaBase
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
