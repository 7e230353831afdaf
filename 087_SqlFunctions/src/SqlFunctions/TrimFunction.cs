/*
 * Evaluates TRIM(mode, [chars,] text), where mode must be LEADING, TRAILING or BOTH in any letter
 * case; any other value raises an error. With two arguments, the second is the text and spaces are
 * stripped. With three arguments, the second lists the characters to strip and the third is the
 * text. Each helper scans inward from its end or ends and stops at the first character that is not
 * in the list.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class TrimFunction : SqlFunctionBase
	{
		/// <summary>
		/// Mode values are compared only inside Evaluate, and Both is the starting value before the
		/// first argument is read.
		/// </summary>
		private static int Leading = 0;
		private static int Trailing = 1;
		private static int Both = 2;
		
		public TrimFunction() : base("TRIM", 16, 1, 3)
		{
		}
		
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			ValidateArgCount(args);
			string text = null;
			// Default used for two arguments. A single argument leaves text null, so the result is
			// an empty string.
			string trimChars = " ";
			int mode = Both;
			string modeName = SqlFunctionBase.Converter.GetValueAsString(args[0], null);
			if (StringUtil2.EqualsIgnoreCase("LEADING", modeName))
			{
				mode = Leading;
			}
			else
			{
				if (StringUtil2.EqualsIgnoreCase("TRAILING", modeName))
				{
					mode = Trailing;
				}
				else
				{
					if (StringUtil2.EqualsIgnoreCase("BOTH", modeName))
					{
						mode = Both;
					}
					else
					{
						throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", new object[0]), new object[0]);
					}
				}
			}
			if (args.Length == 2)
			{
				text = SqlFunctionBase.Converter.GetValueAsString(args[1], null);
			}
			else
			{
				if (args.Length == 3)
				{
					trimChars = SqlFunctionBase.Converter.GetValueAsString(args[1], null);
					text = SqlFunctionBase.Converter.GetValueAsString(args[2], null);
				}
			}
			// Null and empty text both yield an empty string rather than null.
			if (StringUtil2.IsNullOrEmpty(text))
			{
				return "";
			}
			if (mode == Leading)
			{
				// A null second argument in the three-argument form reaches here as null and falls
				// back to a single space.
				if (trimChars != null)
				{
					return TrimLeading(trimChars, text);
				}
				return TrimLeading(" ", text);
			}
			if (mode == Trailing)
			{
				if (trimChars != null)
				{
					return TrimTrailing(trimChars, text);
				}
				return TrimTrailing(" ", text);
			}
			if (trimChars != null)
			{
				return TrimBoth(trimChars, text);
			}
			return TrimBoth(" ", text);
		}
		
		private static string TrimBoth(string trimChars, string text)
		{
			char[] chars = trimChars.ToCharArray();
			int start = 0;
			int end = text.Length;
			bool found = true;
			// Example TRIM(BOTH, 'xy', 'xxabyx'): start passes both leading x and stops at 'a'
			// (start 2), then end drops the trailing x and y and stops at 'b' (end 4); 2 and 4 go
			// to SubstringRange. An empty list matches nothing, so the text is returned unchanged.
			while (start < end & found)
			{
				found = false;
				for (int j = 0; j < chars.Length; j++)
				{
					if (text[start] == chars[j])
					{
						found = true;
						start++;
						break;
					}
				}
			}
			found = true;
			while (end > start & found)
			{
				found = false;
				for (int j = 0; j < chars.Length; j++)
				{
					if (text[end - 1] == chars[j])
					{
						found = true;
						end--;
						break;
					}
				}
				if (!found)
				{
					break;
				}
			}
			// When neither end moved, the original string is returned without building a
			// substring.
			if (start <= 0 && end >= text.Length)
			{
				return text;
			}
			return StringHelper.SubstringRange(text, start, end);
		}
		
		private static string TrimLeading(string trimChars, string text)
		{
			char[] chars = trimChars.ToCharArray();
			int start = 0;
			int end = text.Length;
			bool found = true;
			while (start < end & found)
			{
				found = false;
				for (int j = 0; j < chars.Length; j++)
				{
					if (text[start] == chars[j])
					{
						found = true;
						start++;
						break;
					}
				}
			}
			// Nothing stripped means start is still 0, so the same string is returned.
			if (start <= 0)
			{
				return text;
			}
			return StringHelper.SubstringRange(text, start, end);
		}
		
		private static string TrimTrailing(string trimChars, string text)
		{
			char[] chars = trimChars.ToCharArray();
			int start = 0;
			int end = text.Length;
			bool found = true;
			while (end > start & found)
			{
				found = false;
				for (int j = 0; j < chars.Length; j++)
				{
					if (text[end - 1] == chars[j])
					{
						found = true;
						end--;
						break;
					}
				}
			}
			// If end never moved, nothing was stripped and the text is returned as is.
			if (end >= text.Length)
			{
				return text;
			}
			return StringHelper.SubstringRange(text, start, end);
		}
	}
}
