using System;

namespace DataAccess
{
	/// <summary>
	/// The year formatter that the YEAR function runs (no part holds it): the year of the date in the value, read as the
	/// other date-part formatters read it (DAYOFMONTH, DAYOFYEAR: an optional input format, else any date; no date is now).
	/// </summary>
	internal class YearImplementation : FormatterBase, IFormatter
	{
		public override string Invoke(string value, params string[] parameters)
		{
			try
			{
				string inputFormat = parameters != null && parameters.Length > 0 ? parameters[0] : null;
				return StringUtil.ay(StringUtil.k(value, DateTimeValue.U(), inputFormat).J());
			}
			catch (Exception ex)
			{
				throw new ProviderException(StringUtil.iH(this), StringUtil.sw(ex));
			}
		}
	}

	/// <summary>The trim formatter that the TRIM function runs (no part holds it): the value without its leading and trailing blanks.</summary>
	internal class StringTrimmer : FormatterBase, IFormatter
	{
		public override string Invoke(string value, params string[] parameters)
		{
			return value == null ? null : value.Trim(' ');
		}
	}
}
