namespace DataAccess
{
	/// <summary>
	/// ByteBuffer2's text operations under the names the XML canonicalizer (DataAccess.XmlCanonicalization.cs) and the AS4 component call
	/// them by, one line each over its own: a text's occurrences replaced (the escaping of &amp;, &lt; and &gt;), whether
	/// the content equals or starts with a text, the position of a text, the content kept from one position up to another,
	/// a text appended.
	/// </summary>
	internal sealed partial class ByteBuffer2
	{
		public void Replace(string oldText, string newText) { SetText(GetText().Replace(oldText, newText)); }

		public bool EqualsText(string text) { return IsEqual(text); }

		public bool StartsWith(string prefix) { return uq(prefix); }

		public int IndexOf(string text) { return uC(text); }

		public void KeepRange(int start, int end) { h(start, end); }

		public void AppendText(string text) { Append(text); }
	}
}
