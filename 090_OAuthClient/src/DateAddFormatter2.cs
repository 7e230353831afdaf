/*
 * Provides DATEADD. A static table maps each date-part name or abbreviation to a code from 0 to
 * 12. Evaluate checks for three or four arguments, converts the count with int.Parse and the date
 * with DateParser.F, and then makes one call on the date, chosen by the code. The optional fourth
 * argument becomes the format passed to nQp. Codes 11 and 12 are recognised but always rejected.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class DateAddFormatter2 : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Filled once by the static constructor and only read afterwards, so all instances and
		/// calls share it.
		/// </summary>
		private static HeaderCollection dateParts;

		/// <summary>
		/// Every key is in lower case because Evaluate lowercases the requested part before the
		/// lookup. Aliases share a code: year, yy and yyyy all map to 0.
		/// </summary>
		static DateAddFormatter2()
		{
			DateAddFormatter2.dateParts = new HeaderCollection();
			DateAddFormatter2.dateParts.t("year", (object)0);
			DateAddFormatter2.dateParts.t("yy", (object)0);
			DateAddFormatter2.dateParts.t("yyyy", (object)0);
			DateAddFormatter2.dateParts.t("quarter", (object)1);
			DateAddFormatter2.dateParts.t("qq", (object)1);
			DateAddFormatter2.dateParts.t("q", (object)1);
			DateAddFormatter2.dateParts.t("month", (object)2);
			DateAddFormatter2.dateParts.t("mm", (object)2);
			DateAddFormatter2.dateParts.t("m", (object)2);
			DateAddFormatter2.dateParts.t("dayofyear", (object)3);
			DateAddFormatter2.dateParts.t("dy", (object)3);
			DateAddFormatter2.dateParts.t("y", (object)3);
			DateAddFormatter2.dateParts.t("day", (object)4);
			DateAddFormatter2.dateParts.t("dd", (object)4);
			DateAddFormatter2.dateParts.t("d", (object)4);
			DateAddFormatter2.dateParts.t("week", (object)5);
			DateAddFormatter2.dateParts.t("wk", (object)5);
			DateAddFormatter2.dateParts.t("ww", (object)5);
			DateAddFormatter2.dateParts.t("weekday", (object)6);
			DateAddFormatter2.dateParts.t("dw", (object)6);
			DateAddFormatter2.dateParts.t("hour", (object)7);
			DateAddFormatter2.dateParts.t("hh", (object)7);
			DateAddFormatter2.dateParts.t("minute", (object)8);
			DateAddFormatter2.dateParts.t("mi", (object)8);
			DateAddFormatter2.dateParts.t("n", (object)8);
			DateAddFormatter2.dateParts.t("second", (object)9);
			DateAddFormatter2.dateParts.t("ss", (object)9);
			DateAddFormatter2.dateParts.t("s", (object)9);
			DateAddFormatter2.dateParts.t("millisecond", (object)10);
			DateAddFormatter2.dateParts.t("ms", (object)10);
			DateAddFormatter2.dateParts.t("microsecond", (object)11);
			DateAddFormatter2.dateParts.t("mcs", (object)11);
			DateAddFormatter2.dateParts.t("nanosecond", (object)12);
			DateAddFormatter2.dateParts.t("ns", (object)12);
		}

		public string Info()
		{
			return "<mirorel:info title='DATEADD (datepart , integer_number , date [, dateformat])' desc='Returns the datetime value that results from adding the specified number (a signed integer) to the specified date part of the date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' desc='The part of the date to add the specified number to. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='number' desc='The number to be added.' req=true/><input name='date' desc='The expression of the datetime data type.' /><input name='dateformat' desc='The optional output date format.' /><output desc='The new date.' xs:type='date'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 3)
			{
				throw SqlErrors.Y(StringUtil2.Iq(this), "You must set one parameter.", System.Array.Empty<object>());
			}
			if (args.Length > 4)
			{
				throw SqlErrors.Y(StringUtil2.Iq(this), "You must set one parameter.", System.Array.Empty<object>());
			}
			int number = 0;
			// Any int.Parse failure, whether null, "1.5", "abc" or a value beyond the int range,
			// becomes the thrown SqlErrors.Y exception quoting the original text.
			try
			{
				number = int.Parse(args[1]);
			}
			catch (System.Exception)
			{
				throw SqlErrors.Y(StringUtil2.Iq(this), "You must provide an integer. Provided [{0}].", new object[]{args[1]});
			}
			DateParser date;
			// The date is converted before the part name is looked up, so a bad date is reported
			// even when the part name is also invalid.
			try
			{
				date = DateParser.F(args[2]);
			}
			catch (System.Exception)
			{
				throw SqlErrors.Y(StringUtil2.Iq(this), "The value is not a valid datetime. Provided [{0}].", new object[]{args[2]});
			}
			string outputFormat = null;
			if (args.Length > 3)
			{
				outputFormat = args[3];
			}
			// A null part becomes the empty string, which is not a key, so it reaches the default
			// case; "MM" and "mm" both select code 2.
			string part = args[0] == null ? "" : args[0].ToLower();
			int partIndex = -1;
			if (DateAddFormatter2.dateParts.ContainsKey((object)part))
			{
				partIndex = (int)DateAddFormatter2.dateParts.k(part);
			}
			switch (partIndex)
			{
			case 0:
				date.LD(number);
				break;
			case 1:
				// Quarters go through the same call as months, with the count tripled: 2 quarters
				// calls V with 6.
				date.V(number * 3);
				break;
			case 2:
				date.V(number);
				break;
			// dayofyear, day and weekday all call r with the number unchanged, so "dy", "dd" and
			// "dw" with 5 give the same result.
			case 3:
				date.r(number);
				break;
			case 4:
				date.r(number);
				break;
			case 5:
				// Weeks go through the same call as days, multiplied by seven: 2 weeks calls r
				// with 14.
				date.r(7 * number);
				break;
			case 6:
				date.r(number);
				break;
			case 7:
				date.M(number);
				break;
			case 8:
				date.Y(number);
				break;
			case 9:
				date.x(number);
				break;
			case 10:
				date.S(number);
				break;
			case 11:
				// Microsecond and nanosecond pass the lookup but end here, with their own error
				// instead of the invalid-part message.
				throw SqlErrors.Y("dateadd", "Microsecond is not yet supported.", System.Array.Empty<object>());
			case 12:
				throw SqlErrors.Y("dateadd", "Nanosecond is not yet supported.", System.Array.Empty<object>());
			default:
				throw SqlErrors.Y("dateadd", "Invalid date part string [{0}].", new object[]{part});
			}
			// Without a fourth argument, the date's own ToString decides the output text.
			if (outputFormat == null)
			{
				return date.ToString();
			}
			return date.nQp(outputFormat);
		}
	}
}
