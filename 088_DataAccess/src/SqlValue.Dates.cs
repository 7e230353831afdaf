namespace DataAccess
{
	internal static class SqlValueDates
	{
		// EvdeFen.Sql's SqlValue.GetValueAsDate (a SqlFunctions.DateValue) for the callers that pass 088's DateTimeValue default (FormulaColumnWrapper, DataAccess.AggregatesAndModifiers)
		public static DateTimeValue GetValueAsDate(this EvdeFen.Sql.SqlValue value, DateTimeValue defaultValue)
		{
			SqlFunctions.DateValue date = value.GetValueAsDate((SqlFunctions.DateValue)null);
			return date == null ? defaultValue : new DateTimeValue(date.GetDateTime());
		}
	}
}
