using System;

namespace DataAccess
{
	internal partial class DateTimeValue
	{
		/// <summary>The number of days in the value's month (LAST_DAY_OF_MONTH and LAST_DAY_OF_QUARTER take it as the day).</summary>
		public int iV() { return DateTime.DaysInMonth(value.Year, value.Month); }

		/// <summary>Ticks below a millisecond added in place (CAST carries them over after building a time from whole
		/// milliseconds).</summary>
		public void b(long ticks) { value = value.AddTicks(ticks); }

		/// <summary>Minutes, seconds and milliseconds added in place (DATEADD's minute, second and millisecond parts, beside
		/// V, its hours).</summary>
		public void J(int minutes) { AddMinutes(minutes); }
		public void f(long seconds) { value = value.AddSeconds(seconds); }
		public void x(long milliseconds) { value = value.AddMilliseconds(milliseconds); }
	}

	internal partial class ValueConverterAdapter
	{
		/// <summary>A value as a timestamp (ValueComparer's timestamp comparison): the date and time conversion, as
		/// ComparisonEvaluator compares its date and time values.</summary>
		public DateTimeValue GetValueAsTimestamp(object value, DateTimeValue defaultValue) { return GetValueAsMIRORELDateTime(value, defaultValue); }
	}

	internal abstract partial class FunctionBase
	{
		/// <summary>Whether the function gives the same result for the same arguments: only CAST says so (it overrides this);
		/// no caller reads it, so a function is not taken as deterministic unless it says it is.</summary>
		public virtual bool IsDeterministic() { return false; }

		/// <summary>The types of the arguments by position, none when not given (DATEADD gives them): 087's twin
		/// SqlFunctionBase.GetArgumentTypes.</summary>
		public virtual int[] GetParameterCounts() { return null; }

		/// <summary>Whether the function needs a GROUP BY: the aggregates say so (AggregateFunction.cs); no caller reads it.</summary>
		public virtual bool IsGroupingRequired() { return false; }
	}
}

namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		/// <summary>The column of that name (SchemaOverrideResultSet's AttachMaps column, after g has found it): GetColumnByName.</summary>
		public EvdeFen.Sql.ColumnInfo T(string columnName) { return GetColumnByName(columnName); }
	}
}
