global using PathStep = DataAccess.StringTokenizer;

namespace DataAccess
{
	/// <summary>
	/// StringTokenizer as PathStep, the tokenizer of a path's steps: RsaProcessor.cs's XPath reader makes one
	/// empty, gives it the path and "/" (f(text, delimiters)), and reads steps while q() tells one is left, V() giving the
	/// next, as PathNode3.SelectNode reads its step and then whether more follow.
	/// </summary>
	internal partial class StringTokenizer
	{
		// RsaProcessor.cs: "new PathStep()", then f(text, "/").
		public StringTokenizer() : this("", "")
		{
		}

		// RsaProcessor.cs: the text and its delimiters, read from the start.
		public void f(string value, string delimiterChars)
		{
			text = value ?? "";
			delimiters = delimiterChars;
			position = 0;
		}

		// PathNode3.SelectNode, RsaProcessor.cs's loop: whether a token is left (f()), the next token (w()).
		public bool q() { return giveEmpty ? !ended : f(); }

		// TransferClient's tokenizer gives empty tokens too (between two delimiters, and at the ends) once it is told so
		// (f(false)); until then giveEmpty is false, and ended tells that the last token was given
		private bool giveEmpty, ended;
		public string V() { return w(); }
	}
}
