using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace OAuthClient
{
	/// <summary>The text, byte and file helpers of the HTTP engine's callers (HttpRequestProcessor, HttpRequestSettings, ValidationRecorder, SslConfigurator, ResponsePager).</summary>
	public static partial class StringUtil2
	{
		/// <summary>The scheme and authority of a URL ("https://host:port") or, without the scheme, its host alone.</summary>
		public static string LE(string url, bool withScheme)
		{
			Uri uri = new Uri(url);
			return withScheme ? uri.GetLeftPart(UriPartial.Authority) : uri.Host;
		}

		/// <summary>A URL made of a base URL and a URL relative to it (an absolute one stays).</summary>
		public static string kh(string baseUrl, string url) { return new Uri(new Uri(baseUrl), url).ToString(); }

		/// <summary>Waits the milliseconds given on the object's monitor.</summary>
		public static void r(object owner, int milliseconds)
		{
			lock (owner)
			{
				Monitor.Wait(owner, milliseconds);
			}
		}

		/// <summary>Writes a number into count bytes at offset, lowest byte first.</summary>
		public static void Ef(long value, byte[] buffer, int offset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				buffer[offset + i] = (byte)(value >> (8 * i));
			}
		}

		/// <summary>Whether two byte arrays hold the same bytes.</summary>
		public static bool Ef(byte[] a, byte[] b) { return a != null && b != null && a.AsSpan().SequenceEqual(b); }

		/// <summary>All the bytes left in a stream.</summary>
		public static byte[] k(Stream stream)
		{
			MemoryStream bytes = new MemoryStream();
			stream.CopyTo(bytes);
			return bytes.ToArray();
		}

		private static readonly string[] CertificateTypes = { "USER", "MACHINE", "PFXFILE", "PFXBLOB", "JKSFILE", "JKSBLOB", "PEMKEY_FILE", "PEMKEY_BLOB", "PUBLIC_KEY_FILE", "PUBLIC_KEY_BLOB", "SSHPUBLIC_KEY_BLOB", "P7BFILE", "P7BBLOB", "SSHPUBLIC_KEY_FILE", "PPKFILE", "PPKBLOB", "XMLFILE", "XMLBLOB" };

		/// <summary>The store type of a certificate type name, in the order that SSLClientCertType lists them (USER 0 .. XMLBLOB 17); -1 if unknown.</summary>
		public static int Ix(string name)
		{
			if (Tk(name))
			{
				return 0;
			}
			return Array.FindIndex(CertificateTypes, type => type.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>A certificate given as text (PEM or base64), trimmed; the flag is false at every caller.</summary>
		public static string kL(string text, bool flag) { return text == null ? "" : text.Trim(); }

		/// <summary>A file's text in a charset.</summary>
		public static string q(string file, string charset) { return uy(File.ReadAllBytes(file), charset); }

		/// <summary>Writes a text to a file (appended or replacing it).</summary>
		public static void u(string text, string file, bool append)
		{
			if (append)
			{
				File.AppendAllText(file, text);
			}
			else
			{
				File.WriteAllText(file, text);
			}
		}

		/// <summary>The digest of bytes by an algorithm name ("SHA-1", "SHA-256", "MD5").</summary>
		public static byte[] uW(string algorithm, byte[] data)
		{
			using (HashAlgorithm hash = Digest(algorithm))
			{
				return hash.ComputeHash(data);
			}
		}

		/// <summary>The digest of a stream's bytes.</summary>
		public static byte[] uS(string algorithm, Stream data)
		{
			using (HashAlgorithm hash = Digest(algorithm))
			{
				return hash.ComputeHash(data);
			}
		}

		private static HashAlgorithm Digest(string algorithm)
		{
			string name = (algorithm ?? "").Replace("-", "").ToUpperInvariant();
			switch (name)
			{
				case "SHA1":
					return SHA1.Create();
				case "SHA256":
					return SHA256.Create();
				case "SHA384":
					return SHA384.Create();
				case "SHA512":
					return SHA512.Create();
				case "MD5":
					return MD5.Create();
				default:
					throw new CryptographicException("Unknown digest " + algorithm);
			}
		}

		/// <summary>The path of a file relative to a folder.</summary>
		public static string kk(string path, string folder) { return Path.GetRelativePath(folder, path); }

		/// <summary>A comma-separated list, its items trimmed or not.</summary>
		public static string[] Split(string text, bool trim)
		{
			if (text == null)
			{
				return new string[0];
			}
			string[] items = text.Split(',');
			if (trim)
			{
				for (int i = 0; i < items.Length; i++)
				{
					items[i] = items[i].Trim();
				}
			}
			return items;
		}

		/// <summary>The items of an array as a list.</summary>
		public static ItemList<string> ToList(string[] items)
		{
			ItemList<string> list = new ItemList<string>();
			list.AddRange(items);
			return list;
		}

		public static bool StartsWith(string text, string prefix, bool ignoreCase) { return text != null && prefix != null && text.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal); }

		public static bool Contains(string text, string part, bool ignoreCase) { return text != null && part != null && text.IndexOf(part, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0; }
	}

	/// <summary>SslConfigurator's config, certificate and store calls on the process's security settings and the text session: neither holds an SSL setting, so each refuses.</summary>
	internal static class SslComponentRefusals
	{
		public static void r(this SecurityConfig config, string certificate) { throw new NotSupportedException("SecurityConfig is not an SSL-enabled component."); }

		public static void H(this SecurityConfig config, int storeType, string store, string password, string subject) { throw new NotSupportedException("SecurityConfig is not an SSL-enabled component."); }

		public static string Translate(this TextSession session, string setting) { throw new NotSupportedException("TextSession is not a configurable component."); }
	}
}
