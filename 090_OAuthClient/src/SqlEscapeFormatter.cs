/*
 * Turns a value into an SQL expression: runs of ordinary characters become quoted literals, and
 * tab, newline, carriage return, quote and semicolon become encoded characters. The pieces are
 * joined with "+" by default or with "||" when the first parameter is "sqlite". dbType is set on
 * each call and read by EncodeChar, so calls on one instance share it.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class SqlEscapeFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		private static char[] HexDigits = new char[16]
		{
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
			'D',
			'E',
			'F'
		};

		/// <summary>
		/// Set on each call from the first parameter: 1 selects SQLite encoding, 0 the default
		/// SQL encoding.
		/// </summary>
		private int dbType;

		public override string Format(string a, string[] b)
		{
			dbType = 0;
			if (b != null && b.Length != 0 && b[0].ToLower().Equals("sqlite"))
			{
				dbType = 1;
			}
			// A second parameter of "false" leaves literal runs without quotes.
			bool flag = true;
			if (b != null && b.Length > 1 && b[1].ToLower().Equals("false"))
			{
				flag = false;
			}
			if (a.Length == 0)
			{
				if (!flag)
				{
					return "";
				}
				return "''";
			}
			string empty = string.Empty;
			switch (dbType)
			{
			case 0:
				empty = "+";
				break;
			case 1:
				empty = "||";
				break;
			}
			string text = "";
			// True while a literal run is open and still needs its closing quote.
			bool flag2 = false;
			for (int i = 0; i < a.Length; i++)
			{
				switch (a[i])
				{
				case '\t':
				case '\n':
				case '\r':
				case '\'':
				case ';':
					// Tracing "it's" with default SQL: "'it" is closed with "' ", then " +
					// CHAR(39) " is added, and "s" opens a new run, giving 'it' + CHAR(39) + 's'.
					if (flag2)
					{
						text += (flag ? "' " : " ");
						flag2 = false;
					}
					if (text.Length > 0)
					{
						text = text + empty + " ";
					}
					text = text + EncodeChar(a[i]) + " ";
					break;
				default:
					if (!flag2)
					{
						if (text.Length > 0)
						{
							text = text + empty + " ";
						}
						if (flag)
						{
							text += "'";
						}
						flag2 = true;
					}
					text += a[i].ToString();
					break;
				}
			}
			if (flag2 & flag)
			{
				text += "'";
			}
			return text;
		}

		private string EncodeChar(char a)
		{
			switch (dbType)
			{
			default:
				return "";
			case 0:
				return "CHAR(" + (int)a + ")";
			case 1:
			{
				// SQLite encoding writes the low byte as two hex digits, so ';' (59) becomes
				// x'3B'.
				byte b = (byte)a;
				int num = (b >> 4) & 0xF;
				return "x'" + HexDigits[num] + HexDigits[b & 0xF] + "'";
			}
			}
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' /><output desc='An SQL-escaped version of the attribute value.'/></mirorel:info>";
		}
	}
}
