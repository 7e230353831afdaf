namespace DataAccess
{
	internal static class SqlValueDates
	{
		// SqlValue.GetValueAsDate(DateValue) with 088's date type: the value as a DateTimeValue, else the default (DataAccess.7's date parameters, FormulaColumnWrapper's date constants)
		public static DateTimeValue GetValueAsDate(this EvdeFen.Sql.SqlValue value, DateTimeValue defaultValue)
		{
			SqlFunctions.DateValue date = value.GetValueAsDate((SqlFunctions.DateValue)null);
			return date == null ? defaultValue : new DateTimeValue(date.GetDateTime());
		}
	}
}
