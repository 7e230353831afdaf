namespace DataAccess
{
	internal static partial class StringUtil2
	{
		/// <summary>A range of bytes in Base64, as ASCII bytes: XmppClient sends a file over an in-band bytestream
		/// (XEP-0047) as chunks of `&lt;data ...&gt;` text made with xh(T(block, 0, length, false)), and IBB data is Base64; the
		/// flag breaks the lines after 76 characters (off there).</summary>
		public static byte[] T(byte[] data, int offset, int length, bool lineBreaks)
		{
			return System.Text.Encoding.ASCII.GetBytes(System.Convert.ToBase64String(data, offset, length, lineBreaks ? System.Base64FormattingOptions.InsertLineBreaks : System.Base64FormattingOptions.None));
		}
	}
}
