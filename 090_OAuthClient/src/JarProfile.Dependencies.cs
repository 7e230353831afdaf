// What src/JarProfile.cs (the profile package of a connection: a signed JAR) calls and no part holds,
// as 087's twin of the same components, 087_SqlFunctions/src/SqlFunctions/JarToolkit.cs (JarArchiveReader the archive
// reader, CertificateManager, DigestCalculator the digest, HttpFileService), which follows this file's readable names.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>The role JarProfile takes (087's JarProfile is an IDiagnostics, 089's an IConnectionInfo); no 090 caller calls a member through it.</summary>
	internal interface ProfileSource
	{
	}

	internal partial class JarProfile
	{
		// IFlagStore (the archive reader's events, src/OAuthClient.Interfaces.cs) under JarExtractor's own names, one line each: each has
		// the parameters of one of them, as the comment of src/ArchiveOperations.Parts.cs pairs them.
		internal sealed partial class JarExtractor
		{
			public void SetFlags(int index, bool[] skip) { this.OnFileStart(index, skip); }

			public void GetFlag(int index) { this.OnFileEnd(index); }

			public void SetNamedFlags(string description, int errorCode, int index, string fileName, bool[] skip) { this.OnExtractError(description, errorCode, index, fileName, skip); }

			public void SetFlagList(string[] fileNames, bool[] skip) { this.OnFileList(fileNames, skip); }

			public void StoreFlagBlock(byte[] data, string fileName, long position, int length) { this.OnWriteData(data, fileName, position, length); }
		}
	}

	internal partial class ArchiveWriter
	{
		/// <summary>The archive read from a stream (JarProfile's package), copied first when the stream cannot seek.</summary>
		public void Open(Stream source)
		{
			Stream stream = source.CanSeek ? source : new MemoryStream(ArchiveExtraction.Bytes(source), false);
			archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
		}
	}

	/// <summary>The jar component under JarProfile's names (087's JarArchiveReader: Y ReadDirectory, T GetCurrentFileName, ND SetConfig, Nt ExtractFiles).</summary>
	internal sealed partial class JarArchiveReader
	{
		private string currentFile;

		/// <summary>Made with its owner and its listener (JarProfile passes its extractor as both); the events go to the listener.</summary>
		public JarArchiveReader(object owner, object listener) : base(listener ?? owner) { }

		public void ReadDirectory() { BeginRead(); }

		/// <summary>An entry's name, kept as the current file (GetCurrentFileName, the name last asked for).</summary>
		public new string GetEntryName(int index)
		{
			currentFile = base.GetEntryName(index);
			return currentFile;
		}

		public string GetCurrentFileName() { return currentFile; }

		public string SetConfig(string setting) { return Resolve(setting); }

		public void ExtractFiles(string fileNames) { Extract(fileNames); }
	}

	/// <summary>
	/// The PKCS #7 signature of a JAR (its .RSA or .DSA block) over BouncyCastle's CMS (087's CertificateManager): Config("SignerCertsThumbprint="
	/// + the block in Base64) gives the thumbprints (SHA-1, hex) of the certificates the block carries, one a line;
	/// Config("VerifyMessageSignature=" + the .SF file in Base64 + "," + the block in Base64) verifies the detached signature and
	/// throws "Unable to verify signature: ..." when it does not verify; GetResult then gives the signer's thumbprint.
	/// </summary>
	internal sealed class CertificateManager
	{
		private string result = "";

		public string Config(string setting)
		{
			int eq = setting == null ? -1 : setting.IndexOf('=');
			string name = eq < 0 ? setting : setting.Substring(0, eq);
			string value = eq < 0 ? "" : setting.Substring(eq + 1);
			if (StringUtil2.EqualsIgnoreCase(name, "SignerCertsThumbprint"))
			{
				Org.BouncyCastle.Cms.CmsSignedData signed = new Org.BouncyCastle.Cms.CmsSignedData(Convert.FromBase64String(value));
				StringBuilder thumbprints = new StringBuilder();
				foreach (Org.BouncyCastle.X509.X509Certificate certificate in signed.GetCertificates().EnumerateMatches(null))
				{
					if (thumbprints.Length > 0)
					{
						thumbprints.Append("\r\n");
					}
					thumbprints.Append(Thumbprint(certificate));
				}
				return thumbprints.ToString();
			}
			if (StringUtil2.EqualsIgnoreCase(name, "VerifyMessageSignature"))
			{
				int comma = value.IndexOf(',');
				this.result = Verify(Convert.FromBase64String(value.Substring(0, comma)), Convert.FromBase64String(value.Substring(comma + 1)));
				return "";
			}
			throw new MIRORELException("JarProfile", "Unknown config setting: " + name);
		}

		public string GetResult() { return this.result; }

		private static string Verify(byte[] content, byte[] block)
		{
			try
			{
				Org.BouncyCastle.Cms.CmsSignedData signed = new Org.BouncyCastle.Cms.CmsSignedData(new Org.BouncyCastle.Cms.CmsProcessableByteArray(content), block);
				foreach (Org.BouncyCastle.Cms.SignerInformation signer in signed.GetSignerInfos().GetSigners())
				{
					foreach (Org.BouncyCastle.X509.X509Certificate certificate in signed.GetCertificates().EnumerateMatches(signer.SignerID))
					{
						if (signer.Verify(certificate))
						{
							return Thumbprint(certificate);
						}
					}
				}
			}
			catch (Exception e)
			{
				throw new MIRORELException("JarProfile", "Unable to verify signature: " + e.Message, e);
			}
			throw new MIRORELException("JarProfile", "Unable to verify signature: no signer of the block verifies the content.");
		}

		private static string Thumbprint(Org.BouncyCastle.X509.X509Certificate certificate)
		{
			return Convert.ToHexString(SHA1.HashData(certificate.GetEncoded()));
		}
	}

	/// <summary>The file service of an http(s) location (087's HttpFileService): the resource read with a GET; it takes no writes.</summary>
	internal sealed class HttpFileService
	{
		public Stream Open(string url, string mode, bool truncate)
		{
			if (mode == null || mode.IndexOf('r') < 0 || mode.IndexOf('w') >= 0 || mode.IndexOf('+') >= 0)
			{
				throw new NotSupportedException("An http(s) location is read only.");
			}
			using (HttpClient client = new HttpClient())
			{
				return new MemoryStream(client.GetByteArrayAsync(url).GetAwaiter().GetResult(), false);
			}
		}
	}

	/// <summary>HmacSigner under JarProfile's names: the digest by 087's HashComputer codes (0 SHA-1, 2 SHA-256, the two JarProfile
	/// asks for; 087's DigestCalculator), the input, whether the result is encoded, the computing and the result.</summary>
	internal static class HmacSignerDigestNames
	{
		public static void SetAlgorithm(this HmacSigner signer, int code)
		{
			if (code != 0 && code != 2)
			{
				throw new CryptographicException("The hash algorithm code " + code + " is not supported.");
			}
			signer.g(code == 2 ? "SHA256" : "SHA1");
		}

		public static void Input(this HmacSigner signer, byte[] data, int offset, int length) { signer.c(data.AsSpan(offset, length).ToArray()); }

		public static void SetEncodeOutput(this HmacSigner signer, bool value) { signer.M(value); }

		public static void Compute(this HmacSigner signer) { signer.g(); }

		public static byte[] GetResult(this HmacSigner signer) { return signer.S(); }
	}

	/// <summary>A stream under the names JarProfile gives a BinaryValue: read, write, close.</summary>
	internal static class BinaryValueJarNames
	{
		public static int ReadBytes(this Stream stream, byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }

		public static void WriteBytes(this Stream stream, byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }

		public static void CloseStream(this Stream stream) { stream.Close(); }
	}

	internal static partial class FileLoader
	{
		/// <summary>A file opened to be written, made anew (JarProfile's copy of a package read from an http(s) location, whose
		/// old copy it deletes first); the file utility, the mode (2, which FileLoader.l also passes to read) and the flag tell
		/// nothing more here.</summary>
		public static Stream OpenFile(ViewFileFormat format, string path, int mode, bool flag)
		{
			return File.Create(Path.GetFullPath(path));
		}
	}

	public static partial class StringUtil2
	{
		/// <summary>A text's bytes in the encoding of a name ("utf-8").</summary>
		public static byte[] GetBytes(string text, string encoding) { return Encoding.GetEncoding(encoding).GetBytes(text ?? ""); }
	}
}
