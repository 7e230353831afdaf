namespace EvdeFen.Sql
{
	/// <summary>
	/// The token forms that 089's tokenizer (ODataProvider.SqlTokenizer) names: the value
	/// before the kind in its constructors, the anonymous parameter "?" (a parameter, as the engine's
	/// tokenizer reads it), the ODBC escape's "{" and "}" under their own kinds, and the keyword test.
	/// </summary>
	public sealed partial class SqlToken
	{
		public static readonly SqlToken AnonParam = new SqlToken(TokenKind.Parameter, "?");
		public static readonly SqlToken ESCInitiator = new SqlToken(TokenKind.ESCInitiator, "{");
		public static readonly SqlToken ESCTerminator = new SqlToken(TokenKind.ESCTerminator, "}");

		public SqlToken(string value, TokenKind kind) : this(kind, value) { }

		public SqlToken(string value, bool quoted, string openQuote, string closeQuote, TokenKind kind)
			: this(kind, value, quoted, openQuote, closeQuote) { }

		/// <summary>A keyword token whose text is s (without case).</summary>
		public bool IsKeyword(string s)
		{
			return Kind == TokenKind.Keyword && Equals(s);
		}
	}
}
