using System;
using System.Globalization;

namespace OAuthClient
{
	/// <summary>
	/// Guesses the data type of a column from its string values.
	/// </summary>
	internal class TypeDetector
	{
		/// <summary>
		/// The name of the column that we're looking up.
		/// </summary>
		private readonly string columnName;
		/// <summary>
		/// Matches H:M:S, with H from 0 to 23, and optional fractional seconds of up to eight
		/// digits, such as "9:05:30.25".
		/// </summary>
		private static PatternMatcher timePattern = new PatternMatcher("^(2[0-3]|[01]?[0-9]):([0-5]?[0-9]):([0-5]?[0-9])(\\.[0-9]{1,8})?$", 1);
		/// <summary>
		/// Each is* flag starts as true when its type is allowed and is only ever cleared by
		/// InferType, so a column keeps only the types that fit every value seen. SetTypeFromName
		/// sets the flags directly.
		/// </summary>
		private bool isBoolean;
		private bool isCurrency;
		private bool isTime;
		private bool isDate;
		private bool isDateTime;
		private bool isDouble;
		private bool isInteger;
		private bool isLong;
		private bool allowDecimal;
		private bool isDecimal;
		/// <summary>
		/// Stays -1 unless TrackLength is set.
		/// </summary>
		private int maxLength = -1;

		private bool allowPercent;

		/// <summary>
		/// The comma check runs only on the first value that reaches CheckDate.
		/// </summary>
		private bool checkDateComma;
		private bool trackLength = false;
		private System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
		/// <summary>
		/// The decimal separator.
		/// </summary>
		private char decimalSeparator;
		/// <summary>
		/// The group separator.
		/// </summary>
		private char groupSeparator;
		private char minusSign = '-';
		private char plusSign = '+';
		/// <summary>
		/// "Format parts seperated by any of ..."
		/// </summary>
		private char[] formatSeparators = new char[] { '/', '-', ':', ' ', '.' };
		/// <summary>
		/// "Format parts seperated by any of ..."
		/// </summary>
		private char[] timeSeparators = new char[] { ':', ' ', '.' };
		private char percentSign = '%';
		private string[] dateFormats = new string[0];
		private bool dateFormatsHaveUnix;
		private string[] timeFormats = new string[0];
		private bool timeFormatsHaveUnix;

		/// <summary>
		/// Stays true until a non-empty value is seen, so a column with only empty values reports
		/// "unknown".
		/// </summary>
		private bool isUnknown = true;
		private readonly bool strictParsing;

		/// <summary>
		/// Use the default options object (<see cref="OAuthClient.TypeDetectionOptions"/>) as defaults to this tool.
		/// </summary>
		/// <param name="colName">The name of the column that we're trying to guess the data type for</param>
		public TypeDetector(string colName)
			: this(colName, new TypeDetectionOptions())
		{
		}

		public TypeDetector(string colName, TypeDetectionOptions options)
		{
			columnName = colName;
			isBoolean = options.AllowBoolean;
			isCurrency = options.AllowCurrency;
			isTime = options.AllowTime;
			isDate = options.AllowDate;
			this.isDateTime = options.AllowDateTime;
			isDouble = options.AllowDouble;
			isInteger = options.AllowInteger;
			isLong = options.AllowLong;
			this.allowDecimal = options.AllowDecimal;
			trackLength = options.TrackLength;
			allowPercent = options.AllowPercent;
			dateFormats = options.DateFormats;
			dateFormatsHaveUnix = HasUnixFormat(dateFormats);
			timeFormats = options.TimeFormats;
			timeFormatsHaveUnix = HasUnixFormat(timeFormats);
			strictParsing = options.StrictParsing;
			if (isDate || this.isDateTime)
			{
				this.checkDateComma = true;
			}
			// An unknown culture name makes GetCultureInfo throw CultureNotFoundException, which
			// the catch in SetCulture does not handle.
			SetCulture(options.CultureName);
		}

		/// <summary>
		/// Set culture info using a string. An empty value selects the invariant culture.
		/// </summary>
		/// <param name="name">A language identifier, such as en-CA or fr-BE.</param>
		public void SetCulture(string name)
		{
			try
			{
				this.culture = GetCultureInfo(name, System.Globalization.CultureInfo.InvariantCulture);
				// Convert.ToChar throws if a culture's separator is longer than one character.
				this.decimalSeparator = System.Convert.ToChar(culture.NumberFormat.NumberDecimalSeparator);
				this.groupSeparator = System.Convert.ToChar(culture.NumberFormat.NumberGroupSeparator);
			}
			catch (MelmeTro.MIRORELException)
			{
			}
		}

		/// <summary>
		/// Parse one string value.
		/// </summary>
		/// <param name="value">A value of the column.</param>
		/// <returns>The guessed data type of the column.</returns>
		public string InferType(string value)
		{
			// Null or empty values (as judged by Tk) change nothing and return the current guess.
			if (!StringUtil2.Tk(value))
			{
				if (trackLength)
				{
					if (value.Length > maxLength)
					{
						maxLength = value.Length;
					}
				}

				isUnknown = false;
				bool hasCurrency = false;
				bool hasDecimalPoint = false;
				bool hasDigits = false;
				bool hasMantissa = false;
				bool hasExponent = false;
				bool hasExponentDigits = false;
				bool hasExponentSign = false;
				int spaceCount = 0;
				int digitCount = 0;

				if (isInteger || isLong || isDouble || isBoolean || isCurrency || isDecimal)
				{
					for (int i = 0; i < value.Length; i++)
					{
						char ch = value[i];

						// The first letter ends the scan unless it is the 'e' or 'E' of an
						// exponent after mantissa digits. So "1e5" stays numeric and "abc" is not.
						if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z'))
						{
							if (isBoolean)
							{
								if (ch == 't' || ch == 'T' || ch == 'f' || ch == 'F')
								{
									// A single t, T, f or F, or the whole word true or false in
									// any case, keeps the boolean guess.
									if (value.Length > 1 && !StringHelper.i(value, "true") && !StringHelper.i(value, "false"))
									{
										isBoolean = false;
									}
								}
								else // [A-Za-z-(tTfF)] is not bool char
								{
									isBoolean = false;
								}
							}

							// The exponent sets hasDecimalPoint, so "1e5" can no longer be an
							// integer or long, and a second decimal point in it fails.
							if (hasMantissa)
							{
								if (ch == 'E' || ch == 'e')
								{
									if (!hasExponent)
									{
										hasExponent = true;
										hasDecimalPoint = true;
										continue;
									}
								}
							}
							isInteger = false;
							isLong = false;
							isDouble = false;
							isCurrency = false;
							isDecimal = false;
							if (hasExponentDigits)
							{
								hasExponentDigits = false;
								break;
							}
							break; // Not a digit no need of checking the rest of the tring
						}

						// A character that gets past the letter branch is not a letter, so the
						// value cannot be a boolean.
						isBoolean = false; // Not one of (T,t,F,f)
						if (isCurrency || isInteger || isLong || isDouble || isDecimal)
						{
							if (ch < '0' || ch > '9')
							{
								// A second decimal separator rules out double and currency, so
								// "1.2.3" is a string or a date.
								if (ch == this.decimalSeparator)
								{
									isInteger = false;
									isLong = false;

									if (hasDecimalPoint)
									{
										isCurrency = false;
										isDouble = false;
									}
									else
									{
										hasDecimalPoint = true;
									}

								}
								else if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(ch) == System.Globalization.UnicodeCategory.CurrencySymbol)
								{
									isInteger = false;
									isLong = false;
									isDouble = false;

									if (hasCurrency)
									{
										isCurrency = false;
									}
									else
									{
										hasCurrency = true;
										spaceCount = 0;
									}
								}
								else if ((ch == minusSign || ch == plusSign) && hasExponent && !hasExponentSign && !hasExponentDigits)
								{
									hasExponentSign = true;
								}
								else
								{
									// Group separators are skipped anywhere, so "1,000" still
									// counts as an integer under the invariant culture.
									if (ch == this.groupSeparator)
										continue;

									// A leading sign is allowed. Any other non-digit, or a sign
									// past the first character, rules out the plain numeric types.
									if (!(ch == minusSign || ch == plusSign) || i > 0)
									{
										isInteger = false;
										isLong = false;
										isDouble = false;
										isDecimal = false;

										if (ch == ' ')
										{
											spaceCount++;
										}

										if (hasCurrency && spaceCount > 1)
										{
											isCurrency = false;
										}
										else if (ch != ' ')
										{
											// A '%' keeps currency only when AllowPercent is set
											// and it is the last character, after at least one
											// other.
											if (ch != this.percentSign || !allowPercent || i == 0 || i != value.Length - 1)
											{
												isCurrency = false;
											}
										}

										if (!hasCurrency && spaceCount >= 1 && i == value.Length - 1)
										{
											isCurrency = false;
										}
									}
								}
							}
							else // numeric char
							{

								digitCount++;
								hasDigits = true;
								if (!hasMantissa && !hasExponent)
								{
									hasMantissa = true;
								}
								else if (hasExponent && !hasExponentDigits)
								{
									hasExponentDigits = true;
								}
							}

							// Only the first branch can ever run, since i > 20 and i > 309 also
							// pass i > 11. From the thirteenth character on, integer is ruled out.
							if (i > 11)
							{
								isInteger = false;
							}
							else if (i > 20)
							{
								isLong = false;
							}
							else if (i > 309)
							{
								isDouble = false;
							}
						}
					}
				}

				// A trailing exponent with no digits, such as "12e", rules out every numeric type.
				if ((isInteger || isLong || isDouble || isCurrency) && hasMantissa && hasExponent && !hasExponentDigits)
				{
					isInteger = false;
					isLong = false;
					isDouble = false;
					isCurrency = false;
				}

				if (this.allowDecimal && hasExponent && hasMantissa)
				{
					if (hasExponentDigits)
					{
						isDecimal = true;
						isInteger = isLong = isDouble = isCurrency = false;
					}
				}

				// Digits separated by spaces with no decimal point, such as "12 05", are not
				// numeric and are left to the date and time checks.
				if (!hasDigits || (digitCount > 1 && !hasDecimalPoint && spaceCount >= 1)) // not numeric may be a date	
				{
					isInteger = false;
					isDouble = false;
					isLong = false;
					isCurrency = false;
					isDecimal = false;
				}

				if (isInteger)
				{
					// Int32 has at most 10 digits; the sign is not counted. At that
					// length the value is parsed to check for overflow: 2147483648 fails and
					// becomes long.
					int maxDigits = 10;
					if (digitCount == maxDigits)
					{
						bool parsed = int.TryParse(value, System.Globalization.NumberStyles.Any, this.culture.NumberFormat, out int parsedInt);
						isInteger = parsed;
					}
					else if (digitCount > maxDigits)
					{
						isInteger = false;
					}
				}

				if (!isInteger)
				{
					if (isLong)
					{
						// This counts characters, not digits, so group separators count toward the
						// 19 (or 20 with a minus) that Int64 allows.
						int maxChars = value[0] == minusSign ? 20 : 19; //Check For Min Value...
						if (value.Length == maxChars)
						{
							bool parsed = long.TryParse(value, System.Globalization.NumberStyles.Any, this.culture.NumberFormat, out long parsedLong);
							isLong = parsed;
						}
						else if (value.Length > maxChars)
						{
							isLong = false;
						}
					}

					if (!isLong)
					{
						if (isDouble)
						{
							// Only strings at least this long are actually parsed. Shorter ones
							// stay double without a parse.
							int maxChars = value[0] == minusSign ? 309 : 308; //Check For Min Value...
							if (value.Length >= maxChars)
							{
								bool parsed = double.TryParse(value, System.Globalization.NumberStyles.Any, this.culture.NumberFormat, out double parsedDouble);
								isDouble = parsed;
							}
						}

						else if (isBoolean || isCurrency)
						{
							isTime = false;
							isDate = false;
							this.isDateTime = false; // boolean or currency do not check for other formats..
						}
						else if (isTime || isDate || this.isDateTime)
						{
							if (isTime)
							{
								CheckTime(value, timeFormats);
							}
							if (isDate || this.isDateTime)
							{
								CheckDate(value, dateFormats);
							}
						}
					}
				}
			}

			return GetTypeName();
		}

		private bool IsTimeString(string value)
		{
			return timePattern.IsMatch(value);
		}

		/// <summary>
		/// Parse a date or datetime.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="formats"></param>
		private void CheckDate(string value, string[] formats)
		{
			// A purely numeric value is not taken as a date unless a Unix-style format was given.
			if (StringUtil2.cp(value.Trim()) && !dateFormatsHaveUnix)
			{
				isDate = false;
				this.isDateTime = false;
				return;
			}

			try
			{
				DateParser parsed = DateParser.Y(value, formats, false, true, true, this.culture, true, true, strictParsing);

				if (this.checkDateComma)
				{
					// A text before the first comma that passes Ij rules out date and datetime.
					// This runs only on the first parsed value.
					if (value.IndexOf(',') > 0 && StringUtil2.Ij(value.Substring(0, value.IndexOf(','))))
					{
						isDate = false;
						this.isDateTime = false;
					}
					this.checkDateComma = false;
				}

				// Any non-zero value from these three accessors keeps datetime but rules out a
				// plain date.
				if (parsed.EG() != 0 || parsed.Et() != 0 || parsed.EI() != 0)
				{
					isDate = false;
				}
			}
			catch (System.Exception)
			{
				isDate = false;
				this.isDateTime = false;
			}
		}

		/// <summary>
		/// Parse times.
		/// </summary>
		/// <param name="value">Data for the column as a string.</param>
		/// <param name="formats">A list of possible time formats</param>
		private void CheckTime(string value, string[] formats)
		{
			// A value that is a time rules out a plain date but leaves datetime open.
			if (IsTimeString(value))
			{
				isDate = false;
				return;
			}

			bool isNumber = StringUtil2.cp(value.Trim());
			if (formats.Length != 0)
			{
				if (isNumber && !timeFormatsHaveUnix)
				{
					isTime = false;
					return;
				}

				try
				{
					if (TimeValue.ParseWithFormats(value, formats, true, true, culture) != null)
					{
						isDate = false;
						return;
					}
				}
				catch (System.Exception)
				{
				}
			}
			else if (!isNumber)
			{
				try
				{
					bool hasSeparator = false;

					for (int i = 0; !hasSeparator && i < this.timeSeparators.Length; i++)
					{
						if (value.IndexOf(this.timeSeparators[i]) > 0)
						{
							hasSeparator = true;
						}
					}

					if (hasSeparator)
					{
						// Only MIRORELException is caught here, so other exceptions from the parser
						// reach the caller. With no formats given, any value that parses counts as
						// a time.
						TimeValue.ParseWithFormats(value, formats, true, true, culture);
						isDate = false;
						return;
					}
				}
				catch (MelmeTro.MIRORELException)
				{
				}
			}
			isTime = false;
		}

		/// <summary>
		/// Order sets the result when several flags survive: integer, then long, double, currency,
		/// boolean, date, time, datetime, decimal. So "1" gives integer, not boolean.
		/// </summary>
		public string GetTypeName()
		{
			if (isUnknown)
			{
				return "unknown";
			}
			else if (isInteger)
			{
				return "integer";
			}
			else if (isLong)
			{
				return "long";
			}
			else if (isDouble)
			{
				return "double";
			}
			else if (isCurrency)
			{
				return "currency";
			}
			else if (isBoolean)
			{
				return "boolean";
			}
			else if (isDate)
			{
				return "date";
			}
			else if (isTime)
			{
				return "time";
			}
			else if (this.isDateTime)
			{
				return "datetime";
			}
			else if (isDecimal)
			{
				return "decimal";
			}
			else
			{
				return "string";
			}
		}

		/// <summary>
		/// Sets the data type from its name.
		/// </summary>
		/// <param name="typeName">A data type name.</param>
		public void SetTypeFromName(string typeName)
		{
			isUnknown = false;
			isCurrency = false;
			isInteger = false;
			isLong = false;
			isDouble = false;
			isTime = false;
			isDate = false;
			this.isDateTime = false;
			isBoolean = false;
			isDecimal = false;
			// ToLower uses the current culture. Names it does not know set the type back to
			// unknown.
			string q_type_tmp = typeName.ToLower();

			if (!q_type_tmp.Equals("string"))
			{ // Default. No need to check.
				if (q_type_tmp.Equals("int") || q_type_tmp.Equals("integer") || q_type_tmp.Equals("int32"))
				{
					isInteger = true;
				}
				else if (q_type_tmp.Equals("long") || q_type_tmp.Equals("int64") || q_type_tmp.Equals("bigint"))
				{
					isLong = true;
				}
				else if (q_type_tmp.Equals("bool") || q_type_tmp.Equals("boolean"))
				{
					isBoolean = true;
				}
				else if (q_type_tmp.Equals("double"))
				{
					isDouble = true;
				}
				else if (q_type_tmp.Equals("datetime") || q_type_tmp.Equals("timestamp"))
				{
					this.isDateTime = true;
				}
				else if (q_type_tmp.Equals("date"))
				{
					isDate = true;
				}
				else if (q_type_tmp.Equals("time"))
				{
					isTime = true;
				}
				else if (q_type_tmp.Equals("currency"))
				{
					isCurrency = true;
				}
				else if (q_type_tmp.Equals("decimal") || q_type_tmp.Equals("numeric"))
				{
					isDecimal = true;
				}

				else
				{ // q_type is OTHER
					isUnknown = true;
				}
			}
		}

		/// <summary>
		/// Match our string against another object.
		/// </summary>
		/// <param name="obj">An object to compare against.</param>
		/// <returns>True if the object is not null and has the same column name.</returns>
		public override bool Equals(object obj)
		{
			// Throws InvalidCastException for a non-TypeDetector argument. GetHashCode is not
			// overridden to match.
			return (obj != null && ((TypeDetector)obj).GetText().Equals(columnName));
		}

		public string GetText()
		{
			return columnName;
		}

		/// <summary>
		/// The preferred column string length to accomodate handling of the column data. 
		/// </summary>
		/// <returns>The preferred length</returns>
		public int GetMaxLength()
		{
			// Default widths are 11 for integer, 20 for long, 22 for double and 38 for currency,
			// widened to the longest value seen. Boolean, date and datetime return fixed widths
			// that ignore it.
			int qn = -1;
			if (isInteger)
			{
				qn = 11;
			}
			else if (isLong)
			{
				qn = 20;
			}
			else if (isDouble)
			{
				qn = 22;
			}
			else if (isCurrency)
			{
				qn = 38;
			}
			else if (isBoolean)
			{
				return 1;
			}
			else if (isDate)
			{
				return 10;
			}
			else if (this.isDateTime)
			{
				return 16;
			}
			else
			{
				// Strings, times, decimals and unknowns use 2000, rounded up to the next thousand
				// past that length: 2500 gives 3000, and 3000 gives 4000.
				qn = 2000;
			}


			if (maxLength > qn)
			{
				if (qn == 2000)
				{
					return (maxLength / 1000 + 1) * 1000;
				}
				else
				{
					return maxLength;
				}
			}

			return qn;
		}

		/// <summary>
		/// Check if s is a valid culture name. if so return it. 
		/// </summary>
		/// <param name="input">A (culture) name, for convert/parse purposes.</param>
		/// <param name="defaultVal">Default to invariant for sanity.</param>
		private static CultureInfo GetCultureInfo(string input, CultureInfo defaultVal)
		{
			if (!StringUtil2.Tk(input))
			{
				// "Current" is matched with StringHelper.i and "invariant" with no regard to case.
				// Any other name goes to CultureInfo.GetCultureInfo.
				if (StringHelper.i(input, "Current"))
					return CultureInfo.CurrentCulture;
				else if (input.ToLowerInvariant().Equals("invariant"))
					return CultureInfo.InvariantCulture;
				else
					return CultureInfo.GetCultureInfo(input);
			}
			else
			{
				return defaultVal;
			}
		}

		private bool HasUnixFormat(string[] formats)
		{
			for (int i = 0; i < formats.Length; i++)
			{
				// Whether the match ignores case depends on the third argument to ET.
				if (StringUtil2.ET(TypeDetector.unixFormats, formats[i], true))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Formats that denote unix timestamps.
		/// </summary>
		private static string[] unixFormats = new string[5]
		{
			"UNIX",
			"UNIXMILIS",
			"UNIX_17",
			"TICKS",
			"FILETICKS"
		};
	}
}
