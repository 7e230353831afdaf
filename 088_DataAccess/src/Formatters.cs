using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>DATEADD2 (087's DateAddFunction).</summary>
	internal class gJc : FunctionBase2, IFormatter
	{
		private static KeyValueMap<string, object> datePartIndexes;

		static gJc() {
			datePartIndexes = new KeyValueMap<string, object>();
			datePartIndexes.x("year", (object) 0);
			datePartIndexes.x("yy", (object) 0);
			datePartIndexes.x("yyyy", (object) 0);
			datePartIndexes.x("quarter", (object) 1);
			datePartIndexes.x("qq", (object) 1);
			datePartIndexes.x("q", (object) 1);
			datePartIndexes.x("month", (object) 2);
			datePartIndexes.x("mm", (object) 2);
			datePartIndexes.x("m", (object) 2);
			datePartIndexes.x("dayofyear", (object) 3);
			datePartIndexes.x("dy", (object) 3);
			datePartIndexes.x("y", (object) 3);
			datePartIndexes.x("day", (object) 4);
			datePartIndexes.x("dd", (object) 4);
			datePartIndexes.x("d", (object) 4);
			datePartIndexes.x("week", (object) 5);
			datePartIndexes.x("wk", (object) 5);
			datePartIndexes.x("ww", (object) 5);
			datePartIndexes.x("weekday", (object) 6);
			datePartIndexes.x("dw", (object) 6);
			datePartIndexes.x("hour", (object) 7);
			datePartIndexes.x("hh", (object) 7);
			datePartIndexes.x("minute", (object) 8);
			datePartIndexes.x("mi", (object) 8);
			datePartIndexes.x("n", (object) 8);
			datePartIndexes.x("second", (object) 9);
			datePartIndexes.x("ss", (object) 9);
			datePartIndexes.x("s", (object) 9);
			datePartIndexes.x("millisecond", (object) 10);
			datePartIndexes.x("ms", (object) 10);
			datePartIndexes.x("microsecond", (object) 11);
			datePartIndexes.x("mcs", (object) 11);
			datePartIndexes.x("nanosecond", (object) 12);
			datePartIndexes.x("ns", (object) 12);
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>A new datetime value that results from adding a signed integer to a datepart of the specified date.</returns>
		public override string Evaluate(string[] strParams) {
			if (strParams.Length < 3) {
				throw ErrorFactory.U(StringUtil.iH(this), "You must set one parameter.");
			}
			if (strParams.Length > 4) {
				throw ErrorFactory.U(StringUtil.iH(this), "You must set one parameter.");
			}
			int iDiff = 0;
			try {
				iDiff = Int32.Parse(strParams[1]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "You must provide an integer. Provided [{0}].", new string[] { strParams[1] });
			}
			DateTimeValue dt;
			try {
				dt = DateTimeValue.Parse(strParams[2]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "The value is not a valid datetime. Provided [{0}].", new string[] { strParams[2] });
			}
			string sOutFormat = null;
			if (strParams.Length > 3) {
				sOutFormat = strParams[3];
			}
			string sDatePart = ((strParams[0] == null) ? "" : strParams[0].ToLower());
			int iIndex = -1;
			if (datePartIndexes.ContainsKey(sDatePart)) {
				iIndex = (int) datePartIndexes.J(sDatePart);
			}
			switch (iIndex) {
				case 0:
					dt.AddYears(iDiff);
					break;
				case 1:
					dt.AddMonths((iDiff * 3));
					break;
				case 2:
					dt.AddMonths(iDiff);
					break;
				case 3:
				case 4:
					dt.AddDays(iDiff);
					break;
				case 5:
					dt.AddDays((7 * iDiff));
					break;
				case 6:
					dt.AddDays(iDiff);
					break;
				case 7:
					dt.AddHours(iDiff);
					break;
				case 8:
					dt.AddMinutes(iDiff);
					break;
				case 9:
					dt.AddSeconds(iDiff);
					break;
				case 10:
					dt.AddMilliseconds(iDiff);
					break;
				case 11:
					throw ErrorFactory.U("dateadd", "Microsecond is not yet supported.");
				case 12:
					throw ErrorFactory.U("dateadd", "Nanosecond is not yet supported.");
				default:
					throw ErrorFactory.U("dateadd", "Invalid date part string [{0}].", new string[] { sDatePart });
			}
			if (sOutFormat == null) {
				return dt.ToString();
			}
			return dt.Format(sOutFormat);
		}
	}

	/// <summary>DATEDIFF2 (087's DateDiffFunction).</summary>
	internal class gJR : FunctionBase2, IFormatter
	{
		private static KeyValueMap<string, object> datePartIndexes;

		static gJR() {
			datePartIndexes = new KeyValueMap<string, object>();
			datePartIndexes.x("year", (object) 0);
			datePartIndexes.x("yy", (object) 0);
			datePartIndexes.x("yyyy", (object) 0);
			datePartIndexes.x("quarter", (object) 1);
			datePartIndexes.x("qq", (object) 1);
			datePartIndexes.x("q", (object) 1);
			datePartIndexes.x("month", (object) 2);
			datePartIndexes.x("mm", (object) 2);
			datePartIndexes.x("m", (object) 2);
			datePartIndexes.x("dayofyear", (object) 3);
			datePartIndexes.x("dy", (object) 3);
			datePartIndexes.x("y", (object) 3);
			datePartIndexes.x("day", (object) 4);
			datePartIndexes.x("dd", (object) 4);
			datePartIndexes.x("d", (object) 4);
			datePartIndexes.x("week", (object) 5);
			datePartIndexes.x("wk", (object) 5);
			datePartIndexes.x("ww", (object) 5);
			datePartIndexes.x("weekday", (object) 6);
			datePartIndexes.x("dw", (object) 6);
			datePartIndexes.x("hour", (object) 7);
			datePartIndexes.x("hh", (object) 7);
			datePartIndexes.x("minute", (object) 8);
			datePartIndexes.x("mi", (object) 8);
			datePartIndexes.x("n", (object) 8);
			datePartIndexes.x("second", (object) 9);
			datePartIndexes.x("ss", (object) 9);
			datePartIndexes.x("s", (object) 9);
			datePartIndexes.x("millisecond", (object) 10);
			datePartIndexes.x("ms", (object) 10);
			datePartIndexes.x("microsecond", (object) 11);
			datePartIndexes.x("mcs", (object) 11);
			datePartIndexes.x("nanosecond", (object) 12);
			datePartIndexes.x("ns", (object) 12);
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The difference between two dates.</returns>
		public override string Evaluate(string[] strParams) {
			if (strParams.Length != 3) {
				throw ErrorFactory.U(StringUtil.iH(this), "You must set three parameters.");
			}
			DateTimeValue dtDate1;
			try {
				dtDate1 = DateTimeValue.Parse(strParams[1]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "The value is not a valid datetime. Provided [{0}].", new string[] { strParams[1] });
			}
			DateTimeValue dtDate2;
			try {
				dtDate2 = DateTimeValue.Parse(strParams[2]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "The value is not a valid datetime. Provided [{0}].", new string[] { strParams[2] });
			}
			string sDatePart = ((strParams[0] == null) ? "" : strParams[0].ToLower());
			int iIndex = -1;
			if (datePartIndexes.ContainsKey(sDatePart)) {
				iIndex = (int) datePartIndexes.J(sDatePart);
			}
			switch (iIndex) {
				case 0:
					throw ErrorFactory.U("datediff", "Year is not yet supported.");
				case 1:
					throw ErrorFactory.U("datediff", "Quarter is not yet supported.");
				case 2:
					throw ErrorFactory.U("datediff", "Month is not yet supported.");
				case 3:
					throw ErrorFactory.U("datediff", "Dayofyear is not yet supported.");
				case 4:
					return "" + dtDate2.q(dtDate1, 0);
				case 5:
					throw ErrorFactory.U("datediff", "Week is not yet supported.");
				case 6:
					throw ErrorFactory.U("datediff", "Weekday is not yet supported.");
				case 7:
					return "" + dtDate2.q(dtDate1, 1);
				case 8:
					return "" + dtDate2.q(dtDate1, 2);
				case 9:
					return "" + dtDate2.q(dtDate1, 3);
				case 10:
					return "" + dtDate2.q(dtDate1, 4);
				case 11:
					throw ErrorFactory.U("datediff", "Microsecond is not yet supported.");
				case 12:
					throw ErrorFactory.U("datediff", "Nanosecond is not yet supported.");
				default:
					throw ErrorFactory.U("DataException", "Invalid date part string [{0}].", new string[] { sDatePart });
			}
		}
	}

	/// <summary>DATEFROMPARTS (087's DateFromPartsFunction).</summary>
	internal class gJE : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The datetime value for the specified year, month, and day.</returns>
		public override string Evaluate(string[] strParams) {
			if (strParams.Length != 3) {
				throw ErrorFactory.U(StringUtil.iH(this), "You must set three parameters.");
			}
			int year;
			try {
				year = Int32.Parse(strParams[0]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Year is not a valid value.");
			}
			int month;
			try {
				month = Int32.Parse(strParams[1]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Month is not a valid value.");
			}
			int day;
			try {
				day = Int32.Parse(strParams[2]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Day is not a valid value.");
			}
			return new DateTimeValue(year, month, day).Format("d");
		}
	}

	/// <summary>DATENAME (087's DateNameFunction).</summary>
	internal class gJA : FunctionBase2, IFormatter
	{
		private static KeyValueMap<string, object> datePartIndexes;

		static gJA() {
			datePartIndexes = new KeyValueMap<string, object>();
			datePartIndexes.x("year", (object) 0);
			datePartIndexes.x("yy", (object) 0);
			datePartIndexes.x("yyyy", (object) 0);
			datePartIndexes.x("quarter", (object) 1);
			datePartIndexes.x("qq", (object) 1);
			datePartIndexes.x("q", (object) 1);
			datePartIndexes.x("month", (object) 2);
			datePartIndexes.x("mm", (object) 2);
			datePartIndexes.x("m", (object) 2);
			datePartIndexes.x("dayofyear", (object) 3);
			datePartIndexes.x("dy", (object) 3);
			datePartIndexes.x("y", (object) 3);
			datePartIndexes.x("day", (object) 4);
			datePartIndexes.x("dd", (object) 4);
			datePartIndexes.x("d", (object) 4);
			datePartIndexes.x("week", (object) 5);
			datePartIndexes.x("wk", (object) 5);
			datePartIndexes.x("ww", (object) 5);
			datePartIndexes.x("weekday", (object) 6);
			datePartIndexes.x("dw", (object) 6);
			datePartIndexes.x("hour", (object) 7);
			datePartIndexes.x("hh", (object) 7);
			datePartIndexes.x("minute", (object) 8);
			datePartIndexes.x("mi", (object) 8);
			datePartIndexes.x("n", (object) 8);
			datePartIndexes.x("second", (object) 9);
			datePartIndexes.x("ss", (object) 9);
			datePartIndexes.x("s", (object) 9);
			datePartIndexes.x("millisecond", (object) 10);
			datePartIndexes.x("ms", (object) 10);
			datePartIndexes.x("microsecond", (object) 11);
			datePartIndexes.x("mcs", (object) 11);
			datePartIndexes.x("nanosecond", (object) 12);
			datePartIndexes.x("ns", (object) 12);
			datePartIndexes.x("tzoffset", (object) 13);
			datePartIndexes.x("tz", (object) 13);
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The specified date part of the specified date.</returns>
		public override string Evaluate(string[] strParams) {
			if (strParams.Length != 2) {
				throw ErrorFactory.U(StringUtil.iH(this), "Two parameters are required.");
			}
			if ((strParams[0] == null) || (strParams[0].Length <= 0)) {
				throw ErrorFactory.U(StringUtil.iH(this), "The date part cannot be null.");
			}
			string strDateTime = strParams[1];
			DateTimeValue dt;
			try {
				dt = DateTimeValue.Parse(strDateTime);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Invalid date-time string.");
			}
			int iDateIndex = -1;
			if (datePartIndexes.ContainsKey(strParams[0].ToLower())) {
				iDateIndex = (int) datePartIndexes.J(strParams[0].ToLower());
			}
			switch (iDateIndex) {
				case 0:
					return "" + dt.J();
				case 1:
					return "" + (((dt.f() - 1) / 3) + 1);
				case 2:
					return dt.Format("MMMM");
				case 3:
					return "" + dt.ic();
				case 4:
					return "" + dt.b();
				case 5:
					var cal = new GregorianCalendar();
					return "" + cal.GetWeekOfYear(dt.iN(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
				case 6:
					return dt.Format("dddd");
				case 7:
					return "" + dt.GetHour();
				case 8:
					return "" + dt.GetMinute();
				case 9:
					return "" + dt.GetSecond();
				case 10:
					return "" + dt.GetMillisecond();
				case 11:
					return dt.Format("");
				case 12:
					return dt.Format("");
				case 13:
					throw ErrorFactory.U(StringUtil.iH(this), "TZoffset is not yet supported.");
				default:
					throw new Exception(ErrorFactory.Y("Invalid date-part string."));
			}
		}
	}

	/// <summary>DATEPART (087's DatePartFunction).</summary>
	internal class gJU : FunctionBase2, IFormatter
	{
		private static KeyValueMap<string, object> datePartIndexes;

		static gJU() {
			datePartIndexes = new KeyValueMap<string, object>();
			datePartIndexes.x("year", (object) 0);
			datePartIndexes.x("yy", (object) 0);
			datePartIndexes.x("yyyy", (object) 0);
			datePartIndexes.x("quarter", (object) 1);
			datePartIndexes.x("qq", (object) 1);
			datePartIndexes.x("q", (object) 1);
			datePartIndexes.x("month", (object) 2);
			datePartIndexes.x("mm", (object) 2);
			datePartIndexes.x("m", (object) 2);
			datePartIndexes.x("dayofyear", (object) 3);
			datePartIndexes.x("dy", (object) 3);
			datePartIndexes.x("y", (object) 3);
			datePartIndexes.x("day", (object) 4);
			datePartIndexes.x("dd", (object) 4);
			datePartIndexes.x("d", (object) 4);
			datePartIndexes.x("week", (object) 5);
			datePartIndexes.x("wk", (object) 5);
			datePartIndexes.x("ww", (object) 5);
			datePartIndexes.x("weekday", (object) 6);
			datePartIndexes.x("dw", (object) 6);
			datePartIndexes.x("hour", (object) 7);
			datePartIndexes.x("hh", (object) 7);
			datePartIndexes.x("minute", (object) 8);
			datePartIndexes.x("mi", (object) 8);
			datePartIndexes.x("n", (object) 8);
			datePartIndexes.x("second", (object) 9);
			datePartIndexes.x("ss", (object) 9);
			datePartIndexes.x("s", (object) 9);
			datePartIndexes.x("millisecond", (object) 10);
			datePartIndexes.x("ms", (object) 10);
			datePartIndexes.x("microsecond", (object) 11);
			datePartIndexes.x("mcs", (object) 11);
			datePartIndexes.x("nanosecond", (object) 12);
			datePartIndexes.x("ns", (object) 12);
			datePartIndexes.x("tzoffset", (object) 13);
			datePartIndexes.x("tz", (object) 13);
			datePartIndexes.x("iso_week", (object) 14);
			datePartIndexes.x("isowk", (object) 14);
			datePartIndexes.x("isoww", (object) 14);
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The specified date part of the specified date.</returns>
		public override string Evaluate(string[] strParams) {
			if (strParams.Length < 2) {
				throw ErrorFactory.U(StringUtil.iH(this), "You must set at least two parameters.");
			}
			if (strParams.Length > 3) {
				throw ErrorFactory.U(StringUtil.iH(this), "You can set at most three parameters.");
			}
			if ((strParams[0] == null) || (strParams[0].Length <= 0)) {
				throw ErrorFactory.U(StringUtil.iH(this), "The date part cannot be null.");
			}
			string strDateTime = strParams[1];
			string strIncWeek = "";
			string strDatePart = strParams[0].ToLower();
			if (strParams.Length > 2) {
				strIncWeek = strParams[2];
			}
			DateTimeValue dt;
			try {
				dt = DateTimeValue.Parse(strDateTime);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Invalid date-time string.");
			}
			int iFirstDay = 7;
			bool bInputErr = false;
			try {
				if ((strIncWeek != null) && (strIncWeek.Length > 0)) {
					iFirstDay = Int32.Parse(strIncWeek);
				}
				if ((iFirstDay >= 1) && (iFirstDay <= 7)) {
					bInputErr = true;
				}
			}
			catch (Exception) {
				bInputErr = false;
			}
			if (!bInputErr) {
				throw ErrorFactory.U(StringUtil.iH(this), "The datefirst parameter must be an integer from 1 to 7.");
			}
			iFirstDay = ((iFirstDay % 7) + 1);
			int iDateIndex = -1;
			if (datePartIndexes.ContainsKey(strDatePart)) {
				iDateIndex = (int) datePartIndexes.J(strDatePart);
			}
			switch (iDateIndex) {
				case 0:
					return "" + dt.J();
				case 1:
					return "" + (((dt.f() - 1) / 3) + 1);
				case 2:
					return "" + dt.f();
				case 3:
					return "" + dt.ic();
				case 4:
					return "" + dt.b();
				case 5:
					return "" + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dt.iN(), CalendarWeekRule.FirstDay, (DayOfWeek) (iFirstDay - 1));
				case 6:
					int wd = (((int) dt.iY()) + 1);
					if (wd >= iFirstDay) {
						return "" + (wd - iFirstDay + 1);
					}
					return "" + (wd - iFirstDay + 8);
				case 7:
					return "" + dt.GetHour();
				case 8:
					return "" + dt.GetMinute();
				case 9:
					return "" + dt.GetSecond();
				case 10:
					return "" + dt.GetMillisecond();
				case 11:
					return dt.Format("");
				case 12:
					return dt.Format("");
				case 13:
					throw ErrorFactory.U(StringUtil.iH(this), "TZoffset is not yet supported.");
				case 14:
					return "" + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dt.iN(), CalendarWeekRule.FirstDay, (DayOfWeek) (iFirstDay - 1));
				default:
					throw new Exception(ErrorFactory.Y("Invalid date-part string."));
			}
		}
	}

	/// <summary>DATETIME2FROMPARTS (087's DateTime2FromPartsFunction).</summary>
	internal class gJz : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The datetime value for the specified year, month, and day.</returns>
		public override string Evaluate(string[] strParams) {
			if (strParams.Length != 8) {
				throw ErrorFactory.U(StringUtil.iH(this), "Eight parameters are required.");
			}
			int year;
			try {
				year = Int32.Parse(strParams[0]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Year is not a valid value.");
			}
			int month;
			try {
				month = Int32.Parse(strParams[1]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Month is not a valid value.");
			}
			int day;
			try {
				day = Int32.Parse(strParams[2]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Day is not a valid value.");
			}
			int hour;
			try {
				hour = Int32.Parse(strParams[3]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Hour is not a valid value.");
			}
			int minute;
			try {
				minute = Int32.Parse(strParams[4]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Minutes is not a valid value.");
			}
			int seconds;
			try {
				seconds = Int32.Parse(strParams[5]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Seconds is not a valid value.");
			}
			int fraction;
			try {
				fraction = Int32.Parse(strParams[6]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Fraction is not valid.");
			}
			int precision;
			try {
				precision = Int32.Parse(strParams[7]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Precision parameter is not valid.");
			}
			string sOutput = new DateTimeValue(year, month, day, hour, minute, seconds, 0).Format("yyyy-MM-dd HH:mm:ss");
			string sFrac = "" + fraction;
			if (precision > sFrac.Length) {
				for (var i = (precision - sFrac.Length); i > 0; i--) {
					sFrac = sFrac + "0";
				}
			}
			else if (precision <= 0) {
				sFrac = "";
			}
			else {
				sFrac = sFrac.Substring(0, precision);
			}
			if (sFrac.Length > 0) {
				sOutput = ((sOutput + ".") + sFrac);
			}
			return sOutput;
		}
	}

	/// <summary>DATETIMEFROMPARTS (087's DateTimeFromPartsFunction).</summary>
	internal class gMn : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The datetime value for the specified date and time.</returns>
		public override string Evaluate(string[] strParams) {
			if (strParams.Length != 7) {
				throw ErrorFactory.U(StringUtil.iH(this), "You must set seven parameters.");
			}
			int year;
			try {
				year = Int32.Parse(strParams[0]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Year is not a valid value.");
			}
			int month;
			try {
				month = Int32.Parse(strParams[1]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Month is not a valid value.");
			}
			int day;
			try {
				day = Int32.Parse(strParams[2]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Day is not a valid value.");
			}
			int hour;
			try {
				hour = Int32.Parse(strParams[3]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Hour is not a valid value.");
			}
			int minute;
			try {
				minute = Int32.Parse(strParams[4]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Minutes is not a valid value.");
			}
			int seconds;
			try {
				seconds = Int32.Parse(strParams[5]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Seconds is not a valid value.");
			}
			int millis;
			try {
				millis = Int32.Parse(strParams[6]);
			}
			catch (Exception) {
				throw ErrorFactory.U(StringUtil.iH(this), "Milliseconds are not a valid value.");
			}
			return new DateTimeValue(year, month, day, hour, minute, seconds, millis).Format("yyyy-MM-dd HH:mm:ss.fff");
		}
	}

	/// <summary>DAY2 (087's DayFunction).</summary>
	internal class DayFunction2 : FunctionBase2, IFormatter
	{
		/// <summary>
		/// One formatter instance serves every DAY call. It gets no per-call state, only the date
		/// string and an empty argument list.
		/// </summary>
		private static DayOfMonth dayFormatter = new DayOfMonth();

		public override string Evaluate(string[] args)
		{
			// Exactly one argument is accepted. The date string goes to the formatter unchanged.
			if (args.Length != 1)
			{
				throw ErrorFactory.U("DAY", "You must set one parameter.");
			}
			return dayFormatter.Format(args[0], new string[0]);
		}
	}

	/// <summary>DEGREES (087's DegreesFunction).</summary>
	internal class DegreesFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw ErrorFactory.U("DEGREES", "You must set one parameter.");
			}
			// TryParseDouble reports the parsed number through this one-element array.
			double[] value = new double[1];
			if (!NumericParser.D(args[0], value))
			{
				// If this call returns instead of throwing, value[0] keeps its default of 0 and
				// the result is "0".
				NumericParser.l("DEGREES", args[0]);
			}
			// string.Concat formats the double with the current culture.
			return string.Concat(FormatterNumbers.ToDegrees(value[0]));
		}
	}

	/// <summary>EOMONTH (087's EomonthFunction).</summary>
	internal class gMS : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "At least one parameter is required.");
			}
			// One or two arguments are accepted. A single argument means an offset of 0.
			if (args.Length > 2)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set two parameters.");
			}
			string startDate = args[0];
			// An empty or null month text leaves monthsToAdd at 0.
			string monthsText = "";
			if (args.Length > 1)
			{
				monthsText = args[1];
			}
			int monthsToAdd = 0;
			if (startDate == null || startDate.Length <= 0)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "The value for start_date is not a valid date.");
			}
			DateTimeValue date = null;
			try
			{
				// Any parse failure gets the same localized message, so the original exception
				// detail is dropped.
				date = DateTimeValue.Parse(startDate);
			}
			catch (Exception)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "The value for start_date is not a valid date.");
			}
			try
			{
				if (monthsText != null && monthsText.Length > 0)
				{
					// int.Parse rejects fractions and values outside the int range. Both are
					// reported as "must be an integer".
					monthsToAdd = int.Parse(monthsText);
				}
			}
			catch (Exception)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "The value for month_to_add must be an integer.");
			}
			// Move into the month after the target month, then take the day before the 1st of that
			// month. Example: 2024-01-15 with offset 1 moves into March, and 2024-03-01 minus one
			// day gives 2024-02-29.
			date.AddMonths(monthsToAdd + 1);
			DateTimeValue lastDay = new DateTimeValue(date.J(), date.f(), 1);
			lastDay.AddDays(-1);
			return lastDay.Format("yyyy-MM-dd");
		}
	}

	/// <summary>ENDSWITH2 (087's EndsWithFunction).</summary>
	internal class gMg : FunctionBase2, IFormatter
	{
		private static EndsWith endsWithFormatter = new EndsWith();

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "Two parameters are required.");
			}
			// The formatter takes the suffix first. Next comes the text returned on a match ("1"),
			// then the text returned otherwise ("0").
			string[] formatArgs = new string[3];
			formatArgs[0] = args[1];
			formatArgs[1] = "1";
			formatArgs[2] = "0";
			return endsWithFormatter.Format(args[0], formatArgs);
		}
	}

	/// <summary>EXP (087's ExpFunction).</summary>
	internal class ExpFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] args)
		{
			// The input is parsed as a float, so it loses precision before being widened to
			// double. EXP(1.1) works on the float nearest 1.1.
			float[] value = new float[1];
			if (args.Length != 1)
			{
				throw ErrorFactory.U("EXP", "You must set one parameter.");
			}
			if (!NumericParser.b(args[0], value))
			{
				// If this call returns instead of throwing, value[0] stays 0 and the result is
				// "1".
				FormatterNumbers.ThrowCastToFloat("EXP", args[0]);
			}
			return string.Concat(Math.Pow(2.718281828459045, (double)value[0]));
		}
	}

	/// <summary>EXPR2 (087's ExprFunction).</summary>
	internal class ExprFunction2 : FunctionBase2, IFormatter
	{
		/// <summary>
		/// The cache is per instance and keyed by the exact expression text. Nothing in this class
		/// removes entries.
		/// </summary>
		private KeyValueMap<string, Expression> parserCache = new KeyValueMap<string, Expression>();

		public override string Evaluate(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.U("EXPR", "You must set one parameter.");
			}
			string expression = args[0];
			Expression parser = null;
			// Only a successful parse is stored, so an expression that fails to parse is parsed
			// again on every call.
			if (!this.parserCache.ContainsKey(expression))
			{
				try
				{
					parser = Expression.Parse(expression);
					this.parserCache.x(expression, parser);
				}
				catch (Exception exception)
				{
					// Parse errors and evaluation errors both surface as a ProviderException
					// tagged EXPR.
					throw new ProviderException("EXPR", StringUtil.GetMessage(exception));
				}
			}
			else
			{
				parser = this.parserCache.J(expression);
			}
			// Arguments after the expression become the parameters. With only the expression, this
			// array is empty.
			string[] parameters = new string[args.Length - 1];
			Array.Copy(args, 1, parameters, 0, args.Length - 1);
			try
			{
				return parser.EvaluateToString(parameters);
			}
			catch (ExpressionException expressionException)
			{
				throw new ProviderException("EXPR", StringUtil.GetMessage(expressionException));
			}
		}
	}

	/// <summary>FLOOR2 (087's FloorFunction2).</summary>
	internal class FloorFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] args)
		{
			double[] value = new double[1];
			if (args.Length != 1)
			{
				throw ErrorFactory.U("FLOOR", "You must set one parameter.");
			}
			if (!NumericParser.D(args[0], value))
			{
				// If this call returns instead of throwing, value[0] stays 0 and the result is
				// "0".
				NumericParser.l("FLOOR", args[0]);
			}
			// Math.Floor rounds toward negative infinity, so -2.5 gives -3 and 2.5 gives 2.
			return string.Concat(FormatterNumbers.ToLong(Math.Floor(value[0])));
		}
	}

	/// <summary>FORMAT (087's FormatFunction).</summary>
	internal class gMW : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] args)
		{
			if (args == null || args.Length != 2)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "Two parameters are required.");
			}
			string value = args[0];
			string format = args[1];
			// The date interpretation is tried first. A value that parses as both a date and a
			// number is formatted as a date.
			try
			{
				return DateTimeValue.Parse(value).Format(format);
			}
			catch (Exception)
			{
			}
			decimal number = new decimal();
			// The number is read with the invariant culture and any number style. ToString(format)
			// then formats it with the current culture.
			if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
			{
				return number.ToString(format);
			}
			// A value that is neither a date nor a number comes back unchanged, and the format is
			// ignored.
			return value;
		}
	}

	/// <summary>GETDATE (087's gMX).</summary>
	internal class gMX : CurrentTimestampFunction2, IFormatter
	{
	}

	/// <summary>GETUTCDATE (087's gMH).</summary>
	internal class gMH : gcl, IFormatter
	{
	}

	/// <summary>INDEXOF (087's gMt).</summary>
	internal class gMt : FunctionBase2, IFormatter
	{
		private static IndexOfFormatter indexOfFormatter = new IndexOfFormatter();

		public override string Evaluate(string[] args)
		{
			// Two or three arguments are accepted. The searched text is the formatter input, and
			// the other arguments shift down by one place.
			if (args.Length < 2)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set at least two parameters.");
			}
			if (args.Length > 3)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You can set at most three parameters.");
			}
			// With two arguments only the text to find is passed, so the formatter's own default
			// start position applies.
			if (args.Length == 2)
			{
				string[] searchArgs = new string[1];
				searchArgs[0] = args[1];
				return indexOfFormatter.Format(args[0], searchArgs);
			}
			string[] searchArgsWithStart = new string[2];
			searchArgsWithStart[0] = args[1];
			searchArgsWithStart[1] = args[2];
			return indexOfFormatter.Format(args[0], searchArgsWithStart);
		}
	}

	/// <summary>ISDATE (087's gMb).</summary>
	internal class gMb : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "At least one parameter is required.");
			}
			if (args.Length > 2)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set two parameters.");
			}
			string date = args[0];
			string format = "";
			if (args.Length > 1)
			{
				format = args[1];
			}
			// Null or empty input gives "0" rather than an error.
			if (date == null || date.Length <= 0)
			{
				return "0";
			}
			string result = "0";
			// Only whether parsing throws matters, and the parsed value is discarded. A given
			// format selects exact-format parsing; otherwise the general parser is used.
			try
			{
				if (format != null && format.Length > 0)
				{
					DateTimeValue.Parse(date, format);
				}
				else
				{
					DateTimeValue.Parse(date);
				}
				result = "1";
			}
			catch (Exception)
			{
				result = "0";
			}
			return result;
		}
	}

	/// <summary>ISNULL (087's IsNullFunction).</summary>
	internal class IsNullFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.U("isnull", "Two parameters are required.");
			}
			// An empty string counts as null, so ISNULL('', 'x') returns 'x'. The replacement is
			// returned as given, even if it is null itself.
			if (args[0] == null || args[0].Length <= 0)
			{
				return args[1];
			}
			return args[0];
		}
	}

	/// <summary>LEFT (087's LeftFunction).</summary>
	internal class LeftFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 2)
			{
				throw ErrorFactory.U("left", "Two parameters are required.");
			}
			if (a[0] == null)
			{
				return null;
			}
			string text = a[0];
			int count = -1;
			// A count that can't be parsed is left at -1 and is then rejected as a negative count.
			try
			{
				count = int.Parse(a[1]);
			}
			catch (Exception)
			{
			}
			if (count < 0)
			{
				throw ErrorFactory.U("left", "The count value requires a positive number.");
			}
			// A count larger than the string returns the whole string.
			return StringSlicer.T(text, 0, Math.Min(text.Length, count));
		}
	}

	/// <summary>LEN (087's LengthFunction).</summary>
	internal class gMA : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set one parameter.");
			}
			// The formatter is shared static state, so its Format method must not keep data
			// between calls.
			return gMA.lengthFormatter.Format(a[0], new string[0]);
		}

		private static StringLength lengthFormatter = new StringLength();
	}

	/// <summary>LOG (087's LogFunction).</summary>
	internal class LogFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length < 1)
			{
				throw ErrorFactory.U("LOG", "At least one parameter is required.");
			}
			var array = new double[1];
			if (!NumericParser.D(a[0], array))
			{
				NumericParser.l("LOG", a[0]);
			}
			double value = array[0];
			// The default base is e, so the ratio reduces to ln(x).
			double logBase = 2.718281828459045;
			if (a.Length > 1)
			{
				if (!NumericParser.D(a[1], array))
				{
					NumericParser.l("LOG", a[1]);
				}
				logBase = array[0];
			}
			// Zero, negative values or a base of 1 give Infinity or NaN, which come back as text
			// rather than an error.
			return string.Concat(Math.Log(value) / Math.Log(logBase));
		}
	}

	/// <summary>LOG10 (087's Log10Function).</summary>
	internal class Log10Function2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length < 1)
			{
				throw ErrorFactory.U("LOG10", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericParser.D(a[0], array))
			{
				NumericParser.l("LOG10", a[0]);
			}
			// Any extra arguments are ignored.
			return string.Concat(Math.Log10(array[0]));
		}
	}

	/// <summary>LOWER (087's LowerFunction).</summary>
	internal class LowerFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U("lower", "You must set one parameter.");
			}
			if (a[0] == null)
			{
				return null;
			}
			// ToLower uses the current culture, so the result can differ between locales.
			return a[0].ToLower();
		}
	}

	/// <summary>LTRIM (087's LeftTrimFunction).</summary>
	internal class gYo : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set one parameter.");
			}
			// An empty option array is passed because the formatter takes no options here.
			return gYo.trimFormatter.Format(a[0], new string[0]);
		}

		private static TrimLeadingFormatter trimFormatter = new TrimLeadingFormatter();
	}

	/// <summary>MONTH2 (087's MonthFunction).</summary>
	internal class MonthFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U("MONTH", "You must set one parameter.");
			}
			// Exactly one argument is accepted, and the month comes back as a string.
			return MonthFunction2.monthFormatter.Format(a[0], new string[0]);
		}

		private static MonthFormatter monthFormatter = new MonthFormatter();
	}

	/// <summary>NCHAR (087's NcharFunction).</summary>
	internal class gYg : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set one parameter.");
			}
			if (a[0] == null)
			{
				// A null input returns the NUL character rather than null.
				return "\0";
			}
			int code = -1;
			try
			{
				code = int.Parse(a[0]);
			}
			catch (Exception)
			{
			}
			// A code that can't be parsed is -1. Anything outside 0..65535 returns null, even
			// though the info text says 0..255.
			if (code < 0 || code > 65535)
			{
				return null;
			}
			return ((char)code).ToString();
		}
	}

	/// <summary>PATINDEX (087's PatIndexFunction).</summary>
	internal class PatIndexFunction2 : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Only a leading and/or trailing % is supported. The rest of the pattern is used as a
		/// regular expression.
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a[0] == null || a[0].Length <= 0)
			{
				return null;
			}
			string text = a[0];
			bool startsWithWildcard = false;
			bool endsWithWildcard = false;
			if (text.StartsWith("%"))
			{
				startsWithWildcard = true;
			}
			if (text.EndsWith("%"))
			{
				endsWithWildcard = true;
			}
			// With % on both ends the match may occur anywhere. With % only at the start it is
			// anchored to the end ("$"), and with % only at the end it is anchored to the start
			// ("^").
			if (startsWithWildcard && endsWithWildcard)
			{
				text = StringSlicer.T(text, 1, text.Length - 1);
			}
			else if (startsWithWildcard && !endsWithWildcard)
			{
				text = StringSlicer.T(text, 1) + "$";
			}
			else if (!startsWithWildcard && endsWithWildcard)
			{
				text = "^" + StringSlicer.T(text, 0, text.Length - 1);
			}
			else
			{
				// A pattern with no % at all never matches, so it returns 0.
				return "0";
			}
			var stringBuilder = new TextBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '_')
				{
					// '_' becomes ".", which matches exactly one character.
					stringBuilder.Append(".");
				}
				else
				{
					stringBuilder.Append(c);
				}
			}
			text = stringBuilder.ToString();
			var regex = new System.Text.RegularExpressions.Regex(text,
				System.Text.RegularExpressions.RegexOptions.Singleline);
			var match = regex.Match(a[1]);
			if (match.Success)
			{
				// Results are 1-based. For example, "%cd%" against "abcd" gives 3.
				return string.Concat(match.Index + 1);
			}
			return "0";
		}
	}

	/// <summary>PI (087's PiFunction).</summary>
	internal class PiFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 0)
			{
				throw ErrorFactory.U("PI", "No parameters are accepted.");
			}
			return string.Concat(3.141592653589793);
		}
	}

	/// <summary>POWER (087's PowerFunction).</summary>
	internal class PowerFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 2)
			{
				throw ErrorFactory.U("POWER", "Two parameters are required.");
			}
			var array = new double[1];
			if (!NumericParser.D(a[0], array))
			{
				NumericParser.l("POWER", a[0]);
			}
			double baseValue = array[0];
			if (!NumericParser.D(a[1], array))
			{
				NumericParser.l("POWER", a[1]);
			}
			double exponent = array[0];
			// Overflow gives Infinity, and a negative base with a fractional exponent gives NaN.
			// Both come back as text.
			return string.Concat(Math.Pow(baseValue, exponent));
		}
	}

	/// <summary>QUOTENAME (087's gYI).</summary>
	internal class gYI : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Wraps an identifier in delimiters and doubles any closing delimiter that appears inside
		/// it.
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a.Length < 1)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "At least one parameter is required.");
			}
			if (a.Length > 2)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set two parameters.");
			}
			// Null, empty, or longer than 128 characters returns null.
			if (a[0] == null || a[0].Length <= 0 || a[0].Length > 128)
			{
				return null;
			}
			string text = a[0];
			char c;
			// Only the first character of the quote argument is used. Brackets are the default.
			if (a.Length <= 1 || a[1] == null || a[1].Length <= 0)
			{
				c = ']';
			}
			else
			{
				c = a[1][0];
			}
			// '[' and ']' both mean bracket quoting, and ']' is the character that gets escaped.
			// For example, "a]b" becomes "[a]]b]".
			if (c == '[')
			{
				c = ']';
			}
			var stringBuilder = new TextBuilder();
			if (c == ']')
			{
				stringBuilder.Append('[');
			}
			else
			{
				stringBuilder.Append(c);
			}
			for (int i = 0; i < text.Length; i++)
			{
				char current = text[i];
				if (current == c)
				{
					// Each occurrence of the closing delimiter is doubled, so the result stays a
					// single identifier.
					stringBuilder.Append(current).Append(current);
				}
				else
				{
					stringBuilder.Append(current);
				}
			}
			stringBuilder.Append(c);
			return stringBuilder.ToString();
		}
	}

	/// <summary>RADIANS (087's RadiansFunction2).</summary>
	internal class RadiansFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length < 1)
			{
				throw ErrorFactory.U("RADIANS", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericParser.D(a[0], array))
			{
				NumericParser.l("RADIANS", a[0]);
			}
			// Only the first argument is read, and extra arguments are ignored.
			return string.Concat(FormatterNumbers.ToRadians(array[0]));
		}
	}

	/// <summary>RAND2 (087's RandFunction2).</summary>
	internal class RandFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length == 0)
			{
				return string.Concat(FormatterNumbers.RandomValue());
			}
			var array = new int[1];
			if (!FormatterNumbers.TryParseInt(a[0], array))
			{
				FormatterNumbers.ThrowCastToInteger("RAND", a[0]);
			}
			// The seed must parse as an int and is widened to long.
			return string.Concat(FormatterNumbers.RandomFromSeed((long)array[0]));
		}
	}

	/// <summary>REPLACE2 (087's gYP).</summary>
	internal class gYP : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a == null || a.Length != 3)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set three parameters.");
			}
			// A null in any of the three arguments returns null.
			if (a[0] == null || a[1] == null || a[2] == null)
			{
				return null;
			}
			// The pattern is passed first and the replacement second. Behaviour for an empty
			// pattern is left to the formatter.
			return gYP.replaceFormatter.Format(a[0], new string[]
			{
				a[1],
				a[2]
			});
		}

		private static ReplaceFormatter replaceFormatter = new ReplaceFormatter();
	}

	/// <summary>REPLICATE (087's gYX).</summary>
	internal class gYX : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 2)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set two parameters.");
			}
			if (a[0] == null)
			{
				// A null string returns an empty string, not null.
				return "";
			}
			int count = 0;
			try
			{
				count = int.Parse(a[1]);
			}
			catch (Exception)
			{
				throw ErrorFactory.U("replicate", "You must provide a positive number for the repeat count.");
			}
			// A count of zero or less returns null.
			if (count < 1)
			{
				return null;
			}
			var stringBuilder = new TextBuilder();
			string text = a[0];
			while (count > 0)
			{
				stringBuilder.Append(text);
				count--;
			}
			return stringBuilder.ToString();
		}
	}

	/// <summary>REVERSE (087's ReverseFunction2).</summary>
	internal class ReverseFunction2 : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Reverses the characters of a string. A null input returns null.
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U("reverse", "You must set one parameter.");
			}
			if (a[0] == null)
			{
				return null;
			}
			char[] chars = a[0].ToCharArray();
			// The reversal works on UTF-16 code units, so surrogate pairs are split.
			Array.Reverse(chars);
			return new string(chars);
		}
	}

	/// <summary>RIGHT (087's RightFunction2).</summary>
	internal class RightFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 2)
			{
				throw ErrorFactory.U("right", "You must set two parameters.");
			}
			if (a[0] == null)
			{
				return null;
			}
			string text = a[0];
			int count = -1;
			try
			{
				count = int.Parse(a[1]);
			}
			catch (Exception)
			{
			}
			// A count that can't be parsed stays -1 and is rejected here.
			if (count < 0)
			{
				throw ErrorFactory.U("right", "You must provide a positive number for the characters to count.");
			}
			// If the count is larger than the string, the start is clamped to 0 and the whole
			// string is returned.
			return StringSlicer.T(text, Math.Max(0, text.Length - count), text.Length);
		}
	}

	/// <summary>ROUND2 (087's RoundFunction2).</summary>
	internal class RoundFunction2 : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Rounds or truncates, keeping the same number of decimal places as the input text.
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a.Length < 2)
			{
				throw ErrorFactory.U("ROUND", "You must set at least two parameters.");
			}
			if (a.Length > 3)
			{
				throw ErrorFactory.U("ROUND", "You can set at most three parameters.");
			}
			// The number of digits after the first "." in the input sets the output scale. For
			// example, "2.345" gives 3.
			int dot = a[0].IndexOf('.');
			int decimals = 0;
			if (dot > -1)
			{
				decimals = a[0].Substring(dot + 1).Length;
			}
			var values = new double[1];
			if (!NumericParser.D(a[0], values))
			{
				NumericParser.l("ROUND", a[0]);
			}
			var lengths = new int[1];
			if (!FormatterNumbers.TryParseInt(a[1], lengths))
			{
				FormatterNumbers.ThrowCastToInteger("ROUND", a[1]);
			}
			bool truncate = false;
			var modes = new int[1];
			if (a.Length > 2)
			{
				if (!FormatterNumbers.TryParseInt(a[2], modes))
				{
					FormatterNumbers.ThrowCastToInteger("ROUND", a[2]);
				}
				if (modes[0] != 0)
				{
					truncate = true;
				}
			}
			// The value is first rounded to its own scale to clear binary noise, and then to the
			// requested length.
			double rounded = FormatterNumbers.RoundToDigits(decimals, values[0]);
			if (truncate)
			{
				rounded = FormatterNumbers.FloorToDigits(lengths[0], rounded);
			}
			else
			{
				rounded = FormatterNumbers.RoundToDigits(lengths[0], rounded);
			}
			// "0" keeps a zero integer part, so 0.46 prints as "0.460" rather than ".460".
			string format = "0";
			if (decimals > 0)
			{
				// For example, with 3 decimals the format becomes "0.000", so "2.345" rounded to 2
				// places prints as "2.350".
				format = format + "." + new gYX().Evaluate(new string[]
				{
					"0",
					string.Concat(decimals)
				});
			}
			return rounded.ToString(format);
		}
	}

	/// <summary>RTRIM (087's RightTrimFunction).</summary>
	internal class gYd : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set one parameter.");
			}
			// Exactly one argument is accepted. An empty option array is passed to the formatter.
			return gYd.trimFormatter.Format(a[0], new string[0]);
		}

		private static TrimTrailingFormatter trimFormatter = new TrimTrailingFormatter();
	}

	/// <summary>SIGN (087's SignFunction2).</summary>
	internal class SignFunction2 : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Returns the sign as "-1", "0" or "1".
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U("SIGN", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericParser.D(a[0], array))
			{
				NumericParser.l("SIGN", a[0]);
			}
			// Negative zero compares equal to 0.0, so it gives "0". NaN fails both tests and gives
			// "1".
			if (array[0] == 0.0)
			{
				return "0";
			}
			if (array[0] < 0.0)
			{
				return "-1";
			}
			return "1";
		}
	}

	/// <summary>SIN (087's SinFunction2).</summary>
	internal class SinFunction2 : FunctionBase2, IFormatter
	{
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U("SIN", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericParser.D(a[0], array))
			{
				NumericParser.l("SIN", a[0]);
			}
			// Very large angles lose precision, and infinity gives NaN as text.
			return string.Concat(Math.Sin(array[0]));
		}
	}

	/// <summary>SMALLDATETIMEFROMPARTS (087's gYM).</summary>
	internal class gYM : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Builds a date and time to the minute from five integer parts, with seconds fixed at 0.
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a.Length != 5)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set five parameters.");
			}
			// Each part is parsed on its own so that the error names the field that failed.
			int year;
			try
			{
				year = int.Parse(a[0]);
			}
			catch (Exception)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "Year is not a valid value.");
			}
			int month;
			try
			{
				month = int.Parse(a[1]);
			}
			catch (Exception)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "Month is not a valid value.");
			}
			int day;
			try
			{
				day = int.Parse(a[2]);
			}
			catch (Exception)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "Day is not a valid value.");
			}
			int hour;
			try
			{
				hour = int.Parse(a[3]);
			}
			catch (Exception)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "Hour is not a valid value.");
			}
			int minute;
			try
			{
				minute = int.Parse(a[4]);
			}
			catch (Exception)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "Minutes is not a valid value.");
			}
			// Range checks on the month, day, hour and minute are left to DateTimeValue.
			var date = new DateTimeValue(year, month, day, hour, minute, 0, 0);
			// The output always has a zero seconds field, for example "2020-01-02 03:04:00".
			return date.Format("yyyy-MM-dd HH:mm:ss");
		}
	}

	/// <summary>SOUNDEX (087's gYY).</summary>
	internal class gYY : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Builds a four-character code: the first character as given, then digits for the letters
		/// that follow.
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set one parameter.");
			}
			if (a[0] == null)
			{
				// Null and empty input both give "0000".
				return "0000";
			}
			if (a[0] != null && a[0].Length == 0)
			{
				return "0000";
			}
			// Uppercasing first lets the letter cases below match either case.
			a[0] = a[0].ToUpper();
			string text;
			char c = a[0][0];
			text = c.ToString();
			// Vowels, H, W, Y and non-letters add nothing. Repeated codes are not merged, so
			// "BOBB" gives "B11".
			for (int i = 1; i < a[0].Length && text.Length < 4; i++)
			{
				switch (a[0][i])
				{
				case 'B':
				case 'F':
				case 'P':
				case 'V':
					text += "1";
					break;
				case 'C':
				case 'G':
				case 'J':
				case 'K':
				case 'Q':
				case 'S':
				case 'X':
				case 'Z':
					text += "2";
					break;
				case 'D':
				case 'T':
					text = text + 3;
					break;
				case 'L':
					text = text + 4;
					break;
				case 'M':
				case 'N':
					text = text + 5;
					break;
				case 'R':
					text = text + 6;
					break;
				}
			}
			// Short codes are padded with zeros, so "A" becomes "A000".
			while (text.Length < 4)
			{
				text += "0";
			}
			return text;
		}
	}

	/// <summary>SPACE (087's gYc).</summary>
	internal class gYc : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Returns a string of spaces of the given length.
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a.Length != 1)
			{
				throw ErrorFactory.U(StringUtil.iH(this), "You must set one parameter.");
			}
			if (a[0] == null)
			{
				return "";
			}
			// A count that can't be parsed stays 0, so bad or negative input returns an empty
			// string.
			int count = 0;
			try
			{
				count = int.Parse(a[0]);
			}
			catch (Exception)
			{
			}
			string text = "";
			while (count > 0)
			{
				// Building the string by repeated concatenation makes large counts quadratic in
				// cost.
				text += " ";
				count--;
			}
			return text;
		}
	}

	/// <summary>SQRT2 (087's SqrtFunction2).</summary>
	internal class SqrtFunction2 : FunctionBase2, IFormatter
	{
		internal static byte[] ByteBuffer;

		/// <summary>
		/// Square root. Negative input gives NaN as text instead of an error.
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a.Length < 1)
			{
				throw ErrorFactory.U("SQRT", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericParser.D(a[0], array))
			{
				NumericParser.l("SQRT", a[0]);
			}
			// Only the first argument is used, and extras are ignored.
			return string.Concat(Math.Sqrt(array[0]));
		}
	}

	/// <summary>SQUARE (087's SquareFunction2).</summary>
	internal class SquareFunction2 : FunctionBase2, IFormatter
	{
		/// <summary>
		/// Squares the value by multiplying it by itself.
		/// </summary>
		public override string Evaluate(string[] a)
		{
			if (a.Length < 1)
			{
				throw ErrorFactory.U("SQUARE", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericParser.D(a[0], array))
			{
				NumericParser.l("SQUARE", a[0]);
			}
			// Values above about 1.3e154 overflow to Infinity.
			return string.Concat(array[0] * array[0]);
		}
	}

	/// <summary>STARTSWITH2 (087's StartsWithFormatter).</summary>
	internal class gYA : FunctionBase2, IFormatter
	{
    private static StartsWithFormatter2 startsWith=new StartsWithFormatter2();
    public override string Evaluate(string[] args)
    {
      if (args.Length!=2)
      {
        throw ErrorFactory.U(StringUtil.iH(this),"Two parameters are required.");
      }
      // Passes "1" and "0" as the values the wrapped formatter returns for a match and a miss, so
      // the result is the integer text the help describes.
      return startsWith.Format(args[0],new String[]{args[1],"1","0"});
    }
	}

	/// <summary>STR (087's FloatToStringFormatter).</summary>
	internal class StrFunction2 : FunctionBase2, IFormatter
	{ 
    public override string Evaluate(string[] args)
    {
      double number=0.0;
      if (args.Length<1)
      {
        throw ErrorFactory.U("STR","You must set one parameter.");
      }
      if (args.Length>3)
      {
        throw ErrorFactory.U("STR","You can set at most three parameters.");
      }
      try
      {
        number=double.Parse(args[0]);
      }
      catch (Exception)
      {
        throw ErrorFactory.U("STR","You must provide a number to convert.");
      }
      int length=10;
      if (args.Length>1)
      {
        // A length that fails to parse falls through as -1, so it gets the same error as a
        // negative one.
        length=-1;
        try
        {
          length=int.Parse(args[1]);
        }
        catch (Exception)
        {
        }
        if (length<0)
        {
          throw ErrorFactory.U("STR","You must specify a positive number for the length.");
        }
      }
      // A zero length returns null instead of an empty string.
      if (length==0)
      {
        return null;
      }
      // Without a third argument decimals stays -1, and the decimals<=0 test returns the integer
      // part only, so STR(123.45) gives "123".
      int decimals=-1;
      if (args.Length>2)
      {
        try
        {
          decimals=int.Parse(args[2]);
        }
        catch (Exception)
        {
        }
        if (decimals<0)
        {
          throw ErrorFactory.U("STR","You must provide a positive number for the decimal parameter.");
        }
        // Decimal places above 16 are clamped rather than rejected.
        if (decimals>16)
        {
          decimals=16;
        }
      }
      string sign="";
      if (number<0)
      {
        sign="-";
        number=Math.Abs(number);
        // The minus sign takes one column of the requested width.
        length--;
      }
      // Math.Floor on the already positive value truncates toward zero; the cast to long wraps or
      // saturates for magnitudes beyond the long range.
      long integerPart=Truncate(Math.Floor(number));
      string result="";
      // When the integer part alone does not fit the width, the result is a row of '*' of the
      // remaining length. For a negative number the sign column has already been subtracted, so
      // STR(-1234, 4) gives "***".
      if (ToText(integerPart).Length>length)
      {
        while (length-->0)
        {
          result+="*";
        }
        return result;
      }
      result=ToText(integerPart);
      length-=result.Length;
      if (decimals<=0)
      {
        return sign+result;
      }
      // A single spare column is not enough for a point plus one digit, so the integer part is
      // returned alone.
      if (length<=1)
      {
        return sign+result;
      }
      // Reserves one column for the decimal point before the fraction digits are counted.
      length--;
      result+=".";
      double fraction=number%1;
      fraction=RoundTo(decimals,fraction);
      // Digits shown are capped by the space left after the integer part and the decimal point.
      // Example: STR(123.45, 6, 1): length 6-3=3, minus the point leaves 2, min(2,1)=1, giving
      // "123.5".
      int digits=Math.Min(length,decimals);
      // Adding 1 before scaling keeps leading zeros of the fraction; the leading "1" is then cut
      // off. Example: fraction 0.05, digits 2 gives (1.05*100)=105, "105".Substring(1)="05". A
      // fraction that rounds up to 1.0 yields "200"; one is then carried into the integer part and
      // the digits become "00".
      long scale=(long)Math.Pow(10,digits);
      long scaled=(long)Math.Round((fraction+1)*scale,MidpointRounding.AwayFromZero);
      if (scaled>=2*scale)
      {
        result=ToText(integerPart+1)+".";
        scaled-=scale;
      }
      return sign+result+ToText(scaled).Substring(1);
    }
    private long Truncate(double value)
    {
      return (long)value;
    }
    private String ToText(long value)
    {
      return ""+value;
    }
    private static double RoundTo(int digits,double value)
    {
      return Math.Round(value,digits);
    }
	}

	/// <summary>STUFF (087's StuffFormatter).</summary>
	internal class gYz : FunctionBase2, IFormatter
	{
    public override string Evaluate(string[] args)
    {
      if (args==null||args.Length!=4)
      {
        throw ErrorFactory.U(StringUtil.iH(this),"You must set four parameters.");
      }
      if (args[0]==null)
      {
        return null;
      }
      String text=args[0];
      String replacement=args[3];
      int start;
      try
      {
        // The SQL-style start is 1-based; subtracting 1 turns it into a 0-based index.
        start=int.Parse(args[1])-1;
      }
      catch (Exception)
      {
        throw ErrorFactory.U(StringUtil.iH(this),"You must specify an integer for the start position.");
      }
      int length;
      try
      {
        length=int.Parse(args[2]);
      }
      catch (Exception)
      {
        throw ErrorFactory.U(StringUtil.iH(this),"You must specify an integer for the length.");
      }
      // A start before the first character or past the last, or a negative length, returns null,
      // as the help states. Example: STUFF('abc', 4, 1, 'x') returns null because start 3 equals
      // the length.
      if (start<0||start>=text.Length||length<0)
      {
        return null;
      }
      // The end of the deleted range is clamped to the text length, so an oversized length removes
      // the rest of the string. Example: STUFF('abcdef', 2, 3, 'XY') keeps "a", inserts "XY", then
      // keeps "ef", giving "aXYef".
      return StringSlicer.T(text,0,start)+replacement+StringSlicer.T(text,Math.Min(text.Length,start+length));
    }
	}

	/// <summary>SUBSTRING2 (087's SubstringFormatter).</summary>
	internal class gcn : FunctionBase2, IFormatter
	{
    public override string Evaluate(string[] args)
    {
      if (args==null||args.Length!=3)
      {
        throw ErrorFactory.U(StringUtil.iH(this),"You must set three parameters.");
      }
      if (args[0]==null)
      {
        return null;
      }
      String text=args[0];
      int start=-1;
      try
      {
        start=int.Parse(args[1])-1;
      }
      catch (Exception)
      {
      }
      // An unparsable or non-positive start is treated as the first character instead of being an
      // error.
      if (start<0)
      {
        start=0;
      }
      // A start past the end gives an empty string rather than null.
      if (start>=text.Length)
      {
        return "";
      }
      int length=-1;
      try
      {
        length=int.Parse(args[2]);
      }
      catch (Exception)
      {
      }
      if (length<0)
      {
        throw ErrorFactory.U(StringUtil.iH(this),"You must specify a positive number for the length.");
      }
      // The third argument here is an end index, not a count, clamped to the text length. Example:
      // SUBSTRING('hello', 2, 3) takes indexes 1 to 4, giving "ell".
      return StringSlicer.T(text,start,Math.Min(text.Length,start+length));
    }
	}

	/// <summary>SYSDATETIME (087's SysDateTimeFormatter).</summary>
	internal class gco : CurrentTimestampFunction2, IFormatter
	{ 
	}

	/// <summary>SYSUTCDATETIME (087's SysUtcDateTimeFormatter).</summary>
	internal class gcl : FunctionBase2, IFormatter
	{ 
    public override string Evaluate(string[] args)
    {
      if (args.Length!=0)
      {
        throw ErrorFactory.U(StringUtil.iH(this),"No parameters are accepted.");
      }
      // The parameterless ToString uses the current culture's date format.
      return DateTime.UtcNow.ToString();
    }
	}

	/// <summary>TAN (087's TangentFormatter).</summary>
	internal class TanFunction2 : FunctionBase2, IFormatter
	{ 
    public override string Evaluate(string[] args)
    {
      if (args.Length<1)
      {
        throw ErrorFactory.U("TAN","You must set one parameter.");
      }
      double[] value=new double[1];
      if (! NumericParser.D(args[0],value))
      {
        NumericParser.l("TAN",args[0]);
      }
      // Math.Tan takes radians.
      return ""+Math.Tan(value[0]);
    }
	}

	/// <summary>LTRIM's formatter (087's TrimLeadingFormatter: the value without its leading white space).</summary>
	internal class TrimLeadingFormatter : FormatterBase, IFormatter
	{
		public override string Format(string value, params string[] args)
		{
			return value == null ? null : value.TrimStart();
		}
	}

	/// <summary>RTRIM's formatter (087's TrimTrailingFormatter: the value without its trailing white space).</summary>
	internal class TrimTrailingFormatter : FormatterBase, IFormatter
	{
		public override string Format(string value, params string[] args)
		{
			return value == null ? null : value.TrimEnd();
		}
	}

	/// <summary>STARTSWITH2's formatter (087's StartsWithFormatter2: iftrue, by default "true", when the value starts with the substring, else iffalse).</summary>
	internal class StartsWithFormatter2 : FormatterBase, IFormatter
	{
		public override string Format(string value, params string[] args)
		{
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil.iH(this), "You must set one parameter.");
			}
			string ifTrue = ((args != null && args.Length > 1) ? args[1] : "true");
			string ifFalse = ((args != null && args.Length > 2) ? args[2] : "false");
			if (!value.StartsWith(args[0]))
			{
				return ifFalse;
			}
			return ifTrue;
		}
	}

	/// <summary>
	/// The numbers of ROUND, FLOOR2, RAND2, RADIANS, DEGREES, REPLICATE, SPACE, STR and SIGN that 088's NumericParser does not
	/// hold: 087's NumericHelper members of the same names (parsed in the current culture, rounded half away from zero).
	/// </summary>
	internal static class FormatterNumbers
	{
		public static bool TryParseInt(string text, int[] result)
		{
			bool flag = false;
			try
			{
				result[0] = int.Parse(text);
				flag = true;
			}
			catch (Exception)
			{
			}
			return flag;
		}

		public static double RandomValue()
		{
			return RandomFromSeed(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
		}

		public static double RandomFromSeed(long seed)
		{
			return new Random((int) seed).NextDouble();
		}

		public static double RoundToDigits(int digits, double value)
		{
			if (digits == 0)
			{
				return RoundHalfUp(value);
			}
			if (digits > 0)
			{
				double num = Math.Pow(10.0, digits);
				return RoundHalfUp(value * num) / num;
			}
			double length = Math.Pow(10.0, (double) Math.Abs(digits));
			return RoundHalfUp(value / length) * length;
		}

		private static double RoundHalfUp(double value)
		{
			int num = value < 0.0 ? -1 : 1;
			return (double) num * Math.Floor(Math.Abs(value) + 0.5);
		}

		public static double FloorToDigits(int digits, double value)
		{
			if (digits == 0)
			{
				return Math.Floor(value);
			}
			if (digits > 0)
			{
				double num = Math.Pow(10.0, digits);
				return Math.Floor(value * num) / num;
			}
			double length = Math.Pow(10.0, (double) Math.Abs(digits));
			return Math.Floor(value / length) * length;
		}

		public static double ToDegrees(double radians)
		{
			return radians * (180.0 / Math.PI);
		}

		public static double ToRadians(double degrees)
		{
			return degrees * (Math.PI / 180.0);
		}

		public static void ThrowCastToFloat(string source, string value)
		{
			throw ErrorFactory.U(source, "Unable to cast [{0}] to a float.", value);
		}

		public static void ThrowCastToInteger(string source, string value)
		{
			throw ErrorFactory.U(source, "Unable to cast [{0}] to an integer.", value);
		}

		public static long ToLong(double value)
		{
			return (long) value;
		}
	}
}
