using System;

namespace DataAccess
{
	internal static partial class StringUtil2
	{
		/// <summary>A number as count big-endian bytes, as J(value, bytes, offset, count) writes it (CertificateHandle's key usage bits).</summary>
		public static byte[] J(long value, int count) { return Ge(value, count); }

		/// <summary>Base64 of a range of bytes, with a line break after every lineLength characters when breaks is set (CertificateHandle writes an XML-DSIG X509Certificate with it, 72 a line).</summary>
		public static byte[] o(byte[] data, int offset, int count, bool breaks, int lineLength)
		{
			string text = Convert.ToBase64String(data, offset, count);
			if (breaks && lineLength > 0)
			{
				System.Text.StringBuilder lines = new System.Text.StringBuilder();
				for (int i = 0; i < text.Length; i += lineLength)
				{
					lines.Append(text, i, Math.Min(lineLength, text.Length - i)).Append("\r\n");
				}
				text = lines.ToString();
			}
			return xu(text);
		}

		/// <summary>A text's parts between separators, as StringUtil.Split gives them (CertificateManager splits a PKCS#11 "dllPath;slotId").</summary>
		public static string[] Split(string text, string separator) { return StringUtil.Split(text, separator); }
	}

	internal partial class TempFile
	{
		/// <summary>The file's last write time, E (CertificateManager reloads a cached CA bundle when it changes).</summary>
		public long GetTimestamp() { return E(); }
	}
}
