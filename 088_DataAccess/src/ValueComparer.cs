/*
 * Implements the comparison operators used by formula evaluation on loosely typed values. Compare
 * dispatches on the ComparisonType. Equals, IsBigger and IsSmaller first ask GetValueType for one
 * category for the pair. They then convert both values through the same converter to that
 * category's type (string, long, double, or a DateTimeValue compared by ticks) and compare. A null
 * operand makes ordering comparisons false, and Equals is false whenever the second value is null,
 * so NULL = NULL is false here. IS and IS_NOT have their own null rule.
 */
namespace DataAccess {
    using System;
    using EvdeFen.Sql;

    /// <summary>
    /// Defines an implementation of the <see cref="EvdeFen.Sql.IValueComparer"/> methods.
    /// </summary>
    internal sealed class ValueComparer : IValueComparer {
        /// <summary>
        /// Comparison categories chosen per value pair by GetValueType; only their distinctness
        /// matters.
        /// </summary>
        private const int StringCompare = 1;
        private const int IntegralCompare = 2;
        private const int FloatingCompare = 3;
        private const int DateTimeCompare = 4;
        private const int TimestampCompare = 5;

        /// <summary>
        /// One converter is used for every coercion, so both sides of a comparison are converted by
        /// the same rules.
        /// </summary>
        private readonly ValueConverterAdapter converter;
        
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
        public ValueComparer(CoreTypeConverter converter) {
            // The passed converter is wrapped in a ValueConverterAdapter, which supplies the
            // GetValueAs methods used below.
            this.converter = new ValueConverterAdapter(converter);
        }
        
		/// <summary>
		/// Compares the two values with a specified <see cref="EvdeFen.Sql.ComparisonType"/>.
		/// </summary>
        public bool Compare(object v1, object v2, ComparisonType comparisonType) {
             // Unknown comparison types yield false rather than throwing. NOT_EQUAL, NOT_IN and
             // IS_NOT are plain negations, so NOT_EQUAL with a null right value is true.
             switch (comparisonType) {
                case ComparisonType.EQUAL:
                    return Equals(v1, v2);
                case ComparisonType.NOT_EQUAL:
                    return !Equals(v1, v2);
                case ComparisonType.BIGGER:
                    return IsBigger(v1, v2, false);
                case ComparisonType.BIGGER_EQUAL:
                    return IsBigger(v1, v2, true);
                case ComparisonType.SMALLER:
                    return IsSmaller(v1, v2, false);
                case ComparisonType.SMALLER_EQUAL:
                    return IsSmaller(v1, v2, true);
                case ComparisonType.IN:
                    return IsIn(v1, v2);
                case ComparisonType.NOT_IN:
                    return !IsIn(v1, v2);
                case ComparisonType.CONTAINS:
                    return Contains(v1, v2);
                case ComparisonType.LIKE:
                    return IsLike(v1, v2);
                case ComparisonType.IS:
                    return IsWithBool(v1, v2);                
                case ComparisonType.IS_NOT:
                    return !IsWithBool(v1, v2);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Either operand alone can decide the category, checked in this order: bool, timestamp,
        /// other DateTimeValue, floating, integral, then string. So true against 1 compares as
        /// longs, 5 against 2.5 as doubles, and two nulls or two strings as strings.
        /// </summary>
        private int GetValueType(object v1, object v2) {
            if (IsBoolean(v1) || IsBoolean(v2)) {
                return IntegralCompare;
            }
            if (IsTimestamp(v1) || IsTimestamp(v2)) {
                return TimestampCompare;
            }
            if (IsDateTime(v1) || IsDateTime(v2)) {
                return DateTimeCompare;
            }
            if (IsFloating(v1) || IsFloating(v2)) {
                return FloatingCompare;
            }
            if (IsIntegral(v1) || IsIntegral(v2)) {
                return IntegralCompare;
            }
            return StringCompare;
        }
       
        private bool IsIntegral(object value) {
            return (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong);
        }

        /// <summary>
        /// decimal counts as floating, so decimals are compared after conversion to double.
        /// </summary>
        private bool IsFloating(object value) {
            return (value is float || value is double || value is decimal);
        }

        /// <summary>
        /// A DateTimeValue counts as a timestamp only when GetDataType() returns 1. Because
        /// GetValueType checks this first, one such value puts the whole pair on the timestamp
        /// path.
        /// </summary>
        private bool IsTimestamp(object value) {
            return (value is DateTimeValue) && (((DateTimeValue)value).GetDataType() == 1);
        }

        private bool IsDateTime(object value) {
            return value is DateTimeValue;
        }

        private bool IsBoolean(object value) {
            return (value is bool);
        }

        /// <summary>
        /// Each category branch returns false when value2 is null, whatever value1 is. Strings are
        /// compared with StringUtil.AreEqual after conversion, and numbers with == after conversion
        /// to long or double.
        /// </summary>
        private bool Equals(object value1, object value2) {
            int dataType = GetValueType(value1, value2);
            
            if (dataType == StringCompare) {
                if (value2 == null) {
                    return false;
                }

                string str1 = converter.GetValueAsString(value1, "");
                string str2 = converter.GetValueAsString(value2, "");
                
                return StringUtil.AreEqual(str1, str2);
            }
            if (dataType == IntegralCompare) {
                if (value2 == null) {
                    return false;
                }
                
                long l1 = converter.GetValueAsLong(value1, 0);
                long l2 = converter.GetValueAsLong(value2, 0);
                
                return l1 == l2;
            }
            if (dataType == FloatingCompare) {
                if (value2 == null) {
                    return false;
                }
                
                double d1 = converter.GetValueAsDouble(value1, 0);
                double d2 = converter.GetValueAsDouble(value2, 0);
                
                return d1 == d2;
            }
            if (dataType == TimestampCompare) {
                if (value2 == null) {
                    return false;
                }
                // A null from either timestamp conversion makes the pair unequal.
                DateTimeValue zdt1 = converter.GetValueAsTimestamp(value1, null);
                DateTimeValue zdt2 = converter.GetValueAsTimestamp(value2, null);
                if (zdt1 == null || zdt2 == null) {
                    return false;
                }
                long l1 = zdt1.GetTicks();
                long l2 = zdt2.GetTicks();
                
                return l1 == l2;
            }
            if (dataType == DateTimeCompare) {
                if (value2 == null) {
                    return false;
                }
                // Other DateTimeValue pairs are converted through GetValueAsMIRORELDateTime and
                // are equal only when their ticks match.
                DateTimeValue zdt1 = converter.GetValueAsMIRORELDateTime(value1, null);
                DateTimeValue zdt2 = converter.GetValueAsMIRORELDateTime(value2, null);
                if (zdt1 == null || zdt2 == null) {
                    return false;
                }
                long l1 = zdt1.GetTicks();
                long l2 = zdt2.GetTicks();
                
                return l1 == l2;
            }
            
            return value1 == value2;
        }

		/// <summary>
		/// Ordering returns false when either value is null, so both x &gt; NULL and NULL &gt; x
		/// are false. Strings use String.CompareTo, which compares with the current culture; for
		/// example, "b" against "a" is positive, giving true.
		/// </summary>
		private bool IsBigger(object value1, object value2, bool orEqual) {
			if (value1 == null || value2 == null) {
                return false;
            }
            int dataType = GetValueType(value1, value2);
            
            if (dataType == StringCompare) {
                string str1 = converter.GetValueAsString(value1, "");
                string str2 = converter.GetValueAsString(value2, "");
                if (!orEqual) {
                    return str1.CompareTo(str2) > 0;
                }

                return str1.CompareTo(str2) >= 0;
            }
            if (dataType == IntegralCompare) {
                long l1 = converter.GetValueAsLong(value1, 0);
                long l2 = converter.GetValueAsLong(value2, 0);
                if (!orEqual) {
                    return l1 > l2;
                }
                return l1 >= l2;
            }
            if (dataType == FloatingCompare) {
                double d1 = converter.GetValueAsDouble(value1, 0);
                double d2 = converter.GetValueAsDouble(value2, 0);
                if (!orEqual) {
                    return d1 > d2;
                }
                return d1 >= d2;
            }
            // Date and timestamp ordering compares ticks, and a failed conversion gives false for
            // both > and >=.
            if (dataType == DateTimeCompare) {
                DateTimeValue zdt1 = converter.GetValueAsMIRORELDateTime(value1, null);
                DateTimeValue zdt2 = converter.GetValueAsMIRORELDateTime(value2, null);
                if (zdt1 == null || zdt2 == null) {
                    return false;
                }
                long l1 = zdt1.GetTicks();
                long l2 = zdt2.GetTicks();
                if (!orEqual) {
                    return l1 > l2;
                }
                return l1 >= l2;
            }
            if (dataType == TimestampCompare) {
                DateTimeValue zdt1 = converter.GetValueAsTimestamp(value1, null);
                DateTimeValue zdt2 = converter.GetValueAsTimestamp(value2, null);
                if (zdt1 == null || zdt2 == null) {
                    return false;
                }
                long l1 = zdt1.GetTicks();
                long l2 = zdt2.GetTicks();
                if (!orEqual) {
                    return l1 > l2;
                }
                return l1 >= l2;
            }
            // Unhandled type codes fall through to here and return false.
            return false;
        }

        /// <summary>
        /// Mirror of IsBigger with the inequalities reversed. The same null and failed-conversion
        /// cases give false, so with a null operand both &lt; and &lt;= are false.
        /// </summary>
        private bool IsSmaller(object value1, object value2, bool orEqual) {
            if (value1 == null || value2 == null) {
                return false;
            }
            int dataType = GetValueType(value1, value2);
            
            if (dataType == StringCompare) {
                string str1 = converter.GetValueAsString(value1, "");
                string str2 = converter.GetValueAsString(value2, "");
                if (!orEqual) {
                    return str1.CompareTo(str2) < 0;
                }
                
                return str1.CompareTo(str2) <= 0;
            }
            if (dataType == IntegralCompare) {
                long l1 = converter.GetValueAsLong(value1, 0);
                long l2 = converter.GetValueAsLong(value2, 0);
                if (!orEqual) {
                    return l1 < l2;
                }
                return l1 <= l2;
            }
            if (dataType == FloatingCompare) {
                double d1 = converter.GetValueAsDouble(value1, 0);
                double d2 = converter.GetValueAsDouble(value2, 0);
                if (!orEqual) {
                    return d1 < d2;
                }
                return d1 <= d2;
            }
            if (dataType == DateTimeCompare) {
                DateTimeValue zdt1 = converter.GetValueAsMIRORELDateTime(value1, null);
                DateTimeValue zdt2 = converter.GetValueAsMIRORELDateTime(value2, null);
                if (zdt1 == null || zdt2 == null) {
                    return false;
                }
                long l1 = zdt1.GetTicks();
                long l2 = zdt2.GetTicks();
                if (!orEqual) {
                    return l1 < l2;
                }
                return l1 <= l2;
            }
            if (dataType == TimestampCompare) {
                DateTimeValue zdt1 = converter.GetValueAsTimestamp(value1, null);
                DateTimeValue zdt2 = converter.GetValueAsTimestamp(value2, null);
                if (zdt1 == null || zdt2 == null) {
                    return false;
                }
                long l1 = zdt1.GetTicks();
                long l2 = zdt2.GetTicks();
                if (!orEqual) {
                    return l1 < l2;
                }
                return l1 <= l2;
            }
            return false;
        }

        /// <summary>
        /// CONTAINS applies only when the pair falls in the string category. It uses
        /// String.Contains, which is ordinal and case-sensitive, so "Abc" contains "b" but not "B",
        /// and an empty second string matches.
        /// </summary>
        private bool Contains(object value1, object value2) {
            if (GetValueType(value1, value2) == StringCompare) {
                string str1 = converter.GetValueAsString(value1, "");
                string str2 = converter.GetValueAsString(value2, "");
                
                return str1.Contains(str2);
            }
            return false;
        }

        /// <summary>
        /// LIKE also requires the string category. The second value is turned into a pattern by
        /// StringUtil.GetValueAsPattern and matched with WildcardMatcher. Any other pair, such as a
        /// number against a pattern, gives false.
        /// </summary>
        private bool IsLike(object value1, object value2) {
            if (GetValueType(value1, value2) == StringCompare) {
                string str1 = converter.GetValueAsString(value1, "");
                string str2 = converter.GetValueAsString(value2, "");
                
                return WildcardMatcher.Matches(str1, StringUtil.GetValueAsPattern(str2));
            }
            return false;
        }

		/// <summary>
		/// IN through Compare expects the right value as an object[] and tests each element with
		/// Equals. Any other right value gives false, so NOT_IN through Compare then returns true,
		/// and a null element never matches.
		/// </summary>
		private bool IsIn(object value1, object value2) {
			if (value2 is object[]) {
				object[] valueArray = (object[]) value2;
				foreach (object t in valueArray) {
				    if (Equals(value1, t)) {
				        return true;
				    }
				}
			}
			return false;
		}
        
        /// <summary>
        /// IS with a null right value tests v1 for null. With a bool right value, both sides are
        /// converted to bool and compared. Any other right value gives false, so IS_NOT then
        /// returns true.
        /// </summary>
        private bool IsWithBool(object v1, object v2) {
            if (v2 == null) {
                return v1 == null;
            }
            if (v2 is bool) {
                bool b1 = converter.GetValueAsBoolean(v1, false);
                bool b2 = converter.GetValueAsBoolean(v2, false);
                
                return b1 == b2;
            }
            return false;
        }
    }
}
