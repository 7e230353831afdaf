using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>The numbers of the script's math functions (ABS, ACOS, ASIN, ATAN, ATN2, CEILING, COS, COT), which call them:
	/// D (b for a float) reads an argument into values[0], l refuses an argument that is no number, E one out of the function's range, g rounds up.</summary>
	internal static class NumericParser
	{
		public static bool D(string text, double[] values)
		{
			double value;
			if (text == null || !double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return false;
			}
			values[0] = value;
			return true;
		}

		/// <summary>D for a float (ACOS reads its argument so).</summary>
		public static bool b(string text, float[] values)
		{
			float value;
			if (text == null || !float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return false;
			}
			values[0] = value;
			return true;
		}

		/// <summary>l under ACOS's name.</summary>
		public static void T(string function, string text)
		{
			l(function, text);
		}

		public static void l(string function, string text)
		{
			throw ErrorFactory.U(function, "The parameter [{0}] is not a number.", text);
		}

		public static void E(string function, string text)
		{
			throw ErrorFactory.U(function, "The parameter [{0}] is out of range.", text);
		}

		public static double g(double value)
		{
			return Math.Ceiling(value);
		}
	}
}
