/*
 * Base class for column value converters: Initialize stores the column, an output formatter and a
 * parser, and Convert turns a stored string into the requested target type. The static helpers
 * pick the connection's converters, or CoreTypeConverter.Default when there is no connection.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal abstract partial class ValueConverter
	{
		protected internal CoreTypeConverter Formatter;

		protected internal CoreTypeConverter ValueFormatter;

		protected internal ColumnInfo Column;

		protected internal bool keepRawStrings;

		/// <summary>
		/// The Create methods pass the output formatter first, so ValueFormatter renders output and
		/// Formatter parses input.
		/// </summary>
		protected internal void Initialize(ColumnInfo column, CoreTypeConverter valueFormatter, CoreTypeConverter formatter)
		{
			Column = column;
			ValueFormatter = valueFormatter;
			Formatter = formatter;
		}

		protected internal void SetKeepRawStrings(bool value)
		{
			keepRawStrings = value;
		}

		public abstract object Convert(string value, int targetType, int scale);

		protected internal static CoreTypeConverter GetParser(IConnectionHost connection)
		{
			if (connection != null)
			{
				return connection.GetTraceSink();
			}
			return CoreTypeConverter.Default;
		}

		protected internal static CoreTypeConverter GetOutputFormatter(IConnectionHost connection)
		{
			if (connection != null)
			{
				return connection.GetLogSink();
			}
			return CoreTypeConverter.Default;
		}

		protected internal static bool ListContains(string list, string item)
		{
			if (StringUtil.IsNullOrEmpty(list) || StringUtil.IsNullOrEmpty(item))
			{
				return false;
			}
			int num = 0;
			// Walks the comma-separated entries and trims spaces at both ends of each; for
			// example, "DATE, TIME" contains "TIME" because the second entry trims to positions 6
			// through 9.
			while (num < list.Length)
			{
				int num2 = list.IndexOf(",", num);
				if (num2 == -1)
				{
					num2 = list.Length;
				}
				int num3 = num2 - 1;
				while (num < num2 && list[num] == ' ')
				{
					num++;
				}
				while (list[num3] == ' ')
				{
					num3--;
				}
				// The length is compared first, so an item that only matches the start of an entry
				// does not count as a match.
				if (item.Length - 1 == num3 - num && StringUtil.RegionMatches(item, 0, list, num, item.Length))
				{
					return true;
				}
				num = num2 + 1;
			}
			return false;
		}
	}
}
