namespace DataAccess
{
	/// <summary>
	/// Reads the tokens of a text one by one, any of the delimiter characters separating them (runs of delimiters
	/// give no empty tokens): f() tells whether a token is left, w() gives the next one.
	/// </summary>
	internal partial class StringTokenizer
	{
		private string text;
		private string delimiters;
		private int position;

		public StringTokenizer(string text, string delimiters)
		{
			this.text = text ?? "";
			this.delimiters = delimiters;
		}

		public bool f()
		{
			SkipDelimiters();
			return position < text.Length;
		}

		public string w()
		{
			SkipDelimiters();
			if (position >= text.Length)
			{
				throw new System.InvalidOperationException("No more tokens.");
			}
			int start = position;
			while (position < text.Length && delimiters.IndexOf(text[position]) < 0)
			{
				position++;
			}
			return text.Substring(start, position - start);
		}

		private void SkipDelimiters()
		{
			while (position < text.Length && delimiters.IndexOf(text[position]) >= 0)
			{
				position++;
			}
		}
	}

	/// <summary>A list of strings that also gives them as an array of a given type.</summary>
	internal sealed class StringCollection : System.Collections.ArrayList
	{
	}
}
