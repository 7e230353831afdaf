using System.IO;

namespace DataAccess
{
	internal static partial class StringUtil
	{
		/// <summary>The bytes of Base64 text (the BASE64 encoding of the file and binary data).</summary>
		public static byte[] Me(string base64) { return StringUtil2.FromBase64(base64); }

		/// <summary>The bytes that hexadecimal text (given as its single-byte characters) stands for (the HEX encoding).</summary>
		public static byte[] MM(byte[] hexText) { return StringUtil2.xj(hexText); }

		/// <summary>The bytes of a file read through the operation's file service ("file.service": ReadFileAction's content).</summary>
		public static byte[] p(CacheContext request, string path)
		{
			IServiceLocator files = (IServiceLocator)request.dQ("file.service");
			using (Stream stream = files.OpenStream(path, "r", false))
			using (MemoryStream content = new MemoryStream())
			{
				stream.CopyTo(content);
				return content.ToArray();
			}
		}
	}
}
