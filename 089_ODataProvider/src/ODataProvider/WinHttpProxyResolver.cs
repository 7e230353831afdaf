/*
 * Looks up the proxy for a URL through winhttp.dll. ResolveProxy reads the current user's IE proxy
 * settings and configures the lookup differently depending on whether an auto-config URL is
 * present. It prefers the resolver handle, whose status callback stores the result in static
 * fields that ResolveProxy polls for up to five seconds. When no resolver handle is created, it
 * falls back to the synchronous WinHttpGetProxyForUrl. Progress and failures are written to the
 * supplied log buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ODataProvider
{
	internal sealed class WinHttpProxyResolver
	{
		/// <summary>
		/// These structs are marshaled straight to winhttp.dll, so their field order, types and
		/// marshaling attributes define the native layout.
		/// </summary>
		private struct IeProxyConfig
		{
			[MarshalAs(UnmanagedType.Bool)]
			public bool AutoDetect;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string AutoConfigUrl;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyServer;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyBypass;
		}

		private struct AutoProxyOptions
		{
			public uint Flags;

			public uint AutoDetectFlags;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string AutoConfigUrl;

			public uint ReservedPointer;

			public uint ReservedValue;

			public bool AutoLogonIfChallenged;
		}

		private struct ProxyResultList
		{
			public uint EntryCount;

			public IntPtr Entries;
		}

		private struct ProxyResultEntry
		{
			public bool IsProxy;

			public bool IsBypass;

			public uint Scheme;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyHost;

			public uint ProxyPort;
		}

		private struct ProxyInfo
		{
			public uint AccessType;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyServer;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyBypass;
		}

		private delegate void StatusCallback(IntPtr handle, IntPtr context, uint status, IntPtr info, uint infoLength);

		/// <summary>
		/// Shared by all calls: OnStatusCallback sets completed and proxyResult, and ResolveProxy
		/// polls them to pick up the result.
		/// </summary>
		private static bool completed = false;

		private static string proxyResult = "";

		[DllImport("winhttp.dll", SetLastError = true)]
		private static extern bool WinHttpGetIEProxyConfigForCurrentUser(ref IeProxyConfig pProxyConfig);

		[DllImport("Winhttp.dll", SetLastError = true)]
		private static extern IntPtr WinHttpOpen(string pwszUserAgent, uint dwAccessType, [MarshalAs(UnmanagedType.LPWStr)] string pwszProxyName, [MarshalAs(UnmanagedType.LPWStr)] string pwszProxyBypass, uint dwFlags);

		[DllImport("winhttp.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern bool WinHttpGetProxyForUrl(IntPtr hSession, [MarshalAs(UnmanagedType.LPWStr)] string lpcwszUrl, ref AutoProxyOptions pAutoProxyOptions, out ProxyInfo pProxyInfo);

		[DllImport("winhttp.dll", SetLastError = true)]
		private static extern bool WinHttpCloseHandle(IntPtr hInternet);

		[DllImport("winhttp.dll", SetLastError = true)]
		private static extern uint WinHttpCreateProxyResolver(IntPtr hSession, ref IntPtr phResolver);

		[DllImport("winhttp.dll", SetLastError = true)]
		private static extern bool WinHttpGetProxyForUrlEx(IntPtr hResolver, [MarshalAs(UnmanagedType.LPWStr)] string pcwszUrl, ref AutoProxyOptions pAutoProxyOptions, IntPtr pContext);

		[DllImport("winhttp.dll", SetLastError = true)]
		private static extern uint WinHttpGetProxyResult(IntPtr hResolver, out ProxyResultList pProxyResult);

		[DllImport("winhttp.dll", SetLastError = true)]
		private static extern IntPtr WinHttpSetStatusCallback(IntPtr hInternet, StatusCallback lpfnInternetCallback, uint dwNotificationFlags, uint dwReserved);

		/// <summary>
		/// Runs when WinHttp invokes the callback for the resolver handle and formats only the
		/// first result entry. Schemes 1 to 3 give "PROXY host:port", any other non-zero scheme
		/// gives "SOCKS host:port", and scheme 0 leaves proxyResult unchanged. For example, host
		/// "h" and port 8080 give "PROXY h:8080".
		/// </summary>
		private static void OnStatusCallback(IntPtr handle, IntPtr context, uint status, IntPtr info, uint infoLength)
		{
			ProxyResultList resultList = default(ProxyResultList);
			try
			{
				WinHttpGetProxyResult(handle, out resultList);
				if (resultList.EntryCount > 0u)
				{
					ProxyResultEntry entry = (ProxyResultEntry)Marshal.PtrToStructure(resultList.Entries, typeof(ProxyResultEntry));
					switch (entry.Scheme)
					{
					case 0u:
						break;
					case 1u:
					case 2u:
					case 3u:
						proxyResult = "PROXY " + entry.ProxyHost + ":" + (short)entry.ProxyPort;
						break;
					case 4u:
					default:
						proxyResult = "SOCKS " + entry.ProxyHost + ":" + (short)entry.ProxyPort;
						break;
					}
				}
			}
			finally
			{
				// The resolver handle is closed here on every path; completed is then set, which
				// ends the wait in ResolveProxy.
				if (handle != IntPtr.Zero)
				{
					WinHttpCloseHandle(handle);
					handle = IntPtr.Zero;
				}
			}
			completed = true;
		}

		public static string ResolveProxy(string url, ByteBuffer2 log)
		{
			IeProxyConfig ieConfig = default(IeProxyConfig);
			string text = "";
			try
			{
				// If this call throws or leaves AutoConfigUrl null, the empty or null text selects
				// the second branch below.
				WinHttpGetIEProxyConfigForCurrentUser(ref ieConfig);
				text = ieConfig.AutoConfigUrl;
			}
			catch (Exception)
			{
				text = "";
			}
			AutoProxyOptions options = default(AutoProxyOptions);
			ProxyInfo proxyInfo = default(ProxyInfo);
			IntPtr hSession = IntPtr.Zero;
			try
			{
				// The branches differ in the WinHttpOpen access type and flags and in the options.
				// The first passes the auto-config URL, no auto-detect flags and no automatic
				// logon; the second passes an empty URL, auto-detect flags and automatic logon.
				if (text != null && text.Length > 0)
				{
					log.H("System AutoConfigURL: " + text);
					hSession = WinHttpOpen("", 0u, null, null, 268435456u);
					options.Flags = 2u;
					options.AutoConfigUrl = text;
					options.AutoDetectFlags = 0u;
					options.AutoLogonIfChallenged = false;
					options.ReservedPointer = 0u;
					options.ReservedValue = 0u;
				}
				else
				{
					hSession = WinHttpOpen("", 1u, null, null, 0u);
					options.Flags = 1u;
					options.AutoConfigUrl = "";
					options.AutoDetectFlags = 3u;
					options.AutoLogonIfChallenged = true;
					options.ReservedPointer = 0u;
					options.ReservedValue = 0u;
				}
				if (hSession != IntPtr.Zero)
				{
					IntPtr hResolver = IntPtr.Zero;
					WinHttpCreateProxyResolver(hSession, ref hResolver);
					if (hResolver != IntPtr.Zero)
					{
						StatusCallback callback = new StatusCallback(OnStatusCallback);
						WinHttpSetStatusCallback(hResolver, callback, 18874368u, 0u);
						completed = false;
						if (WinHttpGetProxyForUrlEx(hResolver, url, ref options, IntPtr.Zero))
						{
							// Polls every 10 ms for at most 5 seconds; on timeout it only logs,
							// then returns whatever proxyResult holds.
							DateTime now = DateTime.Now.AddSeconds(5.0);
							while (!completed && DateTime.Now < now)
							{
								Thread.Sleep(10);
							}
							if (!completed)
							{
								log.N("\r\nError: PACURL timeout");
							}
							return proxyResult;
						}
					}
					else if (WinHttpGetProxyForUrl(hSession, url, ref options, out proxyInfo) && proxyInfo.AccessType == 3u && proxyInfo.ProxyServer.Length > 0)
					{
						// This synchronous fallback runs only when no resolver handle was created.
						// Its result counts only when AccessType is 3 and ProxyServer is
						// non-empty.
						log.N("\r\nFound proxy for \"" + url + "\". Proxy server: " + proxyInfo.ProxyServer);
						return proxyInfo.ProxyServer;
					}
					// Reached when the synchronous lookup finds nothing, or when
					// WinHttpGetProxyForUrlEx returns false.
					log.N("\r\nDid not find proxy for \"" + url + "\".");
					return "";
				}
			}
			finally
			{
				// The session handle is closed on every path, including the early returns.
				if (hSession != IntPtr.Zero)
				{
					WinHttpCloseHandle(hSession);
					hSession = IntPtr.Zero;
				}
			}
			// Reached only when WinHttpOpen returned a null handle.
			return "";
		}
	}
}
