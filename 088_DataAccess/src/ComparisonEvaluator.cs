/*
 * Evaluates one comparison between a result value and an operand. A comparison kind is chosen from
 * the runtime types of both sides, both values are converted to that kind through the shared
 * ValueConverterAdapter, and the converted values are compared. IN tests each element of an object
 * array for equality. LIKE turns the operand into a pattern for WildcardMatcher. IS matches
 * against null or compares the two sides as booleans. Comparison types with no case return false.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// Evaluator for comparison nodes in an SQL expression to determine whether the comparison evaluates to true or false.
    /// </summary>
    internal partial class ComparisonEvaluator 
	{
		/// <summary>
		/// These kind codes are produced only by GetComparisonKind and used only to choose a branch
		/// in the comparison helpers.
		/// </summary>
		private const int KindString = 1;

		private const int KindInteger = 2;

		private const int KindFloat = 3;

		private const int KindDateTime = 4;

		/// <summary>
		/// A single static converter is shared by every static helper in the class.
		/// </summary>
		private static ValueConverterAdapter converter = new ValueConverterAdapter();

		/// <summary>
        /// Evaluates a comparison between two values.
        /// </summary>
        /// <param name="value">First value from result set.</param>
        /// <param name="operand">Value to compare against the first value.</param>
        /// <param name="type">Comparison type.</param>
        /// <returns>Whether the comparison evaluated to true.</returns>
        public bool Evaluate(Object value, Object operand, ComparisonType type)
        {
            // A negated case simply inverts its helper. For example, value 5 with a null operand
            // gives false from AreEqual, so NOT_EQUAL returns true.
            switch (type)
            {
                case ComparisonType.EQUAL:
                    return AreEqual(value, operand);
                case ComparisonType.NOT_EQUAL:
                    return !AreEqual(value, operand);
                case ComparisonType.BIGGER:
                    return IsGreater(value, operand, false);
                case ComparisonType.BIGGER_EQUAL:
                    return IsGreater(value, operand, true);
                case ComparisonType.SMALLER:
                    return IsLess(value, operand, false);
                case ComparisonType.SMALLER_EQUAL:
                    return IsLess(value, operand, true);
				case ComparisonType.IN:
					return IsIn(value, operand);
				case ComparisonType.NOT_IN:
					return !IsIn(value, operand);
				case ComparisonType.CONTAINS:
					return ContainsValue(value, operand);
				case ComparisonType.LIKE:
					return IsLike(value, operand);
				case ComparisonType.IS:
					return IsSameAs(value, operand);
				case ComparisonType.IS_NOT:
					return !IsSameAs(value, operand);
			}
            return false;
        }
		private static int GetComparisonKind(Object value, object operand)
		{
			// The first match wins, so the order sets precedence. A bool on either side forces an
			// integer comparison, and an int 3 against a double 3.5 becomes KindFloat. Two nulls,
			// chars, or other unlisted types fall through to KindString.
			if ( IsBoolean(value) || IsBoolean(operand) )
				return KindInteger;
			if ( IsDateTime(value) || IsDateTime(operand) )
				return KindDateTime;
			if ( IsFloatingPoint(value) || IsFloatingPoint(operand) )
				return KindFloat;
			if ( IsInteger(value) || IsInteger(operand) )
				return KindInteger;
			return KindString;
        }
		private static bool IsInteger(Object value)
		{
			return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
        }
        private static bool IsFloatingPoint(Object value)
        {
            // Decimal is grouped with the floating types, so it is compared after conversion to
            // double.
            return value is float || value is double || value is decimal;
        }
        private static bool IsDateTime(Object value)
        {
            return value is DateTimeValue;
        }
        private static bool IsBoolean(Object value)
        {
            return value is bool;
        }
        private static bool AreEqual(Object value, object operand)
        {
            // In every kind branch a null operand makes equality false. This also means a null
            // array element never satisfies IN.
            int type = GetComparisonKind(value, operand);
            switch ( type )
            {
                case KindString:
                {
                    if ( operand == null )
						return false;
					// Both sides become strings, with "" as the conversion default, before
					// StringUtil.IL decides the result.
					String first = converter.GetValueAsString(value, "");
					String second = converter.GetValueAsString(operand, "");
                    return StringUtil.IL(first, second);
				}
                case KindInteger:
                {
                    if ( operand == null )
						return false;
					Int64 first = converter.GetValueAsLong(value, 0);
					Int64 second = converter.GetValueAsLong(operand, 0);
                    return first == second;
                }
				case KindFloat:
				{
                    if ( operand == null )
						return false;
					double first = converter.GetValueAsDouble(value, 0);
					double second = converter.GetValueAsDouble(operand, 0);
                    // This is exact double equality, with no tolerance.
                    return first == second;
                }
                case KindDateTime:
                {
                    if ( operand == null )
						return false;
					DateTimeValue first = converter.GetValueAsMIRORELDateTime(value, null);
					DateTimeValue second = converter.GetValueAsMIRORELDateTime(operand, null);
                    // If either side cannot be converted to a DateTimeValue, the comparison is
                    // false rather than an error.
                    if ( first == null || second == null )
						return false;
					// Instants are compared by the long returned from x().
					long firstTicks = first.x();
					long secondTicks = second.x();
                    return firstTicks == secondTicks;
                }
				default:
                {
                    return value == operand;
                }
            }
        }
        private static bool IsGreater(Object value, object operand, bool orEqual)
        {
            int type = GetComparisonKind(value, operand);
            switch ( type )
            {
                case KindString:
                {
                    // String ordering uses String.CompareTo, which is culture-sensitive.
                    if ( operand == null )
						return false;
					String first = converter.GetValueAsString(value, "");
					String second = converter.GetValueAsString(operand, "");
					if (!orEqual)
						return first.CompareTo(second) > 0;
					return first.CompareTo(second) >= 0;
				}
				case KindInteger:
				{
                    if ( operand == null )
						return false;
					Int64 first = converter.GetValueAsLong(value, 0);
					Int64 second = converter.GetValueAsLong(operand, 0);
					if (!orEqual)
						return first > second;
					return first >= second;
                }
                case KindFloat:
				{
                    if ( operand == null )
						return false;
					double first = converter.GetValueAsDouble(value, 0);
					double second = converter.GetValueAsDouble(operand, 0);
					if (!orEqual)
						return first > second;
					return first >= second;
				}
				case KindDateTime:
				{
                    // Unlike the other branches, a null operand is not tested first here. The
                    // result rests on the null check after conversion.
                    DateTimeValue first = converter.GetValueAsMIRORELDateTime(value, null);
					DateTimeValue second = converter.GetValueAsMIRORELDateTime(operand, null);
                    if ( first == null || second == null )
						return false;
					long firstTicks = first.x();
					long secondTicks = second.x();
					if (!orEqual)
						return firstTicks > secondTicks;
					return firstTicks >= secondTicks;
				}
            }
            return false;
        }
        private static bool IsLess(Object value, object operand, bool orEqual)
        {
            int type = GetComparisonKind(value, operand);
            switch ( type )
            {
                case KindString:
				{
                    if ( operand == null )
						return false;
					String first = converter.GetValueAsString(value, "");
					String second = converter.GetValueAsString(operand, "");
                    if (!orEqual)
						return first.CompareTo(second) < 0;
					return first.CompareTo(second) <= 0;
				}
				case KindInteger:
				{
                    if ( operand == null )
						return false;
					Int64 first = converter.GetValueAsLong(value, 0);
					Int64 second = converter.GetValueAsLong(operand, 0);
                    if (!orEqual)
						return first < second;
					return first <= second;
                }
                case KindFloat:
				{
                    if ( operand == null )
						return false;
					double first = converter.GetValueAsDouble(value, 0);
					double second = converter.GetValueAsDouble(operand, 0);
                    if (!orEqual)
						return first < second;
					return first <= second;
				}
				case KindDateTime:
				{
                    DateTimeValue first = converter.GetValueAsMIRORELDateTime(value, null);
					DateTimeValue second = converter.GetValueAsMIRORELDateTime(operand, null);
                    if ( first == null || second == null )
						return false;
					long firstTicks = first.x();
					long secondTicks = second.x();
					if (!orEqual)
						return firstTicks < secondTicks;
					return firstTicks <= secondTicks;
				}
            }
            return false;
        }
        private static bool ContainsValue(Object value, object operand)
        {
            // CONTAINS applies only to the string kind. For example, value "abc" against operand 3
            // is KindInteger and returns false.
            int type = GetComparisonKind(value, operand);
            if ( type == KindString )
            {
                String first = converter.GetValueAsString(value, "");
				String second = converter.GetValueAsString(operand, "");
				// String.Contains is an ordinal, case-sensitive search.
				return first.Contains(second);
            }
            return false;
        }
        private static bool IsLike(Object value, object operand)
        {
            int type = GetComparisonKind(value, operand);
            if ( type == KindString )
            {
                String first = converter.GetValueAsString(value, "");
				String second = converter.GetValueAsString(operand, "");
                // The operand is passed through StringUtil.aG before it is used as the wildcard
                // pattern.
                string pattern = StringUtil.aG(second);
                return WildcardMatcher.Matches(first, pattern);
            }
            return false;
        }
        private static bool IsIn(Object value, object operand)
        {
            // Only an object[] operand is searched, and a scalar or other collection gives false.
            // Each element goes through AreEqual, so the kind is chosen per element.
            if ( operand is Object[] )
            {
                foreach ( object item in (Object[]) operand )
                {
                    if ( AreEqual(value, item) )
						return true;
				}
            }
            return false;
        }
        private static bool IsSameAs(Object value, object operand)
        {
            // IS NULL holds only when the value is null too.
            if ( operand == null )
            {
                return value == null;
            }
            // A boolean operand compares both sides as booleans, with false as the conversion
            // default.
            if ( operand is bool )
            {
                bool first = converter.GetValueAsBoolean(value, false);
				bool second = converter.GetValueAsBoolean(operand, false);
                return first == second;
            }
            // Any other operand type, such as a number, makes IS false.
            return false;
        }
	}
}
