/*
 * Converts the first argument to the type named by the second, as the SQL CAST function, and
 * describes the result column before evaluation. Evaluate, Prepare and GetCastArguments all read
 * arguments by position: the type name at index 1, a precision at index 2 and a scale at index 3.
 * They share the static helpers GetTargetTypeCode, GetPrecision and GetScale to read them.
 * Evaluate branches on the numeric type code, and most branches format the value to text with
 * ConnectionTypeConverter.Default and convert it back.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class CastFunction: SqlFunctionBase
	{
        /// <summary>
        /// Reported by IsServerSideFunction; set only by the constructor, and false for the
        /// parameterless one.
        /// </summary>
        private bool isServerSide = false;

        public CastFunction()
            : this(false)
        {
        }

        public CastFunction(bool serverside)
            : base("CAST", -99, 2, 255)
        {
            this.isServerSide = serverside;
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            // A null array or fewer than two arguments yields null without reading the type name.
            if (args != null && args.Length > 1)
            {
                // CAST(value AS datatype).
                int targetType = GetTargetTypeCode(args);
                // Scale comes from index 3, or -1 when absent, and is used by the decimal and
                // fallback branches; the code-6 branch replaces it with its own value.
                int scale = GetScale(args);
                bool useMirorelTime;
                object value = args[0];
                // The type name is resolved before this check, so an unknown type throws even when
                // the value is null; otherwise a null value casts to null.
                if (value == null)
                {
                    return null;
                }
                else if (targetType == 5)
                {
                    // Code 5: a non-DateValue is formatted to text and converted with code 6,
                    // which must yield a DateValue for the cast below; only year, month and day
                    // are kept.
                    if (!(value is DateValue))
                    {
                        string text = ConnectionTypeConverter.Default.FormatObject(value);
                        value = ConnectionTypeConverter.Default.ConvertValue(text, 6, 0);
                    }

                    DateValue date = (DateValue)value;
                    return ConnectionTypeConverter.CreateDate(date.GetYear(), date.GetMonth(), date.GetDay());
                }
                else if (targetType == 17)
                {
                    // Code 17: the UseMIRORELTime connection option, default false, picks
                    // TimeBase.m over ConnectionTypeConverter.CreateTime to build the result; an
                    // existing TimeBase is returned as it is whatever the option says.
                    useMirorelTime = this.GetBoolDbOption(context.GetConnection(), EvdeFen.Sql.DbOptions.UseMIRORELTime, false);
                    if (value is TimeBase)
                    {
                        return value;
                    }
                    else if (value is DateValue)
                    {
                        DateValue dateTime = (DateValue)value;
                        if (useMirorelTime)
                        {
                            return TimeBase.m(dateTime.GetHour(), dateTime.GetMinute(), dateTime.GetSecond(), dateTime.GetMillisecond());
                        }
                        else
                        {
                            return ConnectionTypeConverter.CreateTime(dateTime.GetHour(), dateTime.GetMinute(), dateTime.GetSecond(), dateTime.GetMillisecond());
                        }
                    }
                    else
                    {
                        // Any other value goes through text and a code-6 conversion, and the hour,
                        // minute, second and millisecond of the resulting DateValue build the
                        // time.
                        string timeText = ConnectionTypeConverter.Default.FormatObject(value);
                        DateValue parsed = (DateValue)ConnectionTypeConverter.Default.ConvertValue(timeText, 6, 0);
                        if (useMirorelTime)
                        {
                            return TimeBase.m(parsed.GetHour(), parsed.GetMinute(), parsed.GetSecond(), parsed.GetMillisecond());
                        }
                        else
                        {
                            return ConnectionTypeConverter.CreateTime(parsed.GetHour(), parsed.GetMinute(), parsed.GetSecond(), parsed.GetMillisecond());
                        }
                    }
                }
                else if (targetType == 6)
                {
                    if (!(value is DateValue))
                    {
                        // Code 6: non-DateValue inputs are converted by the client converter
                        // before fractional seconds are trimmed.
                        value = context.GetClientConverter().GetValueAsMIRORELDateTime(value, null);
                    }

                    // Here index 2, the precision slot in other branches, gives the number of
                    // fractional-second digits to keep; when it is absent or -1 the value is left
                    // unchanged.
                    scale = -1;
                    if (args.Length >= 3)
                    {
                        scale = SqlFunctionBase.Converter.GetValueAsInt(args[2], -1);
                    }

                    // More than 7 digits asks for nothing to be trimmed.
                    if (scale > 7)
                    {
                        return value;
                    }
                    else if (scale > 3)
                    {
                        // Ticks are truncated down to a multiple of 10^(7 - scale): scale 3 gives
                        // divisor 10000, so 123456789 becomes 123450000; scale 0 gives 10000000,
                        // which still fits in an int.
                        long ticks = ((DateValue)value).GetTicks();
                        int divisor = (int)Math.Pow(10, 7 - scale);
                        return new DateValue(ticks / divisor * divisor);
                    }
                    else if (scale > -1)
                    {
                        // Same truncation for scales 0 to 3; any negative scale falls through to
                        // the unchanged return.
                        long ticks = ((DateValue)value).GetTicks();
                        int divisor = (int)Math.Pow(10, 7 - scale);
                        return new DateValue(ticks / divisor * divisor);
                    }
                    else
                    {
                        return value;
                    }
                }
                else if (targetType == 7)
                {
                    // Code 7: precision comes from index 2, and a scale larger than it throws,
                    // which includes any scale given while precision is -1.
                    int precision = GetPrecision(args);
                    if (scale > precision)
                    {
                        throw ErrorFactory2.d("CAST", "The scale should be less than or equal to the precision.");
                    }
                    else if (precision > -1)
                    {
                        // The value's text is scanned to count its integer digits, so the
                        // precision and scale limits can be checked before returning.
                        string digits = ConnectionTypeConverter.Default.FormatObject(value);
                        if (digits == null || digits.Equals(""))
                        {
                            // Null or empty text casts to decimal zero.
                            return new decimal(0);
                        }

                        bool positive = true;
                        if (digits[0] == '-')
                        {
                            positive = false;
                        }

                        int length = digits.Length;
                        int integerDigits = 0;
                        bool beforePoint = true;
                        // Counting starts after a leading minus sign and covers every character
                        // before the first point; nothing after the point is counted.
                        for (int index = positive ? 0 : 1; index < length; index++)
                        {
                            if (digits[index] == '.')
                            {
                                // A lone zero before the point is not counted, so "0.25" has 0
                                // integer digits while "12.5" has 2.
                                if (integerDigits == 1 && index - 1 >= 0 && digits[index - 1] == '0') { integerDigits = 0; }
                                beforePoint = false;
                            }
                            else if (beforePoint)
                            {
                                integerDigits++;
                            }
                        }

                        // Example: "123.456" has 3 integer digits, so precision 5 passes and
                        // precision 2 throws the invalid-precision error.
                        if (precision >= integerDigits)
                        {
                            decimal result = (decimal)context.GetClientConverter().GetValueAsObject(digits, targetType, scale, null);
                            // An absent scale becomes 0, which always passes the next check
                            // because precision is at least integerDigits here.
                            if (scale == -1) { scale = 0; }
                            // Integer digits plus scale must fit in the precision: "123.456" with
                            // precision 5 and scale 2 passes (2 <= 5 - 3), while scale 3 throws.
                            if (scale > precision - integerDigits)
                            {
                                throw ErrorFactory2.d("CAST", "The scale '{0}' specified in the CAST function is invalid.", scale);
                            }
                            else if (StringUtil2.cS(context.GetConnection().GetConnectionProperty("AppendZeroSuffixToDecimal"), true))
                            {
                                // When the AppendZeroSuffixToDecimal check passes, the result is
                                // rounded to scale places with Math.Round's default to-even
                                // midpoint rule, so 123.456 at scale 2 gives 123.46 and 2.345
                                // gives 2.34.
                                return Math.Round(result, scale);
                            }
                            else
                            {
                                return result;
                            }
                        }
                        else
                        {
                            throw ErrorFactory2.d("CAST", "The precision '{0}' specified in the CAST function is invalid.", precision);
                        }
                    }
                    else
                    {
                        // With no precision, the text is converted straight to the target code
                        // with the given scale.
                        string text = ConnectionTypeConverter.Default.FormatObject(value);
                        return ConnectionTypeConverter.Default.ConvertValue(text, targetType, scale);
                    }
                }
                else if (targetType == 12)
                {
                    ConnectionTypeConverter.Default.FormatObject(value);
                    // Codes 12, 11 and 10 floor the value as a double before narrowing, so -2.5
                    // becomes -3; a value out of the target range makes Convert throw
                    // OverflowException.
                    return Convert.ToInt64(Math.Floor(Convert.ToDouble(value)));
                }
                else if (targetType == 11)
                {
                    ConnectionTypeConverter.Default.FormatObject(value);
                    return Convert.ToInt32(Math.Floor(Convert.ToDouble(value)));
                }
                else if (targetType == 10)
                {
                    ConnectionTypeConverter.Default.FormatObject(value);
                    return Convert.ToInt16(Math.Floor(Convert.ToDouble(value)));
                }
                else if (targetType == 16)
                {
                    // Code 16 from a DateValue: tag 1 formats as yyyy-MM-dd, tag 2 as a time that
                    // shows milliseconds only when they are nonzero, and other tags use the
                    // default formatter.
                    if (value is DateValue)
                    {
                        DateValue dateValue = (DateValue)value;
                        if (dateValue.GetTag() == 1)
                        {
                            return dateValue.Format("yyyy-MM-dd");
                        }
                        else if (dateValue.GetTag() == 2)
                        {
                            if (dateValue.GetMillisecond() != 0)
                            {
                                return dateValue.Format("HH:mm:ss.fff");
                            }
                            else
                            {
                                return dateValue.Format("");
                            }
                        }
                        else
                        {
                            return ConnectionTypeConverter.Default.FormatObject(dateValue);
                        }
                    }
                    else if (value is byte[])
                    {
                        // Byte arrays are decoded with code page 1252, one character per byte.
                        return System.Text.Encoding.GetEncoding(1252).GetString((byte[])value);
                    }
                    else
                    {
                        return ConnectionTypeConverter.Default.FormatObject(value);
                    }
                }
                else if (targetType == 9)
                {
                    // Code 9: for trimmed text of exactly 32 characters, the pieces StringHelper
                    // returns for offsets 0, 8, 12, 16 and 20 are joined with hyphens; any other
                    // length is returned trimmed.
                    string guid = ConnectionTypeConverter.Default.FormatObject(value).Trim();
                    if (guid.Length == 32)
                    {
                        string part1 = StringHelper.e(guid, 0, 8);
                        string part2 = StringHelper.e(guid, 8, 12);
                        string part3 = StringHelper.e(guid, 12, 16);
                        string part4 = StringHelper.e(guid, 16, 20);
                        string part5 = StringHelper.Y(guid, 20);
                        guid = part1 + "-" + part2 + "-" + part3 + "-" + part4 + "-" + part5;
                    }

                    return guid;
                }
                else
                {
                    // Remaining codes are formatted to text and converted to the target code with
                    // the scale.
                    string text = ConnectionTypeConverter.Default.FormatObject(value);
                    return ConnectionTypeConverter.Default.ConvertValue(text, targetType, scale);
                }
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Builds result metadata from the argument bindings alone: the type name, precision and
        /// scale are seen only when statically bound, and the key flag comes from the first
        /// argument's dynamic binding.
        /// </summary>
        public override IFunctionArg Prepare(IFunctionArg[] args)
        {
            int count = args.Length;
            // Values keep the argument positions so the static helpers read indexes 1 to 3 as in
            // Evaluate, and index 0 stays null; with fewer than two arguments, GetTargetTypeCode
            // reads past the array and throws IndexOutOfRangeException.
            object[] values = new object[args.Length];
            bool isKey = false;

            if (count >= 1 && args[0].GetDynamicBinding() != null)
            {
                isKey = args[0].GetDynamicBinding().GetIsKey();
            }

            if (count >= 2 && args[1].GetStaticBinding() != null)
            {
                values[1] = args[1].GetStaticBinding().GetOriginalValue();
            }

            if (count >= 3 && args[2].GetStaticBinding() != null)
            {
                values[2] = args[2].GetStaticBinding().GetOriginalValue();
            }

            if (count >= 4 && args[3].GetStaticBinding() != null)
            {
                values[3] = args[3].GetStaticBinding().GetOriginalValue();
            }

            int typeCode = GetTargetTypeCode(values);
            int precision = GetPrecision(values);
            // A missing precision or scale falls back to the per-type value from DataTypeSizing,
            // and the size is computed from the type code and the final precision.
            if (precision < 0)
            {
                precision = DataTypeSizing.gC(typeCode);
            }

            int scale = GetScale(values);
            if (scale < 0)
            {
                scale = DataTypeSizing.gS(typeCode);
            }

            int size = DataTypeSizing.G(typeCode, precision);
            // The metadata is named CAST and carries the type code, precision, size, scale and key
            // flag; the other constructor arguments are fixed.
            return new FunctionArgument(new MetaInfo(-1, "", "", "", "", "CAST", "CAST", typeCode, 0, precision, size, scale, false, false, false, true, true, isKey, false, null, null, null), null);
        }

        public override bool IsServerSideFunction()
        {
            return this.isServerSide;
        }

        public override bool IsRowDependent()
        {
            // Reports every CAST call as row dependent, whatever its arguments.
            return true;
        }

        /// <summary>
        /// Reads a formula column's parameters at indexes 1 to 3, evaluating the type name as a
        /// string and precision and scale as ints with -1 defaults, and returns them as [type code,
        /// precision, scale].
        /// </summary>
        public static int[] GetCastArguments(SqlFormulaColumn column)
        {
            SqlCollection<SqlExpression> parameters = column.GetParameters();
            object[] values = new object[parameters.Size()];
            if (parameters.Size() >= 2)
            {
                values[1] = parameters.Get(1).Evaluate().GetValueAsString(null);
            }

            if (parameters.Size() >= 3)
            {
                values[2] = parameters.Get(2).Evaluate().GetValueAsInt(-1);
            }

            if (parameters.Size() >= 4)
            {
                values[3] = parameters.Get(3).Evaluate().GetValueAsInt(-1);
            }

            return new int[] { GetTargetTypeCode(values), GetPrecision(values), GetScale(values) };
        }

        public static int GetTargetTypeCode(object[] args)
        {
            // The cast to string throws InvalidCastException for a non-string type argument; the
            // result of StringUtil2.gI is matched against the aliases below.
            string typeName = StringUtil2.gI((string)args[1]);
            string normalized;
            if (typeName.Equals("varchar") || typeName.Equals("string")
                || typeName.Equals("nvarchar") || typeName.Equals("nchar") || typeName.Equals("char"))
            {
                normalized = "string";
            }
            else if (typeName.Equals("tinyint"))
            {
                normalized = "tinyint";
            }
            else if (typeName.StartsWith("short") || typeName.Equals("smallint"))
            {
                normalized = "short";
            }
            else if (typeName.StartsWith("int"))
            {
                // Any name that starts with "int", such as "integer", maps to int.
                normalized = "int";
            }
            else if (typeName.Equals("long") || typeName.Equals("bigint"))
            {
                normalized = "long";
            }
            else if (typeName.Equals("real"))
            {
                // "real" maps to float, while "float" maps to double.
                normalized = "float";
            }
            else if (typeName.Equals("double") || typeName.Equals("float"))
            {
                normalized = "double";
            }
            else if (typeName.Equals("decimal") || typeName.Equals("numeric") || typeName.Equals("number"))
            {
                normalized = "decimal";
            }
            else if (typeName.Equals("bool") || typeName.Equals("boolean"))
            {
                normalized = "boolean";
            }
            else if (typeName.StartsWith("datetime") || typeName.Equals("timestamp"))
            {
                // The datetime prefix is tested before the date prefix so that "datetime2" maps to
                // datetime; with the order reversed it would map to date.
                normalized = "datetime";
            }
            else if (typeName.StartsWith("date"))
            {
                normalized = "date";
            }
            else if (typeName.Equals("time"))
            {
                normalized = "time";
            }
            else if (typeName.Equals("guid") || typeName.Equals("uuid"))
            {
                normalized = "uuid";
            }
            else if (typeName.Equals("binary") || typeName.Equals("varbinary") || typeName.Equals("longvarbinary"))
            {
                // Binary names get their own not-supported error; any other unmatched name throws
                // as unknown.
                throw ErrorFactory2.d("sql:function", "{0} is not supported as a target type for CAST.", typeName);
            }
            else
            {
                throw ErrorFactory2.d("sql:function", "Unknown datatype: {0}.", typeName);
            }

            // Only the canonical names above reach SqlMetadataHelpers, which gives the numeric
            // code that the Evaluate branches test.
            return SqlMetadataHelpers.TypeNameToCode(normalized);
        }

        public static int GetPrecision(object[] args)
        {
            // Index 2 holds the precision; fewer than three elements gives -1, and -1 is also the
            // converter's default.
            try
            {
                if (args.Length >= 3)
                {
                    return SqlFunctionBase.Converter.GetValueAsInt(args[2], -1);
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception e)
            {
                // Failures are rethrown as a plain Exception that carries only
                // ProviderException2's message, so the original exception type and stack are lost.
                throw new Exception(ProviderException2.GetExceptionMessage(e));
            }
        }

        public static int GetScale(object[] args)
        {
            try
            {
                // Same pattern as GetPrecision, but reading index 3.
                if (args.Length >= 4)
                {
                    return SqlFunctionBase.Converter.GetValueAsInt(args[3], -1);
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception e)
            {
                throw new Exception(ProviderException2.GetExceptionMessage(e));
            }
        }
        
    }
}
