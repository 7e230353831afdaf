using System;

namespace OAuthClient {
    /// <summary>
    /// STUFF deletes delLength characters at a 1-based start position and inserts replaceWith at
    /// that position.
    /// </summary>
    internal class StuffFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "stuff" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The string expression.' req='true' /><input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' /><input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' /><input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /><output desc='The new string.'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 4 expected parameters, the string expression, the start position, the number of characters to delete and the string to insert, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The new string.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            if (args == null || args.Length != 4)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set four parameters.");
			}
            
            if(args[0] == null)
                return null;

            String str = args[0];
            // A null replaceWith inserts nothing, because string concatenation treats null as
            // empty.
            String replaceWith = args[3];

            int start;
            try
            {
                // The 1-based SQL position is converted to a 0-based index.
                start = int.Parse(args[1]) - 1;
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must specify an integer for the start position.");
            }

            int delLength;
            try
            {
                delLength = int.Parse(args[2]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must specify an integer for the length.");
            }

			// A start before the first character or past the last, or a negative length, returns
			// null.
			if(start < 0 || start >= str.Length || delLength < 0)
				return null;

            // The deletion end is clamped to the string length. For example, "abcdef", 2, 3, "XY"
            // keeps "a", inserts "XY" and resumes at index 4, giving "aXYef".
            return str.Substring(0, start) + replaceWith + str.Substring(Math.Min(str.Length, start + delLength));
		}
	}

	/// <summary>
	/// SUBSTRING returns up to length characters starting at a 1-based position.
	/// </summary>
	internal class SubstringFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "substring" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info() 
		{ 
			return "<mirorel:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The character string.' req='true' /><input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/><input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/><output desc='The part of the string.'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 3 expected parameters, expression to return substr, the start index to start collecting substr, and the length, or str to collect for, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The substring with the given length starting from the start index.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            if (args == null || args.Length != 3)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set three parameters.");
			}
			
            if(args[0] == null)
                return null;

			String str = args[0];
			int start = -1;

			try
			{
                // An unparsable or non-positive start is clamped to the first character instead of
                // raising an error.
                start = int.Parse(args[1]) - 1;
			} 
			catch(Exception ex) { }

			if(start < 0)
				start = 0;

			// A start past the end returns an empty string, not null.
			if(start >= str.Length)
				return "";

			int length = -1;

			try
			{
                length = int.Parse(args[2]);
			} 
			catch(Exception ex) { }

			// Only the length is strictly checked; an unparsable length stays -1 and throws here.
			if(length < 0)
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must specify a positive number for the length.");

            // The third value is an end index clamped to the string length. For example, "hello",
            // 2, 3 takes indexes 1 to 4, giving "ell".
            return StringHelper.Substring(str, start, Math.Min(str.Length, start + length));
		}
	}

	/// <summary>
	/// SYSDATETIME inherits its evaluation from CurrentTimestampFormatter and only replaces the
	/// help text.
	/// </summary>
	internal class SysDateTimeFormatter : CurrentTimestampFormatter, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "sysdatetime" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public override string Info() 
		{ 
			return "<mirorel:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current time stamp of the database system.' xs:type='datetime'/></mirorel:info>"; 
		} 
	}

	internal class SysUtcDateTimeFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "sysutcdatetime" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public virtual string Info() 
		{ 
			return "<mirorel:info title='SYSUTCDATETIME()' desc='Returns the current system date and time as a UTC datetime value. It is equal to GETUTCDATE.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='The current system date formatted as specified.' xs:type='datetime'/></mirorel:info>"; 
		}

        /// <summary>
        /// The method takes no parameters and returns the current UTC date and time for each query execution.
        /// </summary>
        /// <param name="args">Expected parameters string array</param>
        /// <returns>The current UTC date and time.</returns>
        /// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{ 
			if(args.Length != 0) 
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "No parameters are accepted.");
			}

			// DateTime.ToString without a format follows the current culture, so the text of the
			// result depends on the machine's locale.
			return DateTime.UtcNow.ToString();
		}
    }

	internal class TanFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "TAN" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info() 
		{ 
			return "<mirorel:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The tangent of the input expression.' xs:type='double'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameters, float expression to find tangent of, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The tangent of the input expression.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
            // TAN takes radians. Only the first argument is read.
            if (args.Length < 1)
            {
                throw SqlErrors.CreateException("TAN", "You must set one parameter.");
            }

            double[] doublearr = new double[1];
			if(!NumberParser.ToDouble(args[0], doublearr))
				NumberParser.logAndThrowError("TAN", args[0]);
            double value = doublearr[0];
            
            return "" + Math.Tan(value);
        }
	}
	
	/// <summary>
	/// TIMEFROMPARTS builds "H:M:S[.fraction]" text, with the fraction fitted to the requested
	/// number of digits.
	/// </summary>
	internal class TimeFromPartsFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
       /// <summary>
		/// Get Help Information for "timeFromParts" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 5 expected parameters, The integer expression specifying the hour, minute, seconds, fraction and the precision, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The time value with specified precision value for the specified time.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args)
        {
            if (args.Length != 5)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set five parameters.");
            }

            int hour;
            try
            {
                hour = int.Parse(args[0]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Hour is not a valid value.");
            }

            int min;
            try
            {
                min = int.Parse(args[1]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Minutes is not a valid value.");
            }

            int second;
            try
            {
                second = int.Parse(args[2]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Seconds is not a valid value.");
            }

            int fraction;
            try
            {
                fraction = int.Parse(args[3]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Fraction is not valid.");
            }

            int precision;
            try
            {
                precision = int.Parse(args[4]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Precision parameter is not valid.");
            }

            // The range checks run only after all five parts have parsed, so a parse error is
            // reported before a range error. The fraction itself is not range-checked.
            if (hour < 0 || hour > 23)
            {
                throw new MelmeTro.MIRORELException(StringUtil2.Name(this), "Value of hour does not fall into the valid range.");
            }
            if (min < 0 || min > 59)
            {
                throw new MelmeTro.MIRORELException(StringUtil2.Name(this), "Value of minute does not fall into the valid range.");
            }
            if (second < 0 || second > 59)
            {
                throw new MelmeTro.MIRORELException(StringUtil2.Name(this), "Value of seconds does not fall into the valid range.");
            }
            if (precision < 0 || precision > 7)
            {
                throw new MelmeTro.MIRORELException(StringUtil2.Name(this), "Value of precision does not fall into the valid range.");
            }

            // The parts are not zero-padded. For example, 9, 5, 3 gives "9:5:3".
            String timestamp = "" + hour + ":" + min + ":" + second;
            String frac = "" + fraction;

            // The fraction is right-padded with zeros up to the precision. For example, 5 with
            // precision 3 becomes "500", and 12345 with precision 2 is cut to "12".
            if (precision > frac.Length)
            {
                for (int i = precision - frac.Length; i > 0; i--)
                {
                    frac = frac + "0";
                }
            }
            else if (precision <= 0)
            {
                frac = "";
            }
            else
            {
                frac = frac.Substring(0, precision);
            }

            // A precision of 0 leaves no fraction, so the '.' is left out as well.
            if (frac.Length > 0)
            {
                timestamp = timestamp + "." + frac;
            }

            return timestamp;
        }
	}

	/// <summary>
	/// TOSTRING returns its first argument unchanged.
	/// </summary>
	internal class ToStringFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "tostring" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The string to be converted.' req=true/><output desc='The string value.' /></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameter, the value to convert, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The string value, or an empty string when no value is given.</returns>
		public override String Evaluate(String[] args) 
		{
			// A null or empty argument array returns an empty string. A null first argument is
			// returned as null.
			if (args != null && args.Length != 0)
				return args[0];

			return "";
		}
	}
}
