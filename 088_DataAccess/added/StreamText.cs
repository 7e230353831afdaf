using System.IO;
using System.Text;

namespace DataAccess
{
	// Text from bytes and streams in a named or given encoding (XmlTextParser reads its input through these).
	internal static partial class StringUtil2
	{
		/// <summary>The bytes as text in the named encoding.</summary>
		public static string Gq(byte[] a, string encodingName) { return Gh(a, encodingName); }
	}

	internal static partial class ArrayUtil
	{
		/// <summary>A reader of the stream's text in the named encoding.</summary>
		public static StreamReader a(DataStream stream, string encoding) { return new StreamReader((Stream) stream, Encoding.GetEncoding(encoding)); }
	}
}
