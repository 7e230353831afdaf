namespace SqlFunctions
{
	internal abstract partial class ValueConverter2
	{
		/// <summary>A value of the source in this converter's type (the result sets' and bulk transfers' form, which they
		/// also name yC); a converter of raw text converts the value's text to its column's type.</summary>
		public virtual object ConvertValue(object value, ParseOptions options)
		{
			if (value == null)
			{
				return null;
			}
			return this.ConvertValue(value.ToString(), this.column.GetDataType(), this.column.GetScale());
		}

		/// <summary>A raw text in a column type, under the result sets' short name.</summary>
		public object Cx(string value, int targetType, int scale)
		{
			return this.ConvertValue(value, targetType, scale);
		}

		public object yC(object value, ParseOptions options)
		{
			return this.ConvertValue(value, options);
		}
	}

	/// <summary>A converter of source values (not raw text): binary to hexadecimal, dates, times, numbers and UUIDs to text,
	/// or the value as it is. Text given to it is converted as a value.</summary>
	internal abstract class ValueCast : ValueConverter2
	{
		public abstract override object ConvertValue(object value, ParseOptions options);

		public override object ConvertValue(string value, int targetType, int scale)
		{
			return this.ConvertValue((object)value, (ParseOptions)null);
		}
	}
}
