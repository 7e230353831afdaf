using MelmeTro;
namespace OAuthClient
{
	internal class MonthNameFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		/// <summary>
		/// Maps a month number 1-12 to its English name. Any other value is returned unchanged.
		/// </summary>
		public override string Format(string a, string[] b)
		{
			string[] array = new string[12]
			{
				"January",
				"February",
				"March",
				"April",
				"May",
				"June",
				"July",
				"August",
				"September",
				"October",
				"November",
				"December"
			};
			// Unparsable input defaults to 0 here so it is returned as is, since it is not a
			// month number.
			int num = StringUtil2.kW(a, 0);
			num--;
			if (num < 0 || num >= array.Length)
			{
				return a;
			}
			return array[num];
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><output desc='The name of the month.' /></mirorel:info>";
		}
	}
}
