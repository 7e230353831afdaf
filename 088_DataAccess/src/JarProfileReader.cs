using EvdeFen.Sql;
namespace DataAccess {
  internal class JarProfileReader: IQueryTextBuilder {
    internal sealed class ProfileExtractor: ArchiveReader {
      private ItemList2<string> resourceNames;
      private string signatureFileName;
      private string signatureBlockFileName;
      private string manifestFileName;
      private KeyValueMap<string, byte[]> entries;
      private ByteBuffer currentData;
      private string currentFile;
      private System.Exception extractError;
      private StreamWrapper stream;
      private ArchiveExtractor extractor;
      public ProfileExtractor() {
        this.entries = new KeyValueMap<string, byte[]>();
      }
      public void Open(StreamWrapper source) {
        if (extractor == null) {
          extractor = new ArchiveExtractor((ArchiveReader) this, ((object) (this)));
          extractor.q((System.IO.Stream) source);
          stream = source;
        }
      }
      public void Close() {
        if (extractor != null) {
          extractor.Dispose();
        }
        if (stream != null) {
          stream.CloseStream();
        }
      }
      public void Scan() {
        if (resourceNames == null) {
          resourceNames = new ItemList2<string>();
          extractor.R();
          int count = extractor.x();
          for (int index = 0; index < count; index++) {
            string name = extractor.Y(index);
            string folder = StringUtil.HU(name);
            if ((StringUtil.IsNullOrEmpty(folder) || StringUtil.Iq("\\", folder) || StringUtil.Iq("/", folder))) {
              if ((StringUtil.CC(name, ".rsd", true) || StringUtil.CC(name, ".mirorel", true))) {
                resourceNames.Add(extractor.Y(index));
              }
            } else if (StringUtil.Iq("META-INF", folder)) {
              if (StringUtil.CC(name, ".sf", true)) {
                signatureFileName = extractor.Y(index);
              } else if (StringUtil.CC(name, ".rsa", true)) {
                signatureBlockFileName = extractor.Y(index);
              } else if (StringUtil.CC(name, ".dsa", true)) {
                signatureBlockFileName = extractor.Y(index);
              } else if (StringUtil.CC(name, ".mf", true)) {
                manifestFileName = extractor.q();
              }
            }
          }
        }
      }
      public void Extract(string fileNames) {
        if (!StringUtil.IsNullOrEmpty(fileNames)) {
          extractor.i("writetoprogressevent=true");
          extractor.i("WriteToFile=false");
          extractor.U(fileNames);
          if (extractError != null) {
            throw ErrorFactory.Y("JarProfile", "Unable to extract the files", extractError, System.Array.Empty<object>());
          }
        }
      }
      public ItemList2<string> GetResources() {
        return this.resourceNames;
      }
      public string GetSignatureFileName() {
        return signatureBlockFileName;
      }
      public string GetSignatureBlockFileName() {
        return signatureFileName;
      }
      public string GetManifestFile() {
        return manifestFileName;
      }
      public byte[] GetEntryBytes(string name) {
        if (!StringUtil.IsNullOrEmpty(name)) {
          string key = name.ToUpper();
          if (this.entries.ContainsKey(((object) (key)))) {
            return this.entries.J(key);
          }
        }
        return null;
      }
      public void OnFileData(byte[] data, string fileName, long position, int length) {
        currentFile = fileName;
        try {
          currentData.AppendBytes(data);
        } catch (System.Exception ex) {
          extractError = ex;
        }
      }
      public void OnExtractError(string message, int errorCode, int index, string fileName, bool[] skip) {
        if (extractError == null) {
          extractError = new System.Exception(StringUtil.YR("Unable to extract \'{0}\' file. Error[{1}]: {2}.", new string[]{
            fileName,
            string.Concat(errorCode),
            message
          }));
        }
      }
      public void OnFileNames(string[] fileNames, bool[] skip) {
      }
      public void OnFileBegin(int index, bool[] skip) {
        currentFile = null;
        currentData = new ByteBuffer();
      }
      public void OnFileEnd(int index) {
        if (!StringUtil.IsNullOrEmpty(currentFile)) {
          this.entries.x(currentFile.ToUpper(), currentData.ToArray());
        }
        currentFile = null;
        currentData = null;
      }
    }

    internal sealed class ManifestReader {
      private byte[] data;
      private int position;
      private string key;
      private string value;
      private ByteBuffer buffer;
      public ManifestReader(byte[] content) {
        data = content;
        position = 0;
        this.buffer = new ByteBuffer();
      }
      public string GetKey() {
        return key;
      }
      public string GetValue() {
        return value;
      }
      public bool MoveNext() {
        key = ReadToken(':');
        if (key == null) {
          return false;
        }
        value = ReadToken('\0');
        return true;
      }
      private string ReadToken(char terminator) {
        if (position >= data.Length) {
          return null;
        }
        int next = -1;
        byte current;
        bool lineBreak = false;
        this.buffer.Reset();
        int index = position;
        while ((index < data.Length)) {
          current = data[index];
          if (((current != 32) || (this.buffer.GetLength() != 0))) {
            if (current == ((byte) terminator)) {
              next = index + 1;
              break;
            } else if ((current == 13) || (current == 10)) {
              lineBreak = true;
            } else if (lineBreak) {
              if (current == 32) {
                lineBreak = false;
              } else {
                next = index;
                break;
              }
            } else {
              this.buffer.AppendByte(current);
            }
          }
          index += 1;
        }
        if (next == -1) {
          next = data.Length;
        }
        position = next;
        return StringUtil.YC(this.buffer.ToArray(), "utf-8");
      }
    }

    internal sealed class DigestEntry {
      public string Name;
      public byte[] Digest;
    }

    private string location;
    private string downloadedFile;
    private ItemList2<string> resourceNames;
    private KeyValueMap<string, string> parameters;
    private static string[] KnownKeys = new string[]{
      "AppCfg",
      "ConnectionDefaults",
      "RequiredProperties",
      "TestQuery",
      "TestTable",
      "Updated"
    };
    public JarProfileReader(string profileLocation) {
      location = profileLocation;
    }
    public ItemList2<string> GetColumnNames() {
      if (resourceNames == null) {
        JarProfileReader.ProfileExtractor extractor = new JarProfileReader.ProfileExtractor();
        try {
          extractor.Open(this.OpenPackage());
          extractor.Scan();
          resourceNames = extractor.GetResources();
        } finally {
          try {
            extractor.Close();
          } catch (System.Exception) {
          }
        }
      }
      return resourceNames;
    }
    public KeyValueMap<string, string> GetParameters() {
      if (this.parameters == null) {
        JarProfileReader.ProfileExtractor extractor = new JarProfileReader.ProfileExtractor();
        try {
          extractor.Open(this.OpenPackage());
          extractor.Scan();
          string manifest = extractor.GetManifestFile();
          if (StringUtil.IsNullOrEmpty(manifest)) {
            this.parameters = new KeyValueMap<string, string>();
          } else {
            extractor.Extract(manifest);
            byte[] content = extractor.GetEntryBytes(manifest);
            this.parameters = this.ParseManifest(content);
          }
        } finally {
          try {
            extractor.Close();
          } catch (System.Exception) {
          }
        }
      }
      return this.parameters;
    }
    public string BuildFragment(bool verify) {
      JarProfileReader.ProfileExtractor extractor = new JarProfileReader.ProfileExtractor();
      string signatureBlock, signatureFile;
      byte[] signatureFileData, signatureBlockData;
      try {
        extractor.Open(this.OpenPackage());
        extractor.Scan();
        signatureBlock = extractor.GetSignatureFileName();
        if (!StringUtil.IsNullOrEmpty(signatureBlock)) {
          if (verify) {
            signatureFile = extractor.GetSignatureBlockFileName();
            if (StringUtil.IsNullOrEmpty(signatureFile)) {
              throw ErrorFactory.Y("JarProfile", "Unable to find the signature file in the profile archive.", System.Array.Empty<object>());
            }
            extractor.Extract((((signatureFile + "|") + signatureBlock)));
            signatureFileData = extractor.GetEntryBytes(signatureFile);
            signatureBlockData = extractor.GetEntryBytes(signatureBlock);
            if ((signatureFileData == null || signatureBlockData == null)) {
              throw ErrorFactory.Y("JarProfile", "Unable to find the signature file or digital signature in the profile archive.", System.Array.Empty<object>());
            }
            return GetSignerInfo(signatureFileData, signatureBlockData);
          }
          extractor.Extract(signatureBlock);
          byte[] blockData = extractor.GetEntryBytes(signatureBlock);
          if (blockData == null) {
            throw ErrorFactory.Y("JarProfile", "Unable to read the digital signature file.", System.Array.Empty<object>());
          }
          return GetSignerInfo(null, blockData);
        }
        return null;
      } finally {
        try {
          extractor.Close();
        } catch (System.Exception) {
        }
      }
    }
    public string BuildClause(string profileName, bool verify) {
      if (StringUtil.IsNullOrEmpty(profileName)) {
        throw ErrorFactory.Y("JarProfile", "The profile name is empty.", System.Array.Empty<object>());
      }
      JarProfileReader.ProfileExtractor extractor = new JarProfileReader.ProfileExtractor();
      try {
        extractor.Open(this.OpenPackage());
        byte[] profile;
        string signatureBlock = null;
        if (verify) {
          extractor.Scan();
          signatureBlock = extractor.GetSignatureFileName();
        }
        if (!StringUtil.IsNullOrEmpty(signatureBlock)) {
          string signatureFile = extractor.GetSignatureBlockFileName();
          string manifest = extractor.GetManifestFile();
          if ((StringUtil.IsNullOrEmpty(signatureFile) || StringUtil.IsNullOrEmpty(manifest))) {
            throw ErrorFactory.Y("JarProfile", "Unable to find the signature file or manifest in the profile archive.", System.Array.Empty<object>());
          }
          extractor.Extract(StringUtil.YR("{0}|{1}|{2}|{3}", new string[]{
            profileName,
            signatureBlock,
            signatureFile,
            manifest
          }));
          byte[] blockData = extractor.GetEntryBytes(signatureBlock);
          byte[] signatureFileData = extractor.GetEntryBytes(signatureFile);
          byte[] manifestData = extractor.GetEntryBytes(manifest);
          if ((((blockData == null || signatureFileData == null) || manifestData == null))) {
            throw ErrorFactory.Y("JarProfile", "Unable to find the signature file, digital signature or manifest file in the profile archive.", System.Array.Empty<object>());
          }
          if (!VerifySignatureFile(signatureFileData, blockData)) {
            throw ErrorFactory.Y("JarProfile", "Invalid signature digest for .SF file.", System.Array.Empty<object>());
          }
          if (!VerifyManifestDigest(manifestData, signatureFileData)) {
            throw ErrorFactory.Y("JarProfile", "Invalid signature digest for .MF file.", System.Array.Empty<object>());
          }
          profile = extractor.GetEntryBytes(profileName);
          if (profile == null) {
            throw ErrorFactory.Y("JarProfile", "Unable to find the \'{0}\' profile in the profile archive.", new object[]{
              profileName
            });
          }
          if (!this.VerifyEntryDigest(profileName, profile, signatureFileData, manifestData)) {
            throw ErrorFactory.Y("JarProfile", "Invalid signature digest for \'{0}\' file.", new object[]{
              profileName
            });
          }
          if (this.parameters == null) {
            this.parameters = this.ParseManifest(manifestData);
          }
        } else {
          extractor.Extract(profileName);
          profile = extractor.GetEntryBytes(profileName);
        }
        if (profile == null) {
          throw ErrorFactory.Y("JarProfile", "Unable to find the \'{0}\' profile in the profile archive.", new object[]{
            profileName
          });
        }
        return StringUtil.YC(profile, "utf-8");
      } finally {
        try {
          extractor.Close();
        } catch (System.Exception) {
        }
      }
    }
    public void ResetBuilder() {
      if (downloadedFile != null) {
        try {
          StringUtil.Hn(downloadedFile);
        } catch (System.Exception) {
        }
      }
    }
    private static string NormalizeKey(string key) {
      int index = 0;
      while ((index < KnownKeys.Length)) {
        string known = KnownKeys[index];
        if (StringUtil.Iq(known, key)) {
          return known;
        }
        index += 1;
      }
      return key;
    }
    private KeyValueMap<string, string> ParseManifest(byte[] content) {
      JarProfileReader.ManifestReader reader = new JarProfileReader.ManifestReader(content);
      KeyValueMap<string, string> result = new KeyValueMap<string, string>();
      while (reader.MoveNext()) {
        if (StringUtil.Iq("NAME", reader.GetKey())) {
          break;
        }
        string key = NormalizeKey(reader.GetKey());
        result.x(key, reader.GetValue());
      }
      return result;
    }
    private StreamWrapper OpenPackage() {
      string path = location;
      if (StringUtil.IsNullOrEmpty(path)) {
        throw ErrorFactory.Y("JarProfile", "Unable to open profile package, the \'Location\' property is required.", System.Array.Empty<object>());
      }
      bool isHttp = false;
      try {
        System.Uri uri = new System.Uri(path);
        isHttp = StringUtil.CS(uri.Scheme, "http", true);
      } catch (System.Exception ) {
      }
      if (isHttp) {
        if (StringUtil.IsNullOrEmpty(downloadedFile)) {
          lock (this) {
            if (StringUtil.IsNullOrEmpty(downloadedFile)) {
              Hasher128 hasher = new Hasher128();
              hasher.WriteString(location);
              string tempFile = StringUtil.o(System.IO.Path.GetTempPath(), hasher.GetDigestString());
              if (StringUtil.C(tempFile)) {
                StringUtil.Hn(tempFile);
              }
              StreamWrapper input = null;
              StreamWrapper output = null;
              try {
                input = (StreamWrapper) new HttpFileSystem().OpenStream(path, "r", false);
                output = (StreamWrapper) FileWriter.C(FileUtilitiesOptions.w, tempFile, 2, true);
                int read;
                byte[] buffer = new byte[10240];
                while (((read = input.Read(buffer, 0, 10240)) > 0)) {
                  output.Write(buffer, 0, read);
                }
                downloadedFile = tempFile;
              } catch (System.Exception ex) {
                try {
                  StringUtil.Hn(tempFile);
                } catch (System.Exception ) {
                }
                throw ex;
              } finally {
                if (input != null) {
                  try {
                    input.CloseStream();
                  } catch (System.Exception) {
                  }
                }
                if (output != null) {
                  try {
                    output.CloseStream();
                  } catch (System.Exception) {
                  }
                }
              }
            }
          }
        }
        path = downloadedFile;
      }
      return (StreamWrapper) new FileSystemOpener(null).HL(path, "r", false);
    }
    private string GetSignerInfo(byte[] signatureFileData, byte[] signatureBlockData) {
      if (signatureFileData == null) {
        SignatureVerifier thumbprintVerifier = new SignatureVerifier();
        return thumbprintVerifier.f(("SignerCertsThumbprint=" + StringUtil.Mn(signatureBlockData)));
      } else {
        SignatureVerifier verifier = new SignatureVerifier();
        verifier.f((((("VerifyMessageSignature=" + StringUtil.Mn(signatureFileData)) + ",") + StringUtil.Mn(signatureBlockData))));
        return verifier.U();
      }
    }
    private bool VerifySignatureFile(byte[] signatureFileData, byte[] signatureBlockData) {
      SignatureVerifier verifier = new SignatureVerifier();
      verifier.f((((("VerifyMessageSignature=" + StringUtil.Mn(signatureFileData)) + ",") + StringUtil.Mn(signatureBlockData))));
      return true;
    }
    private bool VerifyManifestDigest(byte[] manifestData, byte[] signatureFileData) {
      string algorithm = null;
      string digest = null;
      JarProfileReader.ManifestReader reader = new JarProfileReader.ManifestReader(signatureFileData);
      while (reader.MoveNext()) {
        if (StringUtil.CC(reader.GetKey(), "-DIGEST-MANIFEST", true)) {
          algorithm = reader.GetKey();
          digest = reader.GetValue();
          break;
        }
      }
      if ((StringUtil.IsNullOrEmpty(algorithm) || StringUtil.IsNullOrEmpty(digest))) {
        throw ErrorFactory.Y("JarProfile", "Unable to find the \'DIGEST-MANIFEST\' attribute in .SF file.", System.Array.Empty<object>());
      }
      byte[] digestBytes = StringUtil.Me(digest);
      JarProfileReader.DigestEntry entry = new JarProfileReader.DigestEntry();
      entry.Name = algorithm;
      entry.Digest = digestBytes;
      return CheckDigest(entry, manifestData);
    }
    private bool VerifyEntryDigest(string name, byte[] content, byte[] signatureFileData, byte[] manifestData) {
      JarProfileReader.DigestEntry entry = this.FindEntryDigest(name, manifestData, signatureFileData);
      if (((entry == null || entry.Name == null) || entry.Digest == null)) {
        throw ErrorFactory.Y("JarProfile", "Unable to find the \'{0}\' digest in the .MF file", new object[]{
          name
        });
      }
      return CheckDigest(entry, content);
    }
    private bool CheckDigest(JarProfileReader.DigestEntry entry, byte[] content) {
      MessageDigest digest = new MessageDigest();
      if (StringUtil.CS(entry.Name, "SHA1", true)) {
        digest.Pe(0);
      } else if (StringUtil.CS(entry.Name, "SHA-256", true)) {
        digest.Pe(2);
      } else {
        throw ErrorFactory.Y("JarProfile", "Unsupported algorithm \'{0}\'.", new object[]{
          entry.Name
        });
      }
      digest.U(content, 0, content.Length);
      digest.PW(false);
      digest.f();
      byte[] hash = digest.S();
      return BytesEqual(entry.Digest, hash);
    }
    private JarProfileReader.DigestEntry FindEntryDigest(string name, byte[] manifestData, byte[] signatureFileData) {
      byte[] section = ExtractSection(manifestData, name);
      if (section == null) {
        throw ErrorFactory.Y("JarProfile", "Unable to find the \'{0}\' digest in the .MF file", new object[]{
          name
        });
      }
      JarProfileReader.DigestEntry entry = FindSignatureDigest(name, signatureFileData);
      if (((entry == null || entry.Name == null) || entry.Digest == null)) {
        throw ErrorFactory.Y("JarProfile", "Unable find the \'{0}\' digest in the .SF file.", new object[]{
          name
        });
      }
      if (!CheckDigest(entry, section)) {
        throw ErrorFactory.Y("JarProfile", "Invalid signature file digest.", System.Array.Empty<object>());
      }
      return FindManifestDigest(name, manifestData);
    }
    private JarProfileReader.DigestEntry FindSignatureDigest(string name, byte[] content) {
      JarProfileReader.ManifestReader reader = new JarProfileReader.ManifestReader(content);
      while (reader.MoveNext()) {
        if (StringUtil.Iq(reader.GetValue(), name)) {
          if (!reader.MoveNext()) {
            break;
          }
          return new JarProfileReader.DigestEntry() { Name = reader.GetKey(), Digest = StringUtil.Me(reader.GetValue()) };
        }
      }
      return null;
    }
    private JarProfileReader.DigestEntry FindManifestDigest(string name, byte[] content) {
      JarProfileReader.ManifestReader reader = new JarProfileReader.ManifestReader(content);
      while (reader.MoveNext()) {
        if (StringUtil.Iq(reader.GetValue(), name)) {
          if (!reader.MoveNext()) {
            break;
          }
          return new JarProfileReader.DigestEntry() { Name = reader.GetKey(), Digest = StringUtil.Me(reader.GetValue()) };
        }
      }
      return null;
    }
    private byte[] ExtractSection(byte[] content, string name) {
      int found = IndexOfIgnoreCase(content, StringUtil.Yu(name, "utf-8"));
      if (found > -1) {
        int start = FindLineStart(content, found);
        int end = FindSectionEnd(content, found);
        if (end <= -1) {
          return null;
        } else {
          byte[] section = new byte[(end + 1) - start];
          Clock.Y((System.Array) content, start, (System.Array) section, 0, section.Length);
          return section;
        }
      } else {
        return null;
      }
    }
    private static int FindLineStart(byte[] content, int position) {
      int index = position;
      while (index > -1) {
        byte current = content[index];
        if ((current == 13) || (current == 10)) {
          return index + 1;
        }
        index -= 1;
      }
      return 0;
    }
    private static int FindSectionEnd(byte[] content, int position) {
      int index = FindLineEnd(content, position);
      while ((index != -1)) {
        if ((index + 1) >= content.Length) {
          break;
        }
        byte next = content[index + 1];
        index = FindLineEnd(content, index + 1);
        if (((next == 13) || (next == 10))) {
          break;
        }
      }
      return index;
    }
    private static int FindLineEnd(byte[] content, int position) {
      int index = position;
      while (index < content.Length) {
        byte current = content[index];
        if (current == 10) {
          return index;
        } else if (current == 13) {
          if (((index + 1) < content.Length) && (content[index + 1] == 10)) {
            return index + 1;
          }
          return index;
        }
        index += 1;
      }
      return -1;
    }
    private static int IndexOfIgnoreCase(byte[] content, byte[] pattern) {
      int start;
      int offset;
      if (((content == null) || (pattern == null))) {
        return -1;
      }
      if (content.Length < pattern.Length) {
        return -1;
      }
      start = 0;
      while ((start < content.Length)) {
        offset = 0;
        while ((offset < pattern.Length)) {
          if ((start + offset) >= content.Length) {
            return -1;
          }
          if (content[start + offset] != pattern[offset]) {
            byte current = content[start + offset];
            if (((97 <= current) && (current <= 122))) {
              if ((current - 32) != pattern[offset]) {
                break;
              }
            } else if (((65 <= current) && (current <= 90))) {
              if ((current + 32) != pattern[offset]) {
                break;
              }
            } else {
              break;
            }
          }
          offset += 1;
        }
        if (offset == pattern.Length) {
          return start;
        }
        start += 1;
      }
      return -1;
    }
    private static bool BytesEqual(byte[] first, byte[] second) {
      int index;
      if ((first == null && second == null)) {
        return true;
      }
      if ((first == null || second == null)) {
        return false;
      }
      if (first.Length != second.Length) {
        return false;
      }
      index = 0;
      while ((index < first.Length)) {
        if (first[index] != second[index]) {
          return false;
        }
        index += 1;
      }
      return true;
    }
  }
}
namespace DataAccess {
  internal class ConfigurableBase {
    public virtual void Configure(ProviderConnection connection) {
    }
  }
}
namespace DataAccess {
  internal class KeyNotFoundException: ProviderException {
    public KeyNotFoundException(string message): base("Internal", message) {
    }
  }
}
namespace DataAccess {
  internal sealed class CoreOperationResolver: ITypeResolver {
    private static ITypeResolver instance;
    private static KeyValueMap<string, System.Type> coreOperations;
    private CoreOperationResolver() {
    }
    public static ITypeResolver GetInstance() {
      if (instance == null) {
        instance = new CoreOperationResolver();
      }
      return instance;
    }
    public System.Type ResolveType(string name) {
      if (coreOperations == null) {
        lock (instance) {
          if (coreOperations == null) {
            coreOperations = new KeyValueMap<string, System.Type>();
            coreOperations.x("MELMETRO.COREOPS.PSEUDOTABLESELECT", typeof(RowResultHandler));
            coreOperations.x("MELMETRO.COREOPS.PSEUDOTABLEINSERT", typeof(AffectedRowsCounter));
            coreOperations.x("MELMETRO.COREOPS.PSEUDOTABLEUPDATE", typeof(AffectedRowsReporter));
            coreOperations.x("MELMETRO.COREOPS.PSEUDOTABLEDELETE", typeof(AffectedRowsLogger));
            coreOperations.x("MELMETRO.COREOPS.EXECOPERATION", typeof(NextPageExecutor));
            coreOperations.x("MELMETRO.COREOPS.INSTALLLICENSE", typeof(RegistrationActivator));
            coreOperations.x("MELMETRO.COREOPS.CLEARMETADATACACHE", typeof(CacheTableCleaner));
            coreOperations.x("MELMETRO.COREOPS.LISTINDEXES", typeof(ListIndexesCommand));
          }
        }
      }
      System.Type type = null;
      if (!StringUtil.CS(name, "MELMETRO.", true)) {
        type = Lookup((("MELMETRO." + name)));
      }
      if (type == null) {
        type = Lookup(name);
      }
      return type;
    }
    private static System.Type Lookup(string name) {
      if (AppConfig.f.ContainsKey(((object) (name)))) {
        return AppConfig.f.J(name);
      }
      if (coreOperations.ContainsKey(((object) (name)))) {
        return coreOperations.J(name);
      }
      return FunctionTypeResolver.GetFunctionType(name);
    }
    public object GetDefaultValue(string name) {
      return null;
    }
  }
}
namespace DataAccess {
  internal partial class ResultSetState {
    private ProviderConnection connection;
    private EvdeFen.Sql.SqlTable capturedTable;
    private EvdeFen.Sql.SqlTable table;
    private EvdeFen.Sql.SqlParser parser;
    private EvdeFen.Sql.IResultSet resultSet;
    private ItemList2<ConnectionProperties2> lastResults;
    private int resultIndex;
    private string resultName;
    public ResultSetState(ProviderConnection owner) {
      connection = owner;
      resultIndex = -1;
    }
    public string GetCatalogName() {
      if (table != null) {
        return table.GetCatalog();
      }
      return null;
    }
    public string GetSchemaName() {
      if (table != null) {
        return table.GetSchema();
      }
      return null;
    }
    public string GetTableName() {
      if (table != null) {
        return table.GetName();
      }
      return null;
    }
    public EvdeFen.Sql.SqlTable GetTable() {
      return table;
    }
    public EvdeFen.Sql.SqlParser GetParser() {
      return parser;
    }
    public string GetResultName() {
      return resultName;
    }
    public ItemList2<ConnectionProperties2> GetLastResults() {
      return lastResults;
    }
    public ItemList2<ConnectionProperties2> LoadLastResults() {
      if (lastResults != null) {
        return lastResults;
      }
      BulkRowsTable diagnostics = connection.GetDiagnostics();
      if (diagnostics.TableExistsByName("LastResultInfo")) {
        ConnectionProperties2[] rows = diagnostics.ReadRowsByName("LastResultInfo");
        ItemList2<ConnectionProperties2> results = new ItemList2<ConnectionProperties2>();
        int index = 0;
        int count = rows.Length;
        while ((index < count)) {
          ConnectionProperties2 row = rows[index];
          results.Add(row);
          index += 1;
        }
        return results;
      }
      return null;
    }
    public int GetResultIndex() {
      return resultIndex;
    }
    public ItemList2<ConnectionProperties2> GetCachedResults(string tableName) {
      ItemList2<ConnectionProperties2> results = lastResults;
      if ((((!StringUtil.IsNullOrEmpty(tableName) && results != null) && results.tG() > 0) && StringUtil.Iq(tableName, GetTableName()))) {
        int verbosity = connection.GetLogVerbosity();
        string logFile = connection.GetLogFile();
        if ((verbosity >= 5 && !StringUtil.IsNullOrEmpty(logFile))) {
          try {
            string text = "";
            ConnectionProperties2 lastRow = results.yG(results.tG() - 1);
            string[] names = lastRow.Ps();
            int index = 0;
            while ((index < names.Length)) {
              if (text.Length > 0) {
                text += " ; ";
              }
              text = ((((text + names[index]) + " : ") + lastRow.cQ(names[index], 0)));
              index += 1;
            }
            connection.LogEvent(5, LogEntry2.SqlResultSet, "[LastResults] {0}\r\n", new object[]{
              text
            });
          } catch (ProviderException) {
          }
        }
        return results;
      }
      return new ItemList2<ConnectionProperties2>();
    }
    public void Capture(EvdeFen.Sql.SqlTable sqlTable, EvdeFen.Sql.SqlParser sqlParser, EvdeFen.Sql.IResultSet results) {
      capturedTable = sqlTable;
      parser = sqlParser;
      resultSet = results;
    }
    public void Store(EvdeFen.Sql.SqlTable sqlTable, string name, ItemList2<ConnectionProperties2> results, int index) {
      table = sqlTable;
      resultName = name;
      lastResults = results;
      resultIndex = index;
    }
    public void Reset() {
      if (resultSet != null) {
        try {
          resultSet.Close();
        } catch (System.Exception) {
        }
      }
      capturedTable = null;
      parser = null;
      resultSet = null;
      lastResults = null;
      resultIndex = -1;
      resultName = null;
    }
  }
}
namespace DataAccess {
  internal sealed class ClientPagingCursor: IOperationResult, IKeyTracked, IErrorNotifier {
    private static readonly string ClientPagePrefix = "CLIENTPAGE=";
    private static readonly int DefaultDuplicateCheckCount = 100;
    private int offset;
    private int requested;
    private int pageSize;
    private bool pendingRequest;
    private bool usePrimary;
    private PageProvider primaryProvider;
    private PageProvider secondaryProvider;
    private int duplicateCheckCount;
    private System.Exception lastException;
    private int limit = -1;
    private ItemList2<string> keyColumns;
    private ProviderConnection connection;
    private KeyValueMap<string, string> previousKeys;
    private KeyValueMap<string, ColumnInfoCollection> tableColumns;
    public ClientPagingCursor(ProviderConnection owner, PageProvider primary, PageProvider secondary) {
      offset = 0;
      this.pageSize = -1;
      primaryProvider = primary;
      primaryProvider.session.cX("pageprovider", this);
      secondaryProvider = secondary;
      secondaryProvider.session.cX("pageprovider", this);
      connection = owner;
      previousKeys = new KeyValueMap<string, string>();
      duplicateCheckCount = StringUtil.Kh(connection.GetConnectionProperty("DUPLICATECHECKCOUNT"), DefaultDuplicateCheckCount);
    }
    public void NotifyError(string message) {
      if (StringUtil.IsNullOrEmpty(message)) {
        return;
      }
      if (usePrimary) {
        primaryProvider.NotifyError(message);
      } else {
        RequestPages(secondaryProvider);
      }
    }
    public void Complete() {
      primaryProvider.Complete();
      secondaryProvider.Complete();
    }
    public bool HasFailed() {
      if (!usePrimary) {
        return secondaryProvider.HasFailed();
      }
      return primaryProvider.HasFailed();
    }
    public string GetMessage() {
      if (!usePrimary) {
        return secondaryProvider.GetMessage();
      }
      return primaryProvider.GetMessage();
    }
    public ItemList2<ConnectionProperties2> GetRowsAffected() {
      ItemList2<ConnectionProperties2> rows;
      try {
        if (usePrimary) {
          rows = primaryProvider.GetRowsAffected();
        } else {
          rows = secondaryProvider.GetRowsAffected();
        }
      } catch (ProviderException ex) {
        if ((StringUtil.ab(ex, typeof(KeyNotFoundException)) && !connection.GetBoolSetting("ThrowsKeyNotFound", false))) {
          if (HasFailed()) {
            rows = GetRowsAffected();
          } else {
            rows = new ItemList2<ConnectionProperties2>();
            lastException = ex;
          }
        } else {
          throw;
        }
      }
      if ((tableColumns == null && !usePrimary)) {
        this.DetectKeyColumns();
      }
      if (pendingRequest) {
        if (usePrimary) {
          RequestPages(primaryProvider);
        } else {
          RequestPages(secondaryProvider);
        }
        pendingRequest = false;
      }
      RemoveDuplicates(rows);
      return rows;
    }
    public ItemList2<ConnectionProperties2> GetOutputRows() {
      if (!usePrimary) {
        return secondaryProvider.GetOutputRows();
      }
      return primaryProvider.GetOutputRows();
    }
    public ColumnInfoCollection GetSource() {
      if (!usePrimary) {
        return secondaryProvider.GetSource();
      }
      return primaryProvider.GetSource();
    }
    public System.Exception GetException() {
      return lastException;
    }
    private void RequestPages(PageProvider provider) {
      if ((((object) (secondaryProvider)) is ThreadedPageProvider)) {
        ThreadedPageProvider threaded = (ThreadedPageProvider) ((object) provider);
        lock (threaded) {
          int freeSlots = threaded.threadCount - threaded.inFlightTokens.Count;
          if (freeSlots > 0) {
            int index = 0;
            while ((index < freeSlots)) {
              RequestNextPage(provider);
              index += 1;
            }
            return;
          }
          pendingRequest = true;
        }
      } else {
        RequestNextPage(provider);
      }
    }
    private void RequestNextPage(PageProvider provider) {
      int count = limit > 0 ? System.Math.Min(this.pageSize, limit - requested) : this.pageSize;
      if (count > 0) {
        string token = StringUtil.YR(((ClientPagePrefix + "{0}:{1}")), new string[]{
          string.Concat(offset),
          string.Concat(count)
        });
        provider.NotifyError(token);
        offset += count;
        requested += count;
      }
    }
    private void DetectKeyColumns() {
      EvdeFen.Sql.SqlStatement statement = secondaryProvider.query.GetQuery().GetStatement();
      if ((((object) (statement)) is EvdeFen.Sql.SqlSelectStatement && !connection.IsQueryPassthrough()) && statement != null) {
        tableColumns = connection.PrepareStatement(statement);
        DictionaryEnumerator tables = tableColumns.R();
        bool allFound = true;
        while ((tables.XtN() && allFound)) {
          string tableName = (string) tables.XtX();
          ColumnInfoCollection columns = tableColumns.J(tableName);
          ItemList<string> keys = new ItemList<string>();
          int columnIndex = 0;
          int columnCount = ((SearchableCollection<ColumnInfo>)columns).GetCount();
          while ((columnIndex < columnCount)) {
            if (columns.z(columnIndex)) {
              if (keyColumns == null) {
                keyColumns = new ItemList2<string>();
              }
              keys.Add(((object) (columns.E(columnIndex))));
            }
            columnIndex += 1;
          }
          int keyIndex = 0;
          int keyCount = keys.Y();
          while ((keyIndex < keyCount)) {
            bool found = false;
            string keyName = keys.S(keyIndex);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selected = statement.GetColumns();
            int selectedIndex = 0;
            int selectedCount = selected.Size();
            while ((selectedIndex < selectedCount)) {
              EvdeFen.Sql.SqlColumn column = selected.Get(selectedIndex);
              if ((((object) (column)) is EvdeFen.Sql.SqlWildcardColumn)) {
                found = true;
              } else if ((((object) (column)) is EvdeFen.Sql.SqlGeneralColumn) && StringUtil.Iq(keyName, column.GetColumnName())) {
                if (connection.GetDbOptionFlag(EvdeFen.Sql.DbOptions.SourceResolvesAliases)) {
                  keyName = column.GetAlias();
                }
                found = true;
                break;
              }
              selectedIndex += 1;
            }
            if (!found) {
              keyColumns = null;
              allFound = false;
              break;
            }
            keyColumns.Add(keyName);
            keyIndex += 1;
          }
        }
      }
    }
    private void RemoveDuplicates(ItemList2<ConnectionProperties2> rows) {
      if ((keyColumns == null || rows == null) || duplicateCheckCount <= 0) {
        return;
      }
      int index = 0;
      KeyValueMap<string, string> currentKeys = new KeyValueMap<string, string>();
      while ((index < rows.tG() && index < ((duplicateCheckCount / 2)))) {
        if (!CheckDuplicate(rows, index, currentKeys)) {
          index += 1;
        }
      }
      index = duplicateCheckCount / 2;
      if (rows.tG() >= index) {
        index = rows.tG() - index;
        while ((index < rows.tG())) {
          if (!CheckDuplicate(rows, index, currentKeys)) {
            index += 1;
          }
        }
      }
      previousKeys = currentKeys;
    }
    private bool CheckDuplicate(ItemList2<ConnectionProperties2> rows, int index, KeyValueMap<string, string> currentKeys) {
      ConnectionProperties2 row = rows.yG(index);
      if (StringUtil.Id(row.dL("@isschema"), false)) {
        return false;
      }
      bool hasKey = false;
      TextBuffer keyText = new TextBuffer();
      int keyIndex = 0;
      while ((keyIndex < keyColumns.tG())) {
        string value = row.dL(keyColumns.yG(keyIndex));
        if (!StringUtil.IsNullOrEmpty(value)) {
          hasKey = true;
          keyText.Append(value);
        }
        keyIndex += 1;
      }
      if (hasKey) {
        string key = keyText.ToString();
        if (previousKeys.ContainsKey(((object) (key)))) {
          rows.Remove(row);
          return true;
        }
        currentKeys.x(key, key);
      }
      return false;
    }
  }
}
namespace DataAccess {
  internal class ListIndexesCommand: CacheHandlerBase {
    private CacheContext context;
    private ProviderConnection connection;
    public string GetCommandText() {
      return null;
    }
    public void Execute(CacheContext request) {
      context = request;
      this.connection = (ProviderConnection) request.dH("connection");
      string catalogName = context.dN("catalogName");
      string schemaName = context.dN("schemaName");
      string tableName = context.dN("tableName");
      try {
        ExecFlags flags = new ExecFlags();
        EvdeFen.Sql.ColumnInfo[] columns = this.connection.GetColumnInfos(catalogName, schemaName, tableName, flags);
        int index = 0;
        int count = columns.Length;
        while ((index < count)) {
          EvdeFen.Sql.ColumnInfo column = columns[index];
          if (column.GetIsKey()) {
            request.WA("IndexName", ProviderHelpers.GetIndexName(column));
            request.WA("ColumnName", column.GetColumnName());
            request.WA("BaseCatalogName", column.GetCatalogName());
            request.WA("BaseSchemaName", column.GetSchemaName());
            request.WA("TableName", column.GetTableName());
            request.WA("IsKey", "true");
            request.WA("IsUnique", "true");
            request.WA("IndexType", string.Concat(3));
            request.Pu();
          }
          index += 1;
        }
        return;
      } catch (System.Exception ex) {
        throw new ProviderException("Core", StringUtil.sw(ex), ex);
      }
    }
  }
}
namespace DataAccess {
  internal class LockHolder {
    private static object lockObject = new object();
    public LockHolder() {
    }
  }
}
