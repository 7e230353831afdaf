/*
 * Implements the TIMEFROMPARTS function. Five integer arguments for hour, minute, seconds,
 * fraction and precision are parsed and range-checked, then joined into an "h:m:s" string with an
 * optional fractional part sized by precision. Parse failures raise errors from ErrorFactory, and
 * out-of-range values raise ProviderException.
 */
using System;

namespace DataAccess
{
	internal class TimeFromParts : FunctionBase2, IFormatter // TIMEFROMPARTS
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'><ns prefix=\"SqlDate        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) // Process
		{
			// Exactly five arguments are required; any other count is rejected before any parsing.
			if (args.Length != 5)
			{
				throw ErrorFactory.Create(StringUtil.GetFunctionName(this), "You must set five parameters.", new object[0]);
			}
			int hour;
			try
			{
				// int.Parse uses the current culture and rejects null, blank and non-integer text,
				// and each argument reports its failure with its own message.
				hour = int.Parse(args[0]);
			}
			catch (Exception)
			{
				throw ErrorFactory.Create(StringUtil.GetFunctionName(this), "Hour is not a valid value.");
			}
			int minute;
			try
			{
				minute = int.Parse(args[1]);
			}
			catch (Exception)
			{
				throw ErrorFactory.Create(StringUtil.GetFunctionName(this), "Minutes is not a valid value.");
			}
			int seconds;
			try
			{
				seconds = int.Parse(args[2]);
			}
			catch (Exception)
			{
				throw ErrorFactory.Create(StringUtil.GetFunctionName(this), "Seconds is not a valid value.");
			}
			int fractions;
			try
			{
				fractions = int.Parse(args[3]);
			}
			catch (Exception)
			{
				throw ErrorFactory.Create(StringUtil.GetFunctionName(this), "Fraction is not valid.");
			}
			int precision;
			try
			{
				precision = int.Parse(args[4]);
			}
			catch (Exception)
			{
				throw ErrorFactory.Create(StringUtil.GetFunctionName(this), "Precision parameter is not valid.");
			}
			// Only hour, minute, seconds and precision are range-checked, with precision allowed
			// from 0 to 7.
			if (hour < 0 || hour > 23)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "Value of hour does not fall into the valid range.");
			}
			if (minute < 0 || minute > 59)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "Value of minute does not fall into the valid range.");
			}
			if (seconds < 0 || seconds > 59)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "Value of seconds does not fall into the valid range.");
			}
			if (precision < 0 || precision > 7)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), "Value of precision does not fall into the valid range.");
			}
			// Components are not zero-padded; e.g. hour 9, minute 5, seconds 3 gives "9:5:3".
			string time = hour + ":" + minute + ":" + seconds;
			string fraction = fractions.ToString();
			if (precision > fraction.Length)
			{
				// Zeros are appended on the right; e.g. fractions 5 at precision 3 becomes "500",
				// so the result is "9:5:3.500".
				for (int pad = precision - fraction.Length; pad > 0; pad--)
				{
					fraction += "0";
				}
			}
			else
			{
				// Precision 0 drops the fraction, and no decimal point is written.
				if (precision <= 0)
				{
					fraction = "";
				}
				else
				{
					// The fraction is cut to its first precision digits; e.g. 12345 at precision 2
					// gives "12".
					fraction = StringSlicer.Substring(fraction, 0, precision);
				}
			}
			if (fraction.Length > 0)
			{
				time = time + "." + fraction;
			}
			return time;
		}
	}
}
