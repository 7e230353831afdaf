namespace DataAccess
{
	/// <summary>
	/// Byte constants of the protocol components: the empty array (hmj, Empty, EMPTY_BYTE_ARRAY), the
	/// command terminator (carriage return), CR LF (CrLf, hml), CR (L) and LF (K), and hmp/FipsMode, the FIPS-compliance
	/// switch, off unless a caller turns it on (.NET here has no system FIPS policy to read).
	/// </summary>
	internal partial class EmptyBytes
	{
		public static readonly byte[] hmj = new byte[0];
		public static readonly byte[] Empty = hmj;
		public static readonly byte[] Value = hmj;
		public static readonly byte[] EMPTY_BYTE_ARRAY = hmj;
		public static readonly byte[] Terminator = new byte[] { 13 };
		public static readonly byte[] CrLf = new byte[] { 13, 10 };
		public static readonly byte[] hml = CrLf;
		public static readonly byte[] L = new byte[] { 13 };
		public static readonly byte[] K = new byte[] { 10 };
		public static bool hmp;
		public static bool FipsMode { get { return hmp; } }

		/// <summary>Whether the process runs on Windows (the native certificate and crypto paths need it).</summary>
		public static bool IsWindows() { return System.OperatingSystem.IsWindows(); }
	}
}
