namespace DataAccess
{
	internal partial class EmptyBytes
	{
		// LocalFileUpload's ((ConnectionBase)client).a().i(data): the component's text codec (ConnectionBase's TextEncoder; the
		// name a is ConnectionBase's AUTH TLS timeout field there, so the method sits on EmptyBytes)
		public TextCodec a() { return TextCodecOf(); }

		protected internal virtual TextCodec TextCodecOf() { return new TextCodec(); }

		// FtpClient's ((EmptyBytes)this).M() after an action: the error kept by vQ, if any (ChannelBase keeps it in O)
		public EdiException M() { return KeptError(); }

		protected internal virtual EdiException KeptError() { return pendingError == null ? null : pendingError as EdiException ?? new EdiException(pendingError); }
	}

	internal partial class ConnectionBase
	{
		protected internal override TextCodec TextCodecOf() { return TextEncoder; }
	}

	/// <summary>The firewall settings FtpClient clones onto its data channel (Wl); ChannelBase keeps no firewall settings (VZ()
	/// is false), so cki stays null and the data channel gets none.</summary>
	internal sealed class ProxyConfig2 : System.ICloneable
	{
		public object Clone() { return MemberwiseClone(); }
	}

	internal partial class ChannelBase
	{
		protected internal ProxyConfig2 cki;
		private string url = "";
		private int lingerTime;
		private string tlsHost = "";
		private bool urgentSend;
		private int tlsSettingKM;
		private string tlsSettingS = "";
		private object tlsSettingLV;
		private string tlsSettingLe = "";
		private bool tlsSettingLr;
		private int tlsSettingLw;

		protected internal override EdiException KeptError() { return O; }

		// FtpClient's data channel firewall (Wl(null) when none)
		public void Wl(ProxyConfig2 firewall) { cki = firewall; }

		// FtpClient's SetUrl override calls base.SetUrl first, then parses the URL into its settings
		public virtual void SetUrl(string value) { url = value ?? ""; }

		public string GetUrl() { return url; }

		// FtpClient's ResetConnection ("Resets the client to its initial state")
		public virtual void ResetConnection() { ResetState(); }

		// FtpClient's "DILingerTime" setting on its data channel (the linger flag is VP/WA)
		public int Vc() { return lingerTime; }

		public void Wo(int seconds) { lingerTime = seconds; }

		// FtpClient: the control connection's address (cm) for its data channel when the PI TLS session is reused and the PASV
		// address is the server's own, "" otherwise (LocalFileUpload's HandleConnection makes the same choice for vX). Kept:
		// the TLS start (Kf) negotiates for the remote host and does not read it
		public void Wy(string host) { tlsHost = host ?? ""; }

		// FtpClient's ABOR: Wf(true) then WV(IAC IP IAC DM) (RFC 959 4.1.3, the Telnet Synch is sent as urgent data)
		public void Wf(bool urgent) { urgentSend = urgent; }

		public void WV(byte[] data)
		{
			TcpSocket socket = Connection();
			if (urgentSend && socket != null) { socket.SendUrgentData(data); }
			else { send(data, 0); }
		}

		// FtpClient's CCC (clear command channel): the TLS layer is taken off the control connection, which stays open
		public void LZ() { if (connection != null) { connection.DetachDataSink(false); } }

		// The TLS settings FtpClient copies from its control connection to its data channel (OpenDataChannel) that the server
		// twin (089's SetupUDAHelper) does not name: each pair is one setting, kept and handed on; no caller reads them otherwise,
		// so their meaning is not shown (yV/KM, C/S, nn/LV, ny/Le, nW/Lr, nt/Lw)
		public int KM() { return tlsSettingKM; }

		public void yV(int value) { tlsSettingKM = value; }

		public string S() { return tlsSettingS; }

		public void C(string value) { tlsSettingS = value ?? ""; }

		public object LV() { return tlsSettingLV; }

		public void nn(object value) { tlsSettingLV = value; }

		public string Le() { return tlsSettingLe; }

		public void ny(string value) { tlsSettingLe = value ?? ""; }

		public bool Lr() { return tlsSettingLr; }

		public void nW(bool value) { tlsSettingLr = value; }

		public int Lw() { return tlsSettingLw; }

		public void nt(int value) { tlsSettingLw = value; }

		// FtpClient hands its f() value (the mode f(bool) sets) to its data channel: ((ChannelBase)dataChannel).f(base.D())
		public bool D() { return f(); }
	}

	internal abstract partial class TransferBase
	{
		// FtpClient's "PortRange" and "PortRangeLastPort" settings on its data channel: TcpListenerBase's range and bound port
		public new string V() { return GetPortRange(); }

		public int U() { return GetBoundPort(); }

		// LocalFileUpload's HandleConnection, where DataConnection's HandleAccepted calls Shutdown(false): stops listening
		public void w(bool wait) { Shutdown(wait); }
	}

	internal sealed partial class FtpClient
	{
		// LocalFileUpload's ForwardLog: the data channel's log line ("[DI] " + text), as a log entry of level 1 (OnStatus)
		public void Qd(string text) { OnStatus(1, text); }
	}

	internal sealed partial class ByteBuffer2
	{
		// FtpClient's CleanValue(ParseUrl's user, password, host and path): decodes the URL's %XX escapes in place
		public void C() { M(System.Uri.UnescapeDataString(f())); }
	}

	/// <summary>DigestState (ByteBuffer) as LocalFileUpload's upload deadline: M(seconds) holds the time that many seconds
	/// from now, U() now, J(other) the sign of this time minus the other's (the wait goes on while it is above 0).</summary>
	internal static class DigestStateDeadline
	{
		extension(ByteBuffer buffer)
		{
			public ByteBuffer M(int seconds)
			{
				buffer.Reset();
				buffer.AppendBytes(System.BitConverter.GetBytes(System.DateTime.UtcNow.AddSeconds(seconds).Ticks));
				return buffer;
			}

			public int J(ByteBuffer other) { return Ticks(buffer).CompareTo(Ticks(other)); }

			public static ByteBuffer U() { return new ByteBuffer().M(0); }
		}

		private static long Ticks(ByteBuffer buffer) { return System.BitConverter.ToInt64(buffer.ToArray(), 0); }
	}
}
