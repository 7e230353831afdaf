using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>
	/// The TCP component base that ListenerBase derives from. No part holds it. It follows 088's ChannelBase, over which
	/// 088's twin TcpListenerBase builds (ChannelBase's settings and EmptyBytes.Component), under the
	/// names ListenerBase calls; a concrete partial class, since MessageDispatcher constructs one. K is the local host; the local port is kept here. bdr is the component's socket (088's
	/// TraceSwitch; 087's TcpConnection, out of the build, implements ISocketConnection), which nothing makes.
	/// </summary>
	internal partial class ConnectionHost : ChannelBase
	{
		// 088's ChannelBase.cjz: the local host
		protected internal string K = "";

		private int localPort;

		private bool useIPv6;

		private int sslStartMode;

		private Certificate sslCertificate;

		private string sslEnabledCipherSuites = "";

		private Exception pendingError;

		// 088's TraceSwitch: the component's socket (null until one is made)
		protected internal ISocketConnection bdr;

		internal ConnectionHost(object owner, object context) : base(owner) { }

		// 088's ChannelBase.ConfigureParameter: the base handles no listener setting; it hands the item to ChannelBase's handler
		protected internal virtual string GetOption(ConfigItem item) { return this.AccessSetting(item); }

		// 088's ChannelBase.em / GetIdleTimeout: the local port
		public virtual void SetLocalPort(int port) { localPort = port; }

		public virtual int GetLocalPort() { return localPort; }

		// 088's ChannelBase.eI / GetConnectionTimeout: the local host
		public virtual void SetLocalHost(string host) { K = host ?? ""; }

		public virtual string GetLocalHost() { return K; }

		// 088's SetConnectionModeState: the connection's mode before it starts (nothing to settle in the base)
		internal virtual void DV() { }

		// 088's LP (GetSslStartMode/nP): the TLS start mode
		public int Qb() { return sslStartMode; }

		public void Qb(int mode) { sslStartMode = mode; }

		// 088's KY (KS/es): the TLS certificate
		public Certificate tR() { return sslCertificate; }

		public void tR(Certificate certificate) { sslCertificate = certificate; }

		// 088's Ki: the enabled cipher suites
		public string QN() { return sslEnabledCipherSuites; }

		public void QN(string suites) { sslEnabledCipherSuites = suites ?? ""; }

		// 088's LY/nK: IPv6
		public bool QG() { return useIPv6; }

		public void QG(bool value) { useIPv6 = value; }

		// 088's ChannelBase.b / checkSSLSettings: a restricted cipher-suite list (not "" or "*") needs the internal TLS engine
		public static void k(bool useInternalApi, string cipherSuites)
		{
			string suites = cipherSuites == null ? "" : cipherSuites.Trim();
			if (!useInternalApi && suites.Length > 0 && suites != "*")
			{
				throw new CngException(278, "SSLEnabledCipherSuites requires UseInternalSecurityAPI.");
			}
		}

		// 088's OnStatusMessage: the component's status event (nothing to do in the base)
		public virtual void hK(int code, string message) { }

		// 088's vQ: keeps an error that arose in the middle of the component's work
		public void f(Exception error) { pendingError = error; }

		// 088's rj: waits up to the given milliseconds on the component's lock, then throws a kept error
		public void MW(int milliseconds)
		{
			lock (B)
			{
				Monitor.Wait(B, milliseconds);
			}
			Exception error = pendingError;
			if (error != null)
			{
				pendingError = null;
				throw error;
			}
		}
	}

	internal abstract partial class ChannelBase
	{
		private bool useInternalSecurityApi;

		// 088's EmptyBytes.V: whether the internal TLS engine is used (UseInternalSecurityAPI)
		public bool k() { return useInternalSecurityApi; }

		public void k(bool value) { useInternalSecurityApi = value; }
	}

	// TcpConnection's interface (TcpConnection.cs, out of the build, has SetLocalHost(string))
	internal partial interface ISocketConnection
	{
		void SetLocalHost(string value);
	}

	internal static class SocketConnectionCalls
	{
		// 088's TcpSocket.Le: hands the local host to the socket, when one is made
		public static void DE(this ISocketConnection socket, string host)
		{
			if (socket != null)
			{
				socket.SetLocalHost(host);
			}
		}
	}

	internal static class LocalAddressProvider
	{
		// 088's gSF.w: the wildcard address of a family the system supports
		public static IPAddress P()
		{
			return Socket.OSSupportsIPv4 ? IPAddress.Any : IPAddress.IPv6Any;
		}
	}

	internal static partial class ArrayUtility
	{
		// 088's DictionaryUtil.T: the port a socket is bound to
		public static int f(Socket socket) { return ((IPEndPoint)socket.LocalEndPoint).Port; }

		// 088's DictionaryUtil.D: the address a socket is bound to
		public static string u(Socket socket) { return ((IPEndPoint)socket.LocalEndPoint).Address.ToString(); }

		// 088's DictionaryUtil.R: the local host's name
		public static string s() { return Dns.GetHostName(); }
	}

	internal static partial class ByteUtility
	{
		// 088's StringUtil2.T: null as ""
		public static string v(string text) { return text ?? ""; }

		// 088's StringUtil2.M: the text split at any of the separators, each part trimmed when asked
		public static string[] v(string text, string separators, bool trim)
		{
			string[] parts = (text ?? "").Split(separators.ToCharArray());
			if (trim)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					parts[i] = parts[i].Trim();
				}
			}
			return parts;
		}
	}
}
