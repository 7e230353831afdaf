namespace DataAccess
{
	/// <summary>
	/// The NTLM message handler of NtlmAuthenticator, as far as its caller shows it: the settings that the component
	/// hands it and reads back (the mode, x; the platform API switch, i; the workstation name, U/D; the flag of the
	/// setting that g/Y read and write). The NTLM messages themselves are not called by any file.
	/// </summary>
	internal sealed class NtlmAuthHandler
	{
		private bool mode;
		private bool platformApi;
		private string workstation = "";
		private bool flag;

		public NtlmAuthHandler(bool mode)
		{
			this.mode = mode;
		}

		public void x(bool value) { mode = value; }

		public void i(bool value) { platformApi = value; }

		public string D() { return workstation; }

		public void U(string value) { workstation = value ?? ""; }

		public bool g() { return flag; }

		public void Y(bool value) { flag = value; }
	}

	/// <summary>Events of the NTLM component NtlmAuthenticator (no caller names them).</summary>
	internal interface NtlmConfig
	{
	}

	internal partial class EmptyBytes
	{
		/// <summary>Whether the platform's own APIs (Windows) are there.</summary>
		public static bool x() { return System.OperatingSystem.IsWindows(); }
	}
}
