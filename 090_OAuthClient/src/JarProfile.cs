/*
 * Reads named profiles out of an archive at a file path or HTTP location, optionally checking the
 * archive's signature chain before returning a profile's UTF-8 text. Each public operation opens
 * the package, attaches a fresh JarExtractor, indexes entries and extracts only the files it needs
 * into memory, then releases the extractor in a finally block. ManifestReader parses the attribute
 * lines of the manifest and the signature file, and DigestEntry carries an algorithm name and an
 * expected digest between the verification helpers. A downloaded package's temp path, the parsed
 * manifest properties and the profile entry list are all kept on the instance after first use.
 */
using System;
using System.IO;

namespace OAuthClient
{
	internal partial class JarProfile : ProfileSource
	{
		/// <summary>
		/// Package path or URL; OpenPackage requires it to be non-empty.
		/// </summary>
		private string location;

		/// <summary>
		/// Local copy of a downloaded package, set only after a complete download; DeleteTempFile
		/// removes the file.
		/// </summary>
		private string tempFilePath;

		/// <summary>
		/// Canonical spellings that NormalizeKey restores for manifest attribute names.
		/// </summary>
		private static string[] KnownKeys;

		/// <summary>
		/// Cached result of GetSignedFileNames.
		/// </summary>
		private ItemList<string> signedFileNames;

		/// <summary>
		/// Main-section manifest attributes, filled by GetProfileProperties or by a verified
		/// ReadProfile.
		/// </summary>
		private VariableDictionary<string, string> profileProperties;

		internal sealed partial class JarExtractor : IJarArchiveHandler
		{
			/// <summary>
			/// Root-level profile entries found by IndexEntries; it is null until the first call,
			/// which makes indexing run only once.
			/// </summary>
			private ItemList<string> entryNames;

			private string signatureFileName;

			private string signatureBlockName;

			private string manifestFileName;

			/// <summary>
			/// Extracted file contents keyed by upper-cased entry name.
			/// </summary>
			private VariableDictionary<string, byte[]> entries;

			private BinaryValue stream;

			private JarArchiveReader reader;

			/// <summary>
			/// Name and bytes of the entry being extracted; OnFileStart sets them up and OnFileEnd
			/// clears them.
			/// </summary>
			private string currentFile;

			private ByteBuffer2 currentBuffer;

			/// <summary>
			/// First failure seen during extraction; ExtractAll throws it once the reader returns.
			/// </summary>
			private System.Exception error;

			public JarExtractor() : base()
			{
				entries = new VariableDictionary<string, byte[]>();
			}

			/// <summary>
			/// The reader is opened only on the first call, and later calls ignore their argument.
			/// The extractor registers itself as the reader's callback handler.
			/// </summary>
			public void Attach(BinaryValue source)
			{
				if (reader == null)
				{
					reader = new JarArchiveReader(this, this);
					reader.Open(source);
					stream = source;
				}
			    return;
			}

			/// <summary>
			/// Disposes the reader, then closes the underlying stream; each step is skipped if
			/// Attach never set that field.
			/// </summary>
			public void Release()
			{
				if (reader != null)
				{
					reader.Dispose();
				}
				if (stream != null)
				{
					stream.CloseStream();
				}
			    return;
			}

			/// <summary>
			/// Classifies each entry once. Root entries (no folder, or "\" or "/") ending in .rsd
			/// or .mirorel are profile candidates. Entries in META-INF are matched by extension,
			/// and a later .rsa or .dsa entry replaces an earlier one as the signature block.
			/// </summary>
			public void IndexEntries()
			{
				if (entryNames == null)
				{
					entryNames = new ItemList<string>();
					reader.ReadDirectory();
					int count = reader.GetEntryCount();
					int index = 0;
					while (index < count)
					{
						string entryName = reader.GetEntryName(index);
						string folder = StringUtil2.GetDirectoryName(entryName);
						if ((StringUtil2.IsNullOrEmpty(folder) || StringUtil2.EqualsIgnoreCase("\\", folder)) || StringUtil2.EqualsIgnoreCase("/", folder))
						{
							if (!StringUtil2.EndsWith(entryName, ".rsd", true))
							{
								if (StringUtil2.EndsWith(entryName, ".mirorel", true))
								{
									entryNames.Add(reader.GetEntryName(index));
								}
							}
							else
							{
								entryNames.Add(reader.GetEntryName(index));
							}
						}
						else if (StringUtil2.EqualsIgnoreCase("META-INF", folder))
						{
							if (StringUtil2.EndsWith(entryName, ".sf", true))
							{
								signatureFileName = reader.GetEntryName(index);
							}
							else if (StringUtil2.EndsWith(entryName, ".rsa", true))
							{
								signatureBlockName = reader.GetEntryName(index);
							}
							else if (StringUtil2.EndsWith(entryName, ".dsa", true))
							{
								signatureBlockName = reader.GetEntryName(index);
							}
							else if (StringUtil2.EndsWith(entryName, ".mf", true))
							{
								manifestFileName = reader.GetCurrentFileName();
							}
						}
						index++;
					}
				}
			    return;
			}

			/// <summary>
			/// fileNames is a "|"-separated list, as callers build it. With progress events on and
			/// file writing off, content arrives through OnWriteData instead of being written to
			/// disk. An empty list does nothing.
			/// </summary>
			public void ExtractAll(string fileNames)
			{
				if (!StringUtil2.IsNullOrEmpty(fileNames))
				{
					reader.SetConfig("writetoprogressevent=true");
					reader.SetConfig("WriteToFile=false");
					reader.SetConfig("FilenamesCaseSensitive=false");
					reader.ExtractFiles(fileNames);
					// Errors raised inside callbacks are only recorded there, so they surface here
					// after extraction finishes.
					if (error != null)
					{
						throw ErrorFactory.CreateWithCause("JarProfile", "Unable to extract the files", error, new object[0]);
					}
				}
			    return;
			}

			public ItemList<string> GetSignatureBlocks()
			{
				return entryNames;
			}

			public string GetSignatureBlockName()
			{
				return signatureBlockName;
			}

			public string GetSignatureFileName()
			{
				return signatureFileName;
			}

			public string GetManifestFileName()
			{
				return manifestFileName;
			}

			/// <summary>
			/// Upper-casing matches the keys stored by OnFileEnd, so lookups ignore case; returns
			/// null for names that were never extracted.
			/// </summary>
			public byte[] GetEntryBytes(string fileName)
			{
				if (!StringUtil2.IsNullOrEmpty(fileName))
				{
					string key = fileName.ToUpper();
					if (entries.ContainsKey(key))
					{
						return entries.Get(key);
					}
				}
				return null;
			}

			/// <summary>
			/// A failure while buffering is stored instead of thrown, so the reader's callback
			/// sequence goes on; ExtractAll reports it.
			/// </summary>
			public void OnWriteData(byte[] data, string fileName, long position, int length)
			{
				currentFile = fileName;
				try
				{
					currentBuffer.AppendBytes(data);
				}
				catch (System.Exception ex)
				{
					error = ex;
				}
			    return;
			}

			public void OnExtractError(string description, int errorCode, int index, string fileName, bool[] skip)
			{
				// Only the first extraction error is kept, so later errors do not hide its cause.
				if (error == null)
				{
					error = new System.Exception(StringUtil2.Format("Unable to extract '{0}' file. Error[{1}]: {2}.", new string[]
					{
						fileName,
						string.Concat(errorCode),
						description
					}));
				}
			    return;
			}

			public void OnFileList(string[] fileNames, bool[] skip)
			{
			}

			/// <summary>
			/// Starts a fresh buffer for each entry; currentFile stays null until OnWriteData names
			/// it.
			/// </summary>
			public void OnFileStart(int index, bool[] skip)
			{
				currentFile = null;
				currentBuffer = new ByteBuffer2();
			}

			public void OnFileEnd(int index)
			{
				// An entry whose data callback never ran has no currentFile and is not stored.
				if (!StringUtil2.IsNullOrEmpty(currentFile))
				{
					entries.Set(currentFile.ToUpper(), currentBuffer.ToArray());
				}
				currentFile = null;
				currentBuffer = null;
			}
		}

		/// <summary>
		/// Sequential reader over manifest-style "Key: value" text; each ReadNextAttribute consumes
		/// one attribute, and GetKey and GetValue return it until the next call.
		/// </summary>
		internal sealed class ManifestReader
		{
			private byte[] data;

			private int position;

			private string key;

			private string value;

			private ByteBuffer2 buffer;

			public ManifestReader(byte[] content)
			{
				data = content;
				position = 0;
				buffer = new ByteBuffer2();
			}

			public string GetKey()
			{
				return key;
			}

			public string GetValue()
			{
				return value;
			}

			/// <summary>
			/// Returns false only when the data is used up before a key starts. The value is read
			/// with a NUL terminator, which normally never occurs, so it runs to the end of the
			/// logical line.
			/// </summary>
			public bool ReadNextAttribute()
			{
				key = ReadToken(':');
				if (key == null)
				{
					return false;
				}
				value = ReadToken('\0');
				return true;
			}

			/// <summary>
			/// Reads from position up to the terminator or the end of the logical line. Spaces
			/// before the first kept byte are dropped. CR or LF starts a line break: a following
			/// space marks a continuation line (the space is dropped), and any other byte ends the
			/// token without being consumed. Example: value bytes " a\r\n bc\r\nX: y" give "abc"
			/// and leave position at "X".
			/// </summary>
			private string ReadToken(char terminator)
			{
				if (position >= data.Length)
				{
					return null;
				}
				int next = -1;
				byte current;
				bool lineBreak = false;
				buffer.Reset();
				int n = position;
				do
				{
					current = data[n];
					// A space (32) is skipped only while nothing has been collected yet.
					if (current != 32 || buffer.GetLength() != 0)
					{
						if (current == (byte)terminator)
						{
							next = n + 1;
							break;
						}
						else if (current == 13 || current == 10)
						{
							lineBreak = true;
						}
						else if (!lineBreak)
						{
							buffer.AppendByte(current);
						}
						else if (current != 32)
						{
							next = n;
							break;
						}
						else
						{
							lineBreak = false;
						}
					}
					n++;
				}
				while (n < data.Length);
				// No terminator or new line was found, so the token ran to the end and the next
				// call returns null.
				if (next == -1)
				{
					next = data.Length;
				}
				position = next;
				return StringUtil2.GetString(buffer.ToArray(), "utf-8");
			}
		}

		/// <summary>
		/// Expected digest for one check: algorithm holds the full attribute name, whose prefix
		/// CheckDigest uses to pick the hash, and digest holds the decoded Base64 bytes.
		/// </summary>
		internal sealed class DigestEntry
		{
			public string algorithm;

			public byte[] digest;

			public DigestEntry() : base()
			{
			}
		}

		public JarProfile(string location) : base()
		{
			this.location = location;
		}

		/// <summary>
		/// KnownKeys must stay non-empty, because NormalizeKey reads its first element before it
		/// checks the length.
		/// </summary>
		static JarProfile()
		{
			string[] array = new string[7]
			{
				"AppCfg",
				"ConnectionDefaults",
				"RequiredProperties",
				"SensitiveProfileProps",
				"TestQuery",
				"TestTable",
				"Updated"
			};
			JarProfile.KnownKeys = array;
		}

		/// <summary>
		/// The list comes from the extractor's index of root .rsd and .mirorel entries and is
		/// cached, so the archive is opened only on the first call.
		/// </summary>
		public ItemList<string> GetSignedFileNames()
		{
			JarProfile.JarExtractor extractor;
			if (signedFileNames == null)
			{
				extractor = new JarProfile.JarExtractor();
				try
				{
					BinaryValue stream = OpenPackage();
					extractor.Attach(stream);
					extractor.IndexEntries();
					signedFileNames = extractor.GetSignatureBlocks();
				}
				finally
				{
					// Release failures are swallowed, so they cannot replace an exception from the
					// try block or discard the result.
					try
					{
						extractor.Release();
					}
					catch (System.Exception)
					{
					}
				}
			}
			return signedFileNames;
		}

		/// <summary>
		/// Only the manifest is extracted; an archive without one yields an empty dictionary, which
		/// is cached too.
		/// </summary>
		public VariableDictionary<string, string> GetProfileProperties()
		{
			JarProfile.JarExtractor extractor;
			if (profileProperties == null)
			{
				extractor = new JarProfile.JarExtractor();
				try
				{
					BinaryValue stream = OpenPackage();
					extractor.Attach(stream);
					extractor.IndexEntries();
					string manifestName = extractor.GetManifestFileName();
					if (StringUtil2.IsNullOrEmpty(manifestName))
					{
						profileProperties = new VariableDictionary<string, string>();
					}
					else
					{
						extractor.ExtractAll(manifestName);
						byte[] manifest = extractor.GetEntryBytes(manifestName);
						profileProperties = ParseManifest(manifest);
					}
				}
				finally
				{
					try
					{
						extractor.Release();
					}
					catch (System.Exception)
					{
					}
				}
			}
			return profileProperties;
		}

		/// <summary>
		/// Not cached: each call reopens the archive. Returns null for an archive without a
		/// signature block. With verifySignature, the block is verified against the .SF file and
		/// the verification result is returned; otherwise only the block is read and its signer
		/// thumbprint is returned.
		/// </summary>
		public string GetSignatureThumbprint(bool verifySignature)
		{
			JarProfile.JarExtractor extractor = new JarProfile.JarExtractor();
			string result;
			try
			{
				BinaryValue stream = OpenPackage();
				extractor.Attach(stream);
				extractor.IndexEntries();
				string blockName = extractor.GetSignatureBlockName();
				if (StringUtil2.IsNullOrEmpty(blockName))
				{
					result = null;
				}
				else if (verifySignature)
				{
					string signatureName = extractor.GetSignatureFileName();
					if (StringUtil2.IsNullOrEmpty(signatureName))
					{
						throw ErrorFactory.Create("JarProfile", "Unable to find the signature file in the profile archive.", new object[0]);
					}
					extractor.ExtractAll(signatureName + "|" + blockName);
					byte[] signatureFile = extractor.GetEntryBytes(signatureName);
					byte[] signatureBlock = extractor.GetEntryBytes(blockName);
					if (signatureFile == null || signatureBlock == null)
					{
						throw ErrorFactory.Create("JarProfile", "Unable to find the signature file or digital signature in the profile archive.", new object[0]);
					}
					string text = GetThumbprint(signatureFile, signatureBlock);
					result = text;
				}
				else
				{
					extractor.ExtractAll(blockName);
					byte[] signatureBlock = extractor.GetEntryBytes(blockName);
					if (signatureBlock == null)
					{
						throw ErrorFactory.Create("JarProfile", "Unable to read the digital signature file.", new object[0]);
					}
					string text = GetThumbprint(null, signatureBlock);
					result = text;
				}
			}
			finally
			{
				try
				{
					extractor.Release();
				}
				catch (System.Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the named entry's text decoded as UTF-8. Checks run only when verifySignature is
		/// true and the archive has a signature block; in every other case the entry is extracted
		/// without checks.
		/// </summary>
		public string ReadProfile(string profileName, bool verifySignature)
		{
			if (StringUtil2.IsNullOrEmpty(profileName))
			{
				throw ErrorFactory.Create("JarProfile", "The profile name is empty.", new object[0]);
			}
			JarProfile.JarExtractor extractor = new JarProfile.JarExtractor();
			try
			{
				BinaryValue stream = OpenPackage();
				extractor.Attach(stream);
				string blockName = null;
				// Without verification the archive is not indexed, so blockName stays null and the
				// unverified branch runs.
				if (verifySignature)
				{
					extractor.IndexEntries();
					blockName = extractor.GetSignatureBlockName();
				}
				byte[] content;
				if (!StringUtil2.IsNullOrEmpty(blockName))
				{
					string signatureName = extractor.GetSignatureFileName();
					string manifestName = extractor.GetManifestFileName();
					if (StringUtil2.IsNullOrEmpty(signatureName) || StringUtil2.IsNullOrEmpty(manifestName))
					{
						throw ErrorFactory.Create("JarProfile", "Unable to find the signature file or manifest in the profile archive.", new object[0]);
					}
					// All four entries are extracted in one call, so the archive is read once.
					extractor.ExtractAll(StringUtil2.Format("{0}|{1}|{2}|{3}", new string[]
					{
						profileName,
						blockName,
						signatureName,
						manifestName
					}));
					byte[] signatureBlock = extractor.GetEntryBytes(blockName);
					byte[] signatureFile = extractor.GetEntryBytes(signatureName);
					byte[] manifest = extractor.GetEntryBytes(manifestName);
					if (signatureBlock == null || signatureFile == null || manifest == null)
					{
						throw ErrorFactory.Create("JarProfile", "Unable to find the signature file, digital signature or manifest file in the profile archive.", new object[0]);
					}
					// The checks run from the outside in: the block must sign the .SF file, the
					// .SF file must hold the manifest's digest, and the manifest section must
					// vouch for the profile's bytes. Each failure throws.
					if (!VerifySignature(signatureFile, signatureBlock))
					{
						throw ErrorFactory.Create("JarProfile", "Invalid signature digest for .SF file.", new object[0]);
					}
					if (!VerifyManifestDigest(manifest, signatureFile))
					{
						throw ErrorFactory.Create("JarProfile", "Invalid signature digest for .MF file.", new object[0]);
					}
					content = extractor.GetEntryBytes(profileName);
					if (content == null)
					{
						throw ErrorFactory.Create("JarProfile", "Unable to find the '{0}' profile in the profile archive.", new object[]
						{
							profileName
						});
					}
					if (!VerifyFileDigest(profileName, content, signatureFile, manifest))
					{
						throw ErrorFactory.Create("JarProfile", "Invalid signature digest for '{0}' file.", new object[]
						{
							profileName
						});
					}
					// The verified manifest also fills the property cache if it is still empty.
					if (profileProperties == null)
					{
						VariableDictionary<string, string> properties = ParseManifest(manifest);
						profileProperties = properties;
					}
				}
				else
				{
					extractor.ExtractAll(profileName);
					content = extractor.GetEntryBytes(profileName);
				}
				if (content == null)
				{
					throw ErrorFactory.Create("JarProfile", "Unable to find the '{0}' profile in the profile archive.", new object[]
					{
						profileName
					});
				}
				string text = StringUtil2.GetString(content, "utf-8");
				return text;
			}
			finally
			{
				try
				{
					extractor.Release();
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// Any error while loading properties makes every name count as sensitive. Otherwise a name
		/// is sensitive when it matches, case ignored, an item of the comma-separated
		/// "SensitiveProfileProps" attribute.
		/// </summary>
		public bool IsSensitiveProperty(string propertyName)
		{
			try
			{
				VariableDictionary<string, string> properties = GetProfileProperties();
				if (properties.ContainsKey("SensitiveProfileProps"))
				{
					string[] array = StringUtil2.Split(properties.Get("SensitiveProfileProps"), ",");
					int i = 0;
					while (i < array.Length)
					{
						if (StringUtil2.EqualsIgnoreCase(propertyName, array[i]))
						{
							return true;
						}
						i++;
					}
				}
				return false;
			}
			catch (System.Exception)
			{
			}
			return true;
		}

		/// <summary>
		/// Rebuilds the connection string as "name=value;" pairs, with sensitive values replaced by
		/// mask. Example: "User=a;Password=b" with Password sensitive and mask "***" gives
		/// "User=a;Password=***;". If anything throws, only the mask is returned.
		/// </summary>
		public string BuildPropertyString(string connectionString, string mask)
		{
			string result = "";
			try
			{
				HeaderCollection values = ProviderUtilities.ParseKeyValues(connectionString);
				AttributeEnumerator keys = values.GetKeys();
				while (keys.MoveNext())
				{
					string name = (string)keys.GetCurrent();
					if (IsSensitiveProperty(name))
					{
						result = result + name + "=" + mask + ";";
					}
					else
					{
						result = result + name + "=" + values.GetValue(name) + ";";
					}
				}
			}
			catch (System.Exception)
			{
				return mask;
			}
			return result;
		}

		/// <summary>
		/// Deletion errors are ignored, and tempFilePath keeps its value.
		/// </summary>
		public void DeleteTempFile()
		{
			if (tempFilePath != null)
			{
				try
				{
					StringUtil2.DeleteFile(tempFilePath);
				}
				catch (System.Exception)
				{
				}
			}
		    return;
		}

		/// <summary>
		/// Returns the KnownKeys spelling for a case-insensitive match, or else the key unchanged;
		/// for example "testquery" becomes "TestQuery".
		/// </summary>
		private static string NormalizeKey(string key)
		{
			int i = 0;
			do
			{
				string text;
				if (StringUtil2.EqualsIgnoreCase(text = KnownKeys[i], key))
				{
					return text;
				}
				i++;
			}
			while (i < KnownKeys.Length);
			return key;
		}

		/// <summary>
		/// Reads only the main section: parsing stops at the first "Name" attribute, which starts
		/// the per-file sections. A repeated key keeps its last value.
		/// </summary>
		private VariableDictionary<string, string> ParseManifest(byte[] manifest)
		{
			JarProfile.ManifestReader reader = new JarProfile.ManifestReader(manifest);
			VariableDictionary<string, string> result = new VariableDictionary<string, string>();
			while (reader.ReadNextAttribute())
			{
				if (StringUtil2.EqualsIgnoreCase("NAME", reader.GetKey()))
				{
					break;
				}
				string key = NormalizeKey(reader.GetKey());
				result.Set(key, reader.GetValue());
			}
			return result;
		}

		/// <summary>
		/// Returns an open read stream. A location whose URI scheme starts with "http" is
		/// downloaded once per instance to a temp file named by a hash of the location, and later
		/// calls reuse that file. A location that is not a parsable URI, or that has another
		/// scheme, is opened directly as given.
		/// </summary>
		private BinaryValue OpenPackage()
		{
			string text = location;
			if (StringUtil2.IsNullOrEmpty(text))
			{
				throw ErrorFactory.Create("JarProfile", "Unable to open profile package, the 'Location' property is required.", new object[0]);
			}
			bool flag = false;
			try
			{
				Uri uri = new Uri(text);
				if (StringUtil2.StartsWith(uri.Scheme, "http", true))
				{
					flag = true;
				}
			}
			catch (System.Exception)
			{
			}
			if (flag)
			{
				if (StringUtil2.IsNullOrEmpty(tempFilePath))
				{
					// Checked again under the instance lock, so concurrent callers download only
					// once.
					lock (this)
					{
						if (StringUtil2.IsNullOrEmpty(tempFilePath))
						{
							StreamHasher hasher = new StreamHasher();
							hasher.WriteString(location);
							string cachePath = StringUtil2.CombinePath(Path.GetTempPath(), hasher.ComputeHash());
							// A file already at this path is deleted before the download, never
							// reused.
							if (StringUtil2.FileExists(cachePath))
							{
								StringUtil2.DeleteFile(cachePath);
							}
							BinaryValue input = null;
							BinaryValue output = null;
							try
							{
								input = (BinaryValue)new HttpFileService().Open(text, "r", false);
								output = (BinaryValue)FileLoader.OpenFile(ViewFileFormat.Default, cachePath, 2, true);
								byte[] array = new byte[10240];
								int read;
								while ((read = input.ReadBytes(array, 0, 10240)) > 0)
								{
									output.WriteBytes(array, 0, read);
								}
								// Set only after the full copy, so a failed download leaves no
								// path recorded.
								tempFilePath = cachePath;
							}
							catch (System.Exception ex)
							{
								// The partial file is removed before the original exception is
								// rethrown.
								try
								{
									StringUtil2.DeleteFile(cachePath);
								}
								catch (System.Exception)
								{
								}
								throw ex;
							}
							finally
							{
								if (input != null)
								{
									try
									{
										input.CloseStream();
									}
									catch (System.Exception)
									{
									}
								}
								if (output != null)
								{
									try
									{
										output.CloseStream();
									}
									catch (System.Exception)
									{
									}
								}
							}
						}
					}
				}
				text = tempFilePath;
			}
			return (BinaryValue)new DefaultScriptLoader(null).Open(text, "r", false);
		}

		/// <summary>
		/// Without a .SF file, the block alone is asked for its signer certificates' thumbprint.
		/// With one, the block is verified against it and the verification result is returned.
		/// </summary>
		private string GetThumbprint(byte[] signatureFile, byte[] signatureBlock)
		{
			if (signatureFile == null)
			{
				CertificateManager certificates = new CertificateManager();
				return certificates.Config("SignerCertsThumbprint=" + StringUtil2.ToBase64String(signatureBlock));
			}
			CertificateManager verifier = new CertificateManager();
			verifier.Config("VerifyMessageSignature=" + StringUtil2.ToBase64String(signatureFile) + "," + StringUtil2.ToBase64String(signatureBlock));
			return verifier.GetResult();
		}

		/// <summary>
		/// A non-empty verification result counts as a valid signature.
		/// </summary>
		private bool VerifySignature(byte[] signatureFile, byte[] signatureBlock)
		{
			CertificateManager verifier = new CertificateManager();
			verifier.Config("VerifyMessageSignature=" + StringUtil2.ToBase64String(signatureFile) + "," + StringUtil2.ToBase64String(signatureBlock));
			return !StringUtil2.IsNullOrEmpty(verifier.GetResult());
		}

		/// <summary>
		/// Uses the first .SF attribute whose name ends with "-DIGEST-MANIFEST" (case ignored). Its
		/// full name, e.g. "SHA-256-Digest-Manifest", becomes the algorithm, which CheckDigest
		/// matches by prefix. A missing attribute throws.
		/// </summary>
		private bool VerifyManifestDigest(byte[] manifest, byte[] signatureFile)
		{
			string algorithm = null;
			string value = null;
			JarProfile.ManifestReader reader = new JarProfile.ManifestReader(signatureFile);
			while (reader.ReadNextAttribute())
			{
				string key = reader.GetKey();
				if (StringUtil2.EndsWith(key, "-DIGEST-MANIFEST", true))
				{
					algorithm = key;
					value = reader.GetValue();
					break;
				}
			}
			if (StringUtil2.IsNullOrEmpty(algorithm) || StringUtil2.IsNullOrEmpty(value))
			{
				throw ErrorFactory.Create("JarProfile", "Unable to find the 'DIGEST-MANIFEST' attribute in .SF file.", new object[0]);
			}
			byte[] array = StringUtil2.FromBase64String(value);
			JarProfile.DigestEntry entry = new JarProfile.DigestEntry();
			entry.algorithm = algorithm;
			entry.digest = array;
			return CheckDigest(entry, manifest);
		}

		/// <summary>
		/// Throws instead of returning false when no digest is found, so false only means a digest
		/// mismatch.
		/// </summary>
		private bool VerifyFileDigest(string fileName, byte[] content, byte[] signatureFile, byte[] manifest)
		{
			JarProfile.DigestEntry entry = this.GetManifestDigest(fileName, manifest, signatureFile);
			if (entry != null && entry.algorithm != null && entry.digest != null)
			{
				return CheckDigest(entry, content);
			}
			throw ErrorFactory.Create("JarProfile", "Unable to find the '{0}' digest in the .MF file", new object[]
			{
				fileName
			});
		}

		/// <summary>
		/// Accepts only algorithm names starting with "SHA1" or "SHA-256". The raw hash, with
		/// output encoding off, is compared byte by byte with the expected digest.
		/// </summary>
		private bool CheckDigest(JarProfile.DigestEntry entry, byte[] content)
		{
			HmacSigner hasher = new HmacSigner();
			if (StringUtil2.StartsWith(entry.algorithm, "SHA1", true))
			{
				hasher.SetAlgorithm(0);
			}
			else if (StringUtil2.StartsWith(entry.algorithm, "SHA-256", true))
			{
				hasher.SetAlgorithm(2);
			}
			else
			{
				throw ErrorFactory.Create("JarProfile", "Unsupported algorithm '{0}'.", new object[]
				{
					entry.algorithm
				});
			}
			hasher.Input(content, 0, content.Length);
			hasher.SetEncodeOutput(false);
			hasher.Compute();
			byte[] array = hasher.GetResult();
			return BytesEqual(entry.digest, array);
		}

		/// <summary>
		/// Checks the manifest section for fileName against the .SF file's digest for that name
		/// before relying on the manifest's own digest of the file, which it returns.
		/// </summary>
		private JarProfile.DigestEntry GetManifestDigest(string fileName, byte[] manifest, byte[] signatureFile)
		{
			byte[] array = GetManifestSection(manifest, fileName);
			if (array == null)
			{
				throw ErrorFactory.Create("JarProfile", "Unable to find the '{0}' digest in the .MF file", new object[]
				{
					fileName
				});
			}
			JarProfile.DigestEntry entry = FindSignatureDigest(fileName, signatureFile);
			if (entry != null && entry.algorithm != null && entry.digest != null)
			{
				if (!CheckDigest(entry, array))
				{
					throw ErrorFactory.Create("JarProfile", "Invalid signature file digest.", new object[0]);
				}
				return FindManifestDigest(fileName, manifest);
			}
			throw ErrorFactory.Create("JarProfile", "Unable find the '{0}' digest in the .SF file.", new object[]
			{
				fileName
			});
		}

		/// <summary>
		/// Finds the attribute whose value equals fileName, normally the "Name" line, and takes the
		/// attribute after it as the algorithm and the Base64 digest. Returns null if no attribute
		/// follows.
		/// </summary>
		private JarProfile.DigestEntry FindSignatureDigest(string fileName, byte[] signatureFile)
		{
			JarProfile.ManifestReader reader = new JarProfile.ManifestReader(signatureFile);
			while (reader.ReadNextAttribute())
			{
				if (StringUtil2.EqualsIgnoreCase(reader.GetValue(), fileName) && reader.ReadNextAttribute())
				{
					JarProfile.DigestEntry entry = new JarProfile.DigestEntry();
					entry.algorithm = reader.GetKey();
					entry.digest = StringUtil2.FromBase64String(reader.GetValue());
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as FindSignatureDigest, run over the manifest.
		/// </summary>
		private JarProfile.DigestEntry FindManifestDigest(string fileName, byte[] manifest)
		{
			JarProfile.ManifestReader reader = new JarProfile.ManifestReader(manifest);
			while (reader.ReadNextAttribute())
			{
				if (StringUtil2.EqualsIgnoreCase(reader.GetValue(), fileName) && reader.ReadNextAttribute())
				{
					JarProfile.DigestEntry entry = new JarProfile.DigestEntry();
					entry.algorithm = reader.GetKey();
					entry.digest = StringUtil2.FromBase64String(reader.GetValue());
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the manifest bytes from the start of the line that holds the first
		/// case-insensitive match of fileName, through the blank line ending its section,
		/// inclusive. Returns null if the name is absent or its line never ends.
		/// </summary>
		private byte[] GetManifestSection(byte[] manifest, string fileName)
		{
			int num = IndexOfIgnoreCase(manifest, StringUtil2.GetBytes(fileName, "utf-8"));
			if (num > -1)
			{
				int num2 = FindLineStart(manifest, num);
				int num3 = FindSectionEnd(manifest, num);
				if (num3 <= -1)
				{
					return null;
				}
				byte[] array = new byte[num3 + 1 - num2];
				Array.Copy(manifest, num2, array, 0, array.Length);
				return array;
			}
			return null;
		}

		/// <summary>
		/// Scans backwards from offset; returns the index after the nearest CR or LF, or 0 at the
		/// start of the data.
		/// </summary>
		private static int FindLineStart(byte[] data, int offset)
		{
			for (int num = offset; num > -1; num--)
			{
				byte current = data[num];
				if (current == 13 || current == 10)
				{
					return num + 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Steps line by line from offset until a line is followed by an empty one, and returns the
		/// last index of that empty line's terminator. Example: for "N\r\nD\r\n\r\n" from 0 it
		/// returns 7. If the data ends first, the last line end found is returned; -1 means the
		/// line at offset never ends.
		/// </summary>
		private static int FindSectionEnd(byte[] data, int offset)
		{
			int num = FindLineEnd(data, offset);
			while (num != -1)
			{
				if (num + 1 >= data.Length)
				{
					break;
				}
				byte next = data[num + 1];
				num = FindLineEnd(data, num + 1);
				if (next == 13 || next == 10)
				{
					break;
				}
			}
			return num;
		}

		/// <summary>
		/// Returns the index of the line terminator's last byte: an LF, the LF of a CRLF, or a lone
		/// CR. Returns -1 if the data ends first.
		/// </summary>
		private static int FindLineEnd(byte[] data, int offset)
		{
			int num = offset;
			while (true)
			{
				if (num >= data.Length)
				{
					return -1;
				}
				byte current = data[num];
				if (current == 10)
				{
					break;
				}
				if (current == 13)
				{
					if (!(num + 1 < data.Length) || data[num + 1] != 10)
					{
						return num;
					}
					return num + 1;
				}
				num++;
			}
			return num;
		}

		/// <summary>
		/// Folds case for ASCII letters only: a data letter matches the pattern byte of the other
		/// case, and all other bytes must match exactly. Returns -1 as soon as a candidate would
		/// run past the end.
		/// </summary>
		private static int IndexOfIgnoreCase(byte[] data, byte[] pattern)
		{
			if (data == null || pattern == null)
			{
				return -1;
			}
			int num = data.Length;
			int num2 = pattern.Length;
			if (num < num2)
			{
				return -1;
			}
			for (int i = 0; i < num; i++)
			{
				int num3 = 0;
				while (num3 < num2)
				{
					if (i + num3 >= num)
					{
						return -1;
					}
					if (data[i + num3] != pattern[num3])
					{
						byte current = data[i + num3];
						if (97 <= current && current <= 122)
						{
							if (current - 32 != pattern[num3])
							{
								break;
							}
						}
						else if (65 > current || current > 90 || current + 32 != pattern[num3])
						{
							break;
						}
					}
					num3++;
				}
				if (num3 == num2)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Two nulls compare equal; otherwise the lengths and every byte must match.
		/// </summary>
		private static bool BytesEqual(byte[] first, byte[] second)
		{
			if (first == null && second == null)
			{
				return true;
			}
			if (first == null || second == null)
			{
				return false;
			}
			int num = first.Length;
			if (num != second.Length)
			{
				return false;
			}
			for (int i = 0; i < num; i++)
			{
				if (first[i] != second[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
