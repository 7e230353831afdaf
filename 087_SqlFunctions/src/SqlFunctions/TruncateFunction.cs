/*
 * Evaluates TRUNC(value[, digits]), cutting a number toward zero at the given number of decimal
 * places; negative digits clear places left of the point. The value is converted to decimal from
 * decimal, string, double, float, long, int or short, and any other type raises an error. A null
 * value gives null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class TruncateFunction : SqlFunctionBase
	{
		public TruncateFunction() : base("TRUNC", 7, 1, 2)
		{
		}
		
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			ValidateArgCount(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			int digits = 0;
			if (args.Length > 1)
			{
				// A null digits argument reads as the default 0.
				digits = SqlFunctionBase.Converter.GetValueAsInt(args[1], 0);
			}
			decimal value;
			if (args[0] is decimal)
			{
				value = (decimal)args[0];
			}
			else
			{
				if (args[0] is string)
				{
					// If the string does not parse, TryParse leaves value at 0, so the zero check
					// below returns 0; parsing follows the current culture.
					decimal.TryParse((string)args[0], out value);
				}
				else
				{
					if (args[0] is double)
					{
						value = new decimal((double)args[0]);
					}
					else
					{
						if (args[0] is float)
						{
							value = new decimal((float)args[0]);
						}
						else
						{
							if (args[0] is long)
							{
								value = new decimal((long)args[0]);
							}
							else
							{
								if (args[0] is int)
								{
									value = new decimal((int)args[0]);
								}
								else
								{
									if (args[0] is short)
									{
										value = new decimal((short)args[0]);
									}
									else
									{
										throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
									}
								}
							}
						}
					}
				}
			}
			// Zero is returned directly, skipping the split below.
			if (value == decimal.Zero)
			{
				return value;
			}
			if (digits == 0)
			{
				return decimal.Truncate(value);
			}
			// Example with digits 2: 123.456 splits into 123 and 0.456; 0.456 × 100 = 45.6
			// truncates to 45 and divides back to 0.45, giving 123.45. Negative values move toward
			// zero, so -1.789 with digits 1 gives -1.7.
			decimal integerPart = decimal.Truncate(value);
			decimal fraction = value - integerPart;
			int factor;
			if (digits > 0)
			{
				factor = (int)Math.Pow(10, (double)digits);
				fraction = decimal.Truncate(fraction * factor) / factor;
			}
			else
			{
				if (digits < 0)
				{
					fraction = decimal.Zero;
					// Example with digits -2: 1234.5 drops its fraction, 1234 / 100 = 12.34
					// truncates to 12, and 12 × 100 gives 1200.
					factor = (int)Math.Pow(10, (double)(-digits));
					integerPart = decimal.Truncate(integerPart / factor) * factor;
				}
			}
			return integerPart + fraction;
		}
	}
}
