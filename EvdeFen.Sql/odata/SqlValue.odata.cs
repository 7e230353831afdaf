using System;
using System.Globalization;

namespace EvdeFen.Sql
{
	/// <summary>
	/// A value read as a number or a date (089's RangeCriteriaCombiner compares the bounds of a range so):
	/// the default for NULL or a value that does not read as one.
	/// </summary>
	public partial class SqlValue
	{
		public double GetValueAsDouble(double defaultValue)
		{
			double d;
			return TryGetNumber(out d) ? d : defaultValue;
		}

		public float GetValueAsFloat(float defaultValue)
		{
			double d;
			return TryGetNumber(out d) ? (float)d : defaultValue;
		}

		public decimal GetValueAsNumber(decimal defaultValue)
		{
			decimal m;
			if (value is decimal)
			{
				return (decimal)value;
			}
			return !IsNull() && !(value is bool) && !(value is DateTime) && decimal.TryParse(GetValueAsString(""), NumberStyles.Float, CultureInfo.InvariantCulture, out m) ? m : defaultValue;
		}

		public SqlFunctions.DateValue GetValueAsDate(SqlFunctions.DateValue defaultValue)
		{
			DateTime d;
			if (value is DateTime)
			{
				return new SqlFunctions.DateValue((DateTime)value);
			}
			return !IsNull() && DateTime.TryParse(GetValueAsString(""), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? new SqlFunctions.DateValue(d) : defaultValue;
		}
	}
}
