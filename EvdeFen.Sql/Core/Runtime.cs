namespace SqlFunctions
{
	/// <summary>Reads the items of a collection one by one.</summary>
	public interface ItemEnumerator
	{
		bool HasMore();

		object Read();

		bool HasNext()
		{
			return HasMore();
		}

		object Next()
		{
			return Read();
		}
	}

	/// <summary>The error of a provider part: the part that raised it (code) and the message.</summary>
	public class ProviderException : System.Exception
	{
		private readonly string code;

		public ProviderException(string code, string message) : base(message)
		{
			this.code = code;
		}

		public ProviderException(string code, string message, System.Exception inner) : base(message, inner)
		{
			this.code = code;
		}

		public string GetCode()
		{
			return code;
		}
	}

	/// <summary>String and value helpers of the engine.</summary>
	public static partial class StringUtil2
	{
		/// <summary>Reads a number written with the invariant culture; throws FormatException when it is none.</summary>
		public static double j(string text, double defaultValue)
		{
			if (text == null || text.Length == 0)
			{
				return defaultValue;
			}
			return double.Parse(text.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static bool IsNullOrEmpty(string s)
		{
			return string.IsNullOrEmpty(s);
		}

		public static bool SafeEquals(string a, string b)
		{
			return a == null ? b == null : a.Equals(b, System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The message of an exception, with the messages of its inner exceptions.</summary>
		public static string ToString(System.Exception e)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(e.Message);
			for (System.Exception i = e.InnerException; i != null; i = i.InnerException)
			{
				sb.Append(" ").Append(i.Message);
			}
			return sb.ToString();
		}

		public static string Join(string separator, string[] values, bool skipEmpty)
		{
			return string.Join(separator, skipEmpty ? System.Array.FindAll(values, v => !string.IsNullOrEmpty(v)) : values);
		}

		public static ItemEnumerator GetKeyEnumerator<K, V>(TypedHashtable<K, V> table)
		{
			return new CollectionReader(table.Keys);
		}
	}
}

namespace SqlFunctions
{
	/// <summary>Chooses which names of a folder listing are kept; the subclass's Accepts decides.</summary>
	internal abstract class NameFilterBase
	{
		internal bool xE(FileEntry directory, string name)
		{
			return ((dynamic)this).Accepts(directory, name);
		}
	}
}

namespace SqlFunctions
{
	public partial class DataStream
	{
		public int Read(byte[] buffer, int offset, int count)
		{
			return ReadInto(buffer, offset, count);
		}
	}

	internal partial class StringHelper
	{
		/// <summary>The text from start to its end.</summary>
		internal static string Y(string s, int start)
		{
			return s.Substring(start);
		}

		/// <summary>The text from start up to (not including) end.</summary>
		internal static string e(string s, int start, int end)
		{
			return s.Substring(start, end - start);
		}

		internal static string Format(string format, object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}

		/// <summary>The engine's error of a code, its message formatted with the arguments.</summary>
		internal static ProviderException ConvertRuntimeException(string code, string message, object[] args)
		{
			return new ProviderException(code, Format(message, args));
		}

		/// <summary>A path with its separators written as '/'.</summary>
		internal static string L(string path)
		{
			return path == null ? null : path.Replace('\\', '/');
		}
	}

	public static partial class StringUtil2
	{
		public static int gU(string s)
		{
			return int.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>A whole number, or the default when the text is empty.</summary>
		public static long cG(string s, long defaultValue)
		{
			return string.IsNullOrEmpty(s) ? defaultValue : long.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string gR(long value)
		{
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static double n(string s, double defaultValue, System.IFormatProvider provider)
		{
			return string.IsNullOrEmpty(s) ? defaultValue : double.Parse(s.Trim(), System.Globalization.NumberStyles.Float, provider);
		}

		/// <summary>True when the text is a number; a decimal point only when allowDecimal.</summary>
		public static bool Ql(string s, bool allowDecimal)
		{
			if (string.IsNullOrEmpty(s))
			{
				return false;
			}
			bool dot = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '.' && allowDecimal && !dot)
				{
					dot = true;
				}
				else if (!char.IsDigit(c) && !(i == 0 && (c == '-' || c == '+') && s.Length > 1))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>True when the text is a number (a sign and one decimal point allowed).</summary>
		public static bool gw(string s)
		{
			return Ql(s, true);
		}

		/// <summary>Splits at the separator, trimming each part when trim is set.</summary>
		public static string[] ou(string s, bool trim, char separator)
		{
			string[] parts = s.Split(separator);
			if (trim)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					parts[i] = parts[i].Trim();
				}
			}
			return parts;
		}
	}
}
