/*
 * Implements the SQL CAST function. The type name in args[1] is normalized to a family and mapped
 * to a code by TypeNames.a. Precision and scale come from args[2] and args[3], except that codes 6
 * and 17 read their scale from args[2]. Evaluate converts args[0] through a separate branch for
 * each target code. Prepare builds result-column metadata from static bindings alone, and
 * GetCastParameters derives the same type, precision and scale triple from a parsed formula
 * column.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace DataAccess {
	internal class CastFunction : FunctionBase {
	  private bool serverSide;
	  private TimeValue.ParseOptions timeParseOptions;

	  public CastFunction() : this(false) {
	  }

	  public CastFunction(bool isServerSide) : base("CAST", -99, 2, 255) {
		serverSide = isServerSide;
	  }

	  public override object? Evaluate(FunctionEvaluationContext context, object[] args) {
		if (args != null && args.Length > 1) {
		  // The type code is resolved before the null check, so an unknown type name throws even
		  // when the value is null. Fewer than two arguments returns null.
		  int targetType = GetTargetTypeCode(args);
		  int scale = GetScale(args);
		  object value = args[0];
		  if (value == null) {
			return null;
		  }
		  // Code 5: any value that is not a DateTimeValue is first formatted and converted to code
		  // 6. The result is then built from that value's J, f and b.
		  if (targetType == 5) {
			DateTimeValue dateTime;
			if (!(value is DateTimeValue)) {
			  string text = CoreTypeConverter.Default.FormatForOutput(value);
			  value = (DateTimeValue)CoreTypeConverter.Default.ConvertTo(text, 6, 0);
			}
			dateTime = (DateTimeValue)value;
			return CoreTypeConverter.CreateTimeOfDay(dateTime.J(), dateTime.f(), dateTime.b());
		  }
		  if (targetType == 17) {
			// The UseMIRORELTime option decides whether the result is a TimeValue or a DateTimeValue.
			bool useTime = U(context.GetConnection(), DbOptions.UseMIRORELTime, false);
			if (value is TimeValue || value is DateTimeValue) {
			  return ApplyTimeScale(value, scale, useTime);
			}
			string text = CoreTypeConverter.Default.FormatForOutput(value);
			DateTimeValue parsed;
			// The client converter is tried first. Any exception falls through to a plain
			// CoreTypeConverter conversion to code 6 at the requested scale.
			try {
			  object converted = context.GetClientConverter().GetValueAsObject(text, 17, scale, null);
			  return ApplyTimeScale(converted, scale, useTime);
			} catch (Exception) {
			}
			parsed = (DateTimeValue)CoreTypeConverter.Default.ConvertTo(text, 6, scale);
			return ApplyTimeScale(parsed, scale, useTime);
		  } else {
			DateTimeValue dateTime;
			TimeValue time;
			bool parsedAsTime;
			DateTimeValue parsedDateTime;
			int divisor;
			// Code 6: TimeValues, and DateTimeValues whose ix() is 2, are re-based onto 1900-01-01
			// and keep their time parts.
			if (targetType == 6) {
			  if (value is DateTimeValue) {
				dateTime = (DateTimeValue)value;
				if (dateTime.ix() == 2) {
				  value = new DateTimeValue(1900, 1, 1, dateTime.iH(), dateTime.iP(), dateTime.im(), dateTime.iE());
				}
			  } else if (value is TimeValue) {
				time = (TimeValue)value;
				value = new DateTimeValue(1900, 1, 1, time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
			  } else {
				// A string is first test-parsed as a time with separator rewind off. If that
				// succeeds, the converted result is likewise moved onto 1900-01-01.
				parsedAsTime = false;
				if (value is string) {
				  try {
					TimeValue.ParseWithOptions((string)value, GetTimeParseOptions());
					parsedAsTime = true;
				  } catch (Exception) {
				  }
				}
				value = context.GetClientConverter().GetValueAsMIRORELDateTime(value, null);
				if (parsedAsTime) {
				  parsedDateTime = (DateTimeValue)value;
				  value = new DateTimeValue(1900, 1, 1, parsedDateTime.iH(), parsedDateTime.iP(), parsedDateTime.im(), parsedDateTime.iE());
				}
			  }
			  // A scale above 7 or equal to -1 returns the value as is, and a scale below -1
			  // throws. Scale 0 to 7 truncates x() to a multiple of 10^(7-scale). For example,
			  // scale 3 uses 10000, so 123456789 becomes 123450000.
			  scale = -1;
			  if (args.Length >= 3) {
				scale = FunctionBase.x.GetValueAsInt(args[2], -1);
			  }
			  if (scale > 7) {
				return value;
			  }
			  if (scale > -1) {
				long ticks = ((DateTimeValue)value).x();
				divisor = (int)Math.Pow(10d, (double)(7 - scale));
				return new DateTimeValue(ticks / divisor * divisor);
			  }
			  if (scale == -1) {
				return value;
			  }
			  throw ErrorFactory.Y("CAST", "The scale value '{0}' is invalid in CAST function.", new object[]{scale});
			}
			int precision;
			string numberText;
			bool positive;
			int length, integerDigits;
			bool beforePoint;
			int index;
			decimal number;
			string? decimalText;
			// Code 7: a scale larger than the precision throws before anything else.
			if (targetType == 7) {
			  precision = GetPrecision(args);
			  if (scale > precision) {
				throw ErrorFactory.Y("CAST", "The scale should be less than or equal to the precision.", Array.Empty<object>());
			  }
			  if (precision > -1) {
				numberText = CoreTypeConverter.Default.FormatForOutput(value);
				// Empty formatted text yields decimal.Zero rather than a conversion error.
				if (numberText == null || numberText.Equals("")) {
				  return decimal.Zero;
				}
				positive = true;
				if (numberText[0] == '-') {
				  positive = false;
				}
				length = numberText.Length;
				integerDigits = 0;
				beforePoint = true;
				// Counts digits before the point and skips a leading minus sign. A single leading
				// "0" before the point counts as no digits, so "0.25" gives 0 and "-12.5" gives 2.
				for (index = !positive ? 1 : 0; index < length; index++) {
				  if (numberText[index] == '.') {
					if (integerDigits == 1 && index - 1 >= 0 && numberText[index - 1] == '0') {
					  integerDigits = 0;
					}
					beforePoint = false;
				  } else if (beforePoint) {
					integerDigits++;
				  }
				}
				// The precision must cover the integer digits, and the scale must fit in the
				// remainder. With precision 5 and "123.4", scale 2 passes (2 ≤ 5-3) and scale 3
				// throws. An unset scale counts as 0.
				if (precision >= integerDigits) {
				  number = (decimal)context.GetConverter().GetValueAsObject(numberText, targetType, scale, null);
				  if (scale == -1) {
					scale = 0;
				  }
				  if (scale > precision - integerDigits) {
					throw ErrorFactory.Y("CAST", "The scale '{0}' specified in the CAST function is invalid.", new object[]{scale});
				  }
				  // The property defaults to true through StringUtil.Id. Math.Round on a decimal
				  // uses its default to-even midpoint rule, so 2.345 at scale 2 gives 2.34.
				  if (StringUtil.Id(context.GetConnection().GetConnectionProperty("AppendZeroSuffixToDecimal"), true)) {
					return Math.Round(number, scale);
				  }
				  return number;
				}
				throw ErrorFactory.Y("CAST", "The precision '{0}' specified in the CAST function is invalid.", new object[]{precision});
			  }
			  // With no precision given, the value is a plain conversion of its formatted text.
			  decimalText = CoreTypeConverter.Default.FormatForOutput(value);
			  return CoreTypeConverter.Default.ConvertTo(decimalText, targetType, scale);
			}
			// Codes 12, 11 and 10 floor through double, so "-2.5" gives -3. A long passes
			// unchanged only for code 12, and out-of-range results throw OverflowException from
			// Convert.
			if (targetType == 12) {
			  CoreTypeConverter.Default.FormatForOutput(value);
			  if (value is long) {
				return (long)value;
			  }
			  return Convert.ToInt64(Math.Floor(Convert.ToDouble(value)));
			}
			if (targetType == 11) {
			  CoreTypeConverter.Default.FormatForOutput(value);
			  return Convert.ToInt32(Math.Floor(Convert.ToDouble(value)));
			}
			if (targetType == 10) {
			  CoreTypeConverter.Default.FormatForOutput(value);
			  return Convert.ToInt16(Math.Floor(Convert.ToDouble(value)));
			}
			DateTimeValue dateTimeValue;
			// Code 16: a DateTimeValue with ix() 1 is written as a date. With ix() 2 it is written
			// as a time, with milliseconds only when iE() is non-zero. Byte arrays are decoded
			// with code page 1252.
			if (targetType == 16) {
			  if (value is DateTimeValue) {
				dateTimeValue = (DateTimeValue)value;
				if (1 == dateTimeValue.ix()) {
				  return dateTimeValue.XOr("yyyy-MM-dd");
				}
				if (2 == dateTimeValue.ix()) {
				  if (dateTimeValue.iE() != 0) {
					return dateTimeValue.XOr("HH:mm:ss.fff");
				  }
				  return dateTimeValue.XOr("HH:mm:ss");
				}
				return CoreTypeConverter.Default.FormatForOutput(dateTimeValue);
			  }
			  if (value is byte[]) {
				return Encoding.GetEncoding(1252).GetString((byte[])value);
			  }
			  return CoreTypeConverter.Default.FormatForOutput(value);
			}
			string guid, part1, part2, part3, part4, part5;
			// Code 9: trimmed text of exactly 32 characters is rejoined with hyphens from pieces
			// taken at offsets 0, 8, 12, 16 and 20. Any other length is returned trimmed as is.
			if (targetType == 9) {
			  guid = CoreTypeConverter.Default.FormatForOutput(value).Trim();
			  if (guid.Length == 32) {
				part1 = StringSlicer.T(guid, 0, 8);
				part2 = StringSlicer.T(guid, 8, 12);
				part3 = StringSlicer.T(guid, 12, 16);
				part4 = StringSlicer.T(guid, 16, 20);
				part5 = StringSlicer.T(guid, 20);
				guid = part1 + "-" + part2 + "-" + part3 + "-" + part4 + "-" + part5;
			  }
			  return guid;
			}
			// Any other code converts the formatted text.
			string text = CoreTypeConverter.Default.FormatForOutput(value);
			return CoreTypeConverter.Default.ConvertTo(text, targetType, scale);
		  }
		} else {
		  return null;
		}
	  }

	  /// <summary>
	  /// Reads only the static bindings of arguments 1 to 3 and never evaluates them. Argument 0's
	  /// dynamic binding supplies only the key flag. A missing precision or scale is filled from
	  /// ColumnSizing defaults for the type.
	  /// </summary>
	  public override IFunctionArg Prepare(IFunctionArg[] args) {
		int count = args.Length;
		object[] values = new object[args.Length];
		bool isKey = false;
		if (count >= 1 && args[0].GetDynamicBinding() != null) {
		  isKey = args[0].GetDynamicBinding().GetIsKey();
		}
		if (count >= 2 && args[1].GetStaticBinding() != null) {
		  values[1] = args[1].GetStaticBinding().GetOriginalValue();
		}
		if (count >= 3 && args[2].GetStaticBinding() != null) {
		  values[2] = args[2].GetStaticBinding().GetOriginalValue();
		}
		if (count >= 4 && args[3].GetStaticBinding() != null) {
		  values[3] = args[3].GetStaticBinding().GetOriginalValue();
		}
		int targetType = GetTargetTypeCode(values);
		int precision = GetPrecision(values);
		if (precision < 0) {
		  precision = ColumnSizing.l(targetType);
		}
		int scale = GetScale(values);
		if (scale < 0) {
		  scale = ColumnSizing.U(targetType);
		}
		int size = ColumnSizing.U(targetType, precision);
		return new CastFunctionArg(new MetaInfo(-1, "", "", "", "", "CAST", "CAST", targetType, 0, precision, size, scale, false, false, false, true, true, isKey, false, null, null, null), null);
	  }

	  public override bool IsServerSideFunction() {
		return serverSide;
	  }

	  public override bool IsDeterministic() {
		return true;
	  }

	  /// <summary>
	  /// Returns the array {type code, precision, scale}. Precision and scale are -1 when the
	  /// matching parameter is absent.
	  /// </summary>
	  public static int[] GetCastParameters(SqlFormulaColumn column) {
		SqlCollection<SqlExpression> parameters = column.GetParameters();
		object[] values = new object[parameters.Size()];
		if (parameters.Size() >= 2) {
		  values[1] = parameters.Get(1).Evaluate().GetValueAsString((string)null);
		}
		if (parameters.Size() >= 3) {
		  values[2] = parameters.Get(2).Evaluate().GetValueAsInt(-1);
		}
		if (parameters.Size() >= 4) {
		  values[3] = parameters.Get(3).Evaluate().GetValueAsInt(-1);
		}
		return new int[]{GetTargetTypeCode(values), GetPrecision(values), GetScale(values)};
	  }

	  /// <summary>
	  /// Order matters: the "datetime" prefix is checked before "date", so "datetime2" maps to
	  /// datetime and "date" maps to date. Binary names throw a message distinct from the one for
	  /// unknown names.
	  /// </summary>
	  public static int GetTargetTypeCode(object[] args) {
		string typeName = StringUtil.aw((string)args[1]);
		string normalized;
		if (typeName.Equals("varchar") || typeName.Equals("string") || typeName.Equals("nvarchar") || typeName.Equals("nchar") || typeName.Equals("char") || typeName.Equals("ntext")) {
		  normalized = "string";
		} else if (typeName.Equals("tinyint")) {
		  normalized = "tinyint";
		} else if (typeName.Equals("short") || typeName.Equals("smallint") || typeName.Equals("int16")) {
		  normalized = "short";
		} else if (typeName.Equals("int") || typeName.Equals("integer") || typeName.Equals("int32")) {
		  normalized = "int";
		} else if (typeName.Equals("long") || typeName.Equals("bigint") || typeName.Equals("int64")) {
		  normalized = "long";
		} else if (typeName.Equals("real")) {
		  normalized = "float";
		} else if (typeName.Equals("double") || typeName.Equals("float")) {
		  normalized = "double";
		} else if (typeName.Equals("decimal") || typeName.Equals("numeric") || typeName.Equals("number")) {
		  normalized = "decimal";
		} else if (typeName.Equals("bool") || typeName.Equals("boolean") || typeName.Equals("bit")) {
		  normalized = "boolean";
		} else if (typeName.StartsWith("datetime") || typeName.Equals("timestamp")) {
		  normalized = "datetime";
		} else if (typeName.StartsWith("date")) {
		  normalized = "date";
		} else if (typeName.Equals("time")) {
		  normalized = "time";
		} else if (typeName.Equals("guid") || typeName.Equals("uuid")) {
		  normalized = "uuid";
		} else {
		  if (typeName.Equals("binary") || typeName.Equals("varbinary") || typeName.Equals("longvarbinary")) {
			throw ErrorFactory.Y("sql:function", "{0} is not supported as a target type for CAST.", new object[]{typeName});
		  }
		  throw ErrorFactory.Y("sql:function", "Unknown datatype: {0}.", new object[]{typeName});
		}
		return TypeNames.a(normalized);
	  }

	  /// <summary>
	  /// Any failure is rethrown as a plain Exception with the message from ExceptionMessages.J.
	  /// </summary>
	  public static int GetPrecision(object[] args) {
		try {
		  if (args.Length >= 3) {
			return FunctionBase.x.GetValueAsInt(args[2], -1);
		  }
		  return -1;
		} catch (Exception ex) {
		  throw new Exception(ExceptionMessages.J(ex));
		}
	  }

	  /// <summary>
	  /// Codes 6 and 17 take only one size argument, so their scale is read from args[2]. Every
	  /// other type reads it from args[3].
	  /// </summary>
	  public static int GetScale(object[] args) {
		try {
		  int targetType = GetTargetTypeCode(args);
		  if (targetType == 6 || targetType == 17) {
			if (args.Length >= 3) {
			  return FunctionBase.x.GetValueAsInt(args[2], -1);
			}
		  } else if (args.Length >= 4) {
			return FunctionBase.x.GetValueAsInt(args[3], -1);
		  }
		  return -1;
		} catch (Exception ex) {
		  throw new Exception(ExceptionMessages.J(ex));
		}
	  }

	  /// <summary>
	  /// With asTime, the fraction x() % 10^7 is multiplied by 100 and truncated to 10^(9-scale).
	  /// For example, scale 3 turns 123456700 into 123000000. Otherwise a DateTimeValue is rebuilt
	  /// from iH, iP, im and iE, and the sub-10000 remainder is reapplied through b.
	  /// </summary>
	  private object ApplyTimeScale(object value, int scale, bool asTime) {
		if (value is DateTimeValue) {
		  DateTimeValue dateTime = (DateTimeValue)value;
		  if (asTime) {
			if (scale == -1) {
			  return TimeValue.FromHmsUnits(dateTime.iH(), dateTime.iP(), dateTime.im(), (int)(dateTime.x() % 10000000L) * 100);
			}
			if (scale > -1) {
			  int nanos = (int)(dateTime.x() % 10000000L) * 100;
			  if (scale <= 9) {
				int divisor = (int)Math.Pow(10d, (double)(9 - scale));
				nanos = nanos / divisor * divisor;
			  }
			  return TimeValue.FromHmsUnits(dateTime.iH(), dateTime.iP(), dateTime.im(), nanos);
			}
			throw ErrorFactory.Y("CAST", "The scale value '{0}' is invalid in CAST function.", new object[]{scale});
		  }
		  if (scale == -1) {
			value = CoreTypeConverter.CreateFromDaysAndTime(dateTime.iH(), dateTime.iP(), dateTime.im(), dateTime.iE());
			long remainder = dateTime.x() % 10000L;
			if (remainder != 0L) {
			  ((DateTimeValue)value).b(remainder);
			}
			return value;
		  }
		  // The fraction is truncated to a multiple of 10^(7-scale). For example, scale 2 turns
		  // 1234567 into 1200000, which is passed on as 120 with remainder 0.
		  if (scale > -1) {
			int ticks = (int)(dateTime.x() % 10000000L);
			if (scale < 7) {
			  int divisor = (int)Math.Pow(10d, (double)(7 - scale));
			  ticks = ticks / divisor * divisor;
			}
			value = CoreTypeConverter.CreateFromDaysAndTime(dateTime.iH(), dateTime.iP(), dateTime.im(), ticks / 10000);
			if (ticks % 10000 > 0) {
			  ((DateTimeValue)value).b((long)(ticks % 10000));
			}
			return value;
		  }
		  throw ErrorFactory.Y("CAST", "The scale value '{0}' is invalid in CAST function.", new object[]{scale});
		}
		// TimeValue input: -1 returns it unchanged. Otherwise its fractional units are truncated
		// the same way as in the asTime path.
		if (scale == -1) {
		  return value;
		}
		if (scale > -1) {
		  TimeValue time = (TimeValue)value;
		  int fraction = (int)time.GetFractionalUnits();
		  if (scale <= 9) {
			int divisor = (int)Math.Pow(10d, (double)(9 - scale));
			fraction = fraction / divisor * divisor;
		  }
		  return TimeValue.FromHmsUnits(time.GetHours(), time.GetMinutes(), time.GetSeconds(), fraction);
		}
		throw ErrorFactory.Y("CAST", "The scale value '{0}' is invalid in CAST function.", new object[]{scale});
	  }

	  /// <summary>
	  /// Created on first use and cached for later calls.
	  /// </summary>
	  private TimeValue.ParseOptions GetTimeParseOptions() {
		if (timeParseOptions == null) {
		  timeParseOptions = TimeValue.CreateParseOptions();
		  timeParseOptions.AllowSeparatorRewind = false;
		}
		return timeParseOptions;
	  }
	}
}
