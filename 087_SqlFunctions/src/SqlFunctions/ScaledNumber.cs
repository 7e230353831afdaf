/*
 * Holds a number as a digit value times ten to the power scale, with the sign kept as a separate
 * flag. GetPrecision counts digit positions, including the zeros the scale implies. ToDecimal
 * truncates to a requested digit count, or else parses the general text form. Format renders
 * fixed, exponent or general text, and ToString uses general. Fixed and exponent first strip
 * trailing zeros from the digits and fold them into the scale.
 */
using System.Globalization;
using EvdeFen.Sql;
using EvdeFen.Support;
using EvdeFen.Sql.Expressions;
using EvdeFen.Sql.Lite;
using EvdeFen.Sql.Design;
using EvdeFen.Sql.Connection;
using EvdeFen.Sql.Mapping;
using EvdeFen.Sql.Keys;
using EvdeFen.Sql.Parser;
using EvdeFen.Sql.Serialization;
using EvdeFen.Sql.Metadata;

namespace SqlFunctions
{
	public class ScaledNumber
	{
		private int scale;

		private bool positive;

		/// <summary>
		/// Format codes: only Fixed and Exponent are tested by name, and any other value renders
		/// the general "digitsE±scale" form.
		/// </summary>
		public static int GeneralFormat = 0;

		public static int FixedFormat = 1;

		public static int ExponentFormat = 2;

		private BigNumber digits;

		public ScaledNumber(string value, int scale, bool positive)
		{
			this.digits = new BigNumber(value);
			this.scale = scale;
			this.positive = positive;
		}

		public int GetScale()
		{
			return this.scale;
		}

		/// <summary>
		/// With digits 123, scale 2 (12300) gives 5, scale -5 (0.00123) gives 5, and scale -2
		/// (1.23) gives 3.
		/// </summary>
		public int GetPrecision()
		{
			int length = this.digits.ToString().Length;
			bool flag = this.scale >= 0;
			int result;
			if (flag)
			{
				result = length + this.scale;
			}
			else
			{
				bool flag2 = -this.scale > length;
				if (flag2)
				{
					result = -this.scale;
				}
				else
				{
					result = length;
				}
			}
			return result;
		}

		public bool IsPositive()
		{
			return this.positive;
		}

		public decimal ToDecimal(int precision)
		{
			// A non-positive precision yields zero.
			bool flag = precision <= 0;
			decimal result;
			if (flag)
			{
				result = default(decimal);
			}
			else
			{
				bool flag2 = this.GetPrecision() > precision;
				if (flag2)
				{
					string text = this.digits.ToString();
					// num counts the digits before the decimal point, and a value of 0 or less
					// means leading fraction zeros. Digits beyond the precision are cut, not
					// rounded.
					int num = text.Length + this.GetScale();
					string text2;
					string text3;
					bool flag3 = num <= 0;
					if (flag3)
					{
						text2 = "0";
						// Leading fraction zeros count toward precision. Digits 12345 with scale
						// -7 (0.0012345) at precision 4 give 0.0012.
						bool flag4 = precision <= -num;
						if (flag4)
						{
							text3 = "0";
						}
						else
						{
							bool flag5 = precision >= text.Length + -num;
							if (flag5)
							{
								text3 = this.Zeros(-num) + text;
							}
							else
							{
								text3 = this.Zeros(-num) + StringHelper.Slice(text, 0, precision - -num);
							}
						}
					}
					else
					{
						bool flag6 = num >= text.Length;
						if (flag6)
						{
							text3 = "0";
							bool flag7 = precision <= text.Length;
							if (flag7)
							{
								text2 = ((text.Length == precision) ? text : StringHelper.Slice(text, 0, precision));
							}
							else
							{
								bool flag8 = precision >= num;
								if (flag8)
								{
									text2 = ((num == text.Length) ? text : (text + this.Zeros(num - text.Length)));
								}
								else
								{
									text2 = text + this.Zeros(precision - text.Length);
								}
							}
						}
						else
						{
							// Digits 123456 with scale -2 (1234.56) at precision 5 give integer
							// part "1234" and fraction "5", so the result is 1234.5.
							bool flag9 = precision <= num;
							if (flag9)
							{
								text2 = StringHelper.Slice(text, 0, (num == precision) ? num : precision);
								text3 = "0";
							}
							else
							{
								bool flag10 = precision >= text.Length;
								if (flag10)
								{
									text2 = StringHelper.Slice(text, 0, num);
									text3 = StringHelper.Slice(text, num, text.Length);
								}
								else
								{
									text2 = StringHelper.Slice(text, 0, num);
									text3 = StringHelper.Slice(text, num, precision);
								}
							}
						}
					}
					// Built with an invariant "." separator and the sign prefix.
					result = decimal.Parse(((this.IsPositive() ? "" : "-") + text2) + "." + text3, CultureInfo.InvariantCulture);
				}
				else
				{
					// Within precision, the general form such as "123E+2" is parsed.
					// NumberStyles.Any allows the exponent and uses the current culture.
					result = decimal.Parse(this.ToString(), NumberStyles.Any);
				}
			}
			return result;
		}

		public string Format(int format)
		{
			string text = this.digits.ToString();
			bool flag = format == ScaledNumber.FixedFormat;
			string result;
			if (flag)
			{
				// Digits 123: scale 2 gives "12300", scale -1 "12.3", scale -3 "0.123" and scale
				// -5 "0.00123".
				int num = this.scale;
				int num2 = this.CountTrailingZeros(text);
				bool flag2 = num2 > 0;
				if (flag2)
				{
					text = StringHelper.Slice(text, 0, text.Length - num2);
					num += num2;
				}
				TextBuilder builder = new TextBuilder();
				bool flag3 = num == 0;
				if (flag3)
				{
					bool flag5 = !this.positive;
					if (flag5)
					{
						builder.Append("-");
					}
					builder.Append(text);
				}
				else
				{
					bool flag4 = num > 0;
					if (flag4)
					{
						bool flag6 = !this.positive;
						if (flag6)
						{
							builder.Append("-");
						}
						builder.Append(text);
						builder.Append(this.Zeros(num));
					}
					else
					{
						int num3 = text.Length - -num;
						bool flag7 = num3 == 0;
						if (flag7)
						{
							builder.Insert(0, "0.");
							builder.Append(text);
						}
						else
						{
							bool flag8 = num3 > 0;
							if (flag8)
							{
								builder.Append(text);
								builder.Insert(num3, ".");
							}
							else
							{
								builder.Append(text);
								builder.Insert(0, this.Zeros(-num3));
								builder.Insert(0, "0.");
							}
						}
						bool flag9 = !this.positive;
						if (flag9)
						{
							builder.Insert(0, "-");
						}
					}
				}
				result = builder.ToString();
			}
			else
			{
				bool flag10 = format == ScaledNumber.ExponentFormat;
				if (flag10)
				{
					// Digits 12300 at scale 0 strip to "123" with scale 2 and print "1.23E+4".
					// Digits 5 print "5.0" with no exponent, and 123 at scale -5 prints "1.23E-3".
					int num4 = this.scale;
					int num5 = this.CountTrailingZeros(text);
					bool flag11 = num5 > 0;
					if (flag11)
					{
						text = StringHelper.Slice(text, 0, text.Length - num5);
						num4 += num5;
					}
					TextBuilder builder2 = new TextBuilder();
					builder2.Append(text);
					builder2.Insert(1, ".");
					bool flag12 = text.Length == 1;
					if (flag12)
					{
						builder2.Append("0");
					}
					bool flag13 = num4 >= 0;
					if (flag13)
					{
						int num6 = text.Length - 1 + num4;
						bool flag14 = num6 > 0;
						if (flag14)
						{
							builder2.Append("E+");
							builder2.Append(num6);
						}
					}
					else
					{
						int num7 = text.Length - 1 - -num4;
						bool flag15 = num7 > 0;
						if (flag15)
						{
							builder2.Append("E+");
							builder2.Append(num7);
						}
						else
						{
							bool flag16 = num7 < 0;
							if (flag16)
							{
								builder2.Append("E-");
								builder2.Append(-num7);
							}
						}
					}
					bool flag17 = !this.positive;
					if (flag17)
					{
						builder2.Insert(0, "-");
					}
					result = builder2.ToString();
				}
				else
				{
					TextBuilder builder3 = new TextBuilder();
					bool flag18 = !this.positive;
					if (flag18)
					{
						builder3.Append("-");
					}
					builder3.Append(text);
					bool flag19 = this.scale != 0;
					if (flag19)
					{
						bool flag20 = this.scale > 0;
						if (flag20)
						{
							builder3.Append("E+");
							builder3.Append(this.scale);
						}
						else
						{
							builder3.Append("E-");
							builder3.Append(-this.scale);
						}
					}
					result = builder3.ToString();
				}
			}
			return result;
		}

		public override string ToString()
		{
			return this.Format(ScaledNumber.GeneralFormat);
		}

		private string Zeros(int count)
		{
			TextBuilder builder = new TextBuilder();
			while (count-- > 0)
			{
				builder.Append('0');
			}
			return builder.ToString();
		}

		/// <summary>
		/// Stops before index 1, so at least two digits remain: "1000" gives 2 and leaves "10".
		/// </summary>
		private int CountTrailingZeros(string text)
		{
			int num = 0;
			for (int i = text.Length - 1; i > 1; i--)
			{
				bool flag = text[i] != '0';
				if (flag)
				{
					break;
				}
				num++;
			}
			return num;
		}
	}
}
