using System;
using System.Collections.Generic;
using System.Globalization;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Base of the SQL functions that run as formatters: the attribute values and the parameters are
	/// joined into one argument list and given to Evaluate.
	/// </summary>
	internal abstract class FunctionBase
	{
		public string Format(string[] values, string[] parameters)
		{
			List<string> args = new List<string>();
			if (values != null)
			{
				args.AddRange(values);
			}
			if (parameters != null)
			{
				args.AddRange(parameters);
			}
			return this.Evaluate(args.ToArray());
		}

		public abstract string Evaluate(string[] args);

		public virtual string Info()
		{
			return "<mirorel:info title='" + StringUtil2.Iq(this) + "' />";
		}
	}

	/// <summary>Number reading and rounding for the SQL functions.</summary>
	internal static class NumberParser
	{
		/// <summary>Reads a number into result[0]; false when the text is not one.</summary>
		public static bool S(string text, double[] result)
		{
			double value;
			if (text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				result[0] = value;
				return true;
			}
			return false;
		}
		public static bool ToDouble(string text, double[] result) { return S(text, result); }

		public static bool M(string text, float[] result)
		{
			float value;
			if (text != null && float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				result[0] = value;
				return true;
			}
			return false;
		}

		public static bool ToInt(string text, int[] result)
		{
			int value;
			if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				result[0] = value;
				return true;
			}
			return false;
		}

		/// <summary>Throws the error of a function given a value that is not a number.</summary>
		public static void B(string function, string value)
		{
			throw new MIRORELException(function, "The value '" + value + "' is not a valid number.");
		}
		public static void logAndThrowError(string function, string value) { B(function, value); }

		public static void j(string function, string value) { B(function, value); }
		public static void H(string function, string value) { B(function, value); }

		/// <summary>Throws the error of a function given a value that is not an integer.</summary>
		public static void logAndThrowIntError(string function, string value)
		{
			throw new MIRORELException(function, "The value '" + value + "' is not a valid integer.");
		}

		/// <summary>The smallest whole number not below the value.</summary>
		public static long W(double value) { return (long)Math.Ceiling(value); }

		public static double RoundDouble(int digits, double value) { return Math.Round(value, digits, MidpointRounding.AwayFromZero); }
		public static double TruncateDouble(int digits, double value)
		{
			double factor = Math.Pow(10, digits);
			return Math.Truncate(value * factor) / factor;
		}
		public static double ToRadians(double degrees) { return degrees * Math.PI / 180.0; }

		private static readonly Random random = new Random();
		public static double NextRandom() { lock (random) { return random.NextDouble(); } }
		public static double SeededRandom(int seed) { return new Random(seed).NextDouble(); }
	}
}
