namespace SqlFunctions
{
	/// <summary>
	/// ChannelBase (added/ChannelBase.EmptyBytes.cs) with what its seven derived components (HashComputer, RandomBytesGenerator, RsaSigner,
	/// SymmetricCipher, MarkupParser, MimeSecurityProcessor of JUA.cs, BufferedSocket) and their users call:
	/// made with its owner, B the lock that BufferedSocket and TcpConnection take, X the CRLF that HttpClientCore ends each header
	/// line with; the process's FIPS-compliant mode (e, UseFips, FipsMode) that the base sets from "UseFIPSCompliantAPI", which
	/// the components hand down ("if (ChannelBase.UseFips != item.GetBool()) { base.GetProperty(item); ...}"); O() whether
	/// the platform is Windows ("UseICMPDLL is not supported on this operating system"); O(setting) a setting "Name=Value" or
	/// "Name" given to the component's handler, which each names as it overrides it (GetProperty, HandleProperty, AccessSetting:
	/// each hands an unknown setting to the next, the last one handles the base's); Reset, Dispose and the error event under
	/// each component's name (OnNotify, OnProgressMessage, ReportStatus, RaiseError, ReportError): nothing to do in the base.
	/// </summary>
	internal abstract partial class ChannelBase
	{
		public static readonly byte[] X = { 13, 10 };

		private static volatile bool fipsMode;

		protected readonly object owner;

		public readonly object B = new object();

		protected ChannelBase(object owner)
		{
			this.owner = owner;
		}

		public static bool e { get { return fipsMode; } }

		public static bool UseFips { get { return fipsMode; } }

		public static bool FipsMode { get { return fipsMode; } }

		public static bool O() { return System.OperatingSystem.IsWindows(); }

		public string O(string setting) { return this.GetProperty(new ConfigItem(setting)); }

		protected internal virtual string GetProperty(ConfigItem item) { return this.HandleProperty(item); }

		protected internal virtual string HandleProperty(ConfigItem item) { return this.AccessSetting(item); }

		protected internal virtual string AccessSetting(ConfigItem item)
		{
			if (item.Is("UseFIPSCompliantAPI"))
			{
				if (item.IsQuery())
				{
					return fipsMode.ToString();
				}
				fipsMode = item.GetBool();
			}
			return "";
		}

		public virtual void Reset(bool preserveSettings) { }

		public virtual void Dispose(bool disposing) { }

		public virtual void OnNotify(int code, string message) { }

		public virtual void OnProgressMessage(int code, string message) { }

		public virtual void ReportStatus(int code, string message) { }

		public virtual void RaiseError(int code, string message) { }

		public virtual void ReportError(int code, string message) { }
	}
}
