/*
 * Finds the proxy for a URL through WinHTTP. ResolveProxy reads the current user's proxy settings
 * to choose between an auto-config URL and automatic detection, then opens a session. It prefers
 * an asynchronous resolver whose callback, OnStatus, stores the answer in static fields that
 * ResolveProxy polls. When no resolver can be created, it falls back to the synchronous
 * GetProxyForUrl. The result is a "PROXY host:port" or "SOCKS host:port" string, the fallback's
 * proxy URL, or "" when nothing is found.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace DataAccess
{
	internal sealed class WinHttpProxyResolver
	{
		/// <summary>
		/// Native layouts read by Marshal.PtrToStructure or passed by reference, so field order and
		/// types must match what WinHTTP expects.
		/// </summary>
		private struct ProxyResultEntry
		{
			public bool IsDirect;

			public bool IsBypass;

			public uint ProxyType;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string Host;

			public uint Port;
		}

		private struct ProxyResultList
		{
			public uint EntryCount;

			public IntPtr EntriesPointer;
		}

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

			public uint AutoLogonPolicy;

			public uint Reserved;

			public bool AutoLogonIfChallenged;
		}

		private struct ProxyInfo
		{
			public uint AccessType;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyUrl;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string BypassList;
		}

		private delegate void StatusCallback(IntPtr handle, IntPtr context, uint status, IntPtr info, uint infoLength);

		/// <summary>
		/// Static, so every call and the callback share them. Nothing here resets proxyResult, so a
		/// lookup whose callback sets nothing returns what an earlier call left, initially "".
		/// </summary>
		private static bool callbackCompleted = false;

		private static string proxyResult = "";

		[DllImport("winhttp.dll", EntryPoint = "WinHttpGetIEProxyConfigForCurrentUser", SetLastError = true)]
		private static extern bool GetIEProxyConfigForCurrentUser(ref WinHttpProxyResolver.IeProxyConfig config);

		[DllImport("Winhttp.dll", EntryPoint = "WinHttpOpen", SetLastError = true)]
		private static extern IntPtr OpenSession(string userAgent, uint accessType, [MarshalAs(UnmanagedType.LPWStr)] string proxyName, [MarshalAs(UnmanagedType.LPWStr)] string proxyBypass, uint flags);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrl", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool GetProxyForUrl(IntPtr session, [MarshalAs(UnmanagedType.LPWStr)] string url, ref WinHttpProxyResolver.AutoProxyOptions options, out WinHttpProxyResolver.ProxyInfo info);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpCloseHandle", SetLastError = true)]
		private static extern bool CloseHandle(IntPtr handle);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpCreateProxyResolver", SetLastError = true)]
		private static extern uint CreateProxyResolver(IntPtr session, ref IntPtr resolver);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrlEx", SetLastError = true)]
		private static extern bool GetProxyForUrlEx(IntPtr resolver, [MarshalAs(UnmanagedType.LPWStr)] string url, ref WinHttpProxyResolver.AutoProxyOptions options, IntPtr context);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyResult", SetLastError = true)]
		private static extern uint GetProxyResult(IntPtr resolver, out WinHttpProxyResolver.ProxyResultList result);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpSetStatusCallback", SetLastError = true)]
		private static extern IntPtr SetStatusCallback(IntPtr handle, WinHttpProxyResolver.StatusCallback callback, uint notificationFlags, uint reserved);

		/// <summary>
		/// Only the first result entry is read. ProxyType 0 leaves proxyResult unchanged, 1 to 3
		/// give PROXY and any other value SOCKS. The port is cut to 16 bits, so 8080 stays 8080
		/// while 65616 becomes 80.
		/// </summary>
		private static void OnStatus(IntPtr handle, IntPtr context, uint status, IntPtr info, uint infoLength)
		{
			WinHttpProxyResolver.ProxyResultList list = default(WinHttpProxyResolver.ProxyResultList);
			try
			{
				WinHttpProxyResolver.GetProxyResult(handle, out list);
				if (list.EntryCount > 0U)
				{
					WinHttpProxyResolver.ProxyResultEntry entry = (WinHttpProxyResolver.ProxyResultEntry)Marshal.PtrToStructure(list.EntriesPointer, typeof(WinHttpProxyResolver.ProxyResultEntry));
					switch (entry.ProxyType)
					{
					case 0U:
						break;
					case 1U:
					case 2U:
					case 3U:
						WinHttpProxyResolver.proxyResult = "PROXY " + entry.Host + ":" + (ushort)entry.Port;
						break;
					default:
						WinHttpProxyResolver.proxyResult = "SOCKS " + entry.Host + ":" + (ushort)entry.Port;
						break;
					}
				}
			}
			finally
			{
				// The resolver handle is closed here. callbackCompleted is set only if the try
				// block finishes without an exception.
				if (handle != IntPtr.Zero)
				{
					WinHttpProxyResolver.CloseHandle(handle);
					handle = IntPtr.Zero;
				}
			}
			WinHttpProxyResolver.callbackCompleted = true;
		}

		public static string ResolveProxy(string url, ByteBuffer2 log)
		{
			WinHttpProxyResolver.IeProxyConfig ieConfig = default(WinHttpProxyResolver.IeProxyConfig);
			string autoConfigUrl = "";
			try
			{
				// Any exception while reading the user's settings leaves autoConfigUrl empty,
				// which selects automatic detection below.
				WinHttpProxyResolver.GetIEProxyConfigForCurrentUser(ref ieConfig);
				autoConfigUrl = ieConfig.AutoConfigUrl;
			}
			catch (Exception)
			{
				autoConfigUrl = "";
			}
			WinHttpProxyResolver.AutoProxyOptions options = default(WinHttpProxyResolver.AutoProxyOptions);
			WinHttpProxyResolver.ProxyInfo proxyInfo = default(WinHttpProxyResolver.ProxyInfo);
			IntPtr session = IntPtr.Zero;
			string result;
			try
			{
				// With an auto-config URL, the session and options point WinHTTP at that URL.
				// Otherwise a different session mode and detection flags are used, and auto-logon
				// on challenge is enabled.
				if (autoConfigUrl != null && autoConfigUrl.Length > 0)
				{
					log.M("System AutoConfigURL: " + autoConfigUrl);
					session = WinHttpProxyResolver.OpenSession("", 0U, null, null, 268435456U);
					options.Flags = 2U;
					options.AutoConfigUrl = autoConfigUrl;
					options.AutoDetectFlags = 0U;
					options.AutoLogonIfChallenged = false;
					options.AutoLogonPolicy = 0U;
					options.Reserved = 0U;
				}
				else
				{
					session = WinHttpProxyResolver.OpenSession("", 1U, null, null, 0U);
					options.Flags = 1U;
					options.AutoConfigUrl = "";
					options.AutoDetectFlags = 3U;
					options.AutoLogonIfChallenged = true;
					options.AutoLogonPolicy = 0U;
					options.Reserved = 0U;
				}
				if (session != IntPtr.Zero)
				{
					IntPtr resolver = IntPtr.Zero;
					WinHttpProxyResolver.CreateProxyResolver(session, ref resolver);
					if (resolver != IntPtr.Zero)
					{
						WinHttpProxyResolver.StatusCallback callback = new WinHttpProxyResolver.StatusCallback(WinHttpProxyResolver.OnStatus);
						WinHttpProxyResolver.SetStatusCallback(resolver, callback, 18874368U, 0U);
						// Cleared after the callback is registered and before the lookup starts,
						// so the wait below sees only this lookup's completion.
						WinHttpProxyResolver.callbackCompleted = false;
						if (WinHttpProxyResolver.GetProxyForUrlEx(resolver, url, ref options, IntPtr.Zero))
						{
							// Polls every 10 ms for up to 5 seconds; on timeout the error is
							// logged, but proxyResult is still returned.
							DateTime deadline = DateTime.Now.AddSeconds(5.0);
							while (!WinHttpProxyResolver.callbackCompleted && DateTime.Now < deadline)
							{
								Thread.Sleep(10);
							}
							if (!WinHttpProxyResolver.callbackCompleted)
							{
								log.x("\r\nError: PACURL timeout");
							}
							result = WinHttpProxyResolver.proxyResult;
						}
						else
						{
							log.x("\r\nDid not find proxy for \"" + url + "\".");
							result = "";
						}
					}
					else if (WinHttpProxyResolver.GetProxyForUrl(session, url, ref options, out proxyInfo) && proxyInfo.AccessType == 3U && proxyInfo.ProxyUrl.Length > 0)
					{
						// Used when no resolver was created: the synchronous answer counts only
						// when AccessType is 3 and ProxyUrl is non-empty.
						log.x("\r\nFound proxy for \"" + url + "\". Proxy server: " + proxyInfo.ProxyUrl);
						result = proxyInfo.ProxyUrl;
					}
					else
					{
						log.x("\r\nDid not find proxy for \"" + url + "\".");
						result = "";
					}
				}
				else
				{
					result = "";
				}
			}
			finally
			{
				// Once opened, the session is closed on every path, including when a lookup
				// throws.
				if (session != IntPtr.Zero)
				{
					WinHttpProxyResolver.CloseHandle(session);
					session = IntPtr.Zero;
				}
			}
			return result;
		}
	}
}
