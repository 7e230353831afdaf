using System;
namespace SqlFunctions
{
	internal class SoundexFunction2 : FunctionBase, TableLoader
	{
		/// <summary>
		///         Soundex is a phonetic algorithm for indexing names by sound, as pronounced in English
		///         http://msdn.microsoft.com/en-us/library/ms187384.aspx.
		/// </summary>
		public string GetInfo()
		{
			return "<mirorel:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></mirorel:info>";
		}

		/// <summary>
		/// Builds a four-character code: the first character as given, then digits for the letters
		/// that follow.
		/// </summary>
		public override string Invoke(string[] a)
		{
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException(StringUtil2.Qx(this), "You must set one parameter.");
			}
			if (a[0] == null)
			{
				// Null and empty input both give "0000".
				return "0000";
			}
			if (a[0] != null && a[0].Length == 0)
			{
				return "0000";
			}
			// Uppercasing first lets the letter cases below match either case.
			a[0] = a[0].ToUpper();
			return Encode(a[0]);
		}

		/// <summary>
		/// The code of an upper-case, non-empty text; the SQL SOUNDEX function uses it too.
		/// </summary>
		internal static string Encode(string upper)
		{
			string text;
			char c = upper[0];
			text = c.ToString();
			// Vowels, H, W, Y and non-letters add nothing. Adjacent repeated codes are merged,
			// and the first letter's own code is not added, so "BOBB" gives "B100".
			string last = "";
			for (int i = 0; i < upper.Length && text.Length < 4; i++)
			{
				string code = "";
				switch (upper[i])
				{
				case 'A':
				case 'E':
				case 'I':
				case 'O':
				case 'U':
				case 'Y':
					last = "";
					break;
				case 'B':
				case 'F':
				case 'P':
				case 'V':
					code = "1";
					break;
				case 'C':
				case 'G':
				case 'J':
				case 'K':
				case 'Q':
				case 'S':
				case 'X':
				case 'Z':
					code = "2";
					break;
				case 'D':
				case 'T':
					code = "3";
					break;
				case 'L':
					code = "4";
					break;
				case 'M':
				case 'N':
					code = "5";
					break;
				case 'R':
					code = "6";
					break;
				}
				if (code.Length > 0)
				{
					if (i > 0 && code != last)
					{
						text += code;
					}
					last = code;
				}
			}
			// Short codes are padded with zeros, so "A" becomes "A000".
			while (text.Length < 4)
			{
				text += "0";
			}
			return text;
		}
	}
}
