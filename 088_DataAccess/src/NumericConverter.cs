/*
 * Converts numeric column strings, using the connection's output formatter and parser as set up by
 * Create. For output targets 16 and 23, the value is parsed and rendered again, unless the
 * column's own type is 1, 16 or 23, in which case the string passes through unchanged.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class NumericConverter : ValueConverter
	{
		public static NumericConverter Create(IConnectionHost connection, ColumnInfo column)
		{
			if (connection == null)
			{
				throw new ArgumentException("Parameter conn is null");
			}
			CoreTypeConverter bigDecimalCultureInfo = ValueConverter.GetOutputFormatter(connection);
			CoreTypeConverter decimalCultureInfo = ValueConverter.GetParser(connection);
			NumericConverter converter = new NumericConverter();
			converter.SetKeepRawStrings(connection.GetBoolOption(DbOptions.UseMIRORELTime, false));
			converter.Initialize(column, bigDecimalCultureInfo, decimalCultureInfo);
			return converter;
		}

		public override object Convert(string value, int targetType, int scale)
		{
			if (targetType == 16 || targetType == 23)
			{
				int dataType = base.Column.GetDataType();
				if (dataType == 1)
				{
					return value;
				}
				if (dataType == 16 || dataType == 23)
				{
					return value;
				}
				// A scale of -1 means the column's own scale is used.
				int s = scale;
				if (scale == -1)
				{
					s = base.Column.GetScale();
				}
				object obj = base.Formatter.ConvertTo(value, dataType, s);
				return base.ValueFormatter.FormatForOutput(obj);
			}
			// Other targets are parsed directly to the requested type with the given scale.
			return base.Formatter.ConvertTo(value, targetType, scale);
		}
	}
}
