/*
 * Builds a ';'-separated connection string pair by pair, using the same "==" key escape and
 * doubled-quote rule that ConnectionStringParser accepts.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal class ConnectionStringWriter
	{
		private TextBuilder2 builder = new TextBuilder2();
		/// <summary>
		/// Matches values with no quote, '=', ';', whitespace or control character; such values are
		/// written bare.
		/// </summary>
		private static Regex plainValuePattern = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);
		public ConnectionStringWriter()
		{
		}
		public void Add(string a, string b)
		{
			AppendPair(builder, a, b);
		}
		public string ToText()
		{
			return builder.ToString();
		}
		private static void AppendPair(TextBuilder2 a, string b, string c)
		{
			// A null key adds nothing; a null value writes "key=" with no value.
			if (b == null)
			{
				return;
			}
			if (a.GetLength() > 0 && a.CharAt(a.GetLength() - 1) != ';')
			{
				a.Append(";");
			}
			a.Append(b.Replace("=", "=="));
			a.Append("=");
			if (c != null)
			{
				if (plainValuePattern.IsMatch(c))
				{
					// An empty value is written as two single quotes, which the parser reads back
					// as an empty Kind rather than an unset one.
					a.Append((c.Equals("")) ? "''" : c);
					return;
				}
				// A value with '"' but no '\'' is wrapped in single quotes unchanged; otherwise
				// double quotes are used and inner '"' are doubled, so it's "x" becomes "it's
				// ""x""".
				if (c.IndexOf('"') > -1 && c.IndexOf('\'') == -1)
				{
					a.Append('\'');
					a.Append(c);
					a.Append('\'');
					return;
				}
				a.Append('"');
				a.Append(c.Replace("\"", "\"\""));
				a.Append('"');
			}
		}
	}
}
