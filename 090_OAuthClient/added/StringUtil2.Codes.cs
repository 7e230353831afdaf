using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace OAuthClient
{
	/// <summary>Ids, hex, query-string and platform helpers that the formatters and the redactor call.</summary>
	public static partial class StringUtil2
	{
		private static long snowflakeLastMillis = -1L;
		private static long snowflakeSequence;
		private static readonly object snowflakeLock = new object();

		/// <summary>
		/// A Snowflake id: 41 bits of milliseconds since 2010-11-04 01:42:54.657 UTC, 5 bits of data center id,
		/// 5 bits of worker id and a 12-bit sequence within the millisecond.
		/// </summary>
		public static long Eq(int dataCenterId, int workerId)
		{
			lock (snowflakeLock)
			{
				long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1288834974657L;
				if (now == snowflakeLastMillis)
				{
					snowflakeSequence = (snowflakeSequence + 1) & 4095L;
					if (snowflakeSequence == 0)
					{
						while (now <= snowflakeLastMillis)
						{
							Thread.Sleep(0);
							now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1288834974657L;
						}
					}
				}
				else
				{
					snowflakeSequence = 0;
				}
				snowflakeLastMillis = now;
				return (now << 22) | ((long)(dataCenterId & 31) << 17) | ((long)(workerId & 31) << 12) | snowflakeSequence;
			}
		}

		/// <summary>Splits a query string ("a=1&amp;b=2") into its decoded names and values (a name without '=' gets "").</summary>
		public static void Eq(string query, ItemList2 names, ItemList2 values)
		{
			foreach (string pair in query.Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int eq = pair.IndexOf('=');
				names.Add(WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq)));
				values.Add(eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1)));
			}
		}

		/// <summary>The text escaped for use inside a regular expression.</summary>
		public static string Uk(string s) { return Regex.Escape(s); }

		/// <summary>A column name with '/' (namespace separators) turned into '.'.</summary>
		public static string EI(string name) { return name == null ? null : name.Replace('/', '.'); }

		/// <summary>The bytes that a text of hexadecimal digits (as ASCII bytes, two a byte) stands for.</summary>
		public static byte[] Ek(byte[] hex)
		{
			return Convert.FromHexString(Encoding.ASCII.GetString(hex));
		}

		/// <summary>The bytes as hexadecimal digits (lower case when lower is true), as ASCII bytes.</summary>
		public static byte[] uL(byte[] data, bool lower)
		{
			string hex = Convert.ToHexString(data);
			return Encoding.ASCII.GetBytes(lower ? hex.ToLowerInvariant() : hex);
		}

		/// <summary>The MD5 hash of the UTF-8 text as lower-case hexadecimal (32 digits); RebuildDialect names primary keys with it.</summary>
		public static string cm(string s)
		{
			return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
		}

		/// <summary>ASCII bytes as text.</summary>
		public static string ER(byte[] data) { return Encoding.ASCII.GetString(data); }

		/// <summary>The name of the operating system: Windows, Linux, OSX or the runtime's description.</summary>
		public static string k()
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				return "Windows";
			}
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
			{
				return "Linux";
			}
			if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
			{
				return "OSX";
			}
			return RuntimeInformation.OSDescription;
		}
	}
}
