using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// What BoxhcExecuter.cs's operations and transforms call under short names (its other callers, ColumnsParser,
	/// XmlStreamTablesParser, DmD, JsonGetOperation2 and XmlGetOperation3, call them the same way):
	/// Y a name made unique among the names used, ignoring case, by appending 1, 2 and so on (as CsvReadOperation's
	/// MakeUniqueHeaders and HeaderRowsTransform's MakeUniqueName do it), the name given back being added to the used
	/// names when register is set (every caller sets it); nE the number of a currency value (CurrencyColumnFormatter, for
	/// the columns whose "iscurrency" flag is set): the text without its currency sign, spaces and group separators, a
	/// value in parentheses negative; u a date read as Ec reads it, none from an empty text (UploadFileOperation2 tests
	/// the date for null; the fourth flag, true at the only call, is told by no caller or twin and changes nothing).
	/// </summary>
	public static partial class StringUtil2
	{
		public static string Y(ItemList<string> used, string name, bool register)
		{
			string unique = name;
			int suffix = 0;
			while (ContainsIgnoringCase(used, unique))
			{
				suffix++;
				unique = name + suffix;
			}
			if (register)
			{
				used.Add(unique);
			}
			return unique;
		}

		private static bool ContainsIgnoringCase(ItemList<string> used, string name)
		{
			foreach (string item in used)
			{
				if (string.Equals(item, name, System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		public static string nE(string value)
		{
			string text = value.Trim();
			bool negative = text.StartsWith("(") && text.EndsWith(")");
			StringBuilder number = new StringBuilder();
			foreach (char c in text)
			{
				if (char.IsDigit(c) || c == '.' || c == '-')
				{
					number.Append(c);
				}
			}
			return negative && number.Length > 0 && number[0] != '-' ? "-" + number : number.ToString();
		}

		public static DateParser u(string text, DateParser now, string pattern, bool flag)
		{
			return Tk(text) ? null : Ec(text, now, pattern);
		}
	}

	/// <summary>The Box upload's name for a file part of the multipart body (AddFilePart: field name, file name, bytes).</summary>
	internal partial class HttpRequestProcessor
	{
		public void N(string name, string fileName, byte[] data) { this.AddFilePart(name, fileName, data); }
	}
}
