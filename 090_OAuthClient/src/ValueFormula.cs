using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's ValueFormula
	/// <summary>
	/// Holds a literal value; it is constant, so it is evaluated without reading the row.
	/// </summary>
	internal sealed class ValueFormula : FormulaBase
	{
		public ValueFormula(SqlValue sqlValue)
		{
			value = sqlValue;
		}

		private readonly SqlValue value;
		public override object Evaluate(FormulaEvaluationContext context, IResultSet rs)
		{
			if (value == null)
			{
				return null;
			}
			SqlValueType valueType = value.GetValueType();
			if (SqlValueType.NULL == valueType)
			{
				return null;
			}
			ResultDataType resultDataType = GetResultDataType(context);
			IValueConverter valueConverter;
			// Numbers use a lazily created converter of this formula rather than the context's
			// converter.
			if (valueType == SqlValueType.NUMBER)
			{
				if (numberConverter == null)
				{
					numberConverter = new ValueConverter3();
				}
				valueConverter = numberConverter;
			}
			else
			{
				valueConverter = context.GetConverter();
			}
			return valueConverter.GetValueAsObject(value.GetOriginalValue(), resultDataType.DataType, resultDataType.Scale, null);
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				// A type carried on the value wins; otherwise sizes are computed from the
				// connection for its data type.
				if (value.GetResultDataType() != null)
				{
					cachedType = value.GetResultDataType();
				}
				else
				{
					int dataType = value.GetDataType();
					int[] array = TimeConstants.l(context.GetConnection(), dataType, null, null, null, false);
					cachedType = new ResultDataType(dataType, array[0], array[1], array[2]);
				}
			}
			return cachedType;
		}

		private ResultDataType cachedType;

		public override bool ResultIsConstant()
		{
			return true;
		}

		public static ValueFormula TrueConstant = new ValueFormula(SqlValue.GetTrueValueInstance());

		private IValueConverter numberConverter;
	}

}
