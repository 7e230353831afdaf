using System;
using System.Collections;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>
	/// What UdpSocketChannel (and JsonStreamParser) call on the toolkit components' base, like its twin 088's RuntimeSettings over
	/// SettingsBase (compiled, the base of 088's JsonTokenizer; 088's DnsClientBase follows UdpSocketChannel and waits the
	/// same way): B the lock (SettingsBase.R), Fp keeps the first error (h) and coo is it, MW one wait on the lock of at most 20 ms
	/// that throws the kept error (WaitWithTimeout), DD an action's start that forgets the last error (DnsClientBase.uG), k a
	/// transfer's tick (Tick: no timer here), P/w the absolute timeout flag (SetAbsoluteTimeout/IsAbsoluteTimeout); the settings under the components' names in turn (HandleConfig,
	/// ReadOrWriteProperty, MB), each handing an unknown one on; the error event (OnError, hK), the log level, the active state and
	/// Close: nothing to do in the base.
	/// </summary>
	internal abstract partial class JsonReaderBase
	{
		// SettingsBase.R: the component's lock
		protected internal readonly object B = new object();

		// SettingsBase's pendingError: the first error kept, thrown by the next wait
		protected internal Exception coo;

		// RuntimeSettings.AbsoluteTimeout: the "AbsoluteTimeout" setting's value
		private bool absoluteTimeout;

		// SettingsBase.h: keeps the first error (null forgets it)
		public virtual void Fp(Exception error)
		{
			lock (B)
			{
				if (error == null)
				{
					coo = null;
				}
				else if (coo == null)
				{
					coo = error;
				}
			}
		}

		// SettingsBase.V: throws the kept error once
		protected internal void ThrowPendingError()
		{
			lock (B)
			{
				Exception error = coo;
				coo = null;
				if (error != null)
				{
					throw error;
				}
			}
		}

		// RuntimeSettings.WaitWithTimeout: waits on the lock at most 20 ms, the kept error thrown before and after
		internal virtual void MW(int milliseconds)
		{
			lock (B)
			{
				if (milliseconds < 0)
				{
					throw new CngException(201, "Timeout.");
				}
				ThrowPendingError();
				if (milliseconds > 0)
				{
					Monitor.Wait(B, milliseconds > 20 ? 20 : milliseconds);
				}
				ThrowPendingError();
			}
		}

		// 088's DnsClientBase.uG (RuntimeSettings.StartTimer's place): an action starts, the last one's error is forgotten
		internal virtual void DD()
		{
			Fp(null);
		}

		// RuntimeSettings.Tick: a transfer of count bytes; it restarts a timer there, and the components here keep none
		public virtual void k(int count)
		{
		}

		// RuntimeSettings.SetAbsoluteTimeout
		public virtual void P(bool value)
		{
			absoluteTimeout = value;
		}

		// RuntimeSettings.IsAbsoluteTimeout
		public virtual bool w()
		{
			return absoluteTimeout;
		}

		// The settings under UdpSocketChannel's, MimeParser's and JsonStreamParser's names in turn (088's SettingsBase.XtI ends the chain)
		protected internal virtual string ReadOrWriteProperty(ConfigItem item) { return this.GetOption(item); }

		protected internal virtual string MB(ConfigItem item) { return ""; }

		// SettingsBase.jW: the error event under JsonStreamParser's name; nothing in the base
		public virtual void hK(int code, string message) { }

		// UdpSocketChannel's error event; nothing in the base
		public virtual void OnError(int code, string message) { }

		// UdpSocketChannel's active state, told to the base: nothing to do here
		public virtual void OnActiveChanged(bool value) { }

		// UdpSocketChannel.Close's base part: the base holds nothing to close
		internal virtual void Close() { }

		// The log level, which UdpSocketChannel keeps itself
		public virtual int GetLogLevel() { return 0; }

		public virtual void SetLogLevel(int value) { }
	}

	internal partial class CngException
	{
		// 088's EdiException(cause, 0, message): an error with its own message over the exception that caused it
		internal CngException(Exception cause, string message) : this(cause, 0, message)
		{
		}
	}

	internal static class PlatformInfoVersion
	{
		extension(PlatformInfo)
		{
			// UdpSocketChannel's buffer sizes (64 KB below 6, i.e. before Windows Vista): the OS's major version (no twin; from the call site)
			public static int n()
			{
				return Environment.OSVersion.Version.Major;
			}
		}
	}

	/// <summary>The host's own addresses (UdpSocketChannel.FindLinkLocalAddress, which matches their IPv6 scope ids and
	/// prefixes; no part or twin holds it: from the call site).</summary>
	internal static class NetworkAddressList
	{
		// the unicast addresses of the host's interfaces that are up, IPv6 ones when ipv6 is true, else IPv4
		public static ArrayList i(bool ipv6)
		{
			ArrayList addresses = new ArrayList();
			AddressFamily family = ipv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (adapter.OperationalStatus != OperationalStatus.Up)
				{
					continue;
				}
				foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
				{
					if (address.Address.AddressFamily == family)
					{
						addresses.Add(address.Address);
					}
				}
			}
			return addresses;
		}
	}
}
