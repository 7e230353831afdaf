namespace DataAccess
{
	/// <summary>StringUtil2 under TerminalChannel's and ScpTransferClient's names.</summary>
	internal static partial class StringUtil2
	{
		/// <summary>Splits at any of the separators (TerminalChannel's terminal modes "op=value,..."): M, as SshTransport splits its lists.</summary>
		public static string[] Tokenize(string text, string separators, bool trim) { return M(text, separators, trim); }

		/// <summary>Bytes as the text of EncodedTerminalModes (MultiplexedChannel reads the same setting with xh).</summary>
		public static string EncodeBytes(byte[] data) { return xh(data); }

		/// <summary>Text to bytes for EncodedTerminalModes (MultiplexedChannel writes the same setting with xu).</summary>
		public static byte[] DecodeBytes(string text) { return xu(text); }

		/// <summary>A number in the given radix (ScpTransferClient reads the size of an SCP "C" line with radix 10).</summary>
		public static long Gr(string text, long radix) { return System.Convert.ToInt64(text.Trim(), (int)radix); }
	}
}
