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

		/// <summary>A name without the quotes of the rebuild options around it (a doubled close quote inside made single);
		/// a name that is not quoted so is given back as it is.</summary>
		public static string Unquote(string name, EvdeFen.Sql.RebuildOptions options)
		{
			if (name == null || options == null)
			{
				return name;
			}
			string[] quotes = options.GetOpenCloseQuote();
			string open = quotes[0], close = quotes[1];
			if (open.Length == 0 || close.Length == 0 || name.Length < open.Length + close.Length || !name.StartsWith(open, System.StringComparison.Ordinal) || !name.EndsWith(close, System.StringComparison.Ordinal))
			{
				return name;
			}
			return name.Substring(open.Length, name.Length - open.Length - close.Length).Replace(close + close, close);
		}
	}
}
