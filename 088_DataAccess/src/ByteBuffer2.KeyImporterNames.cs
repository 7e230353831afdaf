namespace DataAccess
{
	/// <summary>ByteBuffer2 under the short names ProtectedKeyImporter calls it by.</summary>
	internal partial class ByteBuffer2
	{
		/// <summary>The byte at an index: ImportKeyBytes tests the decrypted key's opening brackets.</summary>
		public byte qu(int index) { return M()[index]; }

		/// <summary>Whether the content is the text: SetKeyElement's ECC flags element ("djb-tweak"), which it sets with M(text).</summary>
		public bool ui(string text) { return k(text); }

		/// <summary>Keeps the first count bytes: DecryptProtectedSecret cuts the checksum off the end of the output.</summary>
		public void qq(int count) { h(0, count); }

		/// <summary>
		/// Appends a text formatted in the printf manner, each %s or %d taking the next argument's text and %% a percent sign:
		/// PublicKeyEncryptedSessionPacket's error message (after l() empties the buffer), SshTransport's packet log line,
		/// TlsHandshake's and OpenPgpUtil's texts.
		/// </summary>
		public void l(string format, object[] args)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			int next = 0;
			for (int i = 0; i < format.Length; i++)
			{
				if (format[i] == '%' && i + 1 < format.Length && (format[i + 1] == 's' || format[i + 1] == 'd'))
				{
					text.Append(System.Convert.ToString(args[next++], System.Globalization.CultureInfo.InvariantCulture));
					i++;
				}
				else if (format[i] == '%' && i + 1 < format.Length && format[i + 1] == '%')
				{
					text.Append('%');
					i++;
				}
				else
				{
					text.Append(format[i]);
				}
			}
			x(text.ToString());
		}
	}
}
