using System;
using System.Globalization;

namespace EvdeFen.Sql
{
	/// <summary>
	/// A typed constant of a statement: its kind (string, number, date, ...) and its value.
	/// </summary>
	public partial class SqlValue
	{
		private static readonly SqlValue NullValue = new SqlValue(SqlValueType.NULL, null);

		private readonly SqlValueType type;
		private readonly object value;
		private readonly SourceDataTimeFormats formats;

		public SqlValue(SqlValueType type, object value) : this(type, value, null) { }

		public SqlValue(SqlValueType type, object value, SourceDataTimeFormats formats)
		{
			this.type = value == null && type != SqlValueType.UNKNOWN ? SqlValueType.NULL : type;
			this.value = value;
			this.formats = formats;
		}

		public static SqlValue GetNullValueInstance()
		{
			return NullValue;
		}

		/// <summary>Wraps a value read from a row with the kind that matches its .NET type.</summary>
		public static SqlValue FromObject(object o)
		{
			if (o == null || o is DBNull)
			{
				return NullValue;
			}
			if (o is string)
			{
				return new SqlValue(SqlValueType.STRING, o);
			}
			if (o is bool)
			{
				return new SqlValue(SqlValueType.BOOLEAN, o);
			}
			if (o is DateTime || o is DateTimeOffset)
			{
				return new SqlValue(SqlValueType.DATETIME, o);
			}
			if (o is byte[])
			{
				return new SqlValue(SqlValueType.BINARY, o);
			}
			if (o is IConvertible)
			{
				return new SqlValue(SqlValueType.NUMBER, o);
			}
			return new SqlValue(SqlValueType.STRING, o.ToString());
		}

		public object Clone()
		{
			return new SqlValue(type, value, formats);
		}

		public object GetOriginalValue()
		{
			return value;
		}

		public SqlValueType GetValueType()
		{
			return type;
		}

		public object GetValue()
		{
			return value;
		}

		public SourceDataTimeFormats GetSourceDataTimeFormats()
		{
			return formats;
		}

		public bool IsNull()
		{
			return type == SqlValueType.NULL || value == null;
		}

		public string GetValueAsString(string defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is IFormattable f)
			{
				return f.ToString(null, CultureInfo.InvariantCulture);
			}
			return value.ToString();
		}

		public bool TryGetNumber(out double d)
		{
			d = 0;
			if (value == null || value is bool || value is DateTime)
			{
				return false;
			}
			if (value is IConvertible && !(value is string))
			{
				d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return true;
			}
			return double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}

		/// <summary>
		/// Orders two values: numbers as numbers, dates as dates (a date against text on either side),
		/// the rest as text (ordinal, case-insensitive). NULL sorts first.
		/// </summary>
		public static int Compare(SqlValue a, SqlValue b)
		{
			bool an = a == null || a.IsNull(), bn = b == null || b.IsNull();
			if (an || bn)
			{
				return an == bn ? 0 : an ? -1 : 1;
			}
			if (a.TryGetNumber(out double x) && b.TryGetNumber(out double y))
			{
				return x.CompareTo(y);
			}
			if (b.value is DateTime && !(a.value is DateTime))
			{
				return -Compare(b, a);
			}
			if (a.value is DateTime da && (b.value is DateTime || DateTime.TryParse(b.GetValueAsString(""), CultureInfo.InvariantCulture, DateTimeStyles.None, out _)))
			{
				DateTime db = b.value is DateTime d2 ? d2 : DateTime.Parse(b.GetValueAsString(""), CultureInfo.InvariantCulture);
				return da.CompareTo(db);
			}
			if (a.value is bool || b.value is bool)
			{
				return string.Compare(a.GetValueAsString(""), b.GetValueAsString(""), StringComparison.OrdinalIgnoreCase);
			}
			return string.Compare(a.GetValueAsString(""), b.GetValueAsString(""), StringComparison.OrdinalIgnoreCase);
		}

		public override string ToString()
		{
			return GetValueAsString("NULL");
		}
	}
}
