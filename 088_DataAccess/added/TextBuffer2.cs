using System.Text;

namespace DataAccess
{
	/// <summary>
	/// A text builder: Py and appendChar append, S() and getString() give the text.
	/// </summary>
	internal partial class TextBuffer2
	{
		private readonly StringBuilder text = new StringBuilder();

		public TextBuffer2 Py(string a) { text.Append(a); return this; }
		public TextBuffer2 Py(char a) { text.Append(a); return this; }
		public TextBuffer2 appendChar(char a) { text.Append(a); return this; }
		public TextBuffer2 Append(string a) { text.Append(a); return this; }
		public TextBuffer2 Append(char a) { text.Append(a); return this; }

		public string S() { return text.ToString(); }
		/// <summary>Cuts the text to that length.</summary>
		public void g(int length) { text.Length = length; }

		/// <summary>The length of the text.</summary>
		public int a() { return text.Length; }
		public string getString() { return text.ToString(); }
		public string GetText() { return text.ToString(); }

		public override string ToString() { return text.ToString(); }
	}
}
