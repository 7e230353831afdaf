// The archive, signature and digest components of JarProfile.cs (the profile package of a connection: a signed JAR),
// held by no part; they follow the readable twins at the same places of 090's
// src/JarProfile.cs: JarArchiveReader as there (Open NF, Dispose, ReadDirectory Y, GetEntryCount j, GetEntryName NK,
// GetCurrentFileName T, SetConfig ND, ExtractFiles Nt), CertificateManager as there (Config X(setting), GetResult X()),
// DigestCalculator is its HmacSigner (SetAlgorithm c, Input a, SetEncodeOutput T, Compute i, GetResult m), HttpFileService as
// there (Open hl: the package at an http(s) Location); JarArchiveEvents is the archive's events that JarExtractor implements.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>What the archive reader tells while it extracts: the files about to be extracted, each file's start, its
	/// bytes (with writetoprogressevent), its end, and an error of a file.</summary>
	internal interface JarArchiveEvents
	{
		void OnWriteData(byte[] buffer, string name, long offset, int updatecount);

		void OnError(string message, int severity, int type, string objid, bool[] cancel);

		void OnFilesBegin(string[] modfiles, bool[] ok);

		void OnFileStart(int stype, bool[] cancel);

		void OnFileEnd(int stype);
	}

	/// <summary>
	/// A ZIP (JAR) archive read from a stream over System.IO.Compression: its directory (Y), the entries' names by index
	/// (NK; T the name last asked for, the current file), and the extraction of the entries named in a "|"-separated list
	/// (Nt; "*" every entry), told to the events one file at a time (OnFileStart, OnWriteData with the file's bytes when
	/// writetoprogressevent is set, OnFileEnd; OnError for a name the archive does not hold). Settings "name=value" (ND):
	/// writetoprogressevent, WriteToFile (the files are not written to disk here: only false is taken) and
	/// FilenamesCaseSensitive.
	/// </summary>
	internal class JarArchiveReader : IDisposable
	{
		private readonly JarArchiveEvents events;
		private ZipArchive archive;
		private ZipArchiveEntry[] entries;
		private string currentFile;
		private bool writeToProgressEvent;
		private bool caseSensitive = true;

		public JarArchiveReader(object owner, object listener)
		{
			this.events = (listener as JarArchiveEvents) ?? (owner as JarArchiveEvents);
		}

		public void NF(DataStream source)
		{
			Stream stream = source;
			if (!stream.CanSeek)
			{
				MemoryStream copy = new MemoryStream();
				stream.CopyTo(copy);
				copy.Position = 0;
				stream = copy;
			}
			this.archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
		}

		public void Y()
		{
			this.entries = new ZipArchiveEntry[this.Archive().Entries.Count];
			this.Archive().Entries.CopyTo(this.entries, 0);
		}

		public int j()
		{
			return this.Entries().Length;
		}

		public string NK(int index)
		{
			this.currentFile = this.Entries()[index].FullName;
			return this.currentFile;
		}

		public string T()
		{
			return this.currentFile;
		}

		public string ND(string setting)
		{
			int eq = setting == null ? -1 : setting.IndexOf('=');
			if (eq < 0)
			{
				return "";
			}
			string name = setting.Substring(0, eq).Trim();
			bool value = StringUtil2.ToBool(setting.Substring(eq + 1).Trim(), false);
			if (StringUtil2.ch(name, "writetoprogressevent"))
			{
				this.writeToProgressEvent = value;
			}
			else if (StringUtil2.ch(name, "FilenamesCaseSensitive"))
			{
				this.caseSensitive = value;
			}
			else if (StringUtil2.ch(name, "WriteToFile"))
			{
				if (value)
				{
					throw new NotSupportedException("The archive reader extracts to its events only (WriteToFile=false).");
				}
			}
			return "";
		}

		public void Nt(string names)
		{
			string[] wanted = (names ?? "").Split('|');
			if (this.events != null)
			{
				this.events.OnFilesBegin(wanted, new bool[] { true });
			}
			foreach (string name in wanted)
			{
				if (name.Length == 0)
				{
					continue;
				}
				foreach (ZipArchiveEntry entry in this.Entries())
				{
					if (name != "*" && !string.Equals(entry.FullName, name, this.caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					this.Extract(entry);
					if (name != "*")
					{
						goto next;
					}
				}
				if (name != "*" && this.events != null)
				{
					this.events.OnError("The file is not in the archive.", 2, 0, name, new bool[] { false });
				}
			next:;
			}
		}

		private void Extract(ZipArchiveEntry entry)
		{
			bool[] cancel = new bool[] { false };
			if (this.events != null)
			{
				this.events.OnFileStart(0, cancel);
			}
			if (cancel[0])
			{
				return;
			}
			byte[] data;
			using (Stream input = entry.Open())
			using (MemoryStream copy = new MemoryStream())
			{
				input.CopyTo(copy);
				data = copy.ToArray();
			}
			if (this.events != null && this.writeToProgressEvent)
			{
				this.events.OnWriteData(data, entry.FullName, 0, data.Length);
			}
			if (this.events != null)
			{
				this.events.OnFileEnd(0);
			}
		}

		public void Dispose()
		{
			if (this.archive != null)
			{
				this.archive.Dispose();
				this.archive = null;
			}
		}

		private ZipArchive Archive()
		{
			if (this.archive == null)
			{
				throw new ProviderException("JarProfile", "No archive is open.");
			}
			return this.archive;
		}

		private ZipArchiveEntry[] Entries()
		{
			if (this.entries == null)
			{
				this.Y();
			}
			return this.entries;
		}
	}

	/// <summary>
	/// The PKCS #7 signature of a JAR (its .RSA or .DSA block) over BouncyCastle's CMS, as 087's readable
	/// MimeSecurityProcessor (src/SqlFunctions/JUA.cs, out: it stands on the component base ChannelBase, held by no part)
	/// answers the same two settings: X("SignerCertsThumbprint=" + the block in Base64) gives the thumbprints (SHA-1, hex)
	/// of the certificates that the block carries, one a line ("\r\n" between them); X("VerifyMessageSignature=" + the
	/// signed file (.SF) in Base64 + "," + the block in Base64) verifies the detached signature of that file and throws
	/// "Unable to verify signature: ..." when it does not verify; X() then gives the signer's thumbprint.
	/// </summary>
	internal sealed class CertificateManager
	{
		private string result = "";

		public string X(string setting)
		{
			int eq = setting == null ? -1 : setting.IndexOf('=');
			string name = eq < 0 ? setting : setting.Substring(0, eq);
			string value = eq < 0 ? "" : setting.Substring(eq + 1);
			if (StringUtil2.ch(name, "SignerCertsThumbprint"))
			{
				Org.BouncyCastle.Cms.CmsSignedData signed = new Org.BouncyCastle.Cms.CmsSignedData(Convert.FromBase64String(value));
				System.Text.StringBuilder thumbprints = new System.Text.StringBuilder();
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
			if (StringUtil2.ch(name, "VerifyMessageSignature"))
			{
				int comma = value.IndexOf(',');
				byte[] content = Convert.FromBase64String(value.Substring(0, comma));
				byte[] block = Convert.FromBase64String(value.Substring(comma + 1));
				this.result = Verify(content, block);
				return "";
			}
			throw new ProviderException("JarProfile", "Unknown config setting: " + name);
		}

		public string X()
		{
			return this.result;
		}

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
				throw new ProviderException("JarProfile", "Unable to verify signature: " + e.Message, e);
			}
			throw new ProviderException("JarProfile", "Unable to verify signature: no signer of the block verifies the content.");
		}

		private static string Thumbprint(Org.BouncyCastle.X509.X509Certificate certificate)
		{
			return Convert.ToHexString(SHA1.HashData(certificate.GetEncoded()));
		}
	}

	/// <summary>The digest of a JAR's entries: the algorithm (c: 0 SHA-1, 2 SHA-256, the two that JarProfile asks for, with
	/// the codes of 087's readable HashComputer: 0 sha1, 2 sha256), the input (a), whether the result is encoded (T: Base64 when true; false at its caller), the computing (i) and the
	/// result (m).</summary>
	internal sealed class DigestCalculator
	{
		private int algorithm;
		private byte[] input = new byte[0];
		private bool encode;
		private byte[] output;

		public void c(int code)
		{
			if (code != 0 && code != 2)
			{
				throw new CryptographicException("The hash algorithm code " + code + " is not supported.");
			}
			this.algorithm = code;
		}

		public void a(byte[] data, int offset, int length)
		{
			this.input = new byte[length];
			Buffer.BlockCopy(data, offset, this.input, 0, length);
		}

		public void T(bool value)
		{
			this.encode = value;
		}

		public void i()
		{
			this.output = this.algorithm == 2 ? SHA256.HashData(this.input) : SHA1.HashData(this.input);
			if (this.encode)
			{
				this.output = System.Text.Encoding.ASCII.GetBytes(Convert.ToBase64String(this.output));
			}
		}

		public byte[] m()
		{
			return this.output;
		}
	}

	/// <summary>The file service of an http(s) location: the resource read with a GET (hl in read mode; it takes no writes).</summary>
	internal sealed class HttpFileService
	{
		public Stream hl(string url, string mode, bool truncate)
		{
			if (mode == null || mode.IndexOf('r') < 0 || mode.IndexOf('w') >= 0 || mode.IndexOf('+') >= 0)
			{
				throw new NotSupportedException("An http(s) location is read only.");
			}
			using (HttpClient client = new HttpClient())
			{
				byte[] data = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
				return new MemoryStream(data, false);
			}
		}
	}

	/// <summary>A writer emptied (Reset), as JarProfile's manifest reader starts each token (090's twin: buffer.Reset()).</summary>
	internal static class ByteWriterResetNames
	{
		public static void T(this ByteWriter writer) { writer.Reset(); }
	}
}
