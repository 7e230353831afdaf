namespace DataAccess
{
	internal partial class EmptyBytes
	{
		// CertificateHandle's switch: the native (Windows) security API is there, so UseInternalSecurityAPI is off by default
		public static bool hmo = IsWindows();

		// CertificateManager.IsAvailable's switch beside IsWindows: chains are checked by the native API unless a caller turns it off
		public static bool NativeValidationEnabled = true;

		// CertificateManager's chain check: a platform without the native CA store is searched in Root only
		public static bool IsRestrictedPlatform() { return !IsWindows(); }

		// CertificateManager.OnNativeMessage: the error kept by vQ (its native callback goes on while there is none)
		protected internal System.Exception lastError { get { return pendingError; } }

		// TcpSocket's (087's ChannelBase.i, 089's Buffers.t) switch: a failed bind of port 0 is let pass; off unless a caller sets it
		public static bool IgnoreLocalBindFailure;

		public static bool k() { return IgnoreLocalBindFailure; }
	}
}
