namespace DataAccess
{
	internal partial class CmsStreamFilter
	{
		// Whether a message's first block is Base64 text rather than DER (CmsDecryptor and CmsDecryptor2 sniff it so before
		// decoding): it does not start with a SEQUENCE tag and its bytes are all of the Base64 alphabet or line breaks (the
		// callers settle it)
		public static bool U(byte[] data, int offset, int length)
		{
			if (length <= 0 || data[offset] == 0x30)
			{
				return false;
			}
			for (int i = offset; i < offset + length; i++)
			{
				char c = (char)data[i];
				if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=' || c == '\r' || c == '\n' || c == ' ' || c == '\t'))
				{
					return false;
				}
			}
			return true;
		}

		// The content cipher's name from its OID (CmsDecryptor2's recipient report): AlgorithmOidMap's name, with "CBC" and the
		// key size for RC2 when its parameters give one, as SmimeMessageBuilder.GetCipherName names its ciphers
		public static string Y(string oid, int keySize)
		{
			string name = AlgorithmOidMap.ToName(oid);
			if (keySize > 0 && name.Equals("RC2"))
			{
				name += "CBC" + keySize;
			}
			return name;
		}
	}
}
