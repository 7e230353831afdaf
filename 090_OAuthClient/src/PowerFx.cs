using System;
using System.Text;
namespace OAuthClient
{   
    /// <summary>
    /// POWER(base, exponent) evaluated with Math.Pow and returned as text, so NaN and infinities
    /// come back as whatever the runtime prints for them.
    /// </summary>
    internal class PowerFormatter : FunctionBase, MelmeTro.MIRORELFormatter
    {
		/// <summary>
		/// Get Help Information for "power" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info()
        { return "<mirorel:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='y' desc='The power to raise float_expression to.' required='true' /><output desc='The value of the specified expression raised to the specified power.' xs:type='double'/></mirorel:info>"; }

		/// <summary>
		/// The method takes 2 expected parameters, the float_expression and power to raise to, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The value of the specified expression raised to the specified power.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            // The argument count is checked before parsing, so a wrong arity is reported as such
            // rather than as a parse failure.
            if (args.Length != 2)
                throw SqlErrors.CreateException("POWER", "Two parameters are required.");

            double[] doublearr = new double[1];
			if(!NumberParser.ToDouble(args[0], doublearr))
				NumberParser.logAndThrowError("POWER", args[0]);
            double b = doublearr[0];
			if(!NumberParser.ToDouble(args[1], doublearr))
				NumberParser.logAndThrowError("POWER", args[1]);
            // The second parse has overwritten slot 0, so the base must already be held in b by
            // this point.
            double p = doublearr[0];
            return "" + Math.Pow(b, p);
        }
	}

    /// <summary>
    /// QUOTENAME wraps a string in delimiters and doubles every closing delimiter found inside it,
    /// so the result reads back as a single identifier.
    /// </summary>
    internal class QuoteNameFormatter : FunctionBase, MelmeTro.MIRORELFormatter
    {
		/// <summary>
		/// Get Help Information for "quotename" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info() 
		{ 
			return "<mirorel:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' /><input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' /><output desc='The quoted string.'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 2 expected  parameters The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null. and The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.,
		/// over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The quoted string.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            // One or two arguments are accepted, and any other count throws.
            if (args.Length < 1)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "At least one parameter is required.");
            }
            if(args.Length > 2)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set two parameters.");
			}

			// A null input, an empty input or one longer than 128 characters returns null instead
			// of throwing.
			if(args[0] == null || args[0].Length <= 0 || args[0].Length > 128)
				return null;

			string str = args[0];
			char quote_character;

			// Only the first character of the second argument is used. A missing, null or empty
			// second argument falls back to brackets.
			if(args.Length > 1 && args[1] != null && args[1].Length > 0)
				quote_character = args[1][0];
			else
				quote_character = ']';
			// '[' and ']' both select bracket quoting. From here on the closing character is what
			// gets stored, because that is the one that must be doubled and appended at the end.
			if(quote_character == '[')
				quote_character = ']';

			StringBuilder buffer = new StringBuilder();
			
			// With brackets the opening delimiter differs from the closing one; every other quote
			// character opens and closes with the same character.
			if(quote_character == ']')
				buffer.Append('[');
			else
				buffer.Append(quote_character);

            for (int i = 0; i < str.Length; i++)
            {
				char c = str[i];
                // Only the closing delimiter is doubled. For example, "a]b" with brackets becomes
                // "[a]]b]", while a '[' inside the text is left as is.
                if (c == quote_character)
                    buffer.Append(c).Append(c);
                else
                    buffer.Append(c);
            }

			buffer.Append(quote_character);
			return buffer.ToString();
		}

	}

	/// <summary>
	/// RADIANS converts degrees to radians through NumberParser.ToRadians.
	/// </summary>
	internal class RadiansFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "RADIANS" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>"; 
		}

		/// <summary>
		/// Convert and return the angle in degrees as radians
		/// </summary>
		/// <param name="parameters">Parameters passed to the method; the angle in degrees</param>
		/// <returns>The angle in radians.</returns>
		public override String Evaluate(String[] parameters)
		{
			
			// At least one argument is required. Only the first is read and any extra arguments
			// are ignored.
			if (parameters.Length < 1)
			{
				throw SqlErrors.CreateException("RADIANS", "You must set one parameter.");
			}

			//Convert input params to Double, with an error handler
			double[] dbl = new double[1];
			if (!NumberParser.ToDouble(parameters[0], dbl))
				NumberParser.logAndThrowError("RADIANS", parameters[0]);
			
			double input = dbl[0];

			return "" + NumberParser.ToRadians(input);
		}
    }

	/// <summary>
	/// RAND returns a pseudorandom double. A seed argument is routed to a seeded generator instead
	/// of the shared one.
	/// </summary>
	internal class RandFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "RAND" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' /><output desc='The random number generated.' xs:type='double'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameter, The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned., over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The random number generated.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            // With no arguments the unseeded generator is used.
            if (args.Length == 0)
                return "" + NumberParser.NextRandom();

            int[] intarr = new int[1];
			// The seed must parse as an int, otherwise the call throws. Any arguments after the
			// first are ignored.
			if(!NumberParser.ToInt(args[0], intarr))
				NumberParser.logAndThrowIntError("RAND", args[0]);            
			int seed = intarr[0];

			return "" + NumberParser.SeededRandom(seed);
		}
	}

	/// <summary>
	/// REPLACE substitutes every occurrence of a pattern, delegating to a shared ReplaceFormatter2
	/// instance.
	/// </summary>
	internal class ReplaceFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "replace" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info() 
		{ 
			return "<mirorel:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' /><input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/><input name='string_replacement' desc='The replacement string.' req='true'/><output desc='The new string.'/></mirorel:info>"; 
		}

		/// <summary>
		/// A single static instance is shared by every call and every thread that evaluates
		/// REPLACE.
		/// </summary>
		private static ReplaceFormatter2 parser = new ReplaceFormatter2();

		/// <summary>
		/// The method takes 3 expected parameters, the string_exprssion to be searched, and string_pattern to be found, and a string_replacement to be substituted.
		/// over the span of the query and Format the results
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The new string.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            // Exactly three arguments are required, and a null array is rejected here as well.
            if (args == null || args.Length != 3)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set three parameters.");
			}
            // A null in any argument returns null, in the manner of SQL, instead of reaching the
            // shared formatter.
            if(args[0] == null || args[1] == null || args[2] == null)
                return null;

            // The delegate takes the subject string first and then the pattern and replacement as
            // its option array.
            return parser.Format(args[0], new String[] { args[1], args[2] });
		}

	}

	/// <summary>
	/// REPLICATE concatenates a string repeatCount times. ROUND also uses it to build its run of
	/// zero digits.
	/// </summary>
	internal class ReplicateFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "replicate" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info() 
		{ 
			return "<mirorel:info title='REPLICATE ( string_expression ,integer_expression ) ' desc='Repeats the string value the specified number of times.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string to replicate.' req='true' /><input name='integer_expression' desc='The repeat count.' req='true' /><output desc='The replicated string.'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 2 expected parameters, the string_expression to replicate and the repeatcount, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The replicated string.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            if (args.Length != 2)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set two parameters.");
			}
            // A null string returns an empty string, not null; this differs from most of the other
            // string functions here.
            if(args[0] == null)
                return "";

            int repeatCount = 0;
			
			// A repeat count that int.Parse rejects (non-numeric, null or outside the int range)
			// is turned into a query error.
			try
			{
                repeatCount = int.Parse(args[1]);
			}
			catch(Exception ex) 
            {
                throw SqlErrors.CreateException("replicate", "You must provide a positive number for the repeat count.");
            }

            // A count of zero or less returns null. For example, REPLICATE('ab', 0) gives null and
            // REPLICATE('ab', 3) gives "ababab".
            if(repeatCount < 1)
                return null;

			StringBuilder buffer = new StringBuilder();
			String str = args[0];

            for (; repeatCount > 0; repeatCount--)
                buffer.Append(str);
			
			return buffer.ToString();
		}

	}

	/// <summary>
	/// REVERSE returns the characters of the string in reverse order.
	/// </summary>
	internal class ReverseFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "reverse" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='REVERSE ( string_expression )' desc='Returns the reverse order of the string expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string.' required='true' /><output desc='The reversed string.'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameter, The string to create the reverse order string from, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The reversed string.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            if (args.Length != 1)
            {
                throw SqlErrors.CreateException("reverse", "You must set one parameter.");
			}
            // A null input returns null before the builder is created.
            if(args[0] == null)
                return null;
            
            TextBuilder2 buffer = new TextBuilder2(args[0]);
			
			return buffer.Reverse().ToString();
		}
	}

	/// <summary>
	/// RIGHT returns the last count characters of the string.
	/// </summary>
	internal class RightFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "right" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='RIGHT ( character_expression , integer_expression )' desc='Returns the right part of the string with the specified number of characters.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' /><output desc='The substring.'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 2 expected parameters, the character_expression to capture the right string, and the number of characters in the returned string, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The right part of the input string.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            if (args.Length != 2)
            {
                throw SqlErrors.CreateException("left", "You must set two parameters.");
			}
            if(args[0] == null)
                return null;
            
            // The count starts at -1 so that an unparsable count falls through to the negative
            // check below and throws.
            String str = args[0];
            int count = -1;
            try
            {
                count = int.Parse(args[1]);
            }
            catch (Exception ex) { }

            if (count < 0)
            {
                throw SqlErrors.CreateException("right", "You must provide a positive number for the characters to count.");
            }
            // The start index is clamped at 0, so a count longer than the string returns the whole
            // string. For example, "hello" with 3 gives start 2 and returns "llo".
            return StringHelper.Substring(str, Math.Max(0, str.Length - count), str.Length);
		}
	}

	/// <summary>
	/// ROUND rounds or truncates to a given length. The number of decimal digits written in the
	/// input text sets how many decimals the output shows.
	/// </summary>
	internal class RoundFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "round" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info() 
		{ 
			return "<mirorel:info title='ROUND ( numeric_expression , integer_length [ ,function ] )' desc='Returns the numeric value rounded to the specified length or precision.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of a numeric data type.' required='true' /><input name='length' desc='The precision to round the numeric expression to.' required='true' /><input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>"; 
		}

        /// <summary>
        /// The method takes 2 expected parameters, the numeric_expression to round, and the round length, over the span of the query and returns the results for each query execution.
        /// </summary>
        /// <param name="args">Expected parameters string array</param>
        /// <returns>The numeric value rounded to the specified length or precision.</returns>
        /// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
            // Two or three arguments are accepted.
            if (args.Length < 2)
            {
                throw SqlErrors.CreateException("ROUND", "You must set at least two parameters.");
            }
            if (args.Length > 3)
            {
                throw SqlErrors.CreateException("ROUND", "You can set at most three parameters.");
            }

			// decLen counts the characters after the first '.' in the raw input text, for example
			// 3 for "2.345". It is measured before parsing so that trailing zeros in the text
			// still count.
			int idx = args[0].IndexOf('.');
			int decLen = 0;
			if(idx > -1)
				decLen = args[0].Substring(idx+1).Length;
 
            double[] doublearr = new double[1];
			if(!NumberParser.ToDouble(args[0], doublearr))
				NumberParser.logAndThrowError("ROUND", args[0]);
            double value = doublearr[0];

            int[] intarr = new int[1];
			if(!NumberParser.ToInt(args[1], intarr))
				NumberParser.logAndThrowIntError("ROUND", args[1]);
            int length = intarr[0];

			// A third argument equal to 0 rounds; any other integer switches to truncation.
			bool useFunc = false;
			int[] intarr2 = new int[1];
			if (args.Length > 2)
			{   
				if(!NumberParser.ToInt(args[2], intarr2))
					NumberParser.logAndThrowIntError("ROUND", args[2]);
				if(intarr2[0] != 0)
					useFunc = true;
			}

			// The value is first normalized to its own text precision, then rounded or truncated
			// to the requested length.
			double value2 = NumberParser.RoundDouble(decLen, value);
			if (useFunc) value2 = NumberParser.TruncateDouble(length, value2);
			else value2 = NumberParser.RoundDouble(length, value2);
			
			//After we have done our set of steps, retain and return the original precision
            String formatString = "0";
            // The decimal part of the format has one '0' per input decimal. For example, decLen 3
            // gives "0.000", so 2.3 prints as "2.300", keeping the width of the input.
            if (decLen > 0) formatString = formatString + "." + (new ReplicateFormatter()).Evaluate(new String[] {"0", ""+decLen});
            return value2.ToString(formatString);
		}
	}

	/// <summary>
	/// RTRIM removes trailing blanks by delegating to a shared TrimEndFormatter.
	/// </summary>
	internal class RTrimFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "rtrim" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with no trailing blanks.'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameter, the character expression to remove trailing blanks from, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The character expression with no trailing blanks.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
            if (args.Length != 1)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set one parameter.");
            }
            // The input is passed through as is, null included, with an empty option array.
            return parser.Format(args[0], new String[0]);
		}


        /// <summary>
        /// A single static instance is shared by every call.
        /// </summary>
        private static TrimEndFormatter parser = new TrimEndFormatter();
	}

	/// <summary>
	/// SIGN returns "1", "0" or "-1" as text.
	/// </summary>
	internal class SignFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "sign" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' /><output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameter, The numeric_expression to be tested, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The positive, 0, or negative sign.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
            if (args.Length != 1)
            {
                throw SqlErrors.CreateException("SIGN", "You must set one parameter.");
			}
			
			double[] doublearr = new double[1];
			if(!NumberParser.ToDouble(args[0], doublearr))
				NumberParser.logAndThrowError("SIGN", args[0]);
			double value = doublearr[0];

            // Zero is tested first, so a negative zero returns "0". A NaN fails all three tests
            // and returns "1".
            if (value == 0.0)
            {
                return "0";
            }
            if (value < 0.0)
            {
                return "-1";
            }
            return "1";
		}
	}


	/// <summary>
	/// SIN takes the angle in radians, not degrees.
	/// </summary>
	internal class SinFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "sin" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info() 
		{ 
			return "<mirorel:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameter, the float_expression of the angle as a float expression, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The trigonometric sine of the input angle.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
		public override String Evaluate(String[] args) 
		{
            if (args.Length != 1)
            {
                throw SqlErrors.CreateException("SIN", "You must set one parameter.");
            }
            
            double[] doublearr = new double[1];
			if(!NumberParser.ToDouble(args[0], doublearr))
				NumberParser.logAndThrowError("SIN", args[0]);
            double value = doublearr[0];
            
            return "" + Math.Sin(value);
        }
	}

	/// <summary>
	/// SMALLDATETIMEFROMPARTS builds a date from year, month, day, hour and minute, with the
	/// seconds always set to 0.
	/// </summary>
	internal class SmallDateTimeFromPartsFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "smalldatetimefromparts" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></mirorel:info>"; 
		}

		/// <summary>
        /// The method takes 5 expected parameters, The integer expression specifying the year, month, day, hour, and the minutes, over the span of the query and returns the results for each query execution.
        /// </summary>
        /// <param name="args">Expected parameters string array</param>
        /// <returns>The datetime value for the specified date and time.</returns>
        /// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
            // Exactly five arguments are required. Each one is parsed separately so that the error
            // names the field that failed.
            if (args.Length != 5)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set five parameters.");
            }

            int year;
            try
            {
                year = int.Parse(args[0]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Year is not a valid value.");
            }

            int month;
            try
            {
                month = int.Parse(args[1]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Month is not a valid value.");
            }

            int date;
            try
            {
                date = int.Parse(args[2]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Day is not a valid value.");
            }

            int hour;
            try
            {
                hour = int.Parse(args[3]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Hour is not a valid value.");
            }

            int minute;
            try
            {
                minute = int.Parse(args[4]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Minutes is not a valid value.");
            }

            // Range checks on the parts are left to DateParser. The output always has the fixed
            // "yyyy-MM-dd HH:mm:ss" shape, for example "2020-01-05 09:30:00".
            return (new DateParser(year, month, date, hour, minute, 0)).FormatDate("yyyy-MM-dd HH:mm:ss");
		}
	}

	/// <summary>
	/// SOUNDEX builds a four-character code: the first character as written, then digits for the
	/// consonant groups, padded with '0'.
	/// </summary>
	internal class SoundexFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "soundex" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameter, The alphanumeric expression of character data, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The four-character Soundex code.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
			if (args.Length != 1)
			{
              	throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set one parameter.");
			}

			// A null or empty input returns "0000" instead of throwing on the index below.
			if(args[0] == null)
				return "0000";
			
			if(args[0] != null && args[0].Length == 0)
				return "0000";

           	// The input is upper-cased so that the case labels below only need capital letters.
           	// The first character is kept as is, even when it is not a letter.
           	args[0] = args[0].ToUpper();
           	String result = "" + args[0][0]; // firstChar

           	for(int i=1; i<args[0].Length; i++)
           	{
				// If we get to get four characters already, there is no use in checking more
				if(result.Length >= 4)
					break;

				// Characters outside the table (vowels, H, W, Y, digits, punctuation) are skipped
				// and add nothing. For example, "Robert" gives R, then B→1, R→6, T→3, for "R163".
				switch(args[0][i])
				{
					case 'B':
					case 'F':
					case 'P':
					case 'V': 
					{ result += "1"; break; }

					case 'C':
					case 'G':
					case 'J':
					case 'K':
					case 'Q':
					case 'S':
					case 'X':
					case 'Z': 
					{ result += "2"; break; }

					case 'D':
					case 'T': 
					{ result += "3"; break; }

					case 'L': 
					{ result += "4"; break; }

					case 'M':
					case 'N': 
					{ result += "5"; break; }

					case 'R': 
					{ result += "6"; break; }

					default: 
					{ break; }
				}
			}

			// Append 0s until we hit four characters
			while(result.Length < 4)
				result += "0";

			return result;
        }
	}

	/// <summary>
	/// SPACE returns a string of count spaces.
	/// </summary>
	internal class SpaceFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "space" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameter, repeatcount, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The desired number of spaces.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
			if (args.Length != 1)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "You must set one parameter.");
			}

            // A null count returns an empty string.
            if(args[0] == null)
                return "";

			// An unparsable count stays 0, and a zero or negative count also yields "". No error
			// is raised for either case.
			int count = 0;
			try
			{
                count = int.Parse(args[0]);
			}
			catch(Exception ex) 
				{ }

			String buffer = "";
            for (; count > 0; count--)
                buffer += " ";

            return buffer;
        }
	}

	/// <summary>
	/// SQRT of a negative number comes back as the runtime's NaN text, not as an error.
	/// </summary>
	internal class SqrtFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "SQRT" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info() 
		{ 
			return "<mirorel:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></mirorel:info>"; 
		}

		/// <summary>
        /// The method takes 1 expected parameter, Float expression to take square root, over the span of the query and returns the results for each query execution.
        /// </summary>
        /// <param name="args">Expected parameters string array</param>
        /// <returns>The square root of the input float value.</returns>
        /// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
            if (args.Length < 1)
            {
                throw SqlErrors.CreateException("SQRT", "You must set one parameter.");
            }

			double[] doublearr = new double[1];
			if(!NumberParser.ToDouble(args[0], doublearr))
				NumberParser.logAndThrowError("SQRT", args[0]);
            double value = doublearr[0];

            return "" + Math.Sqrt(value);
		}
	}

	/// <summary>
	/// SQUARE multiplies the value by itself, so large inputs overflow to infinity instead of
	/// throwing.
	/// </summary>
	internal class SquareFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "SQUARE" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square of the specified float value.' xs:type='double'/></mirorel:info>"; 
		}

		/// <summary>
		/// The method takes 1 expected parameter, float expression to take square, over the span of the query and returns the results for each query execution.
		/// </summary>
		/// <param name="args">Expected parameters string array</param>
		/// <returns>The square of the input float value.</returns>
		/// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
            if (args.Length < 1)
            {
                throw SqlErrors.CreateException("SQUARE", "You must set one parameter.");
            }
			
			double[] doublearr = new double[1];
			if(!NumberParser.ToDouble(args[0], doublearr))
				NumberParser.logAndThrowError("SQUARE", args[0]);
            double value = doublearr[0];

            return "" + (value * value);
		}
	}

	/// <summary>
	/// STARTSWITH returns "1" or "0" by passing the prefix and both result strings to a shared
	/// StartsWithFormatter2.
	/// </summary>
	internal class StartsWithFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "startsWith" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
		public string Info() 
		{ 
			return "<mirorel:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></mirorel:info>"; 
		}

		/// <summary>
        /// The method takes 2 expected parameters, The character expression and character prefix, expression over the span of the query and returns the results for each query execution.
        /// </summary>
        /// <param name="args">Expected parameters string array</param>
        /// <returns>Returns 1 if character_expression starts with character_prefix; otherwise, 0.</returns>
        /// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
            if (args.Length != 2)
            {
                throw SqlErrors.CreateException(StringUtil2.Name(this), "Two parameters are required.");
            }

            // The option order is prefix, value on match, value on no match.
            return parser.Format(args[0], new String[] { args[1], "1", "0"});
        }


        private static StartsWithFormatter2 parser = new StartsWithFormatter2();

	}

	/// <summary>
	/// STR formats a number into a fixed character budget. For example, STR(123.45, 6, 1) gives
	/// "123.5".
	/// </summary>
	internal class StrFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// Get Help Information for "STR" formatter
		/// </summary>
		/// <returns>Returns the information in XML format</returns>
        public string Info() 
		{ 
			return "<mirorel:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/><input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/><output desc='The string.'/></mirorel:info>";
		}

		/// <summary>
        /// The method takes 3 expected parameters, the float_expression to convert, the optional length, and optional number of decimal places, over the span of the query and returns the results for each query execution.
        /// </summary>
        /// <param name="args">Expected parameters string array</param>
        /// <returns>The string.</returns>
        /// <exception cref="MelmeTro.MIRORELException">MIRORELException is thrown whenever there is a failure in the execution of the query.</exception>
        public override String Evaluate(String[] args) 
		{
            double flt = 0;

            if (args.Length < 1)
            {
                throw SqlErrors.CreateException("STR", "You must set one parameter.");
            }
            if (args.Length > 3)
            {
                throw SqlErrors.CreateException("STR", "You can set at most three parameters.");
            }

            try
            {
                flt = double.Parse(args[0]);
            }
            catch (Exception ex)
            {
                throw SqlErrors.CreateException("STR", "You must provide a number to convert.");
            }

            // The length defaults to 10 when only the number is given.
            int length = 10;
            if (args.Length > 1)
            {
                // The -1 makes an unparsable length fall into the negative check below and throw.
                length = -1;
                try
                {
                    length = int.Parse(args[1]);
                }
                catch (Exception ex) { }

                if (length < 0)
                {
                    throw SqlErrors.CreateException("STR", "You must specify a positive number for the length.");
                }
            }

            // A length of 0 returns null.
            if (length == 0)
            {
                return null;
            }

            // Without a third argument, decimals stays -1 and the integer part alone is returned
            // further down.
            int decimals = -1;

            if (args.Length > 2)
            {
                try
                {
                    decimals = int.Parse(args[2]);
                }
                catch (Exception ex) { }

                if (decimals < 0)
                {
                    throw SqlErrors.CreateException("STR", "You must provide a positive number for the decimal parameter.");
                }
                // The decimal count is capped at 16 instead of being rejected.
                if (decimals > 16)
                {
                    decimals = 16;
                }
            }

            /* Evaluate prefix */
            string prefix = "";
            // The minus sign takes one character of the length budget, and the digits are then
            // formatted from the absolute value.
            if (flt < 0)
            {
                prefix = "-";
                flt = Math.Abs(flt);
                length--;
            }

            // The integer part comes from Math.Floor of the non-negative value, so this is
            // truncation toward zero.
            long integral = ToLong(Math.Floor(flt));

            string result = "";
            // When the integer digits don't fit, the result is length '*' characters. For example,
            // 12345 with length 3 gives "***".
            if (LongToString(integral).Length > length)
            {
                /* total length to return cannot cover the integral, return all '*'s *
                 * This is different than MSDN spec, however it agrees with         *
                 * behavior of SQL Server 2008.                                     */
                while (length-- > 0)
                {
                    result = result + "*";
                }
                return result;
            }

            result = LongToString(integral);
            // What is left of the length is now the space for the '.' and the fraction digits. For
            // 123.45 with length 6, 3 characters remain.
            length -= result.Length;

            if (decimals <= 0)
            {
                /* same as MSDN spec */
                return prefix + result;
            }

            /* reserved for '.' */
            if (length <= 1)
            {
                /* even if there is free space for integral, it won't append '.'    *
                 * believe this is acceptable since integral is explicitly passed  *
                 * by input float_expression instead of some calculation, in        *
                 * addition, even if left space is large, what is appended would be *
                 * just '0's.                                                       *
                 *                                                                  *
                 * Have come up with several alternatives, they are as follows:     *
                 * 1. throw exception: I don't believe it can be thrown              *
                 *    since we have checked length and decimals are within          *
                 *    the range.                                                    *
                 * 2. return null: most likely, this is not what user expects, and  *
                 *    cannot distinguish from error methods.                        *
                 * 3. return all '*'s: however what we currently see in SQL Server  *
                 *    2008 is simple directly return integral part, not all '*'s    */
                return prefix + result;
            }
            else
            {
                /* decimal point */
                length--;
                // For 123.45 with length 6 the remaining budget drops from 3 to 2 here and the
                // result is "123.".
                result = result + ".";
            }
            // flt is non-negative here, so % 1 gives the fractional part in [0, 1). It is rounded
            // to the decimals requested before it is scaled.
            double decimalpart = flt % 1;
            decimalpart = RoundTo(decimals, decimalpart);
            /* use least length of 'length left' and 'decimals' */
            int zeros = Math.Min(length, decimals);

            // Adding 1 before scaling keeps leading zeros. For example, 0.05 with 2 digits gives
            // 105, and dropping the first character leaves "05". For 123.45 with 1 digit, 0.45
            // rounds to about 0.5, then 1.5×10 gives 15, so the result is "123.5". A fraction
            // that rounds up to 1.0 gives "200"; one is then carried into the integral part.
            long scale = ToLong(Math.Pow(10, zeros));
            long scaled = ToLong(Math.Round((decimalpart + 1) * scale, MidpointRounding.AwayFromZero));
            if (scaled >= 2 * scale)
            {
                result = LongToString(integral + 1) + ".";
                scaled -= scale;
            }
            return prefix + result + LongToString(scaled).Substring(1);
		}

        private static long ToLong(double p)
        {
            return (long)p;
        }

        private static string LongToString(long p)
        {
            return "" + p;
        }

        private static double RoundTo(int decimals, double p)
        {
            return Math.Round(p, decimals);
        }
	}
}
