/*
 * Implements QUOTENAME: wraps a name of 1 to 128 characters in a delimiter pair and doubles each
 * occurrence of the closing delimiter inside it. The opening delimiter is '[' when the closing one
 * is ']'; otherwise the same character is used on both sides.
 */
namespace SqlFunctions
{
	/// <summary>
	///         Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string
	///     (http://technet.microsoft.com/en-us/library/ms176046.aspx).
	/// </summary>
	internal class QuoteNameFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' /><input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' /><output desc='The quoted string.'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length < 1)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "At least one parameter is required.");
			}
			// One or two arguments are accepted; a third raises an error.
			if (a.Length > 2)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set two parameters.");
			}
			// Null, empty or over-128-character names give null rather than an error.
			if (a[0] == null || a[0].Length <= 0 || a[0].Length > 128)
			{
				return null;
			}
			string text = a[0];
			char c;
			// A missing, null or empty second argument means brackets. Only the first character of
			// a longer one is used, and any character is taken.
			if (a.Length <= 1 || a[1] == null || a[1].Length <= 0)
			{
				c = ']';
			}
			else
			{
				c = a[1][0];
			}
			// '[' is folded into ']', so both bracket forms produce "[...]" and only ']' gets
			// doubled.
			if (c == '[')
			{
				c = ']';
			}
			var stringBuilder = new TextBuilder();
			if (c == ']')
			{
				stringBuilder.oS('[');
			}
			else
			{
				stringBuilder.oS(c);
			}
			for (int i = 0; i < text.Length; i++)
			{
				char current = text[i];
				// For example, "a]b" becomes "[a]]b]", and with '"' the text x"y becomes "x""y"
				// including the outer quotes.
				if (current == c)
				{
					stringBuilder.oS(current).oS(current);
				}
				else
				{
					stringBuilder.oS(current);
				}
			}
			stringBuilder.oS(c);
			return stringBuilder.ToString();
		}
	}
}
