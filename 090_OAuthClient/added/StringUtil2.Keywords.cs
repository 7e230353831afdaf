using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace OAuthClient
{
	/// <summary>The text helpers that the script keywords call (restrict, import, the TLS protocol list, the inflate of a stored script).</summary>
	public static partial class StringUtil2
	{
		/// <summary>
		/// Splits on any of the separators: parts trimmed with trim, empty parts dropped with skipEmpty, a run of
		/// separators taken as one with collapse (the callers' flags in that order; both are set by every caller but
		/// the TLS protocol list, which keeps empty parts).
		/// </summary>
		public static string[] r(string s, bool trim, char[] separators, bool skipEmpty, bool collapse)
		{
			return F(s, trim, separators, skipEmpty, collapse, false);
		}

		/// <summary>As r, where a backslash escapes the next character (it does not split there); with unescape the backslashes are dropped from the parts.</summary>
		public static string[] F(string s, bool trim, char[] separators, bool skipEmpty, bool collapse, bool unescape)
		{
			List<string> parts = new List<string>();
			if (s == null)
			{
				return parts.ToArray();
			}
			StringBuilder part = new StringBuilder();
			bool lastWasSeparator = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (unescape && c == '\\' && i + 1 < s.Length)
				{
					part.Append(s[++i]);
					lastWasSeparator = false;
				}
				else if (Array.IndexOf(separators, c) >= 0)
				{
					if (!(collapse && lastWasSeparator))
					{
						Add(parts, part.ToString(), trim, skipEmpty);
					}
					part.Clear();
					lastWasSeparator = true;
				}
				else
				{
					part.Append(c);
					lastWasSeparator = false;
				}
			}
			Add(parts, part.ToString(), trim, skipEmpty);
			return parts.ToArray();
		}

		private static void Add(List<string> parts, string part, bool trim, bool skipEmpty)
		{
			if (trim)
			{
				part = part.Trim();
			}
			if (!skipEmpty || part.Length > 0)
			{
				parts.Add(part);
			}
		}

		/// <summary>Whether the text is an integer (optional sign, then digits).</summary>
		public static bool cs(string s)
		{
			return s != null && long.TryParse(s.Trim(), System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out _);
		}

		/// <summary>Whether a library path is absolute (rooted), so that it is not searched for.</summary>
		public static bool cx(string path)
		{
			return !string.IsNullOrEmpty(path) && Path.IsPathRooted(path);
		}

		/// <summary>Whether the name is in the list, without case.</summary>
		public static bool kz(string name, string[] names)
		{
			if (name == null || names == null)
			{
				return false;
			}
			foreach (string entry in names)
			{
				if (string.Equals(name, entry, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The inflated (raw deflate) bytes; data that is not deflated raises TimeParseException.</summary>
		public static byte[] Uc(byte[] data)
		{
			try
			{
				using (MemoryStream output = new MemoryStream())
				{
					using (DeflateStream inflater = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
					{
						inflater.CopyTo(output);
					}
					return output.ToArray();
				}
			}
			catch (InvalidDataException ex)
			{
				throw new TimeParseException(ex);
			}
		}
	}
}
