using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace OAuthClient
{
	/// <summary>The text helpers that the string, hash and HTML formatters (OAuthClient.HmacAndIsFormatters.cs) call.</summary>
	public static partial class StringUtil2
	{
		public static string EscapeRegex(string s) { return Regex.Escape(s); }

		public static byte[] FromBase64(string s) { return Convert.FromBase64String(s); }

		/// <summary>The bytes as hexadecimal digits, in lower case when lower is true.</summary>
		public static string ToHex(byte[] data, bool lower)
		{
			string hex = Convert.ToHexString(data);
			return lower ? hex.ToLowerInvariant() : hex;
		}

		/// <summary>A hexadecimal text in lower case, without separators.</summary>
		public static string FormatHex(string hex) { return hex.Replace("-", "").Replace(" ", "").ToLowerInvariant(); }

		public static string HtmlDecode(string s) { return WebUtility.HtmlDecode(s); }

		/// <summary>The HTML-encoded text; with escapeSpaces, spaces become &amp;nbsp;.</summary>
		public static string HtmlEncode(string s, bool escapeSpaces)
		{
			string encoded = WebUtility.HtmlEncode(s);
			return escapeSpaces ? encoded.Replace(" ", "&nbsp;") : encoded;
		}

		/// <summary>The text as one JavaScript string line (quotes, backslashes and control characters escaped), quoted when pad is true.</summary>
		public static string JsEscape(string s, bool pad)
		{
			StringBuilder b = new StringBuilder();
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': b.Append("\\\\"); break;
					case '"': b.Append("\\\""); break;
					case '\'': b.Append("\\'"); break;
					case '\n': b.Append("\\n"); break;
					case '\r': b.Append("\\r"); break;
					case '\t': b.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							b.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							b.Append(c);
						}
						break;
				}
			}
			return pad ? "\"" + b + "\"" : b.ToString();
		}

		/// <summary>The text as the content of a JSON string.</summary>
		public static string JsonEscape(string s)
		{
			string quoted = System.Text.Json.JsonSerializer.Serialize(s, new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
			return quoted.Substring(1, quoted.Length - 2);
		}
	}

	internal partial class PathSeparatorHolder
	{
		private readonly string path;

		public PathSeparatorHolder(string path)
		{
			this.path = path;
		}

		/// <summary>The full path, with '/' as separator and a trailing separator, so that a prefix test finds children.</summary>
		public string GetNormalizedPath()
		{
			string full = System.IO.Path.GetFullPath(this.path).Replace('\\', '/');
			return full.EndsWith("/") ? full : full + "/";
		}
	}
}
