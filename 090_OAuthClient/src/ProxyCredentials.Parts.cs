using System;
using System.Net.Http;

namespace OAuthClient
{
	// What src/ProxyCredentials.cs (a proxy's host, port, credentials and bypass list) calls and no part holds, like its
	// readable twin 088's ProxyConfig (088_DataAccess/src/Pop3Client.cs) and WinHttpProxyResolver.

	/// <summary>ProxyCredentials' text helpers: g a text or "" for none, hi the text from a position, c the text between two positions, l the Base64 of a text (the encoding 1 its one caller asks, for a Basic header).</summary>
	internal static partial class StringUtil
	{
		internal static string g(string value) { return StringUtil2.kq(value, ""); }

		internal static string hi(string text, int start) { return StringHelper.S(text, start); }

		internal static string c(string text, int start, int end) { return StringHelper.S(text, start, end); }

		internal static string l(int encoding, string text)
		{
			// 6 the MD5 hash (one character a byte) and 8 lower-case hex (for Pop3Client's APOP digest), as CipherTransform numbers them
			if (encoding == 6)
			{
				return System.Text.Encoding.Latin1.GetString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text)));
			}
			if (encoding == 8)
			{
				return Convert.ToHexString(System.Text.Encoding.Latin1.GetBytes(text)).ToLowerInvariant();
			}
			if (encoding != 1)
			{
				throw new ArgumentException("Unsupported encoding: " + encoding);
			}
			return StringUtil2.Base64Encode(text);
		}
	}

	/// <summary>The name of the platform the process runs on (088's ByteConstants.J), which the refused proxy auto-detection names.</summary>
	internal static partial class ByteDefaults
	{
		internal static string S() { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; }
	}

	internal partial class ConfigBase
	{
		/// <summary>Whether the process runs on Windows, whose system proxy settings and native key handles the components read (088's EmptyBytes.x).</summary>
		internal static bool g() { return OperatingSystem.IsWindows(); }
	}

	/// <summary>
	/// The proxy that the system gives for a URL (088's WinHttpProxyResolver.ResolveProxy, over WinHTTP's auto-proxy and
	/// the user's PAC script): here over .NET's system proxy (HttpClient.DefaultProxy, which on Windows reads the same
	/// settings), "host:port" or "" when the URL goes direct, each answer noted in the log.
	/// </summary>
	internal static class ProxyResolver
	{
		internal static string Y(string url, ByteBuffer log)
		{
			Uri target = new Uri(url);
			Uri proxy = HttpClient.DefaultProxy.IsBypassed(target) ? null : HttpClient.DefaultProxy.GetProxy(target);
			if (proxy == null || proxy == target)
			{
				log.S("\r\nDid not find proxy for \"" + url + "\".");
				return "";
			}
			string server = proxy.Host + ":" + proxy.Port;
			log.S("\r\nFound proxy for \"" + url + "\". Proxy server: " + server);
			return server;
		}
	}
}
