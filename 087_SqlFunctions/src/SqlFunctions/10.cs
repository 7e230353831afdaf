/*
 * Implements a set of SQL scalar functions, each as a SqlFunctionBase subclass whose constructor
 * passes its SQL name and three numbers to the base, and whose Evaluate receives already-evaluated
 * argument values as an object array and returns a boxed result. Most Evaluate bodies call
 * ValidateArgCount first, then check IsNullValue on the arguments and return null, though several
 * return "", "0000", "\0" or 0 instead, and STRTODATE throws. Conversion goes through Converter,
 * and failures become exceptions from ErrorMessages.CreateException under the "Function" category.
 * The classes share no mutable state; only static lookup values live in MONTHNAME and TO_DAYS.
 * SYSDATETIME delegates to another function object, and RAND overrides IsPreEvaluatable.
 */
using EvdeFen.Sql;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	internal class MaskFunction : SqlFunctionBase
	{
		public MaskFunction() : base("MASK", 16, 2, 4)
		{
		}

		/// <summary>
		/// Keeps startIndex characters at the front and endIndex characters at the end, and writes
		/// one mask character for each character between them. Missing index arguments count as 0,
		/// so MASK(text, '*') masks the whole text.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]) || IsNullValue(parameters[1]))
			{
				return null;
			}
			string text = Converter.GetValueAsString(parameters[0], null);
			if (StringUtil2.IsNullOrEmpty(text))
			{
				return null;
			}
			string maskCharacter = Converter.GetValueAsString(parameters[1], null);
			if (StringUtil2.IsNullOrEmpty(maskCharacter))
			{
				return null;
			}
			// An empty mask character returns null above, but a longer one is an error; only a
			// single character is accepted.
			if (maskCharacter.Length > 1)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value for mask_character must be a single character", Array.Empty<object>()));
			}
			int startIndex = 0;
			if (parameters.Length > 2)
			{
				startIndex = Converter.GetValueAsInt(parameters[2], 0);
				if (startIndex < 0)
				{
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must provide a positive number for {0} index.", new object[]
					{
						"start"
					}));
				}
			}
			int endIndex = 0;
			if (parameters.Length > 3)
			{
				endIndex = Converter.GetValueAsInt(parameters[3], 0);
				if (endIndex < 0)
				{
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must provide a positive number for {0} index.", new object[]
					{
						"end"
					}));
				}
			}
			// Example: "123456789" with start 2 and end 3 gives 9 - 3 - 2 = 4 masked characters,
			// so the result is "12****789". When the kept parts overlap or leave nothing to mask,
			// such as "abc" with start 2 and end 1, the count is below 1 and the text comes back
			// unchanged.
			int maskLength = text.Length - endIndex - startIndex;
			if (maskLength < 1)
			{
				return text;
			}
			// StringHelper.Substring takes start and end positions here, so this is the first
			// startIndex characters; because maskLength is at least 1, startIndex is inside the
			// text.
			TextBuilder builder = new TextBuilder(StringHelper.Substring(text, 0, startIndex));
			for (int i = 0; i < maskLength; i++)
			{
				builder.Append(maskCharacter);
			}
			if (endIndex > 0)
			{
				// SubstringFrom takes the last endIndex characters, which is why an endIndex of 0
				// skips this append entirely.
				builder.Append(StringHelper.SubstringFrom(text, text.Length - endIndex));
			}
			return builder.ToString();
		}
	}

	internal class MinuteFunction : SqlFunctionBase
	{
		public MinuteFunction() : base("MINUTE", 11, 1, 1)
		{
		}

		/// <summary>
		/// Converts the argument to a DateValue, with a new DateValue as the fallback, and returns
		/// its minute part.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (!IsNullValue(parameters[0]))
			{
				return Converter.GetValueAsMIRORELDateTime(parameters[0], new DateValue()).GetMinute();
			}
			return null;
		}
	}

	internal class ModFunction : SqlFunctionBase
	{
		public ModFunction() : base("MOD", -99, 2, 2)
		{
		}

		/// <summary>
		/// The branch chosen decides the boxed type of the result. With integer or decimal operands
		/// a zero divisor throws DivideByZeroException, while double and float give NaN.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]) || IsNullValue(parameters[1]))
			{
				return null;
			}
			// The result type follows the widest operand type, checked in order double, float,
			// decimal, long, short, and then int.
			if (parameters[0] is double || parameters[1] is double)
			{
				return Converter.GetValueAsDouble(parameters[0], 0.0) % Converter.GetValueAsDouble(parameters[1], 0.0);
			}
			if (parameters[0] is float || parameters[1] is float)
			{
				return Converter.GetValueAsFloat(parameters[0], 0f) % Converter.GetValueAsFloat(parameters[1], 0f);
			}
			if (parameters[0] is decimal || parameters[1] is decimal)
			{
				return Converter.GetValueAsDecimal(parameters[0], 0m) % Converter.GetValueAsDecimal(parameters[1], 0m);
			}
			if (parameters[0] is long || parameters[1] is long)
			{
				return Converter.GetValueAsLong(parameters[0], 0L) % Converter.GetValueAsLong(parameters[1], 0L);
			}
			if (parameters[0] is short || parameters[1] is short)
			{
				// C# promotes short % short to int, so this branch returns a boxed int, not a
				// short.
				return Converter.GetValueAsShort(parameters[0], 0) % Converter.GetValueAsShort(parameters[1], 0);
			}
			// Operands of any type not matched above are converted with GetValueAsInt.
			return Converter.GetValueAsInt(parameters[0], 0) % Converter.GetValueAsInt(parameters[1], 0);
		}
	}

	internal class MonthFunction2 : SqlFunctionBase
	{
		public MonthFunction2() : base("MONTH", 11, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (!IsNullValue(parameters[0]))
			{
				return Converter.GetValueAsMIRORELDateTime(parameters[0], new DateValue()).GetMonth();
			}
			return null;
		}
	}

	internal class MonthNameFunction : SqlFunctionBase
	{
		public MonthNameFunction() : base("MONTHNAME", 16, 1, 1)
		{
		}

		/// <summary>
		/// Unlike most functions here, no ValidateArgCount call is made, and an argument whose
		/// string form is empty returns null.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			if (IsNullValue(parameters[0]) || Converter.GetValueAsString(parameters[0], null).Length <= 0)
			{
				return null;
			}
			DateValue date;
			// A DateValue argument is used as is; anything else is converted with a null fallback.
			if (parameters[0] is DateValue)
			{
				date = (DateValue)parameters[0];
			}
			else
			{
				date = Converter.GetValueAsMIRORELDateTime(parameters[0], null);
			}
			// GetMonth is treated as 1-based, so month 1 reads index 0, "January".
			return MonthNameFunction.MonthNames[date.GetMonth() - 1];
		}

		/// <summary>
		/// Twelve English month names, indexed by month number minus one.
		/// </summary>
		private static string[] MonthNames = new string[]
		{
			"January",
			"February",
			"March",
			"April",
			"May",
			"June",
			"July",
			"August",
			"September",
			"October",
			"November",
			"December"
		};
	}

	internal class NcharFunction2 : SqlFunctionBase
	{
		public NcharFunction2() : base("NCHAR", 16, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// A null argument yields a string holding the NUL character rather than null.
			if (IsNullValue(parameters[0]))
			{
				return "\0";
			}
			// The -1 fallback lands outside the accepted 0 to 65535 range, so an argument that
			// converts to the fallback returns null. Example: 65 gives "A".
			int valueAsInt = Converter.GetValueAsInt(parameters[0], -1);
			if (valueAsInt < 0 || valueAsInt > 65535)
			{
				return null;
			}
			return ((char)valueAsInt).ToString();
		}
	}

	internal class NegateFunction : SqlFunctionBase
	{
		public NegateFunction() : base("NEGATE", -99, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			// The tests use the exact runtime type with no conversion, so a numeric string or a
			// byte falls through to the exception below.
			if (parameters[0] is short)
			{
				short value = (short)parameters[0];
				// C# promotes short arithmetic to int, so negating a short returns a boxed int:
				// short 5 becomes int -5.
				return 0 - value;
			}
			if (parameters[0] is int)
			{
				int value = (int)parameters[0];
				return 0 - value;
			}
			if (parameters[0] is long)
			{
				long value = (long)parameters[0];
				return 0L - value;
			}
			if (parameters[0] is double)
			{
				double value = (double)parameters[0];
				return 0.0 - value;
			}
			if (parameters[0] is float)
			{
				float value = (float)parameters[0];
				return 0f - value;
			}
			if (parameters[0] is decimal)
			{
				decimal value = (decimal)parameters[0];
				return decimal.Zero - value;
			}
			throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid dataTypes for Function NEGATE.", Array.Empty<object>()));
		}
	}

	internal class OctetLengthFunction : SqlFunctionBase
	{
		public OctetLengthFunction() : base("OCTET_LENGTH", 11, 1, 1)
		{
		}

		/// <summary>
		/// Counts the UTF-8 bytes of the argument's string form: "abc" gives 3 and "é" gives 2.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			string valueAsString = Converter.GetValueAsString(parameters[0], "");
			int byteCount;
			try
			{
				byteCount = Encoding.UTF8.GetByteCount(valueAsString);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.", new object[]
				{
					parameters[0].GetType().ToString(),
					"BINARY"
				}));
			}
			return byteCount;
		}
	}

	internal class PatIndexFunction2 : SqlFunctionBase
	{
		public PatIndexFunction2() : base("PATINDEX", 11, 1, 2)
		{
		}

		/// <summary>
		/// Turns a LIKE-style pattern into a regular expression and returns the 1-based position of
		/// its first match in the second argument, or 0 when nothing matches.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]) || Converter.GetValueAsString(parameters[0], null).Length <= 0)
			{
				return null;
			}
			string pattern = Converter.GetValueAsString(parameters[0], null);
			bool leadingWildcard = false;
			bool trailingWildcard = false;
			if (pattern.StartsWith("%"))
			{
				leadingWildcard = true;
			}
			if (pattern.EndsWith("%"))
			{
				trailingWildcard = true;
			}
			// Both ends '%' removes both and leaves the regex unanchored, so "%ab%" becomes "ab".
			// Only a leading '%' anchors at the end, so "%ab" becomes "ab$". Only a trailing '%'
			// anchors at the start, so "ab%" becomes "^ab".
			if (leadingWildcard && trailingWildcard)
			{
				pattern = StringHelper.Substring(pattern, 1, pattern.Length - 1);
			}
			else if (leadingWildcard && !trailingWildcard)
			{
				pattern = StringHelper.SubstringFrom(pattern, 1) + "$";
			}
			else
			{
				// In this branch leadingWildcard is always false, so the test returns 0 exactly
				// when the pattern has '%' at neither end.
				if (leadingWildcard || !trailingWildcard)
				{
					return 0;
				}
				pattern = "^" + StringHelper.Substring(pattern, 0, pattern.Length - 1);
			}
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < pattern.Length; i++)
			{
				char ch = pattern[i];
				// '_' becomes ".", which matches exactly one character.
				// Other characters pass into the regular expression unchanged, so regex
				// metacharacters keep their regex meaning.
				if (ch == '_')
				{
					builder.Append(".");
				}
				else
				{
					builder.Append(ch);
				}
			}
			pattern = builder.ToString();
			// Singleline lets "." from '_' also match a newline. The regex is built before the
			// searched value is checked for null, so a pattern that is not a valid regex throws
			// even when that value is null.
			Regex regex = new Regex(pattern, RegexOptions.Singleline);
			if (IsNullValue(parameters[1]))
			{
				return null;
			}
			Match match = regex.Match(Converter.GetValueAsString(parameters[1], null));
			if (match.Success)
			{
				// Match.Index is 0-based. Example: "%cd%" against "abcdef" matches at index 2 and
				// returns 3.
				return match.Index + 1;
			}
			return 0;
		}
	}

	internal class PiFunction2 : SqlFunctionBase
	{
		public PiFunction2() : base("PI", 8, 0, 0)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// The literal equals Math.PI, returned as a double.
			return 3.141592653589793;
		}
	}

	internal class PositionFunction : SqlFunctionBase
	{
		public PositionFunction() : base("POSITION", 11, 2, 2)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]) || IsNullValue(parameters[1]))
			{
				return null;
			}
			// The first argument is the text sought and the second is the text searched, so
			// POSITION('b', 'abc') returns 2.
			string valueAsString = Converter.GetValueAsString(parameters[1], null);
			string valueAsString2 = Converter.GetValueAsString(parameters[0], null);
			// String.IndexOf(string, int) compares with the current culture. A miss gives -1 + 1 =
			// 0, and an empty search text gives position 1.
			return valueAsString.IndexOf(valueAsString2, 0) + 1;
		}
	}

	internal class PowerFunction2 : SqlFunctionBase
	{
		public PowerFunction2() : base("POWER", 8, 2, 2)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]) || IsNullValue(parameters[1]))
			{
				return null;
			}
			double valueAsDouble = Converter.GetValueAsDouble(parameters[0], 0.0);
			double valueAsDouble2 = Converter.GetValueAsDouble(parameters[1], 0.0);
			// Math.Pow results are returned unfiltered, so a negative base with a fractional
			// exponent returns NaN, where SQRT and TAN go through NullIfNotFinite.
			return Math.Pow(valueAsDouble, valueAsDouble2);
		}
	}

	internal class QuarterFunction : SqlFunctionBase
	{
		public QuarterFunction() : base("QUARTER", 11, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			// Months 1 to 3 map to quarter 1, 4 to 6 to 2, 7 to 9 to 3, and 10 to 12 to 4; month 8
			// gives 3. Values below 1 or above 12 throw the same error.
			int month = Converter.GetValueAsMIRORELDateTime(parameters[0], new DateValue()).GetMonth();
			if (month <= 0)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Month is not a valid value.", Array.Empty<object>()));
			}
			if (month <= 3)
			{
				return 1;
			}
			if (month <= 6)
			{
				return 2;
			}
			if (month <= 9)
			{
				return 3;
			}
			if (month <= 12)
			{
				return 4;
			}
			throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Month is not a valid value.", Array.Empty<object>()));
		}
	}

	internal class QuoteNameFunction : SqlFunctionBase
	{
		public QuoteNameFunction() : base("QUOTENAME", 16, 1, 2)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// Names that are empty or longer than 128 characters return null, as a null argument
			// does.
			if (IsNullValue(parameters[0]) || Converter.GetValueAsString(parameters[0], null).Length <= 0 || Converter.GetValueAsString(parameters[0], null).Length > 128)
			{
				return null;
			}
			string valueAsString = Converter.GetValueAsString(parameters[0], null);
			char quoteChar;
			// With no usable second argument the quote defaults to ']'. Otherwise only the first
			// character of the second argument is used.
			if (parameters.Length <= 1 || IsNullValue(parameters[1]) || Converter.GetValueAsString(parameters[1], null).Length <= 0)
			{
				quoteChar = ']';
			}
			else
			{
				quoteChar = Converter.GetValueAsString(parameters[1], null)[0];
			}
			// '[' and ']' both select bracket quoting, which opens with '[' and closes with ']'.
			// Any other character is used on both sides.
			if (quoteChar == '[')
			{
				quoteChar = ']';
			}
			TextBuilder builder = new TextBuilder();
			if (quoteChar == ']')
			{
				builder.Append('[');
			}
			else
			{
				builder.Append(quoteChar);
			}
			for (int i = 0; i < valueAsString.Length; i++)
			{
				char ch = valueAsString[i];
				// Only the closing character is doubled. Example: "a]b" becomes "[a]]b]", and with
				// '"' the text a"b becomes "a""b" inside double quotes.
				if (ch == quoteChar)
				{
					builder.Append(ch).Append(ch);
				}
				else
				{
					builder.Append(ch);
				}
			}
			builder.Append(quoteChar);
			return builder.ToString();
		}
	}

	internal class RadiansFunction : SqlFunctionBase
	{
		public RadiansFunction() : base("RADIANS", 8, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			// The factor is π/180, so 180 gives π as a double.
			return Converter.GetValueAsDouble(parameters[0], 0.0) * 0.017453292519943295;
		}
	}

	internal class RandFunction : SqlFunctionBase
	{
		public RandFunction() : base("RAND", 8, 0, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (parameters.Length == 0)
			{
				// With no argument the seed comes from the current time in milliseconds, so
				// repeated calls differ.
				return RandomFromClock();
			}
			// A seeded call builds a new Random each time, so the same seed returns the same value
			// on every call.
			return RandomFromSeed((long)Converter.GetValueAsInt(parameters[0], 0));
		}

		/// <summary>
		/// Returns false for this check because an unseeded result depends on the clock, not only
		/// on the arguments.
		/// </summary>
		public override bool IsPreEvaluatable()
		{
			return false;
		}

		private double RandomFromClock()
		{
			return RandomFromSeed(SystemHelpers.NowUnixMillis());
		}

		private double RandomFromSeed(long seed)
		{
			// The long seed is cast to int, which keeps its low 32 bits in the default unchecked
			// context. Only the first NextDouble of each new Random is used.
			return new Random((int)seed).NextDouble();
		}
	}

	internal class ReplaceFunction : SqlFunctionBase
	{
		public ReplaceFunction() : base("REPLACE", 16, 3, 3)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]) || IsNullValue(parameters[1]) || IsNullValue(parameters[2]))
			{
				return null;
			}
			string text = Converter.GetValueAsString(parameters[0], null);
			// An empty source text returns null, the same as a null one.
			if (StringUtil2.IsNullOrEmpty(text))
			{
				return null;
			}
			string oldValue = Converter.GetValueAsString(parameters[1], null);
			// With an empty search text the result is the replacement text itself, so
			// REPLACE('abc', '', 'x') returns "x".
			if (StringUtil2.IsNullOrEmpty(oldValue))
			{
				return Converter.GetValueAsString(parameters[2], null);
			}
			text = StringUtil2.Replace(text, oldValue, Converter.GetValueAsString(parameters[2], null));
			return text;
		}
	}

	internal class ReplicateFunction : SqlFunctionBase
	{
		public ReplicateFunction() : base("REPLICATE", 16, 2, 2)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// A null value to repeat gives an empty string, but a count below 1 gives null.
			if (IsNullValue(parameters[0]))
			{
				return "";
			}
			int count = 0;
			count = Converter.GetValueAsInt(parameters[1], 0);
			if (count < 1)
			{
				return null;
			}
			TextBuilder builder = new TextBuilder();
			string valueAsString = Converter.GetValueAsString(parameters[0], null);
			// Example: 'ab' with count 3 gives "ababab".
			while (count > 0)
			{
				builder.Append(valueAsString);
				count--;
			}
			return builder.ToString();
		}
	}

	internal class ReverseFunction : SqlFunctionBase
	{
		public ReverseFunction() : base("REVERSE", 16, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			// Loads the argument's string form into a TextBuilder, reverses it there, and returns
			// the result.
			TextBuilder builder = new TextBuilder(Converter.GetValueAsString(parameters[0], null));
			return builder.Reverse().ToString();
		}
	}

	internal class RightFunction : SqlFunctionBase
	{
		public RightFunction() : base("RIGHT", 16, 2, 2)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]) || IsNullValue(parameters[1]))
			{
				return null;
			}
			string valueAsString = Converter.GetValueAsString(parameters[0], null);
			int count = -1;
			count = Converter.GetValueAsInt(parameters[1], 0);
			// A count of 0 is accepted and returns an empty string; only a negative count throws.
			if (count < 0)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must provide a positive number for the characters to count.", Array.Empty<object>()));
			}
			// The start is clamped at 0, so RIGHT('abc', 5) returns "abc". RIGHT('abcdef', 2)
			// takes positions 4 to 6, giving "ef".
			return StringHelper.Substring(valueAsString, Math.Max(0, valueAsString.Length - count), valueAsString.Length);
		}
	}

	internal class RoundFunction : SqlFunctionBase
	{
		public RoundFunction() : base("ROUND", 8, 1, 3)
		{
		}

		/// <summary>
		/// The result is always a double. Length defaults to 0, meaning a whole number, and a
		/// non-zero third argument truncates instead of rounding.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			// Scale is the number of characters after the first '.' in the argument's string form;
			// text without a '.' gives scale 0.
			string text = Converter.GetValueAsString(parameters[0], null);
			int dotIndex = text.IndexOf('.');
			int scale = 0;
			if (dotIndex > -1)
			{
				scale = StringHelper.SubstringFrom(text, dotIndex + 1).Length;
			}
			double valueAsDouble = Converter.GetValueAsDouble(parameters[0], 0.0);
			int length = 0;
			if (parameters.Length > 1)
			{
				length = Converter.GetValueAsInt(parameters[1], 0);
			}
			bool truncate = false;
			if (parameters.Length > 2 && Converter.GetValueAsInt(parameters[2], 0) != 0)
			{
				truncate = true;
			}
			// The value is first rounded to its own scale, then rounded or truncated to the
			// requested length. Example: ROUND(1.25, 1) has scale 2, stays 1.25, then 12.5 rounds
			// to 13, giving 1.3.
			double result = this.RoundToDigits(scale, valueAsDouble);
			if (truncate)
			{
				result = this.TruncateToDigits(length, result);
			}
			else
			{
				result = this.RoundToDigits(length, result);
			}
			return result;
		}

		/// <summary>
		/// Positive digits round after the decimal point. Negative digits round to tens, hundreds
		/// and so on: 1234.5 with -2 becomes 12.345, rounds to 12, and gives 1200.
		/// </summary>
		private double RoundToDigits(int digits, double value)
		{
			if (digits == 0)
			{
				return this.RoundHalfAwayFromZero(value);
			}
			if (digits > 0)
			{
				double factor = Math.Pow(10.0, (double)digits);
				double scaled = value * factor;
				return this.RoundHalfAwayFromZero(scaled) / factor;
			}
			double divisor = Math.Pow(10.0, (double)Math.Abs(digits));
			return this.RoundHalfAwayFromZero(value / divisor) * divisor;
		}

		/// <summary>
		/// Rounds the magnitude and restores the sign, so 2.5 gives 3, -2.5 gives -3 and 2.4 gives
		/// 2.
		/// </summary>
		private double RoundHalfAwayFromZero(double value)
		{
			int sign = (value < 0.0) ? -1 : 1;
			value = Math.Abs(value);
			return (double)sign * Math.Floor(value + 0.5);
		}

		/// <summary>
		/// Drops digits toward zero by flooring the magnitude: 1.29 with 1 digit gives 1.2, and
		/// -1.29 gives -1.2.
		/// </summary>
		private double TruncateToDigits(int digits, double value)
		{
			int sign = (value < 0.0) ? -1 : 1;
			value = Math.Abs(value);
			if (digits == 0)
			{
				return (double)sign * Math.Floor(value);
			}
			if (digits > 0)
			{
				double factor = Math.Pow(10.0, (double)digits);
				return (double)sign * Math.Floor(value * factor) / factor;
			}
			double divisor = Math.Pow(10.0, (double)Math.Abs(digits));
			return (double)sign * Math.Floor(value / divisor) * divisor;
		}
	}

	internal class RtrimFunction : SqlFunctionBase
	{
		public RtrimFunction() : base("RTRIM", 16, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// No separate null check is made here; whatever GetValueAsString returns goes straight
			// to StringUtil2.TrimEnd.
			return StringUtil2.TrimEnd(Converter.GetValueAsString(parameters[0], null));
		}
	}

	internal class SecondFunction : SqlFunctionBase
	{
		public SecondFunction() : base("SECOND", 11, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (!IsNullValue(parameters[0]))
			{
				// Converts the argument to a DateValue, with a new DateValue as the fallback, and
				// returns its seconds part.
				return Converter.GetValueAsMIRORELDateTime(parameters[0], new DateValue()).GetSecond();
			}
			return null;
		}
	}

	internal class SignFunction : SqlFunctionBase
	{
		public SignFunction() : base("SIGN", 11, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			// The result is a boxed int. -0.0 compares equal to 0.0 and gives 0, and NaN fails
			// both tests and gives 1.
			double valueAsDouble = Converter.GetValueAsDouble(parameters[0], 1.0);
			if (valueAsDouble == 0.0)
			{
				return 0;
			}
			if (valueAsDouble < 0.0)
			{
				return -1;
			}
			return 1;
		}
	}

	internal class SinFunction : SqlFunctionBase
	{
		public SinFunction() : base("SIN", 8, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			// Math.Sin takes radians, so the argument is read as an angle in radians.
			return Math.Sin(Converter.GetValueAsDouble(parameters[0], 0.0));
		}
	}

	internal class SmallDateTimeFromPartsFunction : SqlFunctionBase
	{
		public SmallDateTimeFromPartsFunction() : base("SMALLDATETIMEFROMPARTS", 6, 5, 5)
		{
		}

		/// <summary>
		/// Each part is converted separately so a conversion failure reports which part was bad. No
		/// range checks are made here; seconds are fixed at 0, and the DateValue constructor
		/// receives the parts as given.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			int year;
			try
			{
				year = Converter.GetValueAsInt(parameters[0], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Year is not a valid value.", Array.Empty<object>()));
			}
			int month;
			try
			{
				month = Converter.GetValueAsInt(parameters[1], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Month is not a valid value.", Array.Empty<object>()));
			}
			int day;
			try
			{
				day = Converter.GetValueAsInt(parameters[2], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Day is not a valid value.", Array.Empty<object>()));
			}
			int hour;
			try
			{
				hour = Converter.GetValueAsInt(parameters[3], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Hour is not a valid value.", Array.Empty<object>()));
			}
			int minute;
			try
			{
				minute = Converter.GetValueAsInt(parameters[4], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Minutes is not a valid value.", Array.Empty<object>()));
			}
			return new DateValue(year, month, day, hour, minute, 0);
		}
	}

	internal class SoundexFunction : SqlFunctionBase
	{
		public SoundexFunction() : base("SOUNDEX", 16, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// Tests for a plain null reference and an empty string rather than calling
			// IsNullValue; both give "0000".
			if (parameters[0] == null)
			{
				return "0000";
			}
			if (parameters[0] is string && ((string)parameters[0]).Length == 0)
			{
				return "0000";
			}
			string text = Converter.GetValueAsString(parameters[0], null);
			// The text is upper-cased with the current culture before encoding.
			return SoundexFunction2.Encode(text.ToUpper());
		}
	}

	internal class SpaceFunction : SqlFunctionBase
	{
		public SpaceFunction() : base("SPACE", 16, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			int count = 0;
			count = Converter.GetValueAsInt(parameters[0], 0);
			string text = "";
			// A count of zero or less leaves the empty string, so SPACE(-1) returns "" while a
			// null argument returns null. SPACE(3) returns three spaces.
			while (count > 0)
			{
				text += " ";
				count--;
			}
			return text;
		}
	}

	internal class SplitFunction : SqlFunctionBase
	{
		public SplitFunction() : base("SPLIT", 16, 3, 3)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]) || IsNullValue(parameters[1]) || IsNullValue(parameters[2]))
			{
				return null;
			}
			string text = Converter.GetValueAsString(parameters[0], null);
			string delimiter = Converter.GetValueAsString(parameters[1], null);
			if (StringUtil2.IsNullOrEmpty(delimiter))
			{
				return null;
			}
			int index = Converter.GetValueAsInt(parameters[2], 1);
			// Only the first character of the delimiter is used, so ", " splits at ','.
			string[] parts = StringUtil2.Split(text, delimiter[0]);
			// Positive indexes are 1-based and negative ones count from the end. With "a,b,c", 1
			// gives "a" and -1 gives index 2, "c". Both 0 and 4 fall outside the parts and give
			// null.
			if (index < 0)
			{
				index += parts.Length;
			}
			else
			{
				index--;
			}
			if (index < 0 || index >= parts.Length)
			{
				return null;
			}
			return parts[index];
		}
	}

	internal class SqrtFunction : SqlFunctionBase
	{
		public SqrtFunction() : base("SQRT", 8, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			// Math.Sqrt of a negative number is NaN, and the result then goes through
			// NullIfNotFinite.
			double result = Math.Sqrt(Converter.GetValueAsDouble(parameters[0], 0.0));
			return NullIfNotFinite(result);
		}
	}

	internal class SquareFunction : SqlFunctionBase
	{
		public SquareFunction() : base("SQUARE", 8, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			double valueAsDouble = Converter.GetValueAsDouble(parameters[0], 0.0);
			// Squares of very large values overflow to infinity and are returned as is, since no
			// NullIfNotFinite check is made here.
			return valueAsDouble * valueAsDouble;
		}
	}

	internal class StartsWithFunction : SqlFunctionBase
	{
		public StartsWithFunction() : base("STARTSWITH", 11, 2, 2)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]) || IsNullValue(parameters[1]))
			{
				// Null arguments give 0, not null, so the result is always a boxed 0 or 1.
				return 0;
			}
			string valueAsString = Converter.GetValueAsString(parameters[0], "");
			string text = Converter.GetValueAsString(parameters[1], "");
			// Both sides are upper-cased and StartsWith(string) compares with the current culture,
			// which makes the test case-insensitive. An empty prefix gives 1.
			valueAsString = valueAsString.ToUpper();
			text = text.ToUpper();
			return valueAsString.StartsWith(text) ? 1 : 0;
		}
	}

	internal class StrFunction : SqlFunctionBase
	{
		public StrFunction() : base("STR", 16, 1, 3)
		{
		}

		/// <summary>
		/// Formats a number into text of at most length characters with up to decimals fraction
		/// digits. Length defaults to 10 and decimals to none; the output is not padded to length.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			double number = 0.0;
			this.ValidateArgCount(parameters);
			try
			{
				number = Converter.GetValueAsDouble(parameters[0], 0.0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must provide a number to convert.", Array.Empty<object>()));
			}
			int length = 10;
			if (parameters.Length > 1)
			{
				length = -1;
				length = Converter.GetValueAsInt(parameters[1], 0);
				if (length < 0)
				{
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must specify a positive number for the length.", Array.Empty<object>()));
				}
			}
			if (length == 0)
			{
				return null;
			}
			// -1 marks decimals as absent, and more than 16 decimals is clamped to 16.
			int decimals = -1;
			if (parameters.Length > 2)
			{
				decimals = Converter.GetValueAsInt(parameters[2], 0);
				if (decimals < 0)
				{
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must provide a positive number for the decimal parameter.", Array.Empty<object>()));
				}
				if (decimals > 16)
				{
					decimals = 16;
				}
			}
			string sign = "";
			if (number < 0.0)
			{
				sign = "-";
				number = Math.Abs(number);
				// The sign takes one character of the width, so STR(-12, 2) leaves room for one
				// digit and returns "*".
				length--;
			}
			// Math.Round(value, digits) rounds midpoints to even by default. Without decimals the
			// value is floored, so STR(2.7) returns "2".
			long integerPart = StrFunction.ToLong(Math.Floor(decimals > 0 ? StrFunction.RoundTo(decimals, number) : number));
			string digits = "";
			// When the integer digits do not fit, the result is length asterisks with no sign:
			// STR(12345, 3) returns "***".
			if (StrFunction.ToText(integerPart).Length > length)
			{
				while (length-- > 0)
				{
					digits += "*";
				}
				return digits;
			}
			digits = StrFunction.ToText(integerPart);
			length -= digits.Length;
			if (decimals <= 0)
			{
				return sign + digits;
			}
			// A '.' plus at least one digit must fit. Example: STR(12.5, 3, 1) leaves 3 - 2 = 1
			// place and returns "12".
			if (length <= 1)
			{
				return sign + digits;
			}
			length--;
			digits += ".";
			double fraction = number % 1.0;
			fraction = StrFunction.RoundTo(decimals, fraction);
			int fractionDigits = Math.Min(length, decimals);
			// Adding 1.0 before scaling keeps leading zeros in the fraction: 0.05 with two digits
			// gives 1.05 * 100 = 105, text "105", and dropping the first character leaves "05".
			// The scaled value is rounded. When fewer digits than decimals fit and they round up
			// to 1.0, one is carried into the integer part, which was rounded only to decimals.
			long scale = StrFunction.ToLong(Math.Pow(10.0, (double)fractionDigits));
			// Example: STR(9.96, 3, 2) leaves room for one fraction digit, so 1.96 * 10 = 19.6
			// rounds to 20. That reaches 2 * 10, so the integer part becomes 10 and the result is
			// "10.0".
			long scaled = StrFunction.ToLong(Math.Round((fraction + 1.0) * scale, MidpointRounding.AwayFromZero));
			if (scaled >= 2 * scale && fraction < 1.0)
			{
				digits = StrFunction.ToText(integerPart + 1) + ".";
			}
			return sign + digits + StrFunction.ToText(scaled).Substring(1);
		}

		/// <summary>
		/// The cast drops any fraction toward zero.
		/// </summary>
		private static long ToLong(double value)
		{
			return (long)value;
		}

		private static string ToText(long value)
		{
			return string.Concat(value);
		}

		private static double RoundTo(int digits, double value)
		{
			return Math.Round(value, digits);
		}
	}

	internal class StrToDateFunction : SqlFunctionBase
	{
		public StrToDateFunction() : base("STRTODATE", 6, 2, 2)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// A null string throws instead of returning null.
			if (IsNullValue(parameters[0]))
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Convert String to Date fail.", Array.Empty<object>()));
			}
			string valueAsString = Converter.GetValueAsString(parameters[0], "");
			string valueAsString2 = Converter.GetValueAsString(parameters[1], "");
			DateValue date;
			try
			{
				// Parses the first argument with the second as the format; any failure becomes the
				// same error.
				date = DateValue.ParseFormat(valueAsString, valueAsString2);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Convert String to Date fail.", Array.Empty<object>()));
			}
			return date;
		}
	}

	internal class StuffFunction : SqlFunctionBase
	{
		public StuffFunction() : base("STUFF", 16, 4, 4)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			string valueAsString = Converter.GetValueAsString(parameters[0], null);
			string valueAsString2 = Converter.GetValueAsString(parameters[3], null);
			int start;
			try
			{
				// The start is converted from 1-based to 0-based.
				start = Converter.GetValueAsInt(parameters[1], 0) - 1;
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must specify an integer for the start position.", Array.Empty<object>()));
			}
			int length;
			try
			{
				length = Converter.GetValueAsInt(parameters[2], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must specify an integer for the length.", Array.Empty<object>()));
			}
			// A start outside the string or a negative length returns null instead of throwing.
			if (start < 0 || start >= valueAsString.Length || length < 0)
			{
				return null;
			}
			// The deleted span is clamped at the end of the string. Example: STUFF('abcdef', 2, 3,
			// 'XY') gives "a" + "XY" + "ef" = "aXYef".
			return StringHelper.Substring(valueAsString, 0, start) + valueAsString2 + StringHelper.SubstringFrom(valueAsString, Math.Min(valueAsString.Length, start + length));
		}
	}

	internal class SubstringFunction : SqlFunctionBase
	{
		public SubstringFunction() : base("SUBSTRING", 16, 2, 3)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			string valueAsString = Converter.GetValueAsString(parameters[0], null);
			int start = -1;
			start = Converter.GetValueAsInt(parameters[1], 0) - 1;
			// Starts of 1 or less both begin at the first character without shortening the length,
			// so SUBSTRING('abcdef', 0, 3) returns "abc".
			if (start < 0)
			{
				start = 0;
			}
			if (start >= valueAsString.Length)
			{
				return "";
			}
			// Without a length the rest of the string is taken: SUBSTRING('abcdef', 3) returns
			// "cdef".
			int length = valueAsString.Length - start;
			if (parameters.Length > 2)
			{
				length = Converter.GetValueAsInt(parameters[2], 0);
			}
			if (length < 0)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must specify a positive number for the length.", Array.Empty<object>()));
			}
			return StringHelper.Substring(valueAsString, start, Math.Min(valueAsString.Length, start + length));
		}
	}

	internal class SysDateTimeFunction : SqlFunctionBase
	{
		public SysDateTimeFunction() : base("SYSDATETIME", 6, 0, 0)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// Creates a new CurrentTimestampFunction2 on each call and returns its result for the
			// same context and arguments.
			return new CurrentTimestampFunction2().Evaluate(context, parameters);
		}
	}

	internal class SysUtcDateTimeFunction : SqlFunctionBase
	{
		public SysUtcDateTimeFunction() : base("SYSUTCDATETIME", 6, 0, 0)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// Takes DateValue.Now() and returns its ToUtc() conversion.
			return DateValue.Now().ToUtc();
		}
	}

	internal class TanFunction : SqlFunctionBase
	{
		public TanFunction() : base("TAN", 8, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			if (IsNullValue(parameters[0]))
			{
				return null;
			}
			// Math.Tan takes radians, and the result goes through NullIfNotFinite.
			double result = Math.Tan(Converter.GetValueAsDouble(parameters[0], 0.0));
			return NullIfNotFinite(result);
		}
	}

	internal class TimeFromPartsFunction : SqlFunctionBase
	{
		public TimeFromPartsFunction() : base("TIMEFROMPARTS", 16, 5, 5)
		{
		}

		/// <summary>
		/// Builds the time as text, not as a DateValue. Hour, minute, second and precision are
		/// range-checked after conversion; the fraction is not.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			int hour;
			try
			{
				hour = Converter.GetValueAsInt(parameters[0], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Hour is not a valid value.", Array.Empty<object>()));
			}
			int minute;
			try
			{
				minute = Converter.GetValueAsInt(parameters[1], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Minutes is not a valid value.", Array.Empty<object>()));
			}
			int second;
			try
			{
				second = Converter.GetValueAsInt(parameters[2], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Seconds is not a valid value.", Array.Empty<object>()));
			}
			int fraction;
			try
			{
				fraction = Converter.GetValueAsInt(parameters[3], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Fraction is not valid.", Array.Empty<object>()));
			}
			int precision;
			try
			{
				precision = Converter.GetValueAsInt(parameters[4], 0);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Precision parameter is not valid.", Array.Empty<object>()));
			}
			if (hour < 0 || hour > 23)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Value of hour does not fall into the valid range.", Array.Empty<object>()));
			}
			if (minute < 0 || minute > 59)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Value of minute does not fall into the valid range.", Array.Empty<object>()));
			}
			if (second < 0 || second > 59)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Value of seconds does not fall into the valid range.", Array.Empty<object>()));
			}
			if (precision < 0 || precision > 7)
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Value of precision does not fall into the valid range.", Array.Empty<object>()));
			}
			// No zero padding is applied, so hour 9, minute 5 and second 7 give "9:5:7".
			string text = string.Concat(new object[]
			{
				hour,
				":",
				minute,
				":",
				second
			});
			// The fraction digits are padded or cut to precision. Fraction 5 with precision 3
			// gives "500", so the result is "9:5:7.500". Fraction 12345 with precision 2 gives
			// "12", and precision 0 drops the fraction and its '.'.
			string fractionText = string.Concat(fraction);
			if (precision > fractionText.Length)
			{
				for (int i = precision - fractionText.Length; i > 0; i--)
				{
					fractionText += "0";
				}
			}
			else if (precision <= 0)
			{
				fractionText = "";
			}
			else
			{
				fractionText = StringHelper.Substring(fractionText, 0, precision);
			}
			if (fractionText.Length > 0)
			{
				text = text + "." + fractionText;
			}
			return text;
		}
	}

	internal class ToStringFunction : SqlFunctionBase
	{
		public ToStringFunction() : base("TOSTRING", 16, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// A null or empty argument array gives an empty string, and so does the "" fallback
			// for a value Converter cannot turn into text.
			if (parameters != null && parameters.Length != 0)
			{
				return Converter.GetValueAsString(parameters[0], "");
			}
			return "";
		}
	}

	internal class ToDaysFunction : SqlFunctionBase
	{
		public ToDaysFunction() : base("TO_DAYS", 11, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] parameters)
		{
			ValidateArgCount(parameters);
			// A value that converts to no date gives null.
			DateValue date = Converter.GetValueAsMIRORELDateTime(parameters[0], null);
			if (date == null)
			{
				return null;
			}
			// Dates are compared by ticks against GregorianStart. The day count is the
			// DifferenceIn result from GregorianStart, cast to int, plus DaysBeforeGregorianStart;
			// earlier dates throw.
			if (date.GetTicks() >= ToDaysFunction.GregorianStart.GetTicks())
			{
				return (int)date.DifferenceIn(ToDaysFunction.GregorianStart, 0) + ToDaysFunction.DaysBeforeGregorianStart;
			}
			throw ErrorMessages.CreateException("Function", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", new object[]
			{
				date.ToString()
			});
		}

		/// <summary>
		/// The cutoff is used both for the range check and as the origin of the day difference.
		/// </summary>
		private static DateValue GregorianStart = new DateValue(1582, 10, 15, 0, 0, 0);

		/// <summary>
		/// The offset added to every day difference measured from GregorianStart.
		/// </summary>
		private static int DaysBeforeGregorianStart = 578101;
	}
}
