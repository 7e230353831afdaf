namespace DataAccess
{
	internal partial class StringTokenizer
	{
		// Java's StringTokenizer(text, delimiters, returnDelimiters) as TransferClient makes it (false: delimiters are not tokens)
		public StringTokenizer(string text, string delimiters, bool returnDelimiters) : this(text, delimiters) { }

		// whether empty tokens are skipped (true, as f()/w() do) or given (q() and i() then read them too)
		public void f(bool skipEmpty) { giveEmpty = !skipEmpty; }

		public string i()
		{
			if (!giveEmpty) return w();
			int end = position;
			while (end < text.Length && delimiters.IndexOf(text[end]) < 0) end++;
			string token = text.Substring(position, end - position);
			if (end >= text.Length) ended = true;
			position = end + 1;
			return token;
		}
	}
}
