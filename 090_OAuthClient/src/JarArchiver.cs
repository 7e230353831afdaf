/*
 * Adapts the native archive engine to JAR-style zip archives whose entries are JarEntry objects,
 * passing "UTF-8" to W on construction and on reset. Before writing, EnsureManifestEntries makes
 * sure a META-INF/ directory and a META-INF/MANIFEST.MF entry exist at the front of gnk, and
 * records whether each needs a synthesized entry. WriteEntry then emits those entries itself.
 * ProcessEntry hands manifestText to S for the manifest entry, and LoadManifestText reads the
 * manifest entry's H() back into manifestText.
 */
using System;
using System.IO;
using System.Globalization;

namespace OAuthClient
{
	internal sealed class JarArchiver : NativeArchiveEngine
	{
		public JarArchiver(object listener, object owner) : base(listener, owner)
		{
			InitJarMagic();
			W("UTF-8");
			// Only an IJarSource listener replaces the gny value set by the base constructor.
			if (listener is IJarSource) gny = (IJarSource) listener;
		}

		/// <summary>
		/// Attached through dJ to the synthesized META-INF/ directory entry and to no other entry.
		/// </summary>
		private byte[] jarMagic;

		private void InitJarMagic()
		{
			jarMagic = new byte[4];
			jarMagic[0] = (byte)'\xfe';
			jarMagic[1] = (byte)'\xca';
			jarMagic[2] = 0;
			jarMagic[3] = 0;
		}

		private string manifestText = "";
		/// <summary>
		/// One-shot flags: EnsureManifestEntries sets them and WriteEntry clears each after writing
		/// its synthesized entry once.
		/// </summary>
		private bool writeMetaInfDirectory;
		private bool writeDefaultManifest;

		private byte[] GetDefaultManifest()
		{
			return StringUtil.aC("Manifest-Version: 1.0\n\n");
		}

		public string GetManifestText()
		{
			return manifestText;
		}

		public void SetManifestText(string text)
		{
			if (q == 2) M(125, "Component is busy.");
			manifestText = LF(text);
		}

		protected internal override void CreateEntry()
		{
			gnk.Add(new JarEntry());
		}

		/// <summary>
		/// The scan stops once both entries are found; names compare case-insensitively, with or
		/// without a leading slash. Missing entries are inserted at index 0, manifest first and
		/// then directory, so the directory ends up ahead of the manifest and manifestIndex moves
		/// to 1. A non-empty manifestText overwrites the manifest's q value, and
		/// writeDefaultManifest is set when its H() is empty.
		/// </summary>
		public override void EnsureManifestEntries()
		{
			if (u()) M(125, "Component is busy.");
			int directoryIndex = -1;
			int manifestIndex = -1;
			for (int index = 0; index < gnk.Count && (directoryIndex == -1 || manifestIndex == -1); index++)
			{
				string name = ((JarEntry) gnk[index]).M();

				if (name.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/"))
				{
					directoryIndex = index;
				}
				else if (name.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/"))
				{
					directoryIndex = index;
				}
				else if (name.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/MANIFEST.MF") ||
					name.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF"))
				{
					manifestIndex = index;
				}
			}

			if (manifestIndex == -1)
			{
				gnk.Insert(0, new JarEntry());
				((JarEntry) gnk[0]).Y("META-INF/MANIFEST.MF");
				((JarEntry) gnk[0]).q(manifestText);
				((JarEntry) gnk[0]).u(32);
				((JarEntry) gnk[0]).S("");
				manifestIndex = 0;
			}

			if (directoryIndex == -1)
			{
				gnk.Insert(0, new JarEntry());
				((JarEntry) gnk[0]).Y("META-INF/");
				((JarEntry) gnk[0]).q("");
				((JarEntry) gnk[0]).u(16);
				((JarEntry) gnk[0]).S("");
				manifestIndex++;
			}

			if (!manifestText.Equals("")) ((JarEntry) gnk[manifestIndex]).q(manifestText);
			writeMetaInfDirectory = true;
			writeDefaultManifest = ((JarEntry) gnk[manifestIndex]).H().Equals("");
			base.EnsureManifestEntries();
		}

		/// <summary>
		/// manifestText is cleared first, so an archive without a manifest entry leaves it empty;
		/// only the first matching entry is read.
		/// </summary>
		public override void LoadManifestText()
		{
			base.LoadManifestText();
			manifestText = "";
			for (int index = 0; index < gnk.Count; index++)
			{
				string name = ((JarEntry) gnk[index]).M().ToUpper(CultureInfo.InvariantCulture);
				if (name.Equals("META-INF/MANIFEST.MF") ||
					name.Equals("/META-INF/MANIFEST.MF"))
				{
					manifestText = ((JarEntry) gnk[index]).H();
					return;
				}
			}

		}

		/// <summary>
		/// Only upper-cased names without a leading slash match here. The directory is written with
		/// no data and jarMagic; the manifest is written with the default manifest bytes. Both
		/// paths call P before writing and x afterwards, and return without calling
		/// base.WriteEntry.
		/// </summary>
		protected internal override void WriteEntry(int index, IZipOutput output)
		{
			string name = ((JarEntry) gnk[index]).M().ToUpper(CultureInfo.InvariantCulture);
			if (writeMetaInfDirectory && name.Equals("META-INF/"))
			{
				P(index, new bool[1]);
				writeMetaInfDirectory = false;
				ZipEntryInfo directoryEntry = new ZipEntryInfo("META-INF/");
				directoryEntry.dJ(jarMagic);
				directoryEntry.eh(8);
				directoryEntry.NG();
				directoryEntry.dT(16);
				output.eX(directoryEntry);
				output.dQ();
				x(index);
				return;
			}
			else if (writeDefaultManifest && name.Equals("META-INF/MANIFEST.MF"))
			{
				P(index, new bool[1]);
				writeDefaultManifest = false;
				ZipEntryInfo manifestEntry = new ZipEntryInfo("META-INF/MANIFEST.MF");
				manifestEntry.eh(8);
				manifestEntry.NG();
				output.eX(manifestEntry);
				byte[] manifest = GetDefaultManifest();
				output.ms(manifest, 0, manifest.Length);
				output.dQ();
				x(index);
				return;
			}

			base.WriteEntry(index, output);
		}

		protected internal override void ProcessEntry(int index)
		{
			string name = ((JarEntry) gnk[index]).M().ToUpper(CultureInfo.InvariantCulture);
			if (name.Equals("META-INF/MANIFEST.MF") ||
				name.Equals("/META-INF/MANIFEST.MF"))
			{
				// When manifestText is set and h is false, S receives manifestText instead of
				// base.ProcessEntry running; an IOException goes to F and the method still
				// returns.
				if (!manifestText.Equals("") && !h)
				{
					try
					{
						string target = ((JarEntry) gnk[index]).H();
						S(target, manifestText, gpw.P(index), gpw.E(index).Nt(), index, ((JarEntry) gnk[index]).sc());
					}
					catch (System.IO.IOException ex)
					{
						F(ex);
					}
					return;
				}
			}

			base.ProcessEntry(index);
		}

		public override void ResetManifest()
		{
			base.ResetManifest();
			// Going through SetManifestText means M is called with 125 while q is 2.
			SetManifestText("");
			W("UTF-8");
		}
	}

	internal sealed class JarEntry : ZipEntryBase
	{

		public JarEntry()
		{
		}

		public JarEntry(string path, DataStream sourceStream)
			: base(path, sourceStream)
		{
		}

	}

	/// <summary>
	/// PBKDF2 over HMAC-SHA1: each 20-byte block is computed separately, and DeriveBytes
	/// concatenates the blocks and truncates the last one.
	/// </summary>
	internal sealed class Pbkdf2Generator
	{
		internal byte[] password;
		internal byte[] salt;
		internal int iterations;

		public Pbkdf2Generator()
		{
		}

		public Pbkdf2Generator(byte[] password, byte[] salt, int iterations)
		{
			this.password = password;
			this.salt = salt;
			this.iterations = iterations;
		}

		/// <summary>
		/// 5.4.2 Key derivation function (PRF)
		/// </summary>
		/// <param name="password"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		private byte[] Prf(byte[] password, byte[] data)
		{
			return CryptoUtil.c("hmacsha1", password, data);
		}
		/// <summary>
		/// The block input is salt followed by a 4-byte big-endian index of which only the last
		/// byte is filled, so blockIndex is taken modulo 256. Each of the iterations rounds applies
		/// HMAC to the previous output and XORs it into result.
		/// </summary>
		private byte[] ComputeBlock(byte[] password, byte[] salt, int blockIndex)
		{
			byte[] block = new byte[salt.Length + 4];
			BufferCopier.H(salt, 0, block, 0, salt.Length);
			block[salt.Length + 3] = (byte)blockIndex;
			byte[] hash = block;
			byte[] result = new byte[20];
			for (int round = 1; round <= iterations; round++)
			{
				hash = Prf(password, hash);
				for (int index = 0; index < hash.Length; index++)
				{
					result[index] ^= hash[index];
				}
			}
			return result;
		}


		/// <summary>
		/// For example, length 32 gives blockCount = 1 + 31 / 20 = 2 and padding = 40 - 32 = 8, so
		/// block 1 supplies 20 bytes and block 2 its first 12.
		/// </summary>
		public byte[] DeriveBytes(int length)
		{
			int hashLength = 20;
			int blockCount = 1 + (length - 1) / hashLength;
			int padding = hashLength * blockCount - length;
			int lastLength = hashLength - padding;
			byte[] result = new byte[length];
			for (int index = 0; index < blockCount; index++)
			{
				byte[] block = ComputeBlock(password, salt, index + 1);
				int count = hashLength;
				if (index + 1 == blockCount)
				{
					count = lastLength;
				}
				BufferCopier.H(block, 0, result, 20 * index, count);
			}
			return result;
		}
	}
}
