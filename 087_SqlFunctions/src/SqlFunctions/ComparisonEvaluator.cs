/*
 * Evaluates one SQL comparison between two runtime values. Evaluate maps each ComparisonType to a
 * helper, and NOT_EQUAL, NOT_IN and IS_NOT invert the positive helper. The equality and ordering
 * helpers pick a comparison kind from the operand types through GetKind. They then convert both
 * operands with the shared static ValueConverter to that kind's form (string, long, double or
 * DateValue ticks) before comparing. CONTAINS and LIKE work on text only, IN walks an object array
 * with AreEqual, and IS handles null and booleans.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class ComparisonEvaluator
	{
		private static ValueConverter converter = new ValueConverter ();

		public ComparisonEvaluator ()
		{
		}

		/// <summary>
		/// Comparison types not listed fall to the default case and evaluate false.
		/// </summary>
		public bool Evaluate(Object left, Object right, ComparisonType comparison)
		{
			switch (comparison)
			{
				case ComparisonType.EQUAL: 
					return AreEqual(left, right);
				case ComparisonType.NOT_EQUAL: 
					return !AreEqual(left, right);
				case ComparisonType.BIGGER: 
					return IsGreater(left, right, false);
				case ComparisonType.BIGGER_EQUAL: 
					return IsGreater(left, right, true);
				case ComparisonType.SMALLER: 
					return IsLess(left, right, false);
				case ComparisonType.SMALLER_EQUAL: 
					return IsLess(left, right, true);
				case ComparisonType.IN: 
					return IsIn(left, right);
				case ComparisonType.NOT_IN: 
					return !IsIn(left, right);
				case ComparisonType.CONTAINS: 
					return Contains(left, right);
				case ComparisonType.LIKE: 
					return IsLike(left, right);
				case ComparisonType.IS: 
					return IsSame(left, right);
				case ComparisonType.IS_NOT: 
					return !IsSame(left, right);
				default: 
					return false;
			}
		}

		/// <summary>
		/// Returns 1 for text, 2 for booleans and integers (both compared as longs), 3 for floating
		/// types and 4 for dates. The tests run in that order, so a boolean on either side wins
		/// over everything else, and a date wins over a number. For example, Int32 5 against Double
		/// 5.0 gives 3, so the pair compares as doubles and is equal.
		/// </summary>
		private static int GetKind (Object left, Object right)
		{
			if (IsBoolean(left) || IsBoolean(right))
				return 2;
			if (IsDate(left) || IsDate(right))
				return 4;
			if (IsFloat(left) || IsFloat(right))
				return 3;
			if (IsInteger(left) || IsInteger(right))
				return 2;
			return 1;
		}

		private static bool IsInteger (Object value) 
		{
			return value is SByte || value is Byte || value is Int16 || value is UInt16 || value is Int32 || value is UInt32 || value is Int64 || value is UInt64;
		}

		private static bool IsFloat (Object value)
		{
			// Decimal is grouped with the floating types, so it is compared after conversion to
			// double.
			return value is Single || value is Double || value is Decimal;
		}

		private static bool IsDate (Object value)
		{
			return value is DateValue;
		}

		private static bool IsBoolean (Object value)
		{
			return value is Boolean;
		}

		/// <summary>
		/// Every kind answers false when the right operand is null. A null left operand is still
		/// handed to the converter together with that kind's fallback value (empty text, 0, 0.0 or
		/// null).
		/// </summary>
		private static bool AreEqual (Object left, Object right) 
		{
			int kind = GetKind(left, right);
			switch (kind)
			{
				case 1: 
					if (right == null)
						return false;
					String leftText = converter.GetValueAsString(left, "");
					String rightText = converter.GetValueAsString(right, "");
					// Text equality goes through StringUtil2.cF, not the == operator.
					return StringUtil2.cF(leftText, rightText);
				case 2: 
					if (right == null)
						return false;
					long leftLong = converter.GetValueAsLong(left, 0);
					long rightLong = converter.GetValueAsLong(right, 0);
					return (leftLong == rightLong);
				case 3: 
					if (right == null)
						return false;
					double leftDouble = converter.GetValueAsDouble(left, 0.0);
					double rightDouble = converter.GetValueAsDouble(right, 0.0);
					return (leftDouble == rightDouble);
				case 4: 
					if (right == null)
						return false;
					DateValue leftDate = converter.GetValueAsMIRORELDateTime(left, null);
					DateValue rightDate = converter.GetValueAsMIRORELDateTime(right, null);
					// A value the converter cannot turn into a DateValue comes back as the null
					// fallback, and the comparison is false.
					if (leftDate == null || rightDate == null)
						return false;
					long leftTicks = leftDate.GetTicks();
					long rightTicks = rightDate.GetTicks();
					return (leftTicks == rightTicks);
				default: 
					return (left == right);
			}
		}

		/// <summary>
		/// orEqual turns &gt; into &gt;=; IsLess mirrors this in the other direction. Text ordering
		/// uses String.CompareTo, which is culture-sensitive.
		/// </summary>
		private static bool IsGreater (Object left, Object right, bool orEqual)
		{
			int kind = GetKind(left, right);
			switch (kind)
			{
			case 1: 
				if (right == null)
					return false;
				String leftText = converter.GetValueAsString(left, "");
				String rightText = converter.GetValueAsString(right, "");
				if (!orEqual)
					return leftText.CompareTo(rightText) > 0;
				return leftText.CompareTo(rightText) >= 0;
			case 2: 
				if (right == null)
					return false;
				long leftLong = converter.GetValueAsLong(left, 0);
				long rightLong = converter.GetValueAsLong(right, 0);
				if (!orEqual)
					return leftLong > rightLong;
				return (leftLong >= rightLong);
			case 3: 
				if (right == null)
					return false;
				double leftDouble = converter.GetValueAsDouble(left, 0.0);
				double rightDouble = converter.GetValueAsDouble(right, 0.0);
				if (!orEqual)
					return leftDouble > rightDouble;
				return (leftDouble >= rightDouble);
			case 4: 
				DateValue leftDate = converter.GetValueAsMIRORELDateTime(left, null);
				DateValue rightDate = converter.GetValueAsMIRORELDateTime(right, null);
				if (leftDate == null || rightDate == null)
					return false;
				long leftTicks = leftDate.GetTicks();
				long rightTicks = rightDate.GetTicks();
				if (!orEqual)
					return leftTicks > rightTicks;
				return (leftTicks >= rightTicks);
			}
			return false;
		}

		private static bool IsLess (Object left, Object right, bool orEqual)
		{
			int kind = GetKind(left, right);
			switch (kind)
			{
			case 1: 
				if (right == null)
					return false;
				String leftText = converter.GetValueAsString(left, "");
				String rightText = converter.GetValueAsString(right, "");
				if (!orEqual)
					return leftText.CompareTo(rightText) < 0;
				return leftText.CompareTo(rightText) <= 0;
			case 2: 
				if (right == null)
					return false;
				long leftLong = converter.GetValueAsLong(left, 0);
				long rightLong = converter.GetValueAsLong(right, 0);
				if (!orEqual)
					return leftLong < rightLong;
				return (leftLong <= rightLong);
			case 3: 
				if (right == null)
					return false;
				double leftDouble = converter.GetValueAsDouble(left, 0.0);
				double rightDouble = converter.GetValueAsDouble(right, 0.0);
				if (!orEqual)
					return leftDouble < rightDouble;
				return (leftDouble <= rightDouble);
			case 4: 
				DateValue leftDate = converter.GetValueAsMIRORELDateTime(left, null);
				DateValue rightDate = converter.GetValueAsMIRORELDateTime(right, null);
				if (leftDate == null || rightDate == null)
					return false;
				long leftTicks = leftDate.GetTicks();
				long rightTicks = rightDate.GetTicks();
				if (!orEqual)
					return leftTicks < rightTicks;
				return leftTicks <= rightTicks;
			}
			return false;
		}

		/// <summary>
		/// Applies only when GetKind gives 1, that is, when neither side is boolean, date or
		/// numeric. So "abc" contains "b" is true, but 123 against 2 is false because the integers
		/// select kind 2.
		/// </summary>
		private static bool Contains (Object left, Object right)
		{
			int kind = GetKind(left, right);
			if (kind == 1) 
			{
				String leftText = converter.GetValueAsString(left, "");
				String rightText = converter.GetValueAsString(right, "");
				return leftText.Contains(rightText);
			}
			return false;
		}

		private static bool IsLike (Object left, Object right)
		{
			int kind = GetKind(left, right);
			if (kind == 1) 
			{
				String leftText = converter.GetValueAsString(left, "");
				String rightText = converter.GetValueAsString(right, "");
				// The pattern text is first passed through StringUtil2.gc, then GlobMatcher.H
				// matches the left text against it.
				return GlobMatcher.H(leftText, StringUtil2.gc(rightText));
			}

			return false;
		}

		/// <summary>
		/// The right operand must be an Object[]; anything else gives false for IN and so true for
		/// NOT_IN. Each item is tested with AreEqual, so 2 IN [1.0, 2.0] matches as doubles.
		/// </summary>
		private static bool IsIn (Object left, Object right) 
		{
			if (right is Object[])
			{
				foreach (Object item in (Object []) right)
				{
					if (AreEqual(left, item))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// With a null right operand, the result is true only when left is also null. With a
		/// boolean right, both sides become bool with false as the fallback. Any other right value
		/// gives false, which makes IS_NOT true.
		/// </summary>
		private static bool IsSame (Object left, Object right) 
		{
			if (right == null)
				return left == null;
			if (right is bool)
			{
				bool leftValue = converter.GetValueAsBoolean(left, false);
				bool rightValue = converter.GetValueAsBoolean(right, false);
				return leftValue == rightValue;
			}
			return false;
		}
	}
}
