using System.Globalization;

namespace DataAccess
{
	// A parameter's text as a decimal, float or short, or the fallback when it is no such number (RealDbDataAccess's parameter
	// conversion, beside Kq for a double and Kh for an int); a byte array's text in UTF-8 and back (RegistrationActivator's
	// transferred data, OAuthFlow's private key), as sx.
	internal static partial class StringUtil
	{
		public static decimal Kb(string a, decimal b)
		{
			decimal result;
			return a != null && decimal.TryParse(a.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : b;
		}

		public static float Ko(string a, float b)
		{
			float result;
			return a != null && float.TryParse(a.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : b;
		}

		public static short KR(string a, short b)
		{
			short result;
			return a != null && short.TryParse(a.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : b;
		}

		public static string ToText(byte[] bytes) { return sx(bytes); }

		public static byte[] FromString(string text) { return sx(text); }
	}
}
