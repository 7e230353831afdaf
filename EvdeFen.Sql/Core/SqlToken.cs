using System;

namespace EvdeFen.Sql
{
	/// <summary>
	/// One lexical unit of a statement: its text and its kind. Keywords and identifiers compare
	/// case-insensitively with plain strings.
	/// </summary>
	public sealed partial class SqlToken
	{
		public static readonly SqlToken None = new SqlToken(TokenKind.Operator, "");
		public static readonly SqlToken Open = new SqlToken(TokenKind.Operator, "(");
		public static readonly SqlToken Close = new SqlToken(TokenKind.Operator, ")");
		public static readonly SqlToken Dot = new SqlToken(TokenKind.Operator, ".");

		public readonly TokenKind Kind;
		public readonly string Value;
		public readonly bool Quoted;
		public readonly string OpenQuote;
		public readonly string CloseQuote;

		public bool WasQuoted
		{
			get { return Quoted; }
		}

		public SqlToken(TokenKind kind, string value) : this(kind, value, false) { }

		public SqlToken(TokenKind kind, string value, bool quoted) : this(kind, value, quoted, null, null) { }

		public SqlToken(TokenKind kind, string value, bool quoted, string openQuote, string closeQuote)
		{
			Kind = kind;
			Value = value;
			Quoted = quoted;
			OpenQuote = openQuote;
			CloseQuote = closeQuote;
		}

		public bool IsEmpty()
		{
			return ReferenceEquals(this, None) || (Kind == TokenKind.Operator && Value.Length == 0);
		}

		public bool Equals(string s)
		{
			return !Quoted && Kind != TokenKind.Str && string.Equals(Value, s, StringComparison.OrdinalIgnoreCase);
		}

		public bool Equals(SqlToken t)
		{
			return t != null && t.Kind == Kind && Equals(t.Value);
		}

		public override bool Equals(object obj)
		{
			return obj is SqlToken t ? Equals(t) : obj is string s && Equals(s);
		}

		public override int GetHashCode()
		{
			return (Value ?? "").ToUpperInvariant().GetHashCode();
		}

		public override string ToString()
		{
			return Value;
		}
	}
}
