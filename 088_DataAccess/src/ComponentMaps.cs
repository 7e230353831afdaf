namespace DataAccess
{
	// The settings (Qj) and error event (yv) of EmptyBytes' component subclasses on their own names, one line each
	// (each subclass named them otherwise and now declares them without `override`).

	internal partial class CertificateManager
	{
		protected internal override string Qj(SettingRequest request) => ProcessSetting(request);
		public override void yv(int code, string message) => OnProgress(code, message);
	}

	internal partial class DigestProcessor
	{
		protected internal override string Qj(SettingRequest request) => GetSetOption(request);
		public override void yv(int code, string message) => ReportStatus(code, message);
	}

	internal partial class JweEncryptor
	{
		protected internal override string Qj(SettingRequest request) => GetSetOption(request);
		public override void yv(int code, string message) => ReportStatus(code, message);
	}

	internal partial class JwsVerifier
	{
		protected internal override string Qj(SettingRequest request) => GetSetOption(request);
		public override void yv(int code, string message) => ReportStatus(code, message);
	}

	internal partial class JwtProcessor
	{
		protected internal override string Qj(SettingRequest request) => HandleOption(request);
		public override void yv(int code, string message) => ReportCode(code, message);
	}

	internal partial class SecurityConfiguration
	{
		protected internal override string Qj(SettingRequest request) => ReadSetting(request);
		public override void yv(int code, string message) => OnStatusChanged(code, message);
	}

	internal partial class ProfileManager
	{
		public override void yv(int code, string message) => OnError(code, message);
	}
}
