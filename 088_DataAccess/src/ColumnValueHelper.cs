// ColumnValueHelper, the base of the engine's row values (TypedValue, and so ConstantOperand and BoolValue) and their
// arithmetic, comparison and conversion, held by no part of 088: following 087's readable twin DataValue.cs (the
// base of DataValue2, which is TypedValue: a value with its type code, the 13x13 table of type-pair operations), under
// 088's names: IComparableValue is IRowItem (GetTypeCode its GetHashPart, GetFormat its GetLength, UpdateValue its
// SetValue2, StoreConverted its SetOriginalValue, Compare its CompareTo), IQuerySettings is IQueryContext (SN, case-blind
// text, its HasWhere, as QueryExecutionState answers it; SD, MIROREL time, its IsCorrelated; Ch(true).i its
// GetEvaluator(true).ConvertTo), DataType is DataTypeCodes under the names its callers read (Int16, Int32, Int64, Single,
// Text), DateValue is DateTimeValue (its tag the kind, 2 a time of day), TimeBase is TimeValue (m FromHmsSeconds, BA
// CompareTo2), 087's StringUtil compares are SqlNames' and LiteralValue.NullValue is ConstantOperand.Null. The callers'
// short names are at the end. 087's ApplyLiteralKind and IsEqualTo, which no 088 file calls, are left out.
namespace DataAccess
{

    internal abstract partial class ColumnValueHelper : IRowItem
    {


        private object storedValue;
        private DataTypeCodes dataType;

        public abstract int GetLength();


        protected ColumnValueHelper(object value, bool asTime)
        {
            value = NormalizeValue(value, asTime);
            SetValue(value);
        }


        private static object NormalizeValue(object value, bool asTime)
        {
            // Only DateTimeValue instances are unwrapped. Any other object, including null, is stored
            // exactly as given.
            if (!(value is DateTimeValue)) return value;
            DateTimeValue date = (DateTimeValue)value;
            // A DateTimeValue becomes a plain DateTime unless the caller asked for time handling and
            // the value carries tag 2. Only that combination is reduced to a time-of-day value.
            if (!asTime || date.GetKind() != 2) return date.iN();
            return ToTime(date);
        }

        private static TimeValue ToTime(DateTimeValue date)
        {
            // Only hour, minute, second and millisecond are passed on, so the calendar date of the
            // DateTimeValue is dropped.
            return TimeValue.FromHmsSeconds(date.GetHour(), date.GetMinute(), date.GetSecond(), date.GetMillisecond());
        }

        private static string GetTypeName(IRowItem value)
        {
            int code = value.GetHashPart();
            if (code == DataTypeCodes.Byte.GetCode()) return "byte";
            if (code == DataTypeCodes.Int16.GetCode()) return "short";
            if (code == DataTypeCodes.Int32.GetCode()) return "integer";
            if (code == DataTypeCodes.Int64.GetCode()) return "long";
            if (code == DataTypeCodes.Single.GetCode()) return "float";
            if (code == DataTypeCodes.Double.GetCode()) return "double";
            if (code == DataTypeCodes.Text.GetCode()) return "string";
            if (code == DataTypeCodes.Boolean.GetCode()) return "boolean";
            if (code == DataTypeCodes.Date.GetCode()) return "date";
            if (code == DataTypeCodes.Decimal.GetCode()) return "decimal";
            if (code == DataTypeCodes.Binary.GetCode()) return "binary";
            if (code == DataTypeCodes.Time.GetCode()) return "time";

            // Fallback for a value whose type code has no name here, which includes the Null code:
            // the runtime type name is used instead. This needs a non-null stored value, or
            // GetType would throw.
            return value.GetValue().GetType().ToString();
        }

        private void SetValue(object value)
        {
            // The type is recomputed on every store, so the type code always matches the object
            // held in storedValue.
            dataType = GetDataType(value);
            storedValue = value;
        }

        public int GetHashPart()
        {
            return dataType.GetCode();
        }

        public virtual object GetValue()
        {
            return storedValue;
        }

        public virtual void SetValue2(object value)
        {
            SetValue(value);
        }

        /// <summary>
        /// No-op in this class. Parsing operations call it to hand back the parsed form of a text
        /// operand, and only overriding types keep it.
        /// </summary>
        public virtual void SetOriginalValue(object value)
        {
        }

        public override int GetHashCode()
        {
            // Null values all hash to -1. Non-null values use the stored object's own hash, so two
            // values holding equal boxed objects hash alike.
            if (!this.IsNull())
                return storedValue.GetHashCode();
            return -1;
        }


        public virtual bool IsNull()
        {
            return storedValue == null;
        }

        public virtual int CompareTo(IRowItem other, IQueryContext settings)
        {
            try
            {
                // A null side never reaches the table. Null against null returns 0. A non-null
                // value against a null returns int.MaxValue, and the reverse returns -int.MaxValue
                // rather than int.MinValue, so a caller that negates the result, as the Reversed
                // operations do, gets int.MaxValue instead of an overflow.
                return other == null || other.IsNull() ?
                    (this.IsNull() ? 0 : int.MaxValue) :
                    this.IsNull() ? -int.MaxValue : operations[this.GetHashPart()][other.GetHashPart()].Compare(this, other, settings);
            }
            catch (System.Exception e)
            {
                string thisType = ColumnValueHelper.GetTypeName(this);
                string otherType = ColumnValueHelper.GetTypeName(other);

                // Any failure inside an operation, including a cast or parse error, is rewrapped
                // with both type names. Note the message names the other operand's type first and
                // this one's second.
                throw new System.Exception("Cannot compare data type of " + otherType + " to " + thisType + " [" + e.Message + "]", e);
            }
        }

        private static DataTypeCodes GetDataType(object value)
        {
            // The order of the checks does not matter, because each value type matches only one
            // branch. Any unlisted type, for example a char, gets the Null code even though the
            // stored value is not null. IsNull then still returns false, and the value is
            // dispatched through the Null row to ObjectOperation.
            if (value == null) return DataTypeCodes.Null;
            if (value is long) return DataTypeCodes.Int64;
            if (value is int) return DataTypeCodes.Int32;
            if (value is double) return DataTypeCodes.Double;
            if (value is float) return DataTypeCodes.Single;
            if (value is bool) return DataTypeCodes.Boolean;
            if (value is string) return DataTypeCodes.Text;
            if (value is System.DateTime) return DataTypeCodes.Date;
            if (value is short) return DataTypeCodes.Int16;
            if (value is byte) return DataTypeCodes.Byte;
            if (value is decimal) return DataTypeCodes.Decimal;
            if (value is byte[]) return DataTypeCodes.Binary;
            if (value is TimeValue) return DataTypeCodes.Time;
            return DataTypeCodes.Null;
        }

        public static IRowItem Add(IRowItem left, IRowItem right, IQueryContext settings)
        {
            // A null operand on either side yields a value holding null. It never throws for a
            // missing operand. The result's type comes from whatever boxed object the operation
            // returns. For example, short + short yields a boxed int, so the sum is typed Integer.
            if (!left.IsNull() && !right.IsNull())
                return new TypedValue(operations[left.GetHashPart()][right.GetHashPart()].Add(left, right, settings));
            return new TypedValue((object)null);

        }

        public static IRowItem Subtract(IRowItem left, IRowItem right, IQueryContext settings)
        {
            // Same null rule as Add. Several operations return a comparison result rather than an
            // arithmetic difference, so the result may be a sign-like int. Date, time, binary and
            // object pairs behave this way.
            if (!left.IsNull() && !right.IsNull())
                return new TypedValue(operations[left.GetHashPart()][right.GetHashPart()].Subtract(left, right, settings));
            return new TypedValue((object)null);

        }

        public static IRowItem Divide(IRowItem value, long divisor)
        {
            // Division by zero and a null dividend both produce the shared null literal instead of
            // an exception.
            if (value == null || value.IsNull() || divisor == 0) return ConstantOperand.Null;
            object number = value.GetValue();
            // Every binary floating and integral kind is divided as double, so integer inputs do
            // not truncate. For example, an int 7 divided by 2 gives 3.5, not 3.
            if (number is float) return new TypedValue((float)number / (double)divisor);
            if (number is double) return new TypedValue((double)number / (double)divisor);
            if (number is short) return new TypedValue((short)number / (double)divisor);
            if (number is int) return new TypedValue((int)number / (double)divisor);
            if (number is long) return new TypedValue((long)number / (double)divisor);
            if (number is byte) return new TypedValue((byte)number / (double)divisor);
            // Decimal stays decimal, so 1m / 3 gives 0.3333333333333333333333333333 rather than a
            // double approximation.
            if (number is decimal) return new TypedValue((decimal)number / (decimal)divisor);
            // Text, boolean, date, binary and time values cannot be divided and give the null
            // literal.
            return ConstantOperand.Null;
        }

        public static IRowItem GetDefaultValue(int type, IQueryContext settings)
        {
            // Type 2 has two defaults. With settings.IsCorrelated() it is a zero time, otherwise a byte
            // zero. So the target type chosen by ConvertToType for type 2 depends on the settings.
            if (type == 2 && settings.IsCorrelated()) return DefaultValues.ZeroTime;
            if (type == 2) return DefaultValues.Zero;
            if (type == 16) return DefaultValues.EmptyString;
            if (type == 11) return DefaultValues.ZeroInt;
            if (type == 12) return DefaultValues.ZeroLong;
            if (type == 10) return DefaultValues.ZeroShort;
            if (type == 3) return DefaultValues.TrueValue;
            if (type == 15) return DefaultValues.ZeroFloat;
            if (type == 8) return DefaultValues.ZeroDouble;
            // Types 7 and 21 share the decimal default.
            if (type == 7 || type == 21) return DefaultValues.ZeroDecimal;
            // Types 6, 5 and 17 all share one DateTime default captured when DefaultValues was
            // first initialised, not the time of this call.
            if (type == 6) return DefaultValues.CurrentDate;
            if (type == 5) return DefaultValues.CurrentDate;
            if (type == 17) return DefaultValues.CurrentDate;
            if (type == 1) return DefaultValues.EmptyBinary;
            // Any other type code falls back to a null value whose type code is Null.
            // ConvertToType then dispatches to the Null column, which is ObjectOperation, and
            // returns the value unchanged.
            return DefaultValues.NullValue;
        }

        public static IRowItem ConvertTo(IRowItem value, int targetTypeCode, int type, IQueryContext settings)
        {
            try
            {
                // A null reference or null value is passed back as is, so the result may be a null
                // reference. Otherwise the row is the value's own type and the column is the
                // requested target type code.
                return value == null || value.IsNull() ? value : operations[value.GetHashPart()][targetTypeCode].Convert(value, type, settings);
            }
            catch (System.Exception e)
            {
                string typeName = GetTypeName(value);
                // Only the source type name goes into the message, and the original exception is
                // kept as the inner exception.
                throw new System.Exception("Cannot convert value of type " + typeName + " [" + e.Message + "]", e);
            }
        }

        public static IRowItem ConvertToType(IRowItem value, int type, IQueryContext settings)
        {
            // The target type code is taken from the default value for the column type. For
            // example, type 12 targets the Long code, and type 16 targets String.
            return ConvertTo(value, GetDefaultValue(type, settings).GetHashPart(), type, settings);
        }

        /// <summary>
        /// Dispatch table indexed as operations[leftTypeCode][rightTypeCode]. Rows and columns
        /// follow the declaration order of the DataTypeCodes fields: Byte 0, Short 1, Integer 2, Long 3,
        /// Float 4, Double 5, String 6, Boolean 7, Date 8, Decimal 9, Binary 10, Time 11, Null 12.
        /// Every row must keep exactly 13 entries in that order. Reordering DataTypeCodes fields or
        /// inserting a type without a matching row and column sends operations to the wrong
        /// handler. ObjectOperation is the fallback for pairs with no dedicated handler.
        /// </summary>
        private static Operation[][] operations = new Operation[][]
        {
            new Operation[] { ByteOperation.Instance, ByteShortOperation.Instance, ByteIntOperation.Instance, ByteLongOperation.Instance, ByteFloatOperation.Instance, ByteDoubleOperation.Instance, ByteParsingOperation.Instance, ByteBooleanOperation.Instance, ObjectOperation.Instance, ReversedDecimalByteOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ReversedByteShortOperation.Instance, ShortShortOperation.Instance, ShortIntOperation.Instance, ShortLongOperation.Instance, ShortFloatOperation.Instance, ShortDoubleOperation.Instance, ShortOperation.Instance, ShortBooleanOperation.Instance, ObjectOperation.Instance, ReversedDecimalShortOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ReversedByteIntOperation.Instance, ReversedShortIntOperation.Instance, IntIntOperation.Instance, IntLongOperation.Instance, IntFloatOperation.Instance, IntDoubleOperation.Instance, IntOperation.Instance, IntBooleanOperation.Instance, ObjectOperation.Instance, ReversedDecimalIntOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ReversedByteLongOperation.Instance, ReversedShortLongOperation.Instance, ReversedIntLongOperation.Instance, LongLongOperation.Instance, LongFloatOperation.Instance, LongDoubleOperation.Instance, LongOperation.Instance, LongBooleanOperation.Instance, ObjectOperation.Instance, ReversedDecimalLongOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ReversedByteFloatOperation.Instance, ReversedShortFloatOperation.Instance, ReversedIntFloatOperation.Instance, ReversedLongFloatOperation.Instance, FloatFloatOperation.Instance, ReversedFloatDoubleOperation.Instance, FloatOperation.Instance, FloatBooleanOperation.Instance, ObjectOperation.Instance, ReversedDecimalFloatOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ReversedByteDoubleOperation.Instance, ReversedShortDoubleOperation.Instance, ReversedIntDoubleOperation.Instance, ReversedLongDoubleOperation.Instance, FloatDoubleOperation.Instance, DoubleDoubleOperation.Instance, DoubleOperation.Instance, DoubleBooleanOperation.Instance, ObjectOperation.Instance, ReversedDecimalDoubleOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ReversedByteParsingOperation.Instance, ReversedShortOperation.Instance, ReversedIntOperation.Instance, ReversedLongOperation.Instance, ReversedFloatOperation.Instance, ReversedDoubleOperation.Instance, StringOperation.Instance29, StringBooleanOperation.Instance, DateTimeParseLeftOperation.Instance27, ReversedDecimalStringOperation.Instance, ObjectOperation.Instance, ReversedTimeLiteralOperation.Instance31, ObjectOperation.Instance },
            new Operation[] { ReversedByteBooleanOperation.Instance, ReversedShortBooleanOperation.Instance, ReversedIntBooleanOperation.Instance, ReversedLongBooleanOperation.Instance, ReversedFloatBooleanOperation.Instance, ReversedDoubleBooleanOperation.Instance, ReversedStringBooleanOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ReversedDecimalBooleanOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, DateTimeParseRightOperation.Instance28, ObjectOperation.Instance, DateTimeOperation.Instance26, ObjectOperation.Instance, ObjectOperation.Instance, ReversedDateTimeAsTimeOperation.Instance32, ObjectOperation.Instance },
            new Operation[] { DecimalByteOperation.Instance, DecimalShortOperation.Instance, DecimalIntOperation.Instance, DecimalLongOperation.Instance, DecimalFloatOperation.Instance, DecimalDoubleOperation.Instance, DecimalStringOperation.Instance30, DecimalBooleanOperation.Instance, ObjectOperation.Instance, DecimalOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, BinaryOperation.Instance33, ObjectOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, TimeLiteralOperation.Instance, ObjectOperation.Instance, DateTimeAsTimeOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, TimeOperation.Instance, ObjectOperation.Instance },
            new Operation[] { ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance, ObjectOperation.Instance }
        };

        /// <summary>
        /// One handler per ordered pair of type codes. Add and Subtract return a boxed result whose
        /// runtime type sets the result's data type. Compare returns a sign. Convert turns a value
        /// of the row type into the column type and may return the input unchanged.
        /// </summary>
        abstract class Operation
        {
            public abstract object Add(IRowItem left, IRowItem right, IQueryContext settings);
            public abstract object Subtract(IRowItem left, IRowItem right, IQueryContext settings);
            public abstract int Compare(IRowItem left, IRowItem right, IQueryContext settings);
            public abstract IRowItem Convert(IRowItem value, int type, IQueryContext settings);
        }

        /// <summary>
        /// Fallback handler for pairs with no arithmetic. Add always yields null, and Subtract
        /// yields the comparison result rather than a difference.
        /// </summary>
        class ObjectOperation : Operation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return null;
            }
            private int CompareObjects(IRowItem left, IRowItem right)
            {
                object leftValue = left.GetValue();
                object rightValue = right.GetValue();
                // Values of unrelated runtime types cannot be ordered here and raise an error
                // naming both types. Related types go on to IComparable when both implement it.
                if (!leftValue.GetType().IsAssignableFrom(rightValue.GetType()) && !rightValue.GetType().IsAssignableFrom(leftValue.GetType()))
                {
                    string leftType = ColumnValueHelper.GetTypeName(left);
                    string rightType = ColumnValueHelper.GetTypeName(right);
                    throw new System.Exception("Impossible to cast type of " + leftType + " to " + rightType + " for value '" + leftValue.ToString() + "'");
                }
                if (leftValue is System.IComparable && rightValue is System.IComparable)
                    return ((System.IComparable)leftValue).CompareTo(rightValue);
                // Used only when both types are related but at least one does not implement
                // IComparable. The order is then based on hash codes, so equal hashes compare as
                // equal.
                return leftValue.GetHashCode() - rightValue.GetHashCode();
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return CompareObjects(left, right);
            }
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return CompareObjects(left, right);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Conversion through the fallback never changes the value or its type.
                return value;
            }

            public static ObjectOperation Instance = new ObjectOperation();
        }

        /// <summary>
        /// Handles Date with Date. The result of Subtract is the comparison sign, not a TimeSpan.
        /// </summary>
        class DateTimeOperation : ObjectOperation
        {
            protected int CompareDates(System.DateTime left, System.DateTime right)
            {
                // Both sides are converted to UTC first. A DateTime of unspecified kind is treated
                // as local time by ToUniversalTime, so mixed kinds compare by instant rather than
                // by clock reading.
                return System.DateTime.Compare(left.ToUniversalTime(), right.ToUniversalTime());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (CompareDates((System.DateTime)left.GetValue(), (System.DateTime)right.GetValue()));
            }

            protected System.DateTime ParseDate(IRowItem value, int type, IQueryContext settings)
            {
                string text = System.Convert.ToString(value.GetValue());
                // Every type other than 17 is parsed with kind 6. A null result from the parser
                // becomes an exception, so callers never receive an empty DateTime.
                DateTimeValue date = (DateTimeValue)(settings.GetEvaluator(true).ConvertTo(text, (type == 17 ? 17 : 6), 0));
                if (date == null) throw new System.Exception("Wrong date/time/timestamp literal.");
                return date.iN();
            }
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                System.DateTime leftValue = (System.DateTime)left.GetValue();
                System.DateTime rightValue = (System.DateTime)right.GetValue();
                return CompareDates(leftValue, rightValue);
            }

            public static DateTimeOperation Instance26 = new DateTimeOperation();
        }

        /// <summary>
        /// Sits at row String, column Date. The text on the left is parsed using the right
        /// operand's format, and the parsed DateTime is offered back to the left operand before the
        /// two are compared.
        /// </summary>
        sealed class DateTimeParseLeftOperation : DateTimeOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                System.DateTime leftValue = ParseDate(left, right.GetLength(), settings);
                System.DateTime rightValue = (System.DateTime)right.GetValue();
                left.SetOriginalValue(leftValue);
                return CompareDates(leftValue, rightValue);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting text to the Date column parses it with the requested type.
                // Unparseable text throws through ParseDate.
                return new TypedValue(ParseDate(value, type, settings));
            }


            public static DateTimeParseLeftOperation Instance27 = new DateTimeParseLeftOperation();
        }

        /// <summary>
        /// Mirror of the parse-left case for row Date, column String. The text on the right is
        /// parsed with the left operand's format.
        /// </summary>
        sealed class DateTimeParseRightOperation : DateTimeOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                System.DateTime leftValue = (System.DateTime)left.GetValue();
                System.DateTime rightValue = ParseDate(right, left.GetLength(), settings);
                right.SetOriginalValue(rightValue);
                return CompareDates(leftValue, rightValue);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // The Date row never converts, so a DateTime asked to become text is returned
                // unchanged.
                return value;
            }

            public static DateTimeParseRightOperation Instance28 = new DateTimeParseRightOperation();
        }

        sealed class StringOperation : ObjectOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // String with String concatenates. Neither side can be null here, because Add
                // filters null operands out first.
                return ((string)left.GetValue() + (string)right.GetValue());
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // The comparison rule depends on settings.HasWhere(). Convert below lowercases under the
                // same setting, so stored keys and compared values follow one rule.
                if (!settings.HasWhere())
                	return SqlNames.CompareTextIgnoreCase((string)left.GetValue(), (string)right.GetValue());
                return SqlNames.CompareText((string)left.GetValue(), (string)right.GetValue());
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                string text = System.Convert.ToString(value.GetValue());
				// ToLower uses the current culture, so the lowercased form can differ between
				// cultures for some letters.
				return new TypedValue(settings.HasWhere() ? text.ToLower() : text);
            }

            public static StringOperation Instance29 = new StringOperation();
        }

        /// <summary>
        /// Row Short, column Float. The short is widened to float and the result is a float.
        /// </summary>
        class ShortFloatOperation : Operation
        {
            private float Difference(IRowItem left, IRowItem right)
            {
                return ((short)left.GetValue() - (float)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((short)left.GetValue() + (float)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // An explicit three-way comparison is used rather than a difference, so fractional
                // differences such as 0.5 still return a sign instead of truncating to 0.
                float leftValue;
                leftValue = (short)left.GetValue();
                float rightValue = (float)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting to the Float column widens the short exactly, because every short
                // fits in a float.
                return new TypedValue((float)((short)value.GetValue()));
            }

            public static ShortFloatOperation Instance = new ShortFloatOperation();
        }

        /// <summary>
        /// Row Integer, column Float. The int is widened to float, which keeps only about 24 bits
        /// of precision. For example, 16777217 becomes 16777216 and then compares equal to
        /// 16777216f.
        /// </summary>
        class IntFloatOperation : Operation
        {
            private float Difference(IRowItem left, IRowItem right)
            {
                return ((int)left.GetValue() - (float)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((int)left.GetValue() + (float)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                float leftValue;
                leftValue = (int)left.GetValue();
                float rightValue = (float)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((float)((int)value.GetValue()));
            }

            public static IntFloatOperation Instance = new IntFloatOperation();
        }

        /// <summary>
        /// Row Short, column Double. Widening is exact, and results are doubles.
        /// </summary>
        class ShortDoubleOperation : Operation
        {
            private double Difference(IRowItem left, IRowItem right)
            {
                return ((short)left.GetValue() - (double)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((short)left.GetValue() + (double)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                double leftValue;
                leftValue = (short)left.GetValue();
                double rightValue = (double)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((double)((short)value.GetValue()));
            }

            public static ShortDoubleOperation Instance = new ShortDoubleOperation();
        }

        /// <summary>
        /// Row Integer, column Double. Every int converts to double exactly, so comparisons here
        /// keep full precision.
        /// </summary>
        class IntDoubleOperation : Operation
        {
            private double Difference(IRowItem left, IRowItem right)
            {
                return ((int)left.GetValue() - (double)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((int)left.GetValue() + (double)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                double leftValue;
                leftValue = (int)left.GetValue();
                double rightValue = (double)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((double)((int)value.GetValue()));
            }


            public static IntDoubleOperation Instance = new IntDoubleOperation();
        }

        /// <summary>
        /// Base for the boolean pairs. Arithmetic between a number or text and a boolean always
        /// throws a cast error naming both types. Only Compare and Convert are given by subclasses.
        /// </summary>
        abstract class UnsupportedOperation : Operation
        {
            private void ThrowCastError(IRowItem left, IRowItem right)
            {
                string leftType = ColumnValueHelper.GetTypeName(left);
                string rightType = ColumnValueHelper.GetTypeName(right);
                // The message quotes the left value through ToString, so this path relies on the
                // left value being non-null, which the null filtering in Add and Subtract ensures.
                throw new System.Exception("Cannot cast data type of " + leftType + " to " + rightType + " for value '" + left.GetValue().ToString() + "'");
            }
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                ThrowCastError(left, right);
                return null;
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                ThrowCastError(left, right);
                return null;
            }

        }

        class ShortBooleanOperation : UnsupportedOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	int leftValue;
                // Any non-zero short counts as true for comparison. For example, 5 compared with
                // true returns 0.
                if ((short)left.GetValue() == 0)
                {
                    leftValue = 0;
                }
                else
                {
                    leftValue = 1;
                }

                int rightValue = (bool)right.GetValue() ? 1 : 0;
                // Both sides are 0 or 1, so the result is -1, 0 or 1.
                return leftValue - rightValue;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Conversion is stricter than comparison: only exactly 1 becomes true. So 5
                // converts to false even though it compares equal to true.
                return new TypedValue((short)value.GetValue() == 1);
            }

            public static ShortBooleanOperation Instance = new ShortBooleanOperation();
        }

        class IntBooleanOperation : UnsupportedOperation
        {

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {                        
            	int leftValue;
                if ((int)left.GetValue() == 0)
                {
                    leftValue = 0;
                }
                else
                {
                    leftValue = 1;
                }

                int rightValue = (bool)right.GetValue() ? 1 : 0;
                return leftValue - rightValue;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Only exactly 1 becomes true, matching the short case. Comparison above treats
                // any non-zero value as true.
                return new TypedValue((int)value.GetValue() == 1);
            }

            public static IntBooleanOperation Instance = new IntBooleanOperation();
        }

        /// <summary>
        /// Row Boolean, column Short. The operands are swapped so the short is on the left, and the
        /// sign is flipped back. For example, true against 0 gives -(0 - 1) = 1.
        /// </summary>
        sealed class ReversedShortBooleanOperation : ShortBooleanOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return -base.Compare(right, left, settings);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // A boolean is never converted toward a numeric column and is returned unchanged.
                return value;
            }

            public static new ReversedShortBooleanOperation Instance = new ReversedShortBooleanOperation();
        }

        sealed class ReversedIntBooleanOperation : IntBooleanOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return -base.Compare(right, left, settings);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedIntBooleanOperation Instance = new ReversedIntBooleanOperation();
        }

        class LongBooleanOperation : UnsupportedOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	int leftValue;
                if ((long)left.GetValue() == 0)
                {
                    leftValue = 0;
                }
                else
                {
                    leftValue = 1;
                }

                int rightValue = (bool)right.GetValue() ? 1 : 0;
                return leftValue - rightValue;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Only exactly 1L becomes true.
                return new TypedValue((long)value.GetValue() == 1);
            }

            public static LongBooleanOperation Instance = new LongBooleanOperation();
        }

        sealed class ReversedLongBooleanOperation : LongBooleanOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return -base.Compare(right, left, settings);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedLongBooleanOperation Instance = new ReversedLongBooleanOperation();
        }

        class FloatBooleanOperation : UnsupportedOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	int leftValue;
                // Any non-zero float, including NaN, counts as true for comparison, because NaN ==
                // 0 is false.
                if ((float)left.GetValue() == 0)
                {
                    leftValue = 0;
                }
                else
                {
                    leftValue = 1;
                }
                int rightValue = (bool)right.GetValue() ? 1 : 0;
                return leftValue - rightValue;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Only exactly 1.0f becomes true. For example, 0.5f converts to false.
                return new TypedValue((float)value.GetValue() == 1);
            }

            public static FloatBooleanOperation Instance = new FloatBooleanOperation();
        }

        sealed class ReversedFloatBooleanOperation : FloatBooleanOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return -base.Compare(right, left, settings);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedFloatBooleanOperation Instance = new ReversedFloatBooleanOperation();
        }

        class DoubleBooleanOperation : UnsupportedOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	int leftValue;
                if ((double)left.GetValue() == 0)
                {
                    leftValue = 0;
                }
                else
                {
                    leftValue = 1;
                }

                int rightValue = (bool)right.GetValue() ? 1 : 0;
                return leftValue - rightValue;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Only exactly 1.0 becomes true.
                return new TypedValue((double)value.GetValue() == 1);
            }

            public static DoubleBooleanOperation Instance = new DoubleBooleanOperation();
        }

        sealed class ReversedDoubleBooleanOperation : DoubleBooleanOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return -base.Compare(right, left, settings);
            }
            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedDoubleBooleanOperation Instance = new ReversedDoubleBooleanOperation();
        }

        class StringBooleanOperation : UnsupportedOperation
        {
            /// <summary>
            /// Accepts true, t or 1 as true and false, f or 0 as false, matched through
            /// StringUtil.NamesEqual. Any other text is rejected by calling the inherited Subtract,
            /// which always throws the cast error. The return after it is only reached for the
            /// accepted false spellings.
            /// </summary>
            private bool ParseBoolean(IRowItem value, IRowItem other, IQueryContext settings)
            {
                string text = (string)value.GetValue();
                bool result = SqlNames.NamesEqual(text, "true") || SqlNames.NamesEqual(text, "t") || SqlNames.NamesEqual(text, "1");
               	
                if (!result && !SqlNames.NamesEqual(text, "false") && !SqlNames.NamesEqual(text, "f") && !SqlNames.NamesEqual(text, "0"))
                    base.Subtract(value, other, settings);
                return result;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	bool parsed = ParseBoolean(left, right, settings);
                // The parsed boolean is offered back to the text operand before the comparison, so
                // it can keep the converted form.
                left.SetOriginalValue(parsed);
                int leftValue = parsed ? 1 : 0;
            	int rightValue = (bool)right.GetValue() ? 1 : 0;
                return leftValue - rightValue;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // The same value is passed as both operands, so a rejection message names the
                // string type on both sides.
                return new TypedValue(ParseBoolean(value, value, settings));
            }

            public static StringBooleanOperation Instance = new StringBooleanOperation();
        }

        /// <summary>
        /// Row Boolean, column String. The operands are swapped so the text is parsed on the left,
        /// and the sign is flipped back.
        /// </summary>
        sealed class ReversedStringBooleanOperation : StringBooleanOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return -base.Compare(right, left, settings);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedStringBooleanOperation Instance = new ReversedStringBooleanOperation();
        }

        /// <summary>
        /// Row Short, column String. The right operand is text, parsed as a short on every use.
        /// Text that is out of range or not a number throws.
        /// </summary>
        class ShortOperation : Operation
        {
            private int Difference(IRowItem left, IRowItem right)
            {
                // Both operands promote to int, so the difference cannot overflow. Compare relies
                // on this and returns it directly. For example, 5 against "7" gives -2.
                return ((short)left.GetValue() - ParseShort(right));
            }

            protected short ParseShort(IRowItem value)
            {
                short parsed;
                try
                {
                    // Parsing uses short.Parse with the current culture. Text such as "40000"
                    // fails with an overflow, which is reported as a parse error.
                    parsed = short.Parse(value.GetValue().ToString());
                    // The parsed value is offered back to the text operand so it can keep the
                    // number instead of the text.
                    value.SetOriginalValue(parsed);
                    return parsed;
                }
                catch (System.Exception e)
                {
                    // Only the message of the original exception is kept. The exception itself is
                    // not attached.
                    throw new System.Exception("Error parsing '" + value.GetValue() + "' as short: " + e.Message);
                }
            }
            
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((short)left.GetValue() + ParseShort(right));
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // The Short row never converts, so a short targeted at the String column keeps its
                // type.
                return value;

            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public static ShortOperation Instance = new ShortOperation();
        }

        class IntOperation : Operation
        {
            /// <summary>
            /// Used only by Subtract. Compare below uses an explicit comparison, because int
            /// subtraction can wrap. For example, int.MinValue - 1 wraps to int.MaxValue.
            /// </summary>
            private int Difference(IRowItem left, IRowItem right)
            {
                return ((int)left.GetValue() - ParseInt(right));
            }

            protected int ParseInt(IRowItem value)
            {
                int parsed;
                try
                {
                    // Parsing uses int.Parse with the current culture. A value outside the int
                    // range throws.
                    parsed = int.Parse(value.GetValue().ToString());
                    value.SetOriginalValue(parsed);
                    return parsed;
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("Error parsing '" + value.GetValue() + "' as integer: " + e.Message);
                }
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // An int plus an int is computed in the default unchecked context, so an
                // overflowing sum wraps around.
                return ((int)left.GetValue() + ParseInt(right));
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                int leftValue;
                leftValue = (int)left.GetValue();
                int rightValue = ParseInt(right);
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }
            public static IntOperation Instance = new IntOperation();
        }

        sealed class ReversedShortOperation : ShortOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // The operands are swapped so the text is on the right, where ShortOperation
                // parses it, and the sign is negated back. Subtract returns this negated
                // comparison value.
                return (-((int)base.Compare(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting text to the Short column parses it. Text that does not parse throws
                // the parse error.
                return new TypedValue(ParseShort(value));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((int)base.Compare(right, left, settings)));
            }

            public static new ReversedShortOperation Instance = new ReversedShortOperation();
        }

        sealed class ReversedIntOperation : IntOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // The operands are swapped so the text is parsed on the right. Negating the result
                // gives left minus right. For example, "10" - 3 gives -(3 - 10) = 7.
                return (-((int)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting text to the Integer column parses it, and the parsed form is also
                // offered back to the source value.
                return new TypedValue(ParseInt(value));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((int)base.Compare(right, left, settings)));
            }

            public static new ReversedIntOperation Instance = new ReversedIntOperation();
        }

        class LongOperation : Operation
        {
            /// <summary>
            /// long - long is computed unchecked here and can wrap at the extremes. Compare below
            /// does not use it.
            /// </summary>
            private long Difference(IRowItem left, IRowItem right)
            {
                return ((long)left.GetValue() - ParseLong(right));
            }

            protected long ParseLong(IRowItem value)
            {
            	long parsed;
                try
                {
                    // Parsing uses long.Parse with the current culture. Decimal points and
                    // out-of-range text throw.
                    parsed = long.Parse(value.GetValue().ToString());
                    value.SetOriginalValue(parsed);
                    return parsed;
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("Error parsing '" + value.GetValue() + "' as long: " + e.Message);
                }
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((long)left.GetValue() + ParseLong(right));
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value; // No change
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	long leftValue;
                leftValue = (long)left.GetValue();
                long rightValue = ParseLong(right);
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public static LongOperation Instance = new LongOperation();
        }

        sealed class ReversedLongOperation : LongOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // The swapped subtraction is negated, so text minus long keeps the
                // left-minus-right meaning.
                return (-((long)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue(ParseLong(value));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedLongOperation Instance = new ReversedLongOperation();
        }

        class FloatOperation : Operation
        {
            private float Difference(IRowItem left, IRowItem right)
            {
                return ((float)left.GetValue() - ParseFloat(right));
            }

            protected float ParseFloat(IRowItem value)
            {
            	float parsed;
                try
                {
                    // Parsing uses float.Parse with the current culture, so the decimal separator
                    // follows that culture. For example, "1.5" parses as 15 under a culture that
                    // uses "." for grouping.
                    parsed = float.Parse(value.GetValue().ToString());
                    value.SetOriginalValue(parsed);
                    return parsed;
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("Error parsing '" + value.GetValue() + "' as float: " + e.Message);
                }
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((float)left.GetValue() + ParseFloat(right));
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value; // not change
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	float leftValue;
                leftValue = (float)left.GetValue();
                float rightValue = ParseFloat(right);
                // NaN compares unequal to everything, but it also fails the > test, so any NaN
                // comparison returns -1, from either side.
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public static FloatOperation Instance = new FloatOperation();
        }

        sealed class ReversedFloatOperation : FloatOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((float)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue(ParseFloat(value));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedFloatOperation Instance = new ReversedFloatOperation();
        }

        class DoubleOperation : Operation
        {
            private double Difference(IRowItem left, IRowItem right)
            {
                return ((double)left.GetValue() - ParseDouble(right));
            }

            protected double ParseDouble(IRowItem value)
            {
            	double parsed;
                try
                {
                    // Parsing uses double.Parse with the current culture, like the float case.
                    parsed = double.Parse(value.GetValue().ToString());
                    value.SetOriginalValue(parsed);
                    return parsed;
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("Error parsing '" + value.GetValue() + "' as double: " + e.Message);
                }
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((double)left.GetValue() + ParseDouble(right));
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }



            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value; // not change
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	double leftValue;
                leftValue = (double)left.GetValue();
                double rightValue = ParseDouble(right);
                // As in the float case, any comparison involving NaN returns -1.
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public static DoubleOperation Instance = new DoubleOperation();
        }

        sealed class ReversedDoubleOperation : DoubleOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((double)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue(ParseDouble(value));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedDoubleOperation Instance = new ReversedDoubleOperation();
        }

        /// <summary>
        /// Row Long, column Float. The long is converted to float and loses precision above 2^24.
        /// For example, 16777217L compares equal to 16777216f.
        /// </summary>
        class LongFloatOperation : Operation
        {

            private float Difference(IRowItem left, IRowItem right)
            {
                return ((long)left.GetValue() - (float)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((long)left.GetValue() + (float)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                float leftValue;
                leftValue = (long)left.GetValue();
                float rightValue = (float)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Conversion to the Float column rounds large longs to the nearest float.
                return new TypedValue((float)((long)value.GetValue()));
            }

            public static LongFloatOperation Instance = new LongFloatOperation();
        }

        /// <summary>
        /// Row Long, column Double. Longs above 2^53 lose precision when widened. For example,
        /// 9007199254740993L compares equal to 9007199254740992.0.
        /// </summary>
        class LongDoubleOperation : Operation
        {
            private double Difference(IRowItem left, IRowItem right)
            {
                return ((long)left.GetValue() - (double)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((long)left.GetValue() + (double)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                double leftValue;
                leftValue = (long)left.GetValue();
                double rightValue = (double)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((double)((long)value.GetValue()));
            }

            public static LongDoubleOperation Instance = new LongDoubleOperation();
        }

        sealed class ShortShortOperation : Operation
        {
            /// <summary>
            /// Both shorts promote to int, so the difference always fits. Compare can return it
            /// directly, for example -32768 - 32767 = -65535.
            /// </summary>
            private int Difference(IRowItem left, IRowItem right)
            {
                return ((short)left.GetValue() - (short)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // The sum of two shorts is a boxed int, so the result is typed Integer.
                return ((short)left.GetValue() + (short)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }
            public static ShortShortOperation Instance = new ShortShortOperation();
        }

        sealed class IntIntOperation : Operation
        {
            /// <summary>
            /// Used for Add and Subtract only. Compare below avoids subtraction, because an int
            /// difference can wrap.
            /// </summary>
            private int Difference(IRowItem left, IRowItem right)
            {
                return ((int)left.GetValue() - (int)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((int)left.GetValue() + (int)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                int leftValue;
                leftValue = (int)left.GetValue();
                int rightValue = (int)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value; // not change
            }

            public static IntIntOperation Instance = new IntIntOperation();
        }

        class ShortIntOperation : Operation
        {
            private int Difference(IRowItem left, IRowItem right)
            {
                // short minus int is an int difference and can wrap at the int extremes. Compare
                // below does not depend on it.
                return ((short)left.GetValue() - (int)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((short)left.GetValue() + (int)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                int leftValue;
                leftValue = (int)(short)left.GetValue();
                int rightValue = (int)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting a short to the Integer column widens it exactly.
                return new TypedValue((int)((short)value.GetValue()));
            }

            public static ShortIntOperation Instance = new ShortIntOperation();
        }

        class ShortLongOperation : Operation
        {
            /// <summary>
            /// The short is widened to long, so the result is a long.
            /// </summary>
            private long Difference(IRowItem left, IRowItem right)
            {
                return ((short)left.GetValue() - (long)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((short)left.GetValue() + (long)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                long leftValue;
                leftValue = (short)left.GetValue();
                long rightValue = (long)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((long)((short)value.GetValue()));
            }

            public static ShortLongOperation Instance = new ShortLongOperation();
        }

        /// <summary>
        /// Row Integer, column Short. The operands are swapped so the short sits on the left for
        /// ShortIntOperation, and the results are negated back.
        /// </summary>
        sealed class ReversedShortIntOperation : ShortIntOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // The swapped difference is negated, so int minus short keeps its meaning. For
                // example, 10 - 3 gives -(3 - 10) = 7.
                return (-((int)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedShortIntOperation Instance = new ReversedShortIntOperation();
        }

        class IntLongOperation : Operation
        {
            private long Difference(IRowItem left, IRowItem right)
            {
                return ((int)left.GetValue() - (long)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((int)left.GetValue() + (long)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	long leftValue;
                leftValue = (int)left.GetValue();
                long rightValue = (long)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting an int to the Long column widens it exactly.
                return new TypedValue((long)((int)value.GetValue()));
            }

            public static IntLongOperation Instance = new IntLongOperation();
        }

        /// <summary>
        /// Row Long, column Short. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedShortLongOperation : ShortLongOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((long)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedShortLongOperation Instance = new ReversedShortLongOperation();
        }

        /// <summary>
        /// Row Long, column Integer. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedIntLongOperation : IntLongOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((long)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // The Long row never narrows toward Integer. The long is returned unchanged.
                return value; // no change
            }

            public static new ReversedIntLongOperation Instance = new ReversedIntLongOperation();
        }

        sealed class LongLongOperation : Operation
        {
            /// <summary>
            /// long - long is unchecked and can wrap. Compare uses an explicit comparison instead.
            /// </summary>
            private long Difference(IRowItem left, IRowItem right)
            {
                return ((long)left.GetValue() - (long)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((long)left.GetValue() + (long)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	long leftValue;
                leftValue = (long)left.GetValue();
                long rightValue = (long)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static LongLongOperation Instance = new LongLongOperation();
        }

        /// <summary>
        /// Row Float, column Short. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedShortFloatOperation : ShortFloatOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((float)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedShortFloatOperation Instance = new ReversedShortFloatOperation();
        }

        /// <summary>
        /// Row Float, column Integer. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedIntFloatOperation : IntFloatOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((float)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedIntFloatOperation Instance = new ReversedIntFloatOperation();
        }

        /// <summary>
        /// Row Double, column Short. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedShortDoubleOperation : ShortDoubleOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((double)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedShortDoubleOperation Instance = new ReversedShortDoubleOperation();
        }

        /// <summary>
        /// Row Double, column Integer. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedIntDoubleOperation : IntDoubleOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((double)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedIntDoubleOperation Instance = new ReversedIntDoubleOperation();
        }

        /// <summary>
        /// Row Float, column Long. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedLongFloatOperation : LongFloatOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((float)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedLongFloatOperation Instance = new ReversedLongFloatOperation();
        }

        /// <summary>
        /// Row Double, column Long. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedLongDoubleOperation : LongDoubleOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((double)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedLongDoubleOperation Instance = new ReversedLongDoubleOperation();
        }

        sealed class FloatFloatOperation : Operation
        {
            private float Difference(IRowItem left, IRowItem right)
            {
                return ((float)left.GetValue() - (float)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((float)left.GetValue() + (float)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                float leftValue;
                leftValue = (float)left.GetValue();
                float rightValue = (float)right.GetValue();
                // NaN on either side returns -1, because != is true and > is false.
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static FloatFloatOperation Instance = new FloatFloatOperation();
        }

        /// <summary>
        /// Despite its name, this handler sits at row Double, column Float. The left operand is
        /// read as double and the right as float.
        /// </summary>
        class FloatDoubleOperation : Operation
        {
            private double Difference(IRowItem left, IRowItem right)
            {
                return ((double)left.GetValue() - (float)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((double)left.GetValue() + (float)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	double leftValue;
                leftValue = (double)left.GetValue();
                // The float is widened before comparing, so 0.1f compares greater than 0.1,
                // because the widened value is 0.100000001490116...
                double rightValue = (float)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static FloatDoubleOperation Instance = new FloatDoubleOperation();
        }

        /// <summary>
        /// Row Float, column Double. The operands are swapped so the double is on the left as
        /// FloatDoubleOperation expects, and the results are negated back.
        /// </summary>
        sealed class ReversedFloatDoubleOperation : FloatDoubleOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return -((double)base.Subtract(right, left, settings));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting a float to the Double column keeps the float's binary value. For
                // example, 0.1f becomes 0.100000001490116.
                return new TypedValue((double)((float)value.GetValue()));
            }

            public static new ReversedFloatDoubleOperation Instance = new ReversedFloatDoubleOperation();
        }

        sealed class DoubleDoubleOperation : Operation
        {
            private double Difference(IRowItem left, IRowItem right)
            {
                return ((double)left.GetValue() - (double)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((double)left.GetValue() + (double)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                double leftValue;
                leftValue = (double)left.GetValue();
                double rightValue = (double)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static DoubleDoubleOperation Instance = new DoubleDoubleOperation();
        }

        /// <summary>
        /// Decimal with Decimal. Add and Subtract throw OverflowException beyond the decimal range,
        /// and Compare wraps that error with both type names.
        /// </summary>
        class DecimalOperation : Operation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() + (decimal)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() - (decimal)right.GetValue());
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                decimal leftValue = ((decimal)left.GetValue());
                decimal rightValue = ((decimal)right.GetValue());
                return leftValue.CompareTo(rightValue);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static DecimalOperation Instance = new DecimalOperation();
        }

        /// <summary>
        /// Row Decimal, column Long. The long converts to decimal exactly.
        /// </summary>
        class DecimalLongOperation : DecimalOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() + (long)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() - (long)right.GetValue());
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                decimal leftValue = (decimal)left.GetValue();
                decimal rightValue = (long)right.GetValue();
                return leftValue.CompareTo(rightValue);
            }

            public static new DecimalLongOperation Instance = new DecimalLongOperation();
        }

        /// <summary>
        /// Row Long, column Decimal. The operands are swapped so the decimal is on the left, and
        /// the results are negated back.
        /// </summary>
        sealed class ReversedDecimalLongOperation : DecimalLongOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((decimal)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting a long to the Decimal column is exact.
                return new TypedValue((decimal)((long)value.GetValue()));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedDecimalLongOperation Instance = new ReversedDecimalLongOperation();
        }

        /// <summary>
        /// Row Decimal, column Short. The short converts to decimal exactly.
        /// </summary>
        class DecimalShortOperation : DecimalOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() + (short)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() - (short)right.GetValue());
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                decimal leftValue = (decimal)left.GetValue();
                decimal rightValue = (short)right.GetValue();
                return leftValue.CompareTo(rightValue);
            }

            public static new DecimalShortOperation Instance = new DecimalShortOperation();
        }

        /// <summary>
        /// Row Decimal, column Integer. The int converts to decimal exactly.
        /// </summary>
        class DecimalIntOperation : DecimalOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() + (int)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() - (int)right.GetValue());
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	decimal leftValue;
                leftValue = (decimal)left.GetValue();
                decimal rightValue = (int)right.GetValue();
                return leftValue.CompareTo(rightValue);
            }

            public static new DecimalIntOperation Instance = new DecimalIntOperation();
        }

        sealed class ReversedDecimalShortOperation : DecimalShortOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((decimal)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((decimal)((short)value.GetValue()));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedDecimalShortOperation Instance = new ReversedDecimalShortOperation();
        }

        sealed class ReversedDecimalIntOperation : DecimalIntOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((decimal)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((decimal)((int)value.GetValue()));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedDecimalIntOperation Instance = new ReversedDecimalIntOperation();
        }

        /// <summary>
        /// Row Decimal, column Float. The explicit float-to-decimal cast throws OverflowException
        /// for NaN, infinities and magnitudes beyond the decimal range. The cast keeps at most 7
        /// significant digits.
        /// </summary>
        class DecimalFloatOperation : DecimalOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() + (decimal)(float)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() - (decimal)(float)right.GetValue());
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	decimal leftValue;
                leftValue = (decimal)left.GetValue();
                // The float is rounded to about 7 significant digits before comparing. For
                // example, 0.1f becomes 0.1m and compares equal to a decimal 0.1.
                decimal rightValue = (decimal)(float)right.GetValue();
                return leftValue.CompareTo(rightValue);
            }

            public static new DecimalFloatOperation Instance = new DecimalFloatOperation();
        }

        sealed class ReversedDecimalFloatOperation : DecimalFloatOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((decimal)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // This throws for NaN or infinite floats, the same as the cast used in Compare.
                return new TypedValue((decimal)((float)value.GetValue()));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedDecimalFloatOperation Instance = new ReversedDecimalFloatOperation();
        }

        /// <summary>
        /// Row Decimal, column Double. The double is cast to decimal, which throws for NaN,
        /// infinities and magnitudes beyond the decimal range, and keeps at most 15 significant
        /// digits.
        /// </summary>
        class DecimalDoubleOperation : DecimalOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() + (decimal)(double)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() - (decimal)(double)right.GetValue());
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	decimal leftValue;
                leftValue = (decimal)left.GetValue();
                decimal rightValue = (decimal)(double)right.GetValue();
                return leftValue.CompareTo(rightValue);
            }

            public static new DecimalDoubleOperation Instance = new DecimalDoubleOperation();
        }

        sealed class ReversedDecimalDoubleOperation : DecimalDoubleOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((decimal)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // A double outside the decimal range makes this conversion throw.
                return new TypedValue((decimal)((double)value.GetValue()));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedDecimalDoubleOperation Instance = new ReversedDecimalDoubleOperation();
        }

        /// <summary>
        /// Row Decimal, column String. The text operand is parsed as decimal on every use.
        /// </summary>
        class DecimalStringOperation : DecimalOperation
        {
            protected decimal ParseDecimal(IRowItem value)
            {
            	decimal parsed;
                try
                {
                    // Parsing uses decimal.Parse with the current culture. Failures are rethrown
                    // with only the message kept.
                    parsed = decimal.Parse(value.GetValue().ToString());
                    value.SetOriginalValue(parsed);
                    return parsed;
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("Parsing error " + e.Message);
                }
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() + ParseDecimal(right));
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() - ParseDecimal(right));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                decimal leftValue = (decimal)left.GetValue();
                decimal rightValue = ParseDecimal(right);
                return leftValue.CompareTo(rightValue);
            }

            public static DecimalStringOperation Instance30 = new DecimalStringOperation();
        }

        sealed class ReversedDecimalStringOperation : DecimalStringOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((decimal)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting text to the Decimal column parses it, and the parsed value is also
                // offered back to the source.
                return new TypedValue(ParseDecimal(value));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedDecimalStringOperation Instance = new ReversedDecimalStringOperation();
        }

        class DecimalBooleanOperation : UnsupportedOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                decimal leftValue;
                leftValue = (decimal)left.GetValue();
                // true counts as 1 and false as 0. A decimal such as 2.5 compared with true
                // therefore returns a positive sign, not equality.
                decimal rightValue = (bool)right.GetValue() ? (decimal)1 : (decimal)0;
                return leftValue.CompareTo(rightValue);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Only a value numerically equal to 1 becomes true. For example, 1.00m converts to
                // true and 2m to false.
                return new TypedValue(((decimal)value.GetValue()).CompareTo(decimal.One) == 0);
            }

            public static DecimalBooleanOperation Instance = new DecimalBooleanOperation();
        }

        sealed class ReversedDecimalBooleanOperation : DecimalBooleanOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // A boolean is never converted toward the Decimal column.
                return value;// not change
            }

            public static new ReversedDecimalBooleanOperation Instance = new ReversedDecimalBooleanOperation();
        }

        sealed class ByteOperation : Operation
        {
            /// <summary>
            /// Bytes promote to int, so the difference ranges from -255 to 255 and serves directly
            /// as the comparison result.
            /// </summary>
            private int Difference(IRowItem left, IRowItem right)
            {
                return ((byte)left.GetValue() - (byte)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // The sum of two bytes is a boxed int, so 200 + 100 gives 300 typed Integer
                // instead of wrapping.
                return ((byte)left.GetValue() + (byte)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }


            public static ByteOperation Instance = new ByteOperation();
        }

        class ByteShortOperation : Operation
        {
            private int Difference(IRowItem left, IRowItem right)
            {
                // A byte minus a short fits in an int without overflow, so the difference doubles
                // as the comparison.
                return ((byte)left.GetValue() - (short)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((byte)left.GetValue() + (short)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((short)((byte)value.GetValue()));
            }

            public static ByteShortOperation Instance = new ByteShortOperation();
        }

        class ByteIntOperation : Operation
        {
            private int Difference(IRowItem left, IRowItem right)
            {
                // A byte minus an int can wrap for ints near int.MinValue. Compare below uses an
                // explicit comparison instead.
                return ((byte)left.GetValue() - (int)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((byte)left.GetValue() + (int)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	int leftValue;
                leftValue = (int)(byte)left.GetValue();
                int rightValue = (int)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((int)((byte)value.GetValue()));
            }

            public static ByteIntOperation Instance = new ByteIntOperation();
        }

        class ByteLongOperation : Operation
        {
            private long Difference(IRowItem left, IRowItem right)
            {
                return ((byte)left.GetValue() - (long)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((byte)left.GetValue() + (long)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                long leftValue;
                leftValue = (byte)left.GetValue();
                long rightValue = (long)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((long)((byte)value.GetValue()));
            }

            public static ByteLongOperation Instance = new ByteLongOperation();
        }

        class ByteFloatOperation : Operation
        {
            private float Difference(IRowItem left, IRowItem right)
            {
                return ((byte)left.GetValue() - (float)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((byte)left.GetValue() + (float)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                float leftValue;
                leftValue = (byte)left.GetValue();
                float rightValue = (float)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((float)((byte)value.GetValue()));
            }

            public static ByteFloatOperation Instance = new ByteFloatOperation();
        }

        class ByteDoubleOperation : Operation
        {
            private double Difference(IRowItem left, IRowItem right)
            {
                return ((byte)left.GetValue() - (double)right.GetValue());
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((byte)left.GetValue() + (double)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                double leftValue;
                leftValue = (byte)left.GetValue();
                double rightValue = (double)right.GetValue();
                if (leftValue != rightValue)
                {
                    if (leftValue > rightValue)
                        return 1;
                    return -1;
                }
                return 0;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((double)((byte)value.GetValue()));
            }

            public static ByteDoubleOperation Instance = new ByteDoubleOperation();
        }

        /// <summary>
        /// Row Short, column Byte. The operands are swapped so the byte is on the left, and the
        /// results are negated back.
        /// </summary>
        sealed class ReversedByteShortOperation : ByteShortOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                // The negated swapped difference gives short minus byte. For example, 300 - 44
                // gives -(44 - 300) = 256.
                return (-((int)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedByteShortOperation Instance = new ReversedByteShortOperation();
        }

        /// <summary>
        /// Row Integer, column Byte. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedByteIntOperation : ByteIntOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((int)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedByteIntOperation Instance = new ReversedByteIntOperation();
        }

        /// <summary>
        /// Row Long, column Byte. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedByteLongOperation : ByteLongOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((long)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedByteLongOperation Instance = new ReversedByteLongOperation();
        }

        /// <summary>
        /// Row Float, column Byte. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedByteFloatOperation : ByteFloatOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((float)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedByteFloatOperation Instance = new ReversedByteFloatOperation();
        }

        /// <summary>
        /// Row Double, column Byte. The operands are swapped and the results are negated back.
        /// </summary>
        sealed class ReversedByteDoubleOperation : ByteDoubleOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((double)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedByteDoubleOperation Instance = new ReversedByteDoubleOperation();
        }

        /// <summary>
        /// Row Decimal, column Byte. The byte converts to decimal exactly.
        /// </summary>
        class DecimalByteOperation : DecimalOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() + (byte)right.GetValue());
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((decimal)left.GetValue() - (byte)right.GetValue());
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	decimal leftValue;
                leftValue = (decimal)left.GetValue();
                decimal rightValue = (int)(byte)right.GetValue();
                return leftValue.CompareTo(rightValue);
            }


            public static new DecimalByteOperation Instance = new DecimalByteOperation();
        }

        /// <summary>
        /// Row Byte, column Decimal. The operands are swapped so the decimal is on the left, and
        /// the results are negated back.
        /// </summary>
        sealed class ReversedDecimalByteOperation : DecimalByteOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((decimal)base.Subtract(right, left, settings)));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return new TypedValue((decimal)((byte)value.GetValue()));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public static new ReversedDecimalByteOperation Instance = new ReversedDecimalByteOperation();
        }

        /// <summary>
        /// Row Byte, column String. The text operand is parsed as a byte. Negative or larger than
        /// 255 text fails to parse.
        /// </summary>
        class ByteParsingOperation : Operation
        {
            private int Difference(IRowItem left, IRowItem right)
            {
                // The difference is at most 255 in either direction, so Compare can return it
                // directly.
                return ((byte)left.GetValue() - ParseByte(right));
            }

            protected byte ParseByte(IRowItem value)
            {
                byte parsed;
                try
                {
                    // NumberStyles.Integer allows surrounding whitespace and a leading sign, but
                    // the value must still fall between 0 and 255. For example, " 12 " parses, and
                    // "-1" throws.
                    parsed = System.Byte.Parse(value.GetValue().ToString(), System.Globalization.NumberStyles.Integer);
                    value.SetOriginalValue(parsed);
                    return parsed;
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("Parsing error " + e.Message);
                }
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return ((byte)left.GetValue() + ParseByte(right));
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Difference(left, right);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value; 
            }

            public static ByteParsingOperation Instance = new ByteParsingOperation();
        }

        /// <summary>
        /// Row String, column Byte. The operands are swapped so the text is parsed on the right,
        /// and the results are negated back.
        /// </summary>
        sealed class ReversedByteParsingOperation : ByteParsingOperation
        {
            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return base.Add(right, left, settings);
            }
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-((int)base.Subtract(right, left, settings)));
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting text to the Byte column parses it, and failures throw the parse
                // error.
                return new TypedValue(ParseByte(value));
            }

            public static new ReversedByteParsingOperation Instance = new ReversedByteParsingOperation();
        }

        class ByteBooleanOperation : UnsupportedOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	int leftValue;
                // Any non-zero byte counts as true for comparison.
                if ((byte)left.GetValue() == 0)
                {
                    leftValue = 0;
                }
                else
                {
                    leftValue = 1;
                }
                int rightValue = (bool)right.GetValue() ? 1 : 0;
                return leftValue - rightValue;
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Unlike the other numeric types, conversion uses the same non-zero rule as
                // comparison. For example, 5 converts to true.
                return new TypedValue((byte)value.GetValue() != 0);
            }

            public static ByteBooleanOperation Instance = new ByteBooleanOperation();
        }

        /// <summary>
        /// Row Boolean, column Byte. The operands are swapped and the sign is negated back.
        /// </summary>
        sealed class ReversedByteBooleanOperation : ByteBooleanOperation
        {
            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return (-base.Compare(right, left, settings));
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }

            public static new ReversedByteBooleanOperation Instance = new ReversedByteBooleanOperation();
        }

        /// <summary>
        /// Binary with Binary. Subtract yields the comparison sign, not a byte difference.
        /// </summary>
        sealed class BinaryOperation : ObjectOperation
        {
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Compare(left, right, settings);
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
            	byte[] leftBytes = (byte[])left.GetValue();
                byte[] rightBytes = (byte[])right.GetValue();
            	int leftLength = leftBytes.Length;
                int rightLength = rightBytes.Length;
                // Length is compared first, so a shorter array always sorts before a longer one
                // whatever its bytes. For example, {9} against {1, 2} returns -1.
                if (leftLength != rightLength)
                    return leftLength - rightLength;
                int result = 0;
                // The loop stops at the first differing byte and returns the difference as
                // unsigned values. For example, {1, 200} against {1, 100} returns 100. Two empty
                // arrays compare as equal.
                for (int index = 0; result == 0 && index < leftLength; index++)
                {
                    result = leftBytes[index] - rightBytes[index];
                }
                return result;
            }

            /// <summary>
            /// Converting binary to the Binary column replaces the bytes with an int hash, so the
            /// result is typed Integer.
            /// </summary>
            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                byte[] bytes = (byte[])value.GetValue();
                int hash = 1;
                foreach (byte item in bytes)
                {
                    // Polynomial hash starting at 1. For example, {1, 2} gives 31 × (31 × 1 + 1) +
                    // 2 = 994, and an empty array gives 1. Long inputs overflow int and wrap in
                    // the default unchecked context.
                    hash = 31 * hash + (int)item;
                }

                return new TypedValue(hash);
            }

            public static BinaryOperation Instance33 = new BinaryOperation();
        }

        /// <summary>
        /// Time with Time. Add always yields null, and Subtract yields the comparison result.
        /// </summary>
        sealed class TimeOperation : Operation
        {
            private int CompareTimes(TimeValue left, TimeValue right)
            {
                // The result of BA is returned unchanged as the comparison sign.
                return left.CompareTo2(right);
            }
            public static TimeOperation Instance = new TimeOperation();

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Compare(left, right, settings);
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return null;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                TimeValue leftValue = (TimeValue)left.GetValue();
                TimeValue rightValue = (TimeValue)right.GetValue();
                return CompareTimes(leftValue, rightValue);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }
        }

        /// <summary>
        /// Row Time, column String. The text on the right is parsed with kind 17 and reduced to its
        /// time parts before comparing.
        /// </summary>
        class TimeLiteralOperation : Operation
        {
            public static TimeLiteralOperation Instance = new TimeLiteralOperation();

            protected TimeValue ParseTime(IRowItem value, IQueryContext settings)
            {
                string text = System.Convert.ToString(value.GetValue());
                DateTimeValue date = (DateTimeValue)(settings.GetEvaluator(true).ConvertTo(text, 17, 0));
                // A null parse result becomes an exception, so callers never compare against a
                // missing time.
                if (date == null) throw new System.Exception("Wrong time literal.");
                return ToTime(date);
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Compare(left, right, settings);
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return null;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                TimeValue leftValue = (TimeValue)left.GetValue();
                TimeValue rightValue = ParseTime(right, settings);
                // The parsed time is offered back to the text operand before comparing.
                right.SetOriginalValue(rightValue);
                return leftValue.CompareTo2(rightValue);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }
        }

        /// <summary>
        /// Row String, column Time. The text on the left is parsed, and the time on the right is
        /// read directly. No sign flip is needed, because the order of the arguments to BA is kept.
        /// </summary>
        sealed class ReversedTimeLiteralOperation : TimeLiteralOperation
        {
            public static ReversedTimeLiteralOperation Instance31 = new ReversedTimeLiteralOperation();
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Compare(left, right, settings);
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return null;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                TimeValue leftValue = ParseTime(left, settings);
                TimeValue rightValue = (TimeValue)right.GetValue();
                left.SetOriginalValue(leftValue);
                return leftValue.CompareTo2(rightValue);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting text to the Time column parses it into a time value. The date part of
                // the parsed literal is dropped.
                return new TypedValue(ParseTime(value, settings), 17, false);
            }
        }

        /// <summary>
        /// Row Time, column Date. The DateTime on the right is reduced to hour, minute, second and
        /// millisecond, so its calendar date is ignored in the comparison.
        /// </summary>
        class DateTimeAsTimeOperation : Operation
        {
            public static DateTimeAsTimeOperation Instance = new DateTimeAsTimeOperation();

            protected TimeValue ToTimeFromDate(IRowItem value)
            {
                // The DateTime is wrapped in a DateTimeValue only to reuse ToTime, which drops the
                // date part.
                return ToTime(new DateTimeValue((System.DateTime)value.GetValue()));
            }

            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Compare(left, right, settings);
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return null;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
               	TimeValue leftValue = (TimeValue)left.GetValue();
                TimeValue rightValue = ToTimeFromDate(right);
                right.SetOriginalValue(rightValue);
                return leftValue.CompareTo2(rightValue);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                return value;
            }
        }


        /// <summary>
        /// Row Date, column Time. The DateTime on the left is reduced to its time of day. The
        /// argument order to BA is kept, so no negation is needed.
        /// </summary>
        sealed class ReversedDateTimeAsTimeOperation : DateTimeAsTimeOperation
        {
            public static ReversedDateTimeAsTimeOperation Instance32 = new ReversedDateTimeAsTimeOperation();
            public override object Subtract(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return Compare(left, right, settings);
            }

            public override object Add(IRowItem left, IRowItem right, IQueryContext settings)
            {
                return null;
            }

            public override int Compare(IRowItem left, IRowItem right, IQueryContext settings)
            {
                TimeValue leftValue = ToTimeFromDate(left);
                TimeValue rightValue = (TimeValue)right.GetValue();
                left.SetOriginalValue(leftValue);
                return leftValue.CompareTo2(rightValue);
            }

            public override IRowItem Convert(IRowItem value, int type, IQueryContext settings)
            {
                // Converting a DateTime to the Time column keeps only its time of day.
                return new TypedValue(ToTimeFromDate(value), 17, false);
            }
        }

        public sealed class DataTypeCodes : System.IComparable<DataTypeCodes>
        {
            /// <summary>
            /// Starts at zero by default and is only advanced by the private constructor, so the
            /// codes are dense and follow the textual order of the static fields below.
            /// </summary>
            private static int nextCode;
            private int code;
            private DataTypeCodes()
            {
                code = nextCode++;
            }
            public int GetCode()
            {

                return code;
            }
            public int CompareTo(DataTypeCodes other)
            {
                // Codes are small non-negative integers, so the subtraction cannot overflow.
                return code - other.code;
            }

            /// <summary>
            /// The order of these fields fixes the codes, 0 for Byte up to 12 for Null, because
            /// each constructor call takes the next value of nextCode. The dispatch table in
            /// ColumnValueHelper depends on that exact order, so new types go at the end and need a row and
            /// a column there.
            /// </summary>
            public static DataTypeCodes Byte = new DataTypeCodes();
            public static DataTypeCodes Int16 = new DataTypeCodes();
            public static DataTypeCodes Int32 = new DataTypeCodes();
            public static DataTypeCodes Int64 = new DataTypeCodes();
            public static DataTypeCodes Single = new DataTypeCodes();
            public static DataTypeCodes Double = new DataTypeCodes();
            public static DataTypeCodes Text = new DataTypeCodes();
            public static DataTypeCodes Boolean = new DataTypeCodes();
            public static DataTypeCodes Date = new DataTypeCodes();
            public static DataTypeCodes Decimal = new DataTypeCodes();
            public static DataTypeCodes Binary = new DataTypeCodes();
            public static DataTypeCodes Time = new DataTypeCodes();
            public static DataTypeCodes Null = new DataTypeCodes();
        }

        /// <summary>
        /// Shared instances returned by GetDefaultValue. The same object goes to every caller, so
        /// the values they hold are common to all users.
        /// </summary>
        sealed class DefaultValues
        {
            /// <summary>
            /// The default for type 2 is a byte zero, which makes the Byte row and column the
            /// conversion target for that type.
            /// </summary>
            public static IRowItem Zero = new TypedValue((byte)0);
            public static IRowItem ZeroShort = new TypedValue((short)0);
            public static IRowItem ZeroInt = new TypedValue((int)0);
            public static IRowItem ZeroLong = new TypedValue((long)0);
            public static IRowItem ZeroFloat = new TypedValue((float)0);
            public static IRowItem ZeroDouble = new TypedValue((double)0);
            public static IRowItem EmptyString = new TypedValue("");
            public static IRowItem TrueValue = new TypedValue(true);
            /// <summary>
            /// Evaluated once, when DefaultValues is first used, so every later date default
            /// reports that same moment.
            /// </summary>
            public static IRowItem CurrentDate = new TypedValue(System.DateTime.Now);
            public static IRowItem ZeroDecimal = new TypedValue(decimal.Zero);
            /// <summary>
            /// A one-element array holding a single zero byte, not an empty array. Under
            /// BinaryOperation it sorts after any empty array.
            /// </summary>
            public static IRowItem EmptyBinary = new TypedValue(new byte[1]);
            public static IRowItem ZeroTime = new TypedValue(TimeValue.FromHmsSeconds(0, 0, 0, 0));
            /// <summary>
            /// The type code of this value is Null, so converting toward it falls through to
            /// ObjectOperation and returns the input unchanged.
            /// </summary>
            public static IRowItem NullValue = new TypedValue((object)null);
        }
    }
}

namespace DataAccess
{
    internal abstract partial class ColumnValueHelper
    {
        /// <summary>Add under the name that MedianCalculator's median of two values calls it by (their sum halved by V).</summary>
        public static IRowItem d(IRowItem left, IRowItem right, IQueryContext settings) { return Add(left, right, settings); }

        /// <summary>Divide under the name that MedianCalculator calls it by.</summary>
        public static IRowItem V(IRowItem value, long divisor) { return Divide(value, divisor); }

        /// <summary>GetDefaultValue under the name that AggregateViewRule's sample row of a column type calls it by.</summary>
        public static IRowItem Y(int type, IQueryContext settings) { return GetDefaultValue(type, settings); }

        /// <summary>ConvertTo (a value to a type code, with its data type) under the name that AggregateViewRule calls it by
        /// with a key's GetHashPart and GetLength.</summary>
        public static IRowItem S(IRowItem value, int targetTypeCode, int type, IQueryContext settings) { return ConvertTo(value, targetTypeCode, type, settings); }

        /// <summary>ConvertToType under the name that ColumnReference.SetDataType calls it by with its column, a value (087's
        /// twin casts the column to its value interface at the same step).</summary>
        public static IRowItem I(BoundarySpec column, int type, IQueryContext settings) { return ConvertToType((IRowItem)column, type, settings); }
    }
}
