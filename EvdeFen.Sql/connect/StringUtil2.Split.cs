using System;
using System.Collections.Generic;
using System.Text;

namespace SqlFunctions
{
	/// <summary>
	/// More of the text helpers that the Connect driver (087) calls, from their callers and their twins: the split of a
	/// list on any of its separators (G, as the REST driver's script keywords split their lists: parts trimmed, empty parts
	/// dropped, a run of separators taken as one; P the same where a backslash escapes the next character; Q with one separator character, a with a separator text), a settings
	/// name's normal form (Normalize, NormalizeName's lower case: "settings:OutputFormat" reads "outputformat") and the
	/// lines of the calling stack that a failed query logs (GetStackTraceLines).
	/// </summary>
	public static partial class StringUtil2
	{
		/// <summary>Splits on any of the separators: parts trimmed with trim, empty parts dropped with skipEmpty, a run of
		/// separators taken as one with collapse.</summary>
		public static string[] G(string s, bool trim, char[] separators, bool skipEmpty, bool collapse)
		{
			return P(s, trim, separators, skipEmpty, collapse, false);
		}

		/// <summary>As G, where a backslash escapes the next character (it does not split there); with unescape the
		/// backslashes are dropped from the parts.</summary>
		public static string[] P(string s, bool trim, char[] separators, bool skipEmpty, bool collapse, bool unescape)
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
				if (c == '\\' && i + 1 < s.Length && unescape)
				{
					part.Append(s[++i]);
					lastWasSeparator = false;
				}
				else if (Array.IndexOf(separators, c) >= 0)
				{
					if (!(collapse && lastWasSeparator))
					{
						AddPart(parts, part.ToString(), trim, skipEmpty);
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
			AddPart(parts, part.ToString(), trim, skipEmpty);
			return parts.ToArray();
		}

		private static void AddPart(List<string> parts, string part, bool trim, bool skipEmpty)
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

		/// <summary>A settings name in its normal form (NormalizeName: lower case).</summary>
		public static string Normalize(string name)
		{
			return NormalizeName(name);
		}

		/// <summary>At most count lines of the calling stack, the caller's first.</summary>
		public static string[] GetStackTraceLines(int count)
		{
			string[] frames = new System.Diagnostics.StackTrace(1, false).ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			if (frames.Length > count)
			{
				Array.Resize(ref frames, count);
			}
			return frames;
		}

		/// <summary>G with one separator character.</summary>
		public static string[] Q(string s, bool trim, char separator, bool skipEmpty, bool collapse)
		{
			return G(s, trim, new char[] { separator }, skipEmpty, collapse);
		}

		/// <summary>Splits on a separator text: parts trimmed with trim, empty parts dropped with skipEmpty (the feature
		/// list "a, b,,c" gives a, b, c).</summary>
		public static string[] a(string s, bool trim, string separator, bool skipEmpty)
		{
			if (s == null)
			{
				return null;
			}
			List<string> parts = new List<string>();
			foreach (string part in s.Split(new string[] { separator }, StringSplitOptions.None))
			{
				AddPart(parts, part, trim, skipEmpty);
			}
			return parts.ToArray();
		}

		/// <summary>A boolean setting's text, the default when it reads as none (088's twin of the DB2 column reader calls
		/// ParseBool(text, default)).</summary>
		public static bool Cast(string text, bool defaultValue)
		{
			return ToBoolean(text, defaultValue);
		}

		/// <summary>All the bytes left in a stream, read to its end (a script value held as a stream, read as text).</summary>
		public static byte[] k(DataStream stream)
		{
			System.IO.MemoryStream all = new System.IO.MemoryStream();
			byte[] buffer = new byte[8192];
			int read;
			while ((read = stream.ReadInto(buffer, 0, buffer.Length)) > 0)
			{
				all.Write(buffer, 0, read);
			}
			return all.ToArray();
		}
	}
}

namespace SqlFunctions
{
	internal partial class StringHelper
	{
		/// <summary>The text of a buffer from a place to its end (the code builder tests its last indent).</summary>
		internal static string i(TextBuilder s, int start) { return Substring(s, start); }
	}
}

namespace SqlFunctions
{
	internal partial class ScriptRegistry
	{
		/// <summary>Whether the registry holds a script of that name (HasScript), as the schema connection asks before
		/// it looks for the file.</summary>
		public bool T(String name) { return this.HasScript(name); }
	}
}
