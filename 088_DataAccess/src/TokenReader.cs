namespace DataAccess
{
	internal sealed partial class TokenReader
	{
		// The whitespace-separated tokens (the default delimiters of a string tokenizer: space, tab, new line, carriage return,
		// form feed): LdapSession's control and sort lists, MultiStatusParser's status line.
		public TokenReader(string text) : this(text, " \t\n\r\f") { }

		// ScpTransferClient's "T" record with its delimiters not given as tokens (false, the only form called); delimiters as
		// tokens are not read by this tokenizer.
		public TokenReader(string text, string delimiters, bool returnDelimiters) : this(text, delimiters)
		{
			if (returnDelimiters)
			{
				throw new System.NotSupportedException("Delimiters are not returned as tokens.");
			}
		}
	}
}
