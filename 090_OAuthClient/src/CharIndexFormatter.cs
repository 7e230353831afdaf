/*
 * Provides CHARINDEX by handing the work to a shared IndexOfFormatter2. The text to search becomes
 * the formatted value, and the text to find, plus an optional start location, becomes its argument
 * array.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class CharIndexFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		/// <summary>
		/// This instance is created once for the type and shared by all CharIndexFormatter
		/// instances; Evaluate keeps no state of its own.
		/// </summary>
		private static IndexOfFormatter2 indexOfFormatter = new IndexOfFormatter2();

		public string Info()
		{
			return "<mirorel:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 2)
			{
				throw SqlErrors.Y(StringUtil2.Iq(this), "You must set at least two parameters.", System.Array.Empty<object>());
			}
			if (args.Length > 3)
			{
				throw SqlErrors.Y(StringUtil2.Iq(this), "You can set at most three parameters.", System.Array.Empty<object>());
			}
			// The arguments are reordered because CHARINDEX names the sought text first. ("b",
			// "abc") becomes Format("abc", ["b"]), and a third argument is appended after the
			// sought text.
			if (args.Length == 2)
			{
				return CharIndexFormatter.indexOfFormatter.Format(args[1], new string[]{args[0]});
			}
			return CharIndexFormatter.indexOfFormatter.Format(args[1], new string[]{args[0], args[2]});
		}
	}
}
