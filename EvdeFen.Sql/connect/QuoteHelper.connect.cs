namespace SqlFunctions
{
	public static partial class QuoteHelper
	{
		/// <summary>The name as it stands between open and close: a close quote in it is doubled ("a]b" in [ ] gives "a]]b").</summary>
		public static string d(string name, string open, string close)
		{
			return name == null || string.IsNullOrEmpty(close) ? name : name.Replace(close, close + close);
		}

		public static string Escape(string name, string open, string close)
		{
			return d(name, open, close);
		}

		/// <summary>The name as it stands between square brackets.</summary>
		public static string uV(string name)
		{
			return d(name, "[", "]");
		}
	}
}
