namespace EvdeFen.Sql
{
	/// <summary>
	/// What a source tells 089's SqlTokenizer (the constructor that takes one): the escape character of its
	/// string literals, the prefixes before a string literal that the tokenizer drops (its own: _latin1, _utf8, N) and the
	/// prefixes of its parameters (its own: ? and @). A null array keeps the tokenizer's own.
	/// </summary>
	public interface TokenizerExtension
	{
		char GetEscapeChar();

		string[] GetLiteralStrPrefix();

		string[] GetParameterPrefix();
	}
}
