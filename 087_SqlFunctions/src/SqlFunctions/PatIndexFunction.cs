/*
 * Converts a pattern with a % at its start, its end or both into a .NET regular expression,
 * turning each _ into a one-character wildcard. Match reports a 0-based index, which is shifted to
 * 1-based before it is returned as text.
 */
using System;
namespace SqlFunctions
{
	/// <summary>
	///         Returns the starting position of the first occurrence of a pattern in a specified expression, or zero if the pattern is not found.
	/// </summary>
	internal class PatIndexFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/><input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/><output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// A null or empty pattern gives null.
			if (a[0] == null || a[0].Length <= 0)
			{
				return null;
			}
			string text = a[0];
			bool startsWithWildcard = false;
			bool endsWithWildcard = false;
			if (text.StartsWith("%"))
			{
				startsWithWildcard = true;
			}
			if (text.EndsWith("%"))
			{
				endsWithWildcard = true;
			}
			// A % only at the start anchors the expression at the end with $, and a % only at the
			// end anchors it at the start with ^. With both, no anchor is added.
			if (startsWithWildcard && endsWithWildcard)
			{
				text = StringHelper.e(text, 1, text.Length - 1);
			}
			else if (startsWithWildcard && !endsWithWildcard)
			{
				text = StringHelper.Y(text, 1) + "$";
			}
			else if (!startsWithWildcard && endsWithWildcard)
			{
				text = "^" + StringHelper.e(text, 0, text.Length - 1);
			}
			else
			{
				// A pattern with no % at either end is not searched and always reports 0.
				return "0";
			}
			var stringBuilder = new TextBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '_')
				{
					// '_' becomes ".", which matches exactly one character.
					stringBuilder.oS(".");
				}
				else
				{
					// Every other character, including regex metacharacters such as '.', '*' or
					// '[', is copied unescaped, so it keeps its regular-expression meaning.
					stringBuilder.oS(c);
				}
			}
			text = stringBuilder.ToString();
			// Singleline makes '.' (and so '_') match newline characters too.
			var regex = new System.Text.RegularExpressions.Regex(text,
				System.Text.RegularExpressions.RegexOptions.Singleline);
			// A null expression gives null. This is checked only after the Regex is built, so a
			// pattern the Regex constructor rejects throws first.
			if (a[1] == null)
			{
				return null;
			}
			var match = regex.Match(a[1]);
			if (match.Success)
			{
				// A match at the very start has Index 0 and reports 1; "^ab" against "abc" gives
				// 1.
				return string.Concat(match.Index + 1);
			}
			return "0";
		}
	}
}
