namespace DataAccess
{
	/// <summary>
	/// The HTML parser's events (IEdiWriter, in the order Listeners.cs gives them) on HtmlMailBuilder's own methods, each by
	/// what it writes: text, comment, end tag, entity, whitespace, declaration ("&lt;!...&gt;"), processing instruction,
	/// marked section ("&lt;![...]&gt;"), start tag; the end of a prefix and a prefix go to its two empty handlers.
	/// </summary>
	internal partial class HtmlMailBuilder
	{
		void IEdiWriter.vL(string text) => AppendText(text);
		void IEdiWriter.vI(string text) => AppendComment(text);
		void IEdiWriter.XF(string uri, string localName, string qualifiedName, bool isEmpty) => CloseTag(uri, localName, qualifiedName, isEmpty);
		void IEdiWriter.vs(string uri) => OnStatus(uri);
		void IEdiWriter.tB(string name, string[] values) => ResolveEntity(name, values);
		void IEdiWriter.vj(string text) => AppendSpacedText(text);
		void IEdiWriter.vm(string text) => AppendDeclaration(text);
		void IEdiWriter.vG(string text) => AppendProcessingInstruction(text);
		void IEdiWriter.tK(string keyword, string text) => AppendConditionalComment(keyword, text);
		void IEdiWriter.Xm(string uri, string localName, string qualifiedName, bool isEmpty) => OpenTag(uri, localName, qualifiedName, isEmpty);
		void IEdiWriter.tt(string prefix, string uri) => OnTextSegment(prefix, uri);
	}

	/// <summary>
	/// The owner HtmlMailBuilder raises its events on (when it implements this); its On methods give the shapes: yL trace,
	/// Bv status, cB start of a transfer, NQ a chunk (index, position, percent done, data), cK end of a transfer, Br message.
	/// </summary>
	internal interface MailEventSink
	{
		void yL(string source, int code, string text);
		void Bv(int code, string text);
		void cB(int index);
		void NQ(int index, long position, int percentDone, byte[] data);
		void cK(int index);
		void Br(int code, string text);
	}

	internal partial class TextBuffer2
	{
		// appends count characters of the array from offset (HtmlMailBuilder's plain read of its source)
		public TextBuffer2 QA(char[] chars, int offset, int count) { text.Append(chars, offset, count); return this; }

		// appends a number as its decimal text (HtmlMailBuilder.ToValidName writes a character it drops as its code)
		public TextBuffer2 Py(int value) { text.Append(value); return this; }

		// the character at an index
		public char CharAt(int index) { return text[index]; }
	}

	internal static partial class StringUtil2
	{
		// the character of the buffer at an index (HtmlMailBuilder looks at the last one written)
		public static char GU(TextBuffer2 buffer, int index) { return buffer.CharAt(index); }
	}

	internal partial class EmptyBytes
	{
		// the mail text mode: ee sets it (ImapClient's override then writes its texts as ISO-2022-JP for 1), h reads it;
		// HtmlMailBuilder and ResponseSink2 hand their own to the part or connection they make
		protected internal int mailMode;

		public int h() { return mailMode; }

		public virtual void ee(int value) { mailMode = value; }
	}
}

namespace DataAccess
{
	internal static partial class StringUtil2
	{
		// a text coded by kind decoded to its UTF-8 text, the counterpart of q(kind, text): HtmlMailBuilder URL-decodes (3) an
		// image's or link's src before it looks the file up and names the part after it
		public static string w(int kind, string text) { return System.Text.Encoding.UTF8.GetString(xu(V(kind, text))); }
	}
}
