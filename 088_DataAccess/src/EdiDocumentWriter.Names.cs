namespace DataAccess
{
	/// <summary>
	/// The names EdiDocumentWriter calls on its standard, on itself and on the helpers, each joined to the member of the same work.
	/// </summary>
	internal static class EdiDocumentWriterNames
	{
		// EdiDocumentWriter: whether the standard has a transaction header, transaction trailer or interchange trailer, as
		// EdiWriterBase.HasInterchangeHeader tells it of the interchange header (a control tag that is not empty).
		public static bool HasTransactionHeader(this EdiWriterBase writer) { return writer.GetTransactionTag().Length > 0; }
		public static bool HasTransactionTrailer(this EdiWriterBase writer) { return writer.GetTransactionEndTag().Length > 0; }
		public static bool HasInterchangeTrailer(this EdiWriterBase writer) { return writer.GetInterchangeEndTag().Length > 0; }

		// EdiDocumentWriter's loop ends (CompareText(name, "*") != 0): the names compared ordinally, 0 when equal.
		public static int CompareText(this EdiDocumentWriter writer, string a, string b) { return string.CompareOrdinal(a, b); }
	}

	internal static partial class StringUtil2
	{
		// EdiDocumentWriter: the segment text in the writer's encoding, StringUtil.GetBytes(text, charset) (StringSlicer.GetBytesWithCharset).
		public static byte[] GetBytes(string text, string charset) { return StringSlicer.GetBytesWithCharset(text, charset); }
	}

	internal sealed partial class ByteBuffer2
	{
		// EdiDocumentWriter.Close: the memory output's bytes appended to the output buffer, q (Append the bytes).
		public void Append(byte[] bytes) { q(bytes); }
	}
}
