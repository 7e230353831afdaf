using System;
using System.Globalization;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Splits SQL text into tokens: identifiers (plain, "quoted", [bracketed] or `ticked`),
	/// 'strings', numbers, parameters (@p, :p, ?) and operators. Comments are skipped.
	/// </summary>
	public class SqlTokenizer
	{
		private static readonly string[] Keywords = {
			"SELECT", "FROM", "WHERE", "GROUP", "BY", "ORDER", "HAVING", "WITH", "USING", "EXCEPT", "INTERSECT", "INSERT", "INTO", "VALUES", "UPDATE", "SET",
			"DELETE", "AND", "OR", "NOT", "NULL", "IS", "IN", "LIKE", "BETWEEN", "AS", "ON", "JOIN", "INNER", "LEFT",
			"RIGHT", "FULL", "OUTER", "CROSS", "ASC", "DESC", "DISTINCT", "LIMIT", "OFFSET", "TOP", "EXISTS",
			"CREATE", "DROP", "ALTER", "TABLE", "VIEW", "UNION", "ALL", "CASE", "WHEN", "THEN", "ELSE", "END" };

		private readonly string sql;
		private int pos;
		private SqlToken current = SqlToken.None;

		public SqlTokenizer(string s)
		{
			sql = s ?? "";
		}

		public string GetSql()
		{
			return sql;
		}

		public int GetPosition()
		{
			return pos;
		}

		public int CurrentPosition()
		{
			return pos;
		}

		public string GetInputText()
		{
			return sql;
		}

		/// <summary>Moves back (or on) to a position of the text, to read it again.</summary>
		public void Backtrack(int position)
		{
			pos = position;
		}

		public bool EOF()
		{
			return IsAtEnd();
		}

		public SqlToken GetCurrentToken()
		{
			return current;
		}

		public bool IsAtEnd()
		{
			return LookaheadToken2().IsEmpty();
		}

		public SqlToken LookaheadToken2()
		{
			int save = pos;
			SqlToken cur = current;
			SqlToken t = NextToken();
			pos = save;
			current = cur;
			return t;
		}

		public SqlToken NextIdentifier()
		{
			SqlToken t = NextToken();
			if (t.IsEmpty() || (t.Kind != TokenKind.Identifier && t.Kind != TokenKind.Keyword))
			{
				throw MalformedSql("Expected an identifier but found '" + t.Value + "'.");
			}
			return t;
		}

		public void EnsureNextToken(string s)
		{
			SqlToken t = NextToken();
			if (!t.Equals(s) && !(t.Kind == TokenKind.Operator && t.Value == s))
			{
				throw MalformedSql("Expected '" + s + "' but found '" + (t.IsEmpty() ? "end of statement" : t.Value) + "'.");
			}
		}

		public Exception MalformedSql(string message)
		{
			return new SqlParseException("Malformed SQL Statement: " + message + " Position " + pos + ".");
		}

		/// <summary>Reads the next token; the blanks and comments after it are skipped too.</summary>
		public SqlToken NextToken()
		{
			SqlToken t = ReadToken();
			SkipBlanks();
			return t;
		}

		private SqlToken ReadToken()
		{
			SkipBlanks();
			if (pos >= sql.Length)
			{
				return current = SqlToken.None;
			}
			char c = sql[pos];
			if (c == '\'')
			{
				return current = new SqlToken(TokenKind.Str, ReadQuoted('\''), true);
			}
			if (c == '"' || c == '`')
			{
				return current = new SqlToken(TokenKind.Identifier, ReadQuoted(c), true, c.ToString(), c.ToString());
			}
			if (c == '[')
			{
				int end = sql.IndexOf(']', pos + 1);
				if (end < 0)
				{
					throw MalformedSql("Unclosed identifier.");
				}
				string name = sql.Substring(pos + 1, end - pos - 1);
				pos = end + 1;
				return current = new SqlToken(TokenKind.Identifier, name, true, "[", "]");
			}
			if (char.IsDigit(c) || (c == '.' && pos + 1 < sql.Length && char.IsDigit(sql[pos + 1])))
			{
				int start = pos;
				while (pos < sql.Length && (char.IsDigit(sql[pos]) || sql[pos] == '.' || sql[pos] == 'e' || sql[pos] == 'E'))
				{
					pos++;
				}
				return current = new SqlToken(TokenKind.Number, sql.Substring(start, pos - start));
			}
			if ((c == '@' || c == ':') && pos + 1 < sql.Length && IsIdChar(sql[pos + 1]) || c == '?')
			{
				int start = pos++;
				while (pos < sql.Length && IsIdChar(sql[pos]))
				{
					pos++;
				}
				return current = new SqlToken(TokenKind.Parameter, sql.Substring(start, pos - start));
			}
			if (IsIdChar(c))
			{
				int start = pos;
				while (pos < sql.Length && (IsIdChar(sql[pos]) || sql[pos] == '$'))
				{
					pos++;
				}
				string word = sql.Substring(start, pos - start);
				TokenKind kind = Array.IndexOf(Keywords, word.ToUpperInvariant()) >= 0 ? TokenKind.Keyword
					: (word.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || word.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) ? TokenKind.Bool
					: TokenKind.Identifier;
				return current = new SqlToken(kind, word);
			}
			string two = pos + 1 < sql.Length ? sql.Substring(pos, 2) : null;
			if (two == "<>" || two == "!=" || two == ">=" || two == "<=" || two == "||")
			{
				pos += 2;
				return current = new SqlToken(TokenKind.Operator, two);
			}
			pos++;
			return current = new SqlToken(TokenKind.Operator, c.ToString());
		}

		private static bool IsIdChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		private void SkipBlanks()
		{
			while (pos < sql.Length)
			{
				if (char.IsWhiteSpace(sql[pos]))
				{
					pos++;
				}
				else if (sql[pos] == '-' && pos + 1 < sql.Length && sql[pos + 1] == '-')
				{
					int end = sql.IndexOf('\n', pos);
					pos = end < 0 ? sql.Length : end + 1;
				}
				else if (sql[pos] == '/' && pos + 1 < sql.Length && sql[pos + 1] == '*')
				{
					int end = sql.IndexOf("*/", pos + 2, StringComparison.Ordinal);
					pos = end < 0 ? sql.Length : end + 2;
				}
				else
				{
					break;
				}
			}
		}

		private string ReadQuoted(char q)
		{
			StringBuilder sb = new StringBuilder();
			pos++;
			while (true)
			{
				if (pos >= sql.Length)
				{
					throw MalformedSql("Unclosed quote.");
				}
				char c = sql[pos++];
				if (c == q)
				{
					if (pos < sql.Length && sql[pos] == q)
					{
						sb.Append(q);
						pos++;
						continue;
					}
					return sb.ToString();
				}
				sb.Append(c);
			}
		}
	}

	/// <summary>Raised for SQL that the parser does not accept.</summary>
	public class SqlParseException : Exception
	{
		public SqlParseException(string message) : base(message) { }
	}
}
