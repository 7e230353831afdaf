/*
 * Reads a profile package, a zip archive laid out like a JAR, either from a local path or from an
 * http location that is downloaded once into the temp folder. Each public call opens the archive
 * through OpenArchive and uses the nested ArchiveReader to index entries and extract the ones it
 * needs into memory through extraction callbacks. The reader is closed in a finally block.
 * GetNames and GetPairs cache the resource list and the main manifest attributes in fields.
 * GetConnectionValue returns a profile's UTF-8 text and can first check the signature block, the
 * .SF file, the manifest digest and the entry digest, in that order. The manifest attributes also
 * decide which connection properties SetConnectionValue masks.
 */
using System;
namespace ODataProvider
{
	internal class JarProfile : IConnectionInfo
	{
		private string location;

		/// <summary>
		/// Temp file path, set only after an http download has copied completely; later OpenArchive
		/// calls reuse it, and ClearConnection passes it to StringUtil.TH.
		/// </summary>
		private string downloadedPath;

		/// <summary>
		/// Null until GetNames first runs; after that the cached list is returned, so later changes
		/// to the archive are not seen.
		/// </summary>
		private ItemList2<string> profileNames;

		/// <summary>
		/// Filled by GetPairs, or as a side effect of a signed GetConnectionValue, from the
		/// manifest's main section.
		/// </summary>
		private KeyValueMap<string, string> manifestAttributes;

		public JarProfile(string location)
		{
			this.location = location;
		}

		/// <summary>
		/// Opens the archive, indexes its entries and keeps the top-level .rsd and .mirorel entry
		/// names that ArchiveReader.ReadEntries collects.
		/// </summary>
		public ItemList2<string> GetNames()
		{
			if (this.profileNames == null)
			{
				JarProfile.ArchiveReader reader = new JarProfile.ArchiveReader();
				try
				{
					reader.Open(this.OpenArchive());
					reader.ReadEntries();
					this.profileNames = reader.GetResourceFiles();
				}
				finally
				{
					// A failure while closing is swallowed so that it cannot replace an exception
					// thrown from the try block.
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return this.profileNames;
		}

		public KeyValueMap<string, string> GetPairs()
		{
			if (this.manifestAttributes == null)
			{
				JarProfile.ArchiveReader reader = new JarProfile.ArchiveReader();
				try
				{
					reader.Open(this.OpenArchive());
					reader.ReadEntries();
					string text = reader.GetManifestFile();
					// An archive with no manifest caches an empty map, so it is not opened again
					// for attributes.
					if (StringUtil.Nm(text))
					{
						this.manifestAttributes = new KeyValueMap<string, string>();
					}
					else
					{
						reader.Extract(text);
						byte[] bytes = reader.GetEntry(text);
						this.manifestAttributes = this.ParseManifest(bytes);
					}
				}
				finally
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return this.manifestAttributes;
		}

		/// <summary>
		/// Returns null when the archive has no .RSA or .DSA signature block. With verify, the .SF
		/// file must exist and the result is what CertificateManager reports after verifying the
		/// .SF bytes against the block. Without verify, only the block is read and its signer
		/// thumbprint text is returned.
		/// </summary>
		public string GetConnectionText(bool verify)
		{
			JarProfile.ArchiveReader reader = new JarProfile.ArchiveReader();
			string result;
			try
			{
				reader.Open(this.OpenArchive());
				reader.ReadEntries();
				string text = reader.GetSignatureBlockFile();
				if (!StringUtil.Nm(text))
				{
					if (verify)
					{
						string text2 = reader.GetSignatureFile();
						if (StringUtil.Nm(text2))
						{
							throw ErrorFactory.N("JarProfile", "Unable to find the signature file in the profile archive.", new object[0]);
						}
						// Extract takes '|'-separated entry names, so both files come out in one
						// pass over the archive.
						reader.Extract(text2 + "|" + text);
						byte[] bytes = reader.GetEntry(text2);
						byte[] bytes2 = reader.GetEntry(text);
						if (bytes == null || bytes2 == null)
						{
							throw ErrorFactory.N("JarProfile", "Unable to find the signature file or digital signature in the profile archive.", new object[0]);
						}
						result = this.GetSignatureInfo(bytes, bytes2);
						return result;
					}
					reader.Extract(text);
					byte[] bytes3 = reader.GetEntry(text);
					if (bytes3 == null)
					{
						throw ErrorFactory.N("JarProfile", "Unable to read the digital signature file.", new object[0]);
					}
					result = this.GetSignatureInfo(null, bytes3);
					return result;
				}
				else
				{
					result = null;
				}
			}
			finally
			{
				try
				{
					reader.Close();
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Without verify, or when the archive has no signature block, only the named entry is
		/// extracted and decoded. Otherwise the chain runs in this order: the .SF file against the
		/// signature block, then the manifest against the .SF digest, then the entry against its
		/// manifest digest. Any failure throws.
		/// </summary>
		public string GetConnectionValue(string name, bool verify)
		{
			if (StringUtil.Nm(name))
			{
				throw ErrorFactory.N("JarProfile", "The profile name is empty.", new object[0]);
			}
			JarProfile.ArchiveReader reader = new JarProfile.ArchiveReader();
			string result;
			try
			{
				reader.Open(this.OpenArchive());
				byte[] content;
				string text = null;
				// Entries are indexed only when verifying; otherwise text stays null and the
				// unsigned branch below is taken.
				if (verify)
				{
					reader.ReadEntries();
					text = reader.GetSignatureBlockFile();
				}
				if (StringUtil.Nm(text))
				{
					reader.Extract(name);
					content = reader.GetEntry(name);
				}
				else
				{
					string text2 = reader.GetSignatureFile();
					string text3 = reader.GetManifestFile();
					if (StringUtil.Nm(text2) || StringUtil.Nm(text3))
					{
						throw ErrorFactory.N("JarProfile", "Unable to find the signature file or manifest in the profile archive.", new object[0]);
					}
					// One extraction pass for all four entries, for example
					// "conn.rsd|META-INF/CERT.RSA|META-INF/CERT.SF|META-INF/MANIFEST.MF".
					reader.Extract(StringUtil.rd("{0}|{1}|{2}|{3}", new string[]
					{
						name,
						text,
						text2,
						text3
					}));
					byte[] array = reader.GetEntry(text);
					byte[] array2 = reader.GetEntry(text2);
					byte[] array3 = reader.GetEntry(text3);
					if (array == null || array2 == null || array3 == null)
					{
						throw ErrorFactory.N("JarProfile", "Unable to find the signature file, digital signature or manifest file in the profile archive.", new object[0]);
					}
					if (!this.VerifySignatureFile(array2, array))
					{
						throw ErrorFactory.N("JarProfile", "Invalid signature digest for .SF file.", new object[0]);
					}
					// The manifest digest must be checked before any entry digest taken from that
					// manifest is used.
					if (!this.VerifyManifestDigest(array3, array2))
					{
						throw ErrorFactory.N("JarProfile", "Invalid signature digest for .MF file.", new object[0]);
					}
					content = reader.GetEntry(name);
					if (content == null)
					{
						throw ErrorFactory.N("JarProfile", "Unable to find the '{0}' profile in the profile archive.", new object[]
						{
							name
						});
					}
					if (!this.VerifyEntryDigest(name, content, array2, array3))
					{
						throw ErrorFactory.N("JarProfile", "Invalid signature digest for '{0}' file.", new object[]
						{
							name
						});
					}
					// The manifest has just been verified, so its attributes are cached here to
					// spare GetPairs a second archive read.
					if (this.manifestAttributes == null)
					{
						this.manifestAttributes = this.ParseManifest(array3);
					}
				}
				if (content == null)
				{
					throw ErrorFactory.N("JarProfile", "Unable to find the '{0}' profile in the profile archive.", new object[]
					{
						name
					});
				}
				result = StringUtil.rm(content, "utf-8");
			}
			finally
			{
				try
				{
					reader.Close();
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// True when the name matches one of the comma-separated entries of the
		/// SensitiveProfileProps manifest attribute.
		/// </summary>
		public bool HasConnectionKey(string name)
		{
			try
			{
				KeyValueMap<string, string> pairs = this.GetPairs();
				if (pairs.ContainsKey("SensitiveProfileProps"))
				{
					string[] array = StringUtil.NU(pairs.N("SensitiveProfileProps"), ",");
					for (int i = 0; i < array.Length; i++)
					{
						if (StringUtil.TL(name, array[i]))
						{
							return true;
						}
					}
				}
			}
			catch (Exception)
			{
				// If the manifest cannot be read, every name counts as sensitive, so callers mask
				// it rather than expose it.
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the connection text as key=value; pairs, each ending in ';', with the value of
		/// each sensitive key replaced by mask. If parsing fails, the whole result is just mask.
		/// </summary>
		public string SetConnectionValue(string connectionText, string mask)
		{
			string text = "";
			string result;
			try
			{
				ArgumentList arguments = HashUtil.S(connectionText);
				KeyEnumerator keys = arguments.m();
				while (keys.OUI())
				{
					string text2 = (string)keys.OUL();
					if (this.HasConnectionKey(text2))
					{
						text = text + text2 + "=" + mask + ";";
					}
					else
					{
						text = string.Concat(new object[]
						{
							text,
							text2,
							"=",
							arguments.B(text2),
							";"
						});
					}
				}
			}
			catch (Exception)
			{
				result = mask;
				return result;
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Only an http download leaves a temp file; local locations leave downloadedPath null, so
		/// nothing happens here.
		/// </summary>
		public void ClearConnection()
		{
			if (this.downloadedPath != null)
			{
				try
				{
					StringUtil.TH(this.downloadedPath);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Returns the KnownAttributes spelling when StringUtil.TL matches it against the name, so
		/// lookups such as the SensitiveProfileProps check find the attribute; other names are kept
		/// as they are.
		/// </summary>
		private static string NormalizeAttributeName(string name)
		{
			for (int i = 0; i < JarProfile.KnownAttributes.Length; i++)
			{
				string text = JarProfile.KnownAttributes[i];
				if (StringUtil.TL(text, name))
				{
					return text;
				}
			}
			return name;
		}

		/// <summary>
		/// Collects only the main section: parsing stops at the first Name attribute, which opens
		/// the per-entry digest sections.
		/// </summary>
		private KeyValueMap<string, string> ParseManifest(byte[] manifest)
		{
			JarProfile.ManifestParser parser = new JarProfile.ManifestParser(manifest);
			KeyValueMap<string, string> attributes = new KeyValueMap<string, string>();
			while (parser.ReadNextPair())
			{
				if (StringUtil.TL("NAME", parser.GetName()))
				{
					break;
				}
				string name = JarProfile.NormalizeAttributeName(parser.GetName());
				attributes.N(name, parser.GetValue());
			}
			return attributes;
		}

		/// <summary>
		/// Throws when Location is empty. A location that does not parse as a Uri, or whose scheme
		/// does not match http, is opened as a local file.
		/// </summary>
		private IRequestBody OpenArchive()
		{
			string text = this.location;
			if (StringUtil.Nm(text))
			{
				throw ErrorFactory.N("JarProfile", "Unable to open profile package, the 'Location' property is required.", new object[0]);
			}
			bool flag = false;
			try
			{
				flag = StringUtil.TN(new Uri(text).Scheme, Uri.UriSchemeHttp, true);
			}
			catch (Exception)
			{
			}
			if (flag)
			{
				if (StringUtil.Nm(this.downloadedPath))
				{
					// Double-checked under a lock on this object, so concurrent callers download
					// the file only once.
					lock (this)
					{
						if (StringUtil.Nm(this.downloadedPath))
						{
							StorageKeyBuilder keyBuilder = new StorageKeyBuilder();
							keyBuilder.H(this.location);
							// The temp file name comes from StorageKeyBuilder over the location,
							// so the same location always maps to the same file, and any existing
							// file there is passed to StringUtil.TH first.
							string text2 = StringUtil.A(System.IO.Path.GetTempPath(), keyBuilder.Q());
							if (StringUtil.TN(text2))
							{
								StringUtil.TH(text2);
							}
							IRequestBody sourceStream = null;
							IRequestBody destStream = null;
							try
							{
								sourceStream = (IRequestBody)new HttpFileProvider().OpenFile(text, "r", false);
								destStream = (IRequestBody)ViewWriter.bY(ViewFormat.D, text2, 2, true);
								int num;
								byte[] array = new byte[10240];
								while ((num = sourceStream.d(array, 0, 10240)) > 0)
								{
									destStream.S(array, 0, num);
								}
								// Set only after the copy loop ends, so a failed download leaves
								// the field empty and the next call tries again.
								this.downloadedPath = text2;
							}
							catch (Exception ex)
							{
								// The partly written temp file is passed to StringUtil.TH before
								// the exception is rethrown.
								try
								{
									StringUtil.TH(text2);
								}
								catch (Exception)
								{
								}
								throw ex;
							}
							finally
							{
								if (sourceStream != null)
								{
									try
									{
										sourceStream.OUV();
									}
									catch (Exception)
									{
									}
								}
								if (destStream != null)
								{
									try
									{
										destStream.OUV();
									}
									catch (Exception)
									{
									}
								}
							}
						}
					}
				}
				text = this.downloadedPath;
			}
			return (IRequestBody)new LocalFileService(null).Mn(text, "r", false);
		}

		/// <summary>
		/// With signedData null it returns the signer thumbprint text; otherwise it returns
		/// CertificateManager's K() after the VerifyMessageSignature request.
		/// </summary>
		private string GetSignatureInfo(byte[] signedData, byte[] signature)
		{
			if (signedData == null)
			{
				CertificateManager thumbprintReader = new CertificateManager();
				return thumbprintReader.R("SignerCertsThumbprint=" + StringUtil.Id(signature));
			}
			CertificateManager verifier = new CertificateManager();
			verifier.R(string.Concat(new string[]
			{
				"VerifyMessageSignature=",
				StringUtil.Id(signedData),
				",",
				StringUtil.Id(signature)
			}));
			return verifier.K();
		}

		private bool VerifySignatureFile(byte[] signedData, byte[] signature)
		{
			CertificateManager verifier = new CertificateManager();
			verifier.R(string.Concat(new string[]
			{
				"VerifyMessageSignature=",
				StringUtil.Id(signedData),
				",",
				StringUtil.Id(signature)
			}));
			return true;
		}

		/// <summary>
		/// Finds the first .SF attribute that StringUtil.Tr matches against -DIGEST-MANIFEST and
		/// hashes the whole manifest against it.
		/// </summary>
		private bool VerifyManifestDigest(byte[] manifest, byte[] signatureFile)
		{
			string keyName = null;
			string value = null;
			JarProfile.ManifestParser parser = new JarProfile.ManifestParser(signatureFile);
			while (parser.ReadNextPair())
			{
				if (StringUtil.Tr(parser.GetName(), "-DIGEST-MANIFEST", true))
				{
					keyName = parser.GetName();
					value = parser.GetValue();
					break;
				}
			}
			if (StringUtil.Nm(keyName) || StringUtil.Nm(value))
			{
				throw ErrorFactory.N("JarProfile", "Unable to find the 'DIGEST-MANIFEST' attribute in .SF file.", new object[0]);
			}
			byte[] digest = StringUtil.IA(value);
			JarProfile.DigestEntry entry = new JarProfile.DigestEntry();
			// The full attribute name, for example SHA-256-Digest-Manifest, becomes the Algorithm
			// that VerifyDigest matches against SHA1 or SHA-256.
			entry.Algorithm = keyName;
			entry.Digest = digest;
			return this.VerifyDigest(entry, manifest);
		}

		/// <summary>
		/// Gets the manifest's digest for the entry through GetEntryDigest, which first checks that
		/// manifest section against the .SF file, then hashes the entry content.
		/// </summary>
		private bool VerifyEntryDigest(string name, byte[] content, byte[] signatureFile, byte[] manifest)
		{
			JarProfile.DigestEntry entry = this.GetEntryDigest(name, manifest, signatureFile);
			if (entry != null && entry.Algorithm != null && entry.Digest != null)
			{
				return this.VerifyDigest(entry, content);
			}
			throw ErrorFactory.N("JarProfile", "Unable to find the '{0}' digest in the .MF file", new object[]
			{
				name
			});
		}

		/// <summary>
		/// Only SHA1 and SHA-256 are accepted; anything else throws. The computed hash is compared
		/// byte by byte with the expected digest.
		/// </summary>
		private bool VerifyDigest(JarProfile.DigestEntry entry, byte[] data)
		{
			CheckDigest hash = new CheckDigest();
			if (StringUtil.TN(entry.Algorithm, "SHA1", true))
			{
				hash.H(0);
			}
			else
			{
				if (!StringUtil.TN(entry.Algorithm, "SHA-256", true))
				{
					throw ErrorFactory.N("JarProfile", "Unsupported algorithm '{0}'.", new object[]
					{
						entry.Algorithm
					});
				}
				hash.H(2);
			}
			hash.R(data, 0, data.Length);
			hash.C(false);
			hash.f();
			byte[] computed = hash.H();
			return JarProfile.BytesEqual(entry.Digest, computed);
		}

		/// <summary>
		/// Checks the entry's manifest section against the digest the .SF file gives for that name,
		/// and only then returns the manifest's own digest for the entry content.
		/// </summary>
		private JarProfile.DigestEntry GetEntryDigest(string name, byte[] manifest, byte[] signatureFile)
		{
			byte[] array = this.ExtractSection(manifest, name);
			if (array == null)
			{
				throw ErrorFactory.N("JarProfile", "Unable to find the '{0}' digest in the .MF file", new object[]
				{
					name
				});
			}
			JarProfile.DigestEntry entry = this.FindSignatureDigest(name, signatureFile);
			if (entry != null && entry.Algorithm != null && entry.Digest != null)
			{
				if (!this.VerifyDigest(entry, array))
				{
					throw ErrorFactory.N("JarProfile", "Invalid signature file digest.", new object[0]);
				}
				return this.FindManifestDigest(name, manifest);
			}
			else
			{
				throw ErrorFactory.N("JarProfile", "Unable find the '{0}' digest in the .SF file.", new object[]
				{
					name
				});
			}
		}

		/// <summary>
		/// A pair whose value matches the name marks the Name line; the pair right after it is
		/// taken as the algorithm and digest, and any further digests in the section are ignored.
		/// </summary>
		private JarProfile.DigestEntry FindSignatureDigest(string name, byte[] signatureFile)
		{
			JarProfile.ManifestParser parser = new JarProfile.ManifestParser(signatureFile);
			while (parser.ReadNextPair())
			{
				if (StringUtil.TL(parser.GetValue(), name))
				{
					if (!parser.ReadNextPair())
					{
						break;
					}
					return new JarProfile.DigestEntry
					{
						Algorithm = parser.GetName(),
						Digest = StringUtil.IA(parser.GetValue())
					};
				}
			}
			return null;
		}

		private JarProfile.DigestEntry FindManifestDigest(string name, byte[] manifest)
		{
			JarProfile.ManifestParser parser = new JarProfile.ManifestParser(manifest);
			while (parser.ReadNextPair())
			{
				if (StringUtil.TL(parser.GetValue(), name))
				{
					if (!parser.ReadNextPair())
					{
						break;
					}
					return new JarProfile.DigestEntry
					{
						Algorithm = parser.GetName(),
						Digest = StringUtil.IA(parser.GetValue())
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the manifest section containing the name, from the start of its line through the
		/// blank line that ends it. For example, in "Name: a.rsd\r\nSHA-256-Digest: x\r\n\r\nName:
		/// b" the result runs from the first 'N' to the second "\r\n" pair. The trailing blank line
		/// is kept because it is part of the hashed bytes.
		/// </summary>
		private byte[] ExtractSection(byte[] data, string name)
		{
			int num = JarProfile.IndexOfIgnoreCase(data, StringUtil.rP(name, "utf-8"));
			int num2;
			int num3;
			byte[] array;
			if (num > -1)
			{
				num2 = JarProfile.FindLineStart(data, num);
				num3 = JarProfile.FindSectionEnd(data, num);
				// A section with no line end after it gives -1 here, so no section is returned.
				if (num3 <= -1)
				{
					array = null;
				}
				else
				{
					array = new byte[num3 + 1 - num2];
					Clock.g(data, num2, array, 0, array.Length);
				}
			}
			else
			{
				array = null;
			}
			return array;
		}

		/// <summary>
		/// Walks back from the match to just after the nearest CR or LF, or to 0 at the start of
		/// the data.
		/// </summary>
		private static int FindLineStart(byte[] data, int start)
		{
			int i = start;
			while (i > -1)
			{
				byte b = data[i];
				if (b != 13)
				{
					if (b != 10)
					{
						i--;
						continue;
					}
				}
				return i + 1;
			}
			return 0;
		}

		/// <summary>
		/// Moves line by line from the match and stops after the first line that begins with CR or
		/// LF, which is the blank separator line; returns the index of that line's last byte.
		/// </summary>
		private static int FindSectionEnd(byte[] data, int start)
		{
			int num = JarProfile.FindLineEnd(data, start);
			while (num != -1)
			{
				// Data that ends right after a line end returns that end, so a final section
				// without a blank line still counts.
				if (num + 1 >= data.Length)
				{
					break;
				}
				byte b = data[num + 1];
				num = JarProfile.FindLineEnd(data, num + 1);
				if (b == 13 || b == 10)
				{
					break;
				}
			}
			return num;
		}

		/// <summary>
		/// Returns the index of the LF, of the LF in a CR LF pair, or of a lone CR; returns -1 if
		/// the data ends first.
		/// </summary>
		private static int FindLineEnd(byte[] data, int start)
		{
			int i = start;
			while (i < data.Length)
			{
				byte b = data[i];
				if (b == 10)
				{
					return i;
				}
				if (b == 13)
				{
					if (i + 1 < data.Length && data[i + 1] == 10)
					{
						return i + 1;
					}
					return i;
				}
				else
				{
					i++;
				}
			}
			return -1;
		}

		/// <summary>
		/// ASCII case-insensitive search that folds only the data byte: 'n' (110) matches a pattern
		/// 'N' (78) because 110 - 32 = 78. Non-letters must match exactly.
		/// </summary>
		private static int IndexOfIgnoreCase(byte[] data, byte[] pattern)
		{
			if (data == null || pattern == null)
			{
				return -1;
			}
			if (data.Length < pattern.Length)
			{
				return -1;
			}
			for (int i = 0; i < data.Length; i++)
			{
				int j = 0;
				for (; j < pattern.Length; j++)
				{
					if (i + j >= data.Length)
					{
						return -1;
					}
					if (data[i + j] != pattern[j])
					{
						byte b = data[i + j];
						if (97 <= b && b <= 122)
						{
							if (b - 32 != pattern[j])
							{
								break;
							}
						}
						else if (65 > b || b > 90 || b + 32 != pattern[j])
						{
							break;
						}
					}
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Two nulls count as equal; one null or a length difference does not.
		/// </summary>
		private static bool BytesEqual(byte[] a, byte[] b)
		{
			bool result;
			if (a == null && b == null)
			{
				result = true;
			}
			else if (a == null || b == null)
			{
				result = false;
			}
			else if (a.Length != b.Length)
			{
				result = false;
			}
			else
			{
				for (int i = 0; i < a.Length; i++)
				{
					if (a[i] != b[i])
					{
						result = false;
						return result;
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Canonical spellings that ParseManifest uses for manifest attribute keys.
		/// </summary>
		private static string[] KnownAttributes = new string[]
		{
			"AppCfg",
			"ConnectionDefaults",
			"RequiredProperties",
			"SensitiveProfileProps",
			"TestQuery",
			"TestTable",
			"Updated"
		};

		/// <summary>
		/// Extraction handler that collects entry contents in memory, keyed by upper-cased name,
		/// through the OnFileStart, OnWriteData and OnFileEnd callbacks.
		/// </summary>
		internal sealed class ArchiveReader : IExtractionHandler
		{
			private ItemList2<string> resourceFiles;

			private string signatureFile;

			private string signatureBlockFile;

			private string manifestFile;

			private KeyValueMap<string, byte[]> entries;

			private ValueList currentBuffer;

			private string currentFileName;

			private Exception extractError;

			private IRequestBody stream;

			private ProfileZipReader zip;

			public ArchiveReader()
			{
				this.entries = new KeyValueMap<string, byte[]>();
			}

			/// <summary>
			/// Only the first call opens a source; later calls are ignored, and Close releases both
			/// the zip reader and the stream.
			/// </summary>
			public void Open(IRequestBody source)
			{
				if (this.zip == null)
				{
					this.zip = new ProfileZipReader(this, this);
					this.zip.E((System.IO.Stream)source);
					this.stream = source;
				}
			}

			public void Close()
			{
				if (this.zip != null)
				{
					this.zip.Dispose();
				}
				if (this.stream != null)
				{
					this.stream.OUV();
				}
			}

			/// <summary>
			/// Runs once per reader. Entries at the top level with .rsd or .mirorel endings become
			/// resource files; META-INF .sf, .rsa/.dsa and .mf entries set the signature, signature
			/// block and manifest names. If several exist, the last one found wins.
			/// </summary>
			public void ReadEntries()
			{
				if (this.resourceFiles == null)
				{
					this.resourceFiles = new ItemList2<string>();
					this.zip.d();
					int num = this.zip.N();
					for (int i = 0; i < num; i++)
					{
						string text = this.zip.i(i);
						string text2 = StringUtil.NJ(text);
						// The entry counts as top level when StringUtil.NJ gives an empty result
						// or a single slash.
						if (StringUtil.Nm(text2) || StringUtil.TL("\\", text2) || StringUtil.TL("/", text2))
						{
							if (StringUtil.Tr(text, ".rsd", true) || StringUtil.Tr(text, ".mirorel", true))
							{
								this.resourceFiles.Add(this.zip.i(i));
							}
						}
						else if (StringUtil.TL("META-INF", text2))
						{
							if (StringUtil.Tr(text, ".sf", true))
							{
								this.signatureFile = this.zip.i(i);
							}
							else if (StringUtil.Tr(text, ".rsa", true))
							{
								this.signatureBlockFile = this.zip.i(i);
							}
							else if (StringUtil.Tr(text, ".dsa", true))
							{
								this.signatureBlockFile = this.zip.i(i);
							}
							else if (StringUtil.Tr(text, ".mf", true))
							{
								this.manifestFile = this.zip.C();
							}
						}
					}
				}
			}

			public void Extract(string files)
			{
				if (!StringUtil.Nm(files))
				{
					// Sends extracted data to the progress callbacks instead of to files and
					// matches names without regard to case; errors collected by OnError are thrown
					// after extraction.
					this.zip.t("writetoprogressevent=true");
					this.zip.t("WriteToFile=false");
					this.zip.t("FilenamesCaseSensitive=false");
					this.zip.K(files);
					if (this.extractError != null)
					{
						throw ErrorFactory.N("JarProfile", "Unable to extract the files", this.extractError, new object[0]);
					}
				}
			}

			public ItemList2<string> GetResourceFiles()
			{
				return this.resourceFiles;
			}

			public string GetSignatureBlockFile()
			{
				return this.signatureBlockFile;
			}

			public string GetSignatureFile()
			{
				return this.signatureFile;
			}

			public string GetManifestFile()
			{
				return this.manifestFile;
			}

			/// <summary>
			/// Upper-cases the name to match the keys that OnFileEnd stores, so lookups ignore
			/// case; an entry that was not extracted gives null.
			/// </summary>
			public byte[] GetEntry(string name)
			{
				if (!StringUtil.Nm(name))
				{
					string key = name.ToUpper();
					if (this.entries.ContainsKey(key))
					{
						return this.entries.N(key);
					}
				}
				return null;
			}

			public void OnWriteData(byte[] data, string fileName, long position, int length)
			{
				this.currentFileName = fileName;
				try
				{
					this.currentBuffer.i(data);
				}
				catch (Exception ex)
				{
					// The error is kept and thrown later by Extract, because exceptions are not
					// raised from inside the callback.
					this.extractError = ex;
				}
			}

			public void OnError(string description, int errorCode, int fileIndex, string fileName, bool[] ignore)
			{
				// Only the first error is kept.
				if (this.extractError == null)
				{
					this.extractError = new Exception(StringUtil.rd("Unable to extract '{0}' file. Error[{1}]: {2}.", new string[]
					{
						fileName,
						errorCode + string.Empty,
						description
					}));
				}
			}

			public void OnExtractStart(string[] files, bool[] cancel)
			{
			}

			public void OnFileStart(int fileIndex, bool[] skip)
			{
				// A fresh buffer for each file; OnWriteData supplies the name, so a file that
				// wrote no data is not stored.
				this.currentFileName = null;
				this.currentBuffer = new ValueList();
			}

			public void OnFileEnd(int fileIndex)
			{
				if (!StringUtil.Nm(this.currentFileName))
				{
					this.entries.N(this.currentFileName.ToUpper(), this.currentBuffer.zq());
				}
				this.currentFileName = null;
				this.currentBuffer = null;
			}
		}

		/// <summary>
		/// Reads "Name: value" pairs from manifest or .SF bytes, joining continuation lines that
		/// begin with a space.
		/// </summary>
		internal sealed class ManifestParser
		{
			private byte[] data;

			private int position;

			private string name;

			private string value;

			private ValueList buffer;

			public ManifestParser(byte[] data)
			{
				this.data = data;
				this.position = 0;
				this.buffer = new ValueList();
			}

			public string GetName()
			{
				return this.name;
			}

			public string GetValue()
			{
				return this.value;
			}

			/// <summary>
			/// Returns false once the data is used up; otherwise the name is read up to ':' and the
			/// value up to the end of its logical line.
			/// </summary>
			public bool ReadNextPair()
			{
				this.name = this.ReadToken(':');
				bool result;
				if (this.name == null)
				{
					result = false;
				}
				else
				{
					this.value = this.ReadToken('\0');
					result = true;
				}
				return result;
			}

			/// <summary>
			/// For values the delimiter is '\0', so a value ends at a line break followed by a
			/// non-space byte, or at the end of the data. For example "abc\r\n def\r\nName"
			/// collects "abcdef" and leaves position at 'N'.
			/// </summary>
			private string ReadToken(char delimiter)
			{
				string result;
				if (this.position >= this.data.Length)
				{
					result = null;
				}
				else
				{
					int num = -1;
					bool lineBreak = false;
					this.buffer.zJ();
					int num2 = this.position;
					int num3 = this.data.Length - 1;
					for (int i = num2; i <= num3; i++)
					{
						byte b = this.data[i];
						if (b != 32 || this.buffer.zc() != 0)
						{
							if (b == (byte)delimiter)
							{
								num = i + 1;
								break;
							}
							if (b == 13 || b == 10)
							{
								lineBreak = true;
							}
							else
							{
								// After a line break, a leading space marks a continuation line
								// and is dropped; any other byte ends the token without being
								// consumed, so it starts the next name.
								if (lineBreak)
								{
									if (b != 32)
									{
										num = i;
										break;
									}
									lineBreak = false;
									continue;
								}
								this.buffer.y(b);
							}
						}
					}
					// When no stop is found, the rest of the data is consumed and the next call
					// returns null.
					if (num == -1)
					{
						num = this.data.Length;
					}
					this.position = num;
					result = StringUtil.rm(this.buffer.zq(), "utf-8");
				}
				return result;
			}
		}

		/// <summary>
		/// Expected digest bytes, plus the attribute name that VerifyDigest matches to pick the
		/// hash.
		/// </summary>
		internal sealed class DigestEntry
		{
			public string Algorithm;

			public byte[] Digest;
		}
	}
}
