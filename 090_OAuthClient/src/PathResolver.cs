using System;
using System.IO;

namespace OAuthClient {
  /// <summary>
  /// Utility Class for generating normalized URIs, which can be used for file/folder/blobs paths comparisions
  /// </summary>
  internal class PathResolver {
    public PathResolver() {
    }

    /// <summary>
    /// Normalize URI by checking all the conditions and return the array of resulted files
    /// </summary>
    /// <param name="inputURI">URI to be normalized</param>
    /// <param name="item">MelmeTro.MIRORELItem object generated from QueryUtils.CreateQueryItem</param>
    /// <param name="isWriteOperation">Used to identify if the operation is a write operation or not</param>
    /// <param name="uriSeparator">wildcard character used in the search pattern</param>
    /// <returns>the array of resulted files and if it's not able to process, it will return null</returns>
    public static string[] ExpandPaths(string inputURI, MelmeTro.MIRORELItem item, bool isWriteOperation, char uriSeparator) {
      string[] fileListResult = null;
      if (StringUtil2.IsNullOrEmpty(inputURI)) {
        return fileListResult;
      }

      if (inputURI.StartsWith("http://") || inputURI.StartsWith("https://")) {
        return new string[] { inputURI };
      }

      string[] definedFilters = StringUtil2.Split(StringUtil2.Coalesce(item.GetAttr("IncludeFiles"), "").ToLower(), ",");
      char fileSeparator = inputURI.IndexOf("/", 1) > 0 ? '/' : '\\'; //used for local files

      if (isWriteOperation == true) {
        bool isValid = false;
        foreach (string filter in definedFilters) {
          if (inputURI.ToLower().EndsWith("." + filter.ToLower())) {
            isValid = true;
            break;
          }
        }

        if (isValid == false) {
          // On a write, the URI must end in "." plus one of the IncludeFiles extensions. Both the
          // filters and the URI are compared lower-cased, so "OUT.CSV" matches a "csv" filter.
          throw new TimeParseException("Only a single file may be specified at this time.");
        }

        fileListResult = new string[] { inputURI };

      } else if (IsLocalPath(inputURI) == false) {
        if (inputURI.StartsWith("file://")) {
          inputURI = StringUtil2.FileUriToPath(inputURI);
        }

        int asteriskIndex = inputURI.IndexOf(uriSeparator);
        int lastFileSeparator = inputURI.LastIndexOf(fileSeparator);
        int lastFileDot = inputURI.LastIndexOf(".");

        // A path counts as a directory when its last dot comes before its last separator, which
        // includes having no dot at all (-1). So "/data/v1.2/files" is a directory and
        // "/data/a.csv" is a file.
        bool isDirectory = lastFileDot < lastFileSeparator;
        bool containsPartialFilter = false;
        bool containsExtraFiles = false;

        // A wildcard at index 0 is ignored here (asteriskIndex must be above 0), so a pattern that
        // starts with the wildcard enters this branch only when it is a directory.
        if (asteriskIndex > 0) {
          // A partial filter means a wildcard appears inside a folder segment, or the path has no
          // file part. Either way, enumeration must walk the folder levels rather than a single
          // directory.
          if ((isDirectory == true) || (asteriskIndex < lastFileSeparator)) {
            containsPartialFilter = true;
          }

          if ((isDirectory == false) && (inputURI.LastIndexOf(uriSeparator) > lastFileSeparator)) {
            containsExtraFiles = true;
          }
        }

        if (isDirectory || containsPartialFilter || containsExtraFiles) {
          string searchDirectory = inputURI;
          string searchPattern = "*";

          if ((isDirectory == false) && (lastFileDot > lastFileSeparator)) {
            searchPattern = StringHelper.Substring(inputURI, lastFileSeparator + 1);

            if (containsPartialFilter == true) {
              searchDirectory = StringHelper.Substring(searchDirectory, 0, lastFileSeparator);
            }
          }

          string[] constructedFileList = new string[] { };

          if (containsPartialFilter == true) {
            searchDirectory = StringHelper.Substring(searchDirectory, 0, asteriskIndex);
            int lastPartialFilterFileSeparator = searchDirectory.LastIndexOf(fileSeparator);
            searchDirectory = StringHelper.Substring(searchDirectory, 0, lastPartialFilterFileSeparator);

            // If the pattern is only the wildcard character, the whole remainder after the base
            // folder is split into levels. Otherwise the file-name part is excluded, because it is
            // already held in searchPattern.
            if (searchPattern.Equals("" + uriSeparator) == false) {
              constructedFileList = StringUtil2.SplitPath(StringHelper.Substring(inputURI, lastPartialFilterFileSeparator + 1, lastFileSeparator), true, fileSeparator);
            } else {
              constructedFileList = StringUtil2.SplitPath(StringHelper.Substring(inputURI, lastPartialFilterFileSeparator + 1), true, fileSeparator);
            }
          } else if (isDirectory == false && searchPattern.IndexOf(uriSeparator) >= 0) {
            searchDirectory = StringUtil2.GetDirectoryName(inputURI);
          }

          ItemList<string> nestedFileList = new ItemList<string>();
          CollectMatchingFiles(searchDirectory, searchPattern, definedFilters, constructedFileList, 0, uriSeparator, nestedFileList);
          fileListResult = nestedFileList.ToArray(typeof(string));
        } else {
          fileListResult = new string[] { inputURI };
        }
      }

      return fileListResult;
    }

    /// <summary>
    /// Return the file system URI of the table with the given name.
    /// </summary>
    /// <param name="context">MelmeTro.MIRORELContext object</param>
    /// <param name="item">MelmeTro.MIRORELItem object generated from QueryUtils.CreateQueryItem</param>
    /// <param name="defaultIncludeFiles">The included file extensions used when the connection does not specify any.</param>
    /// <param name="tableName">The name of the table to resolve.</param>
    /// <returns>string containing the FileSystem URI or null if no table matches.</returns>
    public static string FindMatchingTableUri(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, string defaultIncludeFiles, string tableName) {
      string fileSystemURI = null;
      IConnection connection = (IConnection)context.GetObject("connection");
      EvdeFen.Sql.TableInfo[] tableInfos = null;
      try {
        tableInfos = connection.GetTables(null, null, null);
      } catch (Exception e) {
        throw new TimeParseException(e);
      }

      // Fist we need to find the root folder for all the tables.
      string rootPath = GetConnectionUri(connection, item);
      // If no table is literally named "streamedtable", that name stands for the connection root,
      // and the root URI is returned as the path.
      if (StringUtil2.EqualsIgnoreCase(tableName, "streamedtable") && !new InternalTableResolver(tableInfos).ContainsTable("streamedtable")) {
        return rootPath;
      }

      // Depending on the include subdirectories setting we will either use our fully constructed
      // pseudo paths from when we listed a directory or we will consider all slashes as the same
      // and create paths that would be accepted from the underlying provider. (Assuming it has subdirectories)
      bool includeSubdirectories = connection.GetBoolProperty("IncludeSubdirectories", false);
      bool metaDataOnly = IsLocalPath(rootPath);

      // Now we will need to check all the MIRORELTables we have defined to see if the incoming
      // requested path matches a file the user has defined.. (Or they have extended with
      // the include Files setting.
      string[] includedFiles = StringUtil2.Coalesce(connection.GetConnectionProperty("IncludeFiles"), defaultIncludeFiles).Split(',');

      string tableNameOriginalUnderscoreMapping = tableName;
      string tableNameOriginalSlashMapping = tableName;

      if (includeSubdirectories == true) {
        // Path normalization is not well controlled we will try both variants normally we see
        // _ for / however some backwards compatibility things can make it backwards.
        tableNameOriginalUnderscoreMapping = tableName.Replace("_", "/");
        // After "_" becomes "/", the text from the last dot onward is dropped. For example,
        // "sub_dir_a.csv" becomes "sub/dir/a".
        tableNameOriginalUnderscoreMapping = tableNameOriginalUnderscoreMapping.Substring(0, tableNameOriginalUnderscoreMapping.Contains(".") ? tableNameOriginalUnderscoreMapping.LastIndexOf(".") : tableNameOriginalUnderscoreMapping.Length);

        tableNameOriginalSlashMapping = tableName.Replace("_", "\\");
        tableNameOriginalSlashMapping = tableNameOriginalSlashMapping.Substring(0, tableNameOriginalSlashMapping.Contains(".") ? tableNameOriginalSlashMapping.LastIndexOf(".") : tableNameOriginalSlashMapping.Length);
      }

      // First step now is to convert the tables into RelativeExpandedExploded paths.
      HeaderCollection relativeExpandedExploadedTables = MapTableExtensions(tableInfos, includedFiles, rootPath);

      string compareName = tableName.ToLower();
      string compareExt = null;
      if (compareName.Contains(".")) {
        int s1 = compareName.LastIndexOf(".");
        compareName = compareName.Substring(0, s1);
        compareExt = StringHelper.Substring(tableName, s1 + 1).ToLower();
      }

      string[] extensions = null;
      string testMatch = null;
      if (relativeExpandedExploadedTables.ContainsKey(compareName)) {
        // If the request gives an extension, it must equal the one MapTableExtensions recorded for
        // that key. Otherwise every included extension is tried.
        if ((compareExt == null) || (compareExt.Equals(relativeExpandedExploadedTables.Get(compareName)))) {
          if (compareExt != null) {
            extensions = new string[] { compareExt };
          } else {
            extensions = includedFiles;
          }
          if (metaDataOnly == false) {
            // For provider roots, the lookup key's "_" is turned back into "\" and joined to the
            // root. This matches the way the loop below rewrites each table URI before comparing.
            testMatch = StringUtil2.CombinePaths(rootPath, compareName.Replace("_", "\\")).ToLower();
            fileSystemURI = StringUtil2.CombinePaths(rootPath, compareName).ToLower();
          } else {
            // For non-provider roots, the key is appended to the root directly, with "_" turned
            // back into "/".
            testMatch = (rootPath + compareName.Replace("_", "/")).ToLower();
            fileSystemURI = (rootPath + compareName).ToLower();
          }
        }
      }

      foreach (EvdeFen.Sql.TableInfo ti in tableInfos) {
        string uri = ti.GetExtraInfo("other:uri");

        if (StringUtil2.IsNullOrEmpty(uri)) {
          continue;
        }

        if (extensions != null) {
          string audioUri = uri.ToLower();
          try {
            if (metaDataOnly == false) {
              // The URI is rewritten into the same form as testMatch: root prefix removed, and the
              // file name's "_" and "/" turned into "\". The two can then be compared as plain
              // strings.
              audioUri = StripRootPrefix(audioUri);
              string fileName = StringUtil2.GetFileName(audioUri);
              string basePath = "/";
              try {
                basePath = StringUtil2.GetDirectoryName(audioUri);
              } catch (Exception) {
                // No path separator in the file name so use default path separator
              }
              fileName = fileName.Replace("_", "\\").Replace("/", "\\");

              audioUri = StringUtil2.CombinePaths(basePath, fileName).ToLower();
            } else {
              audioUri = audioUri.Replace("_", "/");
            }
          } catch (IOException) {
          }

          bool didMatch = false;
          foreach (string ext in extensions) {
            // Either form may match. A match replaces the candidate with the table's original URI,
            // and the loop stops.
            if (((fileSystemURI + "." + ext.ToLower()).Equals(audioUri) == true) || ((testMatch + "." + ext.ToLower()).Equals(audioUri) == true)) {
              fileSystemURI = uri;
              didMatch = true;
            }
          }
          if (didMatch == true) {
            break;
          }
        }

        try {
          string nameURI = StringUtil2.GetFileName(StripRootPrefix(uri));
          string nameURIPath = StringUtil2.GetFileNameWithoutExtension(uri);

          // A table is considered only if its folder is the root. It is also considered when, for
          // a non-provider root without subdirectories, the request has no extension.
          bool isMatchable = IsUnderRoot(uri, rootPath, rootPath.EndsWith(tableName)) ||
            (IsLocalPath(rootPath) == true && includeSubdirectories == false && tableName.Contains(".") == false);

          // Three name forms are accepted. These are the exact file name, the name without its
          // extension when the request has no dot, and the file name with all dots removed. For
          // example, table "acsv" matches "a.csv".
          if (((StringHelper.AreEqual(tableName, nameURI) || (tableName.Contains(".") == false && StringHelper.AreEqual(tableName, nameURIPath)) || StringHelper.AreEqual(tableName, StringUtil2.ReplaceAll(nameURI, ".", ""))) && isMatchable)) {
            fileSystemURI = uri;
            break;
          }
          // These subdirectory matches do not stop the loop, so a later table that also matches
          // overwrites fileSystemURI.
          if (includeSubdirectories == true && tableNameOriginalUnderscoreMapping.Contains("/")) {
            string tableNameTestRaw = uri.Substring(0, uri.Contains(".") ? uri.LastIndexOf(".") : uri.Length).ToLower();
            if (tableNameTestRaw.EndsWith(tableNameOriginalUnderscoreMapping.ToLower())) {
              fileSystemURI = uri;
            } else {
              if (uri.Replace(".", "").ToLower().EndsWith(tableNameOriginalUnderscoreMapping.ToLower())) {
                fileSystemURI = uri;
              }
            }
          }
          if (includeSubdirectories == true && tableNameOriginalSlashMapping.Contains("\\")) {
            string tableNameTestRaw = uri.Substring(0, uri.Contains(".") ? uri.LastIndexOf(".") : uri.Length).ToLower();
            if (tableNameTestRaw.EndsWith(tableNameOriginalSlashMapping.ToLower())) {
              fileSystemURI = uri;
            } else {
              if (uri.Replace(".", "").ToLower().EndsWith(tableNameOriginalSlashMapping.ToLower())) {
                fileSystemURI = uri;
              }
            }
          }
        } catch (IOException) {
        }
      }

      return fileSystemURI;
    }

    /// <summary>
    /// Walks the directory levels given in constructedFileList and adds every file in the last level
    /// that matches the search pattern and the allowed extensions to resultList.
    /// </summary>
    protected internal static void CollectMatchingFiles(string searchDirectory, string searchPattern, string[] allowedExtensions, string[] constructedFileList, int fileListIdx, char uriSeparator, ItemList<string> resultList) {
      try {
        if (fileListIdx < constructedFileList.Length) {
          foreach (string subDirectory in StringUtil2.GetDirectories(searchDirectory, constructedFileList[fileListIdx])) {
            CollectMatchingFiles(subDirectory, searchPattern, allowedExtensions, constructedFileList, fileListIdx + 1, uriSeparator, resultList);
          }
        } else {
          // With no wildcard in the pattern, every file is listed, and filtering relies only on
          // the extensions. The extensions are trimmed and lower-cased in place, which changes the
          // array the caller passed in.
          if (searchPattern.Equals("" + uriSeparator) || searchPattern.IndexOf(uriSeparator) < 0) {
            searchPattern = "*";
            for (int i = 0; i < allowedExtensions.Length; i++) {
              allowedExtensions[i] = allowedExtensions[i].Trim().ToLower();
            }
          }
          foreach (string file in StringUtil2.GetFiles(searchDirectory, searchPattern)) {
            // A null or empty extension list accepts every file. Results always use '/' as the
            // separator.
            if (allowedExtensions == null || allowedExtensions.Length == 0) {
              resultList.Add(StringUtil2.ReplaceAll(file, "\\", "/"));
            } else {
              foreach (string extension in allowedExtensions) {
                // An extension that contains a wildcard is matched as a pattern against the
                // lower-cased file name; otherwise the match is a suffix test. A file is added
                // once for each extension it matches, so it can appear more than once.
                if ((StringUtil2.ContainsText(extension, "*", false) || StringUtil2.HasWildcard(extension)) && StringUtil2.WildcardMatch(extension, file.ToLower()) || file.ToLower().EndsWith(extension)) {
                  resultList.Add(StringUtil2.ReplaceAll(file, "\\", "/"));
                }
              }
            }
          }
        }
      } catch (Exception e) {
        // Any enumeration failure, including one from a deeper recursion level, is rethrown as
        // TimeParseException. A recursive call's exception is therefore wrapped again at each
        // level.
        throw new TimeParseException(e);
      }
    }

    /// <summary>
    /// Given an inputURI this function will return the URI without its protocol://host:port
    /// (or bucket) prefix as returned by GetRootPrefix.
    /// </summary>
    public static string StripRootPrefix(string inputURI) {
      string host = GetRootPrefix(inputURI);

      // The prefix is computed on the lower-cased input, but it is cut from the original by length
      // only, so the case of the remainder is kept.
      return inputURI.Substring(host.Length);
    }

    /// <summary>
    /// Extracts host from the uri
    /// </summary>
    /// <param name="inputURI">the uri from where the host will be extracted</param>
    /// <returns>string value of the host on success or string.empty</returns>
    public static string GetRootPrefix(string inputURI) {
      string host = null;

      inputURI = inputURI.ToLower();
      if (inputURI.StartsWith("sp://https://") || inputURI.StartsWith("sp://http://")) {
        PatternMatcher hostPattern = new PatternMatcher("([a-zA-Z]+:\\/\\/[a-zA-Z]+:\\/\\/(?:[^\\/])+)(\\/.*){0,1}");

        if (hostPattern.IsMatch(inputURI) && hostPattern.Matches(inputURI).Group(1) != null) {
          host = hostPattern.Matches(inputURI).Group(1) + "/";
        }
      } else if (inputURI.StartsWith("ftp://") || inputURI.StartsWith("ftps://") || inputURI.StartsWith("sftp://") || inputURI.StartsWith("webhdfs://") || inputURI.StartsWith("webhdfss://")) {
        // A host with an explicit port is tried first, then a host without one. Either way the
        // prefix ends with "/".
        PatternMatcher hostPattern = new PatternMatcher("([a-z]+:\\/\\/(?:[^\\/])+:[0-9]+)(\\/.*){0,1}");

        if (hostPattern.IsMatch(inputURI) && hostPattern.Matches(inputURI).Group(1) != null) {
          host = hostPattern.Matches(inputURI).Group(1) + "/";
        } else {
          hostPattern = new PatternMatcher("([a-z]+:\\/\\/(?:[^\\/])+)(\\/.*){0,1}");
          if (hostPattern.IsMatch(inputURI) && hostPattern.Matches(inputURI).Group(1) != null) {
            host = hostPattern.Matches(inputURI).Group(1) + "/";
          }
        }
      } else if (inputURI.StartsWith("adl://")) {
        PatternMatcher hostPattern = new PatternMatcher("adl:\\/\\/[a-zA-Z0-9]+\\.azuredatalakestore.net@");
        host = hostPattern.Matches(inputURI).Find() ? hostPattern.Matches(inputURI).Group(0) : "adl://";
      } else if (inputURI.StartsWith("abfs")) {
        PatternMatcher hostNoPathPattern = new PatternMatcher("(abfs[s]{0,1}:\\/\\/[a-z0-9-]+@[a-z0-9]+\\.dfs\\.core\\.windows\\.net)(\\/.*){0,1}");
        PatternMatcher hostPattern = new PatternMatcher("(abfs[s]{0,1}:\\/\\/[a-z0-9-]+)(\\/.*){0,1}");

        if (hostNoPathPattern.IsMatch(inputURI)) {
          host = hostNoPathPattern.Matches(inputURI).Group(1) + "/";
        } else if (hostPattern.IsMatch(inputURI)) {
          host = hostPattern.Matches(inputURI).Group(1) + "/";
        }
      } else if (inputURI.StartsWith("onelake")) {
        // For onelake, the prefix covers the first two path segments.
        host = "onelake://" + GetLeadingSegments(inputURI, null, 2) + "/";
      } else {
        bool foundMatch = false;
        string[] objectStorage = new string[] { "s3://", "wasabi://", "os://", "gs://", "ibmobjectstorage://" };

        foreach (string objType in objectStorage) {
          if (inputURI.StartsWith(objType)) {
            host = objType + GetFirstSegment(inputURI, null) + "/";
            foundMatch = true;
            break;
          }
        }

        if (foundMatch == false) {
          PatternMatcher hostPattern = new PatternMatcher("(^[a-z0-9]+:\\/\\/).*");
          if (hostPattern.IsMatch(inputURI)) {
            host = hostPattern.Matches(inputURI).Group(1);
          }
        }
      }
      return StringUtil2.Coalesce(host, "");
    }

    /// <summary>
    /// Extracts the bucket from the URL.
    /// </summary>
    /// <param name="uriString">String value containing the uri path of the object storage hierarchy like S3, GCS, Wasabi, IBM and BOS.</param>
    /// <param name="conn">The connection used to resolve the provider of the URI.</param>
    /// <returns>the name of the bucket else string Empty</returns>
    public static string GetFirstSegment(string uriString, EvdeFen.Sql.IDataConnection conn) {
      return GetLeadingSegments(uriString, conn, 1);
    }

    /// <summary>
    /// Generic method to extract the bucket name with an option to retrieve the others sub parts from the bucket.
    /// </summary>
    /// <param name="uriString">The URI containing the bucket path.</param>
    /// <param name="conn">The connection used to resolve the provider of the URI.</param>
    /// <param name="numTokens">the number of tokens from the bucket URL</param>
    /// <returns>The bucket name including the requested number of sub-path tokens as specified by numTokens.</returns>
    public static string GetLeadingSegments(string uriString, EvdeFen.Sql.IDataConnection conn, int numTokens) {
      if (StringUtil2.IsNullOrEmpty(uriString)) {
        return uriString;
      }
      // Normalize it so that it will match the endpoint (which also should be normalized.)
      string normalizedURI = StringUtil2.NormalizeUri(uriString);
      string endpoint = ConnectionTypeResolver.GetPrefix(ConnectionTypeResolver.ResolveType(normalizedURI, conn));

      int endpointLength = endpoint.Length;
      if (!StringUtil2.IsNullOrEmpty(endpoint) && StringUtil2.StartsWith(normalizedURI, endpoint, true)) {
        uriString = StringHelper.Substring(uriString, endpointLength);
      }
      string[] uriParts = StringUtil2.Tokenize(uriString, true, "/", true);
      // If fewer segments exist than requested, all of them are returned.
      return StringUtil2.Join("/", uriParts, 0, Math.Min(numTokens, uriParts.Length));
    }

    private static bool IsUnderRoot(string uri, string endpoint, bool hasbucket) {
      string uriPath = endpoint.Replace("/", "\\");
      if (!uriPath.EndsWith("\\")) {
        uriPath += "\\";
      }
      string testPath = uri.Replace("/", "\\");
      // Unless the root already ends with the table name, the last segment (the file name) is
      // dropped. This compares the file's parent folder with the root, with both sides ending in
      // "\" and compared ignoring case.
      testPath = hasbucket ? testPath : testPath.Substring(0, testPath.LastIndexOf("\\"));
      if (!testPath.EndsWith("\\")) {
        testPath += "\\";
      }

      return StringUtil2.EqualsIgnoreCase(testPath, uriPath);
    }

    /// <summary>
    /// Finding URL tables and its extensions
    /// </summary>
    /// <param name="tablesList">The specified tables.</param>
    /// <param name="includedFilesList">Allowed file extensions.</param>
    /// <param name="connectionUrl">The connection URL.</param>
    /// <returns>Map containing all the tables with their respective extensions.</returns>
    private static HeaderCollection MapTableExtensions(EvdeFen.Sql.TableInfo[] tablesList, string[] includedFilesList, string connectionUrl) {
      HeaderCollection tableMappings = new HeaderCollection();

      string normalizeConnectionUrl = StringUtil2.ReplaceAll(connectionUrl, "/", "\\").ToLower();

      foreach (EvdeFen.Sql.TableInfo tableinfo in tablesList) {
        string uri = tableinfo.GetExtraInfo("other:uri");

        if (StringUtil2.IsNullOrEmpty(uri)) {
          continue;
        }

        // Remove Connection Url
        string testUri = StringUtil2.ReplaceAll(uri, "/", "\\").ToLower();
        string ext = null;

        foreach (string includedFile in includedFilesList) {
          // If several included extensions match, the last one in the list wins.
          if (testUri.EndsWith(includedFile.ToLower())) {
            ext = includedFile;
          }
        }

        // URIs equal to the root, or ending in no included extension, get no entry.
        if ((ext != null) && (testUri.Equals(normalizeConnectionUrl) == false)) {
          if (testUri.StartsWith(normalizeConnectionUrl)) {
            testUri = testUri.Substring(normalizeConnectionUrl.Length);
          }

          if (testUri.StartsWith("/") || testUri.StartsWith("\\")) {
            testUri = testUri.Substring(1);
          }

          // Removes the extension plus its dot, then joins folders with "_". For example, root
          // "c:\data" and URI "C:/data/sub/a.csv" give the key "sub_a" with the value "csv".
          testUri = testUri.Substring(0, (testUri.Length - (ext.Length + 1)));
          tableMappings.Put(StringUtil2.ReplaceAll(testUri, "\\", "_"), ext.ToLower());
        }
      }

      return tableMappings;
    }

    /// <summary>
    /// Check if the URI is handled by a storage provider rather than read as a local file or a plain web address
    /// </summary>
    /// <param name="endpoint">URI to check the endpoint</param>
    /// <returns>true if a storage provider handles the URI else false</returns>
    public static bool IsLocalPath(string endpoint) {
      if (StringUtil2.IsNullOrEmpty(endpoint)) {
        return false;
      }

      ConnectionType providerType = ConnectionTypeResolver.ResolveType(endpoint, null);
      return providerType != ConnectionType.LocalFile && providerType != ConnectionType.Auto && providerType != ConnectionType.Http;
    }

    /// <summary>
    /// Applies the connection settings to the item, resolving the provider from the URI
    /// </summary>
    /// <param name="context">MelmeTro.MIRORELContext object</param>
    /// <param name="item">MelmeTro.MIRORELItem object generated from QueryUtils.CreateQueryItem</param>
    /// <param name="connection">The connection</param>
    public static void ConfigureConnection(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, IConnection connection) {
      ApplyConnectionSettings(ConnectionType.Auto, context, item, connection);
    }

    /// <summary>
    /// Process each URI to build the normalized URI
    /// </summary>
    /// <param name="knownObjectStorage">Provider Type</param>
    /// <param name="context">MelmeTro.MIRORELContext object</param>
    /// <param name="item">MelmeTro.MIRORELItem object generated from QueryUtils.CreateQueryItem</param>
    /// <param name="connection">The connection</param>
    public static void ApplyConnectionSettings(ConnectionType knownObjectStorage, MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, IConnection connection) {
      ProviderUtilities.ApplyConnectionAttributes(item, connection);
      string inputURI = GetConnectionUri(connection, item);
      // Whether the item had its own URI is captured before it is overwritten below. This decides
      // whether the resolved URI is cached on the connection as "_URI".
      bool isEmpty = item.GetAttr("URI") == null || (item.GetAttr("URI").Length == 0);
      if (inputURI.StartsWith("file://")) {
        inputURI = inputURI.Replace("file://", "");
      }
      // The existence check runs only for URIs that no provider supports and that contain no "*".
      // It is also skipped when the path already exists as a directory or file, or starts with
      // "{". A failed listing becomes a connection error.
      if (ConnectionFactory.GetInstance().IsSupportedConnection(inputURI, connection) == false && inputURI.IndexOf('*') < 0 && StringUtil2.DirectoryExists(inputURI) == false && StringUtil2.FileExists(inputURI) == false &&
        inputURI.StartsWith("{") == false) {
        try {
          StringUtil2.GetFiles(inputURI, StringUtil2.GetFileName(inputURI));
        } catch (Exception) {
          throw new MelmeTro.MIRORELException("Connection", "The specified data source is not valid, please make sure the file or folder exists.");
        }
      }
      item.SetAttr("URI", inputURI);
      // Item attributes take precedence; a connection value is copied only where the item's value
      // is empty.
      CopyConnectionProperty(connection, item, "user");
      CopyConnectionProperty(connection, item, "password");
      CopyConnectionProperty(connection, item, "StorageBaseURL");
      if (StringUtil2.IsNullOrEmpty(item.GetAttr("StorageBaseURL")) && !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("url"))) {
        item.SetAttr("StorageBaseURL", connection.GetConnectionProperty("url"));
      }
      CopyConnectionProperty(connection, item, "IncludeFiles");
      CopyConnectionProperty(connection, item, "ExcludeFiles");
      CopyConnectionProperty(connection, item, "IncludeSubdirectories");
      CopyConnectionProperty(connection, item, "DirectoryRetrievalDepth");
      CopyConnectionProperty(connection, item, "OverrideCharset");
      CopyConnectionProperty(connection, item, "kerberostoken");
      CopyConnectionProperty(connection, item, "QuoteCharacter");
      CopyConnectionProperty(connection, item, "QuoteEscapeCharacter");

      if (StringUtil2.IsNullOrEmpty(item.GetAttr("authscheme"))) {
        string authScheme = connection.GetConnectionProperty("authscheme");
        if (StringUtil2.IsNullOrEmpty(authScheme) == false) {
          if (StringUtil2.EqualsIgnoreCase(authScheme, "KERBEROSDELEGATION")) {
            // KERBEROSDELEGATION is passed on as PROPRIETARY.
            authScheme = "PROPRIETARY";
          }
          item.SetAttr("authscheme", authScheme);
        }
      }
      AuthRouter.ApplyOAuthSettings(item, connection);

      inputURI = ApplyProviderSettings(inputURI, knownObjectStorage, item, connection, context, isEmpty);

      item.SetAttr("URI", inputURI);
    }

    /// <summary>
    /// Epilogue, which normalizes the URI based on the provider
    /// </summary>
    /// <param name="inputURI">URI to be normalized</param>
    /// <param name="objectStorageType">Provider type</param>
    /// <param name="item">MelmeTro.MIRORELItem object generated from QueryUtils.CreateQueryItem</param>
    /// <param name="connection">The connection</param>
    /// <param name="context">MelmeTro.MIRORELContext object</param>
    /// <param name="isUriEmpty">Is URI is empty or not</param>
    /// <returns>The normalized URI.</returns>
    private static string ApplyProviderSettings(string inputURI, ConnectionType objectStorageType, MelmeTro.MIRORELItem item, IConnection connection,
      MelmeTro.MIRORELContext context, bool isUriEmpty) {

      if (objectStorageType == ConnectionType.Auto) {
        objectStorageType = ConnectionTypeResolver.ResolveType(inputURI, connection);
      }

      if (objectStorageType == ConnectionType.Sftp) {
        AuthRouter.ApplyBaseConnection(item, connection);
      } else if (objectStorageType == ConnectionType.Dropbox) {
        AuthRouter.ApplyDropboxTeamSettings(item, connection);
      } else if (objectStorageType == ConnectionType.AzureBlob) {
        AuthRouter.ApplyCloudSettings(item, connection);
      } else if (objectStorageType == ConnectionType.SharePointRest) {
        if (StringUtil2.IsNullOrEmpty(item.GetAttr("StorageBaseURL")) && !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("SharepointUrl"))) {
          item.SetAttr("StorageBaseURL", connection.GetConnectionProperty("SharepointUrl"));
        }
      } else if (objectStorageType == ConnectionType.SharePointSoap) {
        if (StringUtil2.IsNullOrEmpty(item.GetAttr("StorageBaseURL")) && !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("SharepointUrl"))) {
          item.SetAttr("StorageBaseURL", connection.GetConnectionProperty("SharepointUrl"));
        }
        if (StringUtil2.IsNullOrEmpty(item.GetAttr("sharepointedition")) && !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("sharepointedition"))) {
          item.SetAttr("sharepointedition", connection.GetConnectionProperty("sharepointedition"));
        }

        // SharePoint SOAP fails early without a base URL, user and password.
        if (StringUtil2.IsNullOrEmpty(item.GetAttr("StorageBaseURL")) || StringUtil2.IsNullOrEmpty(item.GetAttr("user")) || StringUtil2.IsNullOrEmpty(item.GetAttr("password"))) {
          throw new MelmeTro.MIRORELException("500", "StorageBaseURL, User and Password are required to connect to Sharepoint SOAP service.");
        }
        // A URI that is only a scheme defaults to the Documents library.
        if (inputURI.EndsWith("://")) {
          inputURI = "sp://Documents/";
        }

        item.SetAttr("URI", inputURI);
        if (StringUtil2.EqualsIgnoreCase(item.GetAttr("authscheme"), "OKTA") ||
          StringUtil2.EqualsIgnoreCase(item.GetAttr("authscheme"), "ADFS") ||
          StringUtil2.EqualsIgnoreCase(item.GetAttr("authscheme"), "OneLogin") ||
          StringUtil2.EqualsIgnoreCase(item.GetAttr("authscheme"), "PingFederate")) {

          if (!StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("SSOProperties"))) {
            SsoHelper.ApplySsoProperties(connection, item);
          }
          item.SetAttr("SiteURL", item.GetAttr("StorageBaseURL"));
          item.SetAttr("UseSSO", "true");
          item.SetAttr("Edition", "SharepointOnline");
          item.SetAttr("SSODomain", StringUtil2.Coalesce(item.GetAttr("SSODomain"), item.GetAttr("Domain")));
          SharePointConnectionSetup.ApplyCookieSettings(context, item, connection);
        }
      } else if (objectStorageType == ConnectionType.AmazonS3) {
        AuthRouter.ApplyS3Region(item, connection);
      } else if (objectStorageType == ConnectionType.IbmObjectStorage || objectStorageType == ConnectionType.BackblazeB2
        || objectStorageType == ConnectionType.DigitalOceanSpaces) {
        AuthRouter.ApplyRegionDefaults(context, item, connection, objectStorageType);
      } else if (objectStorageType == ConnectionType.OneDrive) {
        AuthRouter.ApplyOAuthGrantSettings(item, connection);
      } else if (objectStorageType == ConnectionType.AzureDataLakeGen1 || objectStorageType == ConnectionType.AzureDataLakeGen2) {
        AuthRouter.ApplyAzureDataLakeSettings(item, connection);
      } else if (objectStorageType == ConnectionType.Box) {
        AuthRouter.ApplyOAuthVersionDefaults(context, item);
      } else if (objectStorageType == ConnectionType.GoogleDrive) {
        AuthRouter.ApplyOAuthDelegate(context, item);
      } else if (objectStorageType == ConnectionType.S3Compatible || objectStorageType == ConnectionType.MinIO) {
        item.SetAttr("AccessKey", StringUtil2.Coalesce(connection.GetConnectionProperty("AWSAccessKey"), connection.GetConnectionProperty("AccessKey")));
        item.SetAttr("SecretKey", StringUtil2.Coalesce(connection.GetConnectionProperty("AWSSecretKey"), connection.GetConnectionProperty("SecretKey")));
      }

      // For typed providers, a URI taken from the connection is resolved once and reused from
      // "_URI". A URI set on the item is normalized every time.
      if ((objectStorageType != ConnectionType.Auto) && (objectStorageType != ConnectionType.Http)
        && (objectStorageType != ConnectionType.S3Compatible) && (objectStorageType != ConnectionType.MinIO)) {
        if (isUriEmpty && !StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("_URI"))) {
          item.SetAttr("URI", connection.GetConnectionProperty("_URI"));
        } else {
          NormalizeUri(context, item, objectStorageType);
          if (isUriEmpty) {
            connection.SetConnectionProperty("_URI", item.GetAttr("URI"));
          }
        }
      }

      return item.GetAttr("URI");
    }

    private static void CopyConnectionProperty(EvdeFen.Sql.IDataConnection connection, MelmeTro.MIRORELItem item, string attributeName) {
      string connectionValue = connection.GetConnectionProperty(attributeName);
      if (StringUtil2.IsNullOrEmpty(item.GetAttr(attributeName)) && !StringUtil2.IsNullOrEmpty(connectionValue)) {
        item.SetAttr(attributeName, connectionValue);
      }
    }

    /// <summary>
    /// This method will process the URI and resolve all * patterns, and return a list of expanded files
    /// </summary>
    /// <param name="context">The MelmeTro.MIRORELContext.</param>
    /// <param name="item">The MelmeTro.MIRORELItem.</param>
    /// <param name="uriSeparator">The UriSeparator, the character used to separate individual filenames.</param>
    /// <param name="wildcard">The wildcard character to use, typically *</param>
    /// <returns>A list of file paths.</returns>
    public static ItemList<string> ListItemFiles(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, string uriSeparator, char wildcard) {
      // Backslashes become "/" before the split, so every part reaches expansion with forward
      // slashes.
      string[] inputUris = StringUtil2.Split(StringUtil2.ReplaceAll(item.GetAttr("URI"), "\\", "/"), uriSeparator);
      ItemList<string> resultUris = new ItemList<string>();
      if (inputUris != null) {
        // Open connection to get provider info.
        IConnection connection = (IConnection)context.GetObject("connection");

        foreach (string uri in inputUris) {
          ConnectionTypeResolver.ValidatePrefix(connection, item, uri);
          string[] uris = ResolveFiles(uri, context, item, false, wildcard);
          if (uris != null && (uris.Length != 0)) {
            resultUris.AddRange(StringUtil2.ToList(uris));
          } else {
            // A part that expands to nothing discards all results collected so far and keeps only
            // that raw part.
            resultUris.Clear();
            resultUris.Add(uri);
          }
        }
      }
      if (resultUris.GetCount() == 0) {
        throw new MelmeTro.MIRORELException("Connection", "The specified data source is not valid, please make sure the file or folder exists.");
      }
      return resultUris;
    }

    /// <summary>
    /// Checks URIs to determine if a preview of the specified URI would return multiple results.
    /// </summary>
    /// <param name="item">The MelmeTro.MIRORELItem.</param>
    /// <param name="resultUris">list of URIs that were returned by the item.</param>
    /// <param name="uriSeparator">The UriSeparator, the character used to separate individual filenames.</param>
    /// <param name="wildcard">The wildcard character to use, typically *</param>
    /// <returns>true if the URI refers to more than one file.</returns>
    public static bool HasMultipleTargets(MelmeTro.MIRORELItem item, ItemList<string> resultUris, string uriSeparator, char wildcard) {
      bool isMultiple = false;

      string[] uris = StringUtil2.Split(StringUtil2.ReplaceAll(item.GetAttr("URI"), "\\", "/"), uriSeparator);

      int resultUrisCount = resultUris != null ? resultUris.GetCount() : 0;

      if (uris != null) {
        // The URI counts as multiple when it has several parts, or when it expanded to several
        // files. For a single result, it counts as multiple if it looks like a folder or contains
        // a wildcard after its first character.
        if (uris.Length > 1)
          isMultiple = true;
        else if (resultUris != null && resultUrisCount > 1)
          isMultiple = true;
        else if (resultUris != null && resultUrisCount == 1) {
          string uri = uris[0];
          if (!uri.StartsWith("http://") && !uri.StartsWith("https://")) {
            if (IsLocalPath(uri)) {
              int slashIndex = uri.LastIndexOf("/");
              int dotIndex = uri.LastIndexOf(".");
              if (slashIndex == -1) {
                if (dotIndex == -1 || uri.IndexOf(wildcard) > 0)
                  isMultiple = true;
              } else {
                if (dotIndex < slashIndex || StringHelper.Substring(uri, slashIndex).IndexOf(wildcard) > 0)
                  isMultiple = true;
              }
            } else {
              if (uri.IndexOf('*') > 0)
                isMultiple = true;
              else {
                if (uri.LastIndexOf('.') < uri.LastIndexOf('/'))
                  isMultiple = true;
              }
            }
          }
        }
      }
      return isMultiple;
    }

    /// <summary>
    /// FS Command return the resolved filesystem URI based on the connection string
    /// </summary>
    /// <param name="context">MelmeTro.MIRORELContext object</param>
    /// <param name="tableName">The name of the table</param>
    /// <returns>filesystem URI for a given query</returns>
    public static string GetTargetUri(MelmeTro.MIRORELContext context, string tableName) {
      string result = context.GetInput("URI");
      EvdeFen.Sql.TableInfo ti = ProviderUtilities.GetContextTables(context, tableName, true);
      if (result == null) {
        return ti.GetExtraInfo("other:uri");
      }
      return result;
    }

    /// <summary>
    /// Performs the complete file enumeration for the incoming file [input.URI].. Returns an array of individual files based.
    /// </summary>
    /// <param name="inputURI"></param>
    /// <param name="context"></param>
    /// <param name="item"></param>
    /// <param name="isWriteOperation"></param>
    /// <returns>An array of individual files after filter application.</returns>
    public static string[] ListChildren(string inputURI, MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, bool isWriteOperation) {
      return ResolveFiles(inputURI, context, item, isWriteOperation, '*');
    }

    /// <summary>
    /// Performs the complete file enumeration for the incoming file [input.URI].. Returns an array of individual files based.
    /// </summary>
    /// <param name="inputURI"></param>
    /// <param name="context"></param>
    /// <param name="item"></param>
    /// <param name="isWriteOperation"></param>
    /// <param name="wildcard"></param>
    /// <returns>An array of individual files after filter application.</returns>
    public static string[] ResolveFiles(string inputURI, MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, bool isWriteOperation, char wildcard) {
      string[] fileListResult = ExpandPaths(inputURI, item, isWriteOperation, wildcard);

      // Short-Circuit if able..
      if (fileListResult != null || StringUtil2.IsNullOrEmpty(inputURI)) {
        return fileListResult;
      }

      // If this isn't a write operation.. We need to figure out what we've matched.
      string includedFilesList = StringUtil2.Coalesce(item.GetAttr("IncludeFiles"), "").ToLower();

      ItemList<string> fileList = new ItemList<string>();

      ConnectionContext provider = new ConnectionContext(context, item, inputURI);
      StorageBase dp = ConnectionFactory.GetInstance().CreateStorage(provider);
      try {
        string fileSearch = provider.GetPath();

        bool isDirectory = fileSearch.EndsWith("/") || (UriParser.RequiresLocalFile(provider.GetConnectionType()) && (fileSearch.Length == 0));

        int slashIndex = fileSearch.LastIndexOf("/");
        if ((slashIndex != -1) && (slashIndex + 1 < fileSearch.Length) &&
              (fileSearch[(slashIndex + 1)] == wildcard)) {

          if (StringHelper.Substring(fileSearch, slashIndex + 1).EndsWith("" + wildcard)) {
            // A trailing wildcard widens the include filter.
            includedFilesList += "," + wildcard;
          }
          isDirectory = true;
          fileSearch = StringHelper.Substring(fileSearch, 0, slashIndex + 1);
        }

        if (isDirectory == true) {
          provider.SetAttribute("IncludeFiles", includedFilesList);
          ListDirectoryFiles(dp, provider.GetConnectionType(), fileSearch, fileList);

        } else {
          fileList.Add(inputURI);
          // A single file named directly is kept even if it has no extension. The NOEXT filter
          // lets names without a dot pass in ApplyIncludeFilter.
          includedFilesList += ",NOEXT";  // Flags the filter engine that this should be one to generate protocol from in the output.
        }
      } finally {
        // The storage is closed even if listing throws. ListDirectoryFiles already swallows
        // MIRORELException.
        dp.Close();
      }

      // The root prefix of the input is put back on results that lack it, because providers may
      // return paths relative to the host or bucket.
      return ApplyIncludeFilter(StringUtil2.Split(includedFilesList, ","), fileList, GetRootPrefix(inputURI));
    }

    /// <summary> Applies the include filters to the file list and prefixes each result with the protocol.</summary>
    /// <param name="inputFilters"></param>
    /// <param name="fileList"></param>
    /// <param name="uriProtocol"></param>
    /// <returns></returns>
    public static string[] ApplyIncludeFilter(string[] inputFilters, ItemList<string> fileList, string uriProtocol) {
      bool useAll = false;
      bool noExtension = false;

      foreach (string inputFilter in inputFilters) {
        if (inputFilter.Equals("*")) {
          useAll = true;
        } else {
          if (StringUtil2.EqualsIgnoreCase(inputFilter, "NOEXT")) { noExtension = true; }
        }
      }

      ItemList<string> resultList = new ItemList<string>();
      using (ItemEnumerator<string> flEnum = fileList.GetItemEnumerator()) {
        while (flEnum.MoveNext()) {
          string curFile = flEnum.Current;
          // With "*", or with NOEXT for a name without a dot, the filters are bypassed. Any other
          // file must end with one of the filters, compared against the lower-cased name.
          if (useAll || (noExtension && curFile.IndexOf('.') < 0)) {
            // Short-Circuit the queue
            if (curFile.StartsWith(uriProtocol)) {
              resultList.Add(curFile);
            } else {
              resultList.Add(uriProtocol + curFile);
            }
          } else {
            foreach (string tmpFilter in inputFilters) {
              if (curFile.ToLower().EndsWith(tmpFilter)) {
                if (curFile.StartsWith(uriProtocol)) {
                  resultList.Add(curFile);
                  break;
                } else {
                  resultList.Add(uriProtocol + curFile);
                  break;
                }
              }
            }
          }
        }
      }
      return resultList.ToArray(typeof(string));
    }

    private static void ListDirectoryFiles(StorageBase dp, ConnectionType kind, string dir, ItemList<string> resultList) {
      VariableDictionary<string, string> mapHelper = new VariableDictionary<string, string>();

      try {
        // While part of file enumeration.. This method will just return containers so that will
        // have to be ignored in the resultset.
        using (ItemEnumerator<StorageItem> ai = dp.ListItems(new StorageItem(kind, dir)).GetItemEnumerator()) {
          while (ai.MoveNext()) {
            StorageItem ri = ai.Current;

            // Duplicates are removed by full path, so two files with the same name in different
            // folders are both kept.
            if (ri.IsFile() && !mapHelper.ContainsKey(ri.GetFullPath())) {
              // Quick Un-Dupe
              mapHelper.Put(ri.GetFullPath(), "");

              resultList.Add(ri.GetFullPath());
            }
          }
        }
      } catch (MelmeTro.MIRORELException) {
        // Swallow since this could simply be that we're attempting to list a file (which isn't able to occur).
      }
    }

    /// <summary>
    /// Normalizes each URI in the "uri" attribute of the <seealso cref="MelmeTro.MIRORELItem"/> for the given provider,
    /// appending a path separator to URIs that refer to a directory.
    /// </summary>
    /// <param name="context">The context Contains Input Properties While Preprocessing.</param>
    /// <param name="item">The Item Containing Information To Perform The Preprocessing Action.</param>
    /// <param name="objectStorageType">The provider type of the URIs.</param>
    public static void NormalizeUri(MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item, ConnectionType objectStorageType) {
      string uriseparator = item.GetAttr("uriseparator");
      string uriPath = StringUtil2.ReplaceAll(item.GetAttr("URI"), PathSeparatorHolder.GetSeparator(), "/");
      string[] uris = !StringUtil2.IsNullOrEmpty(uriseparator) ? StringUtil2.Split(uriPath, uriseparator) : new string[] { uriPath };

      if (uris != null) {
        TextBuilder2 iix = new TextBuilder2();
        // Open connection to get provider info.
        IConnection connection = (IConnection)context.GetObject("connection");

        for (int i = 0; i < uris.Length; i++) {
          string uri = uris[i];
          ConnectionTypeResolver.ValidatePrefix(connection, item, uri);
          if (iix.Length() > 0) {
            iix.Append(uriseparator);
          }
          if (objectStorageType == ConnectionType.LocalFile) {
            string normalizedPath = UriParser.NormalizePath(uri);
            iix.Append(normalizedPath);
            // A local path without a dot or a trailing separator gets a separator only if it
            // exists as a directory.
            if ((StringUtil2.IsNullOrEmpty(normalizedPath) == false) && (normalizedPath.IndexOf('.') < 0) && !normalizedPath.EndsWith(PathSeparatorHolder.GetSeparator()) && !normalizedPath.EndsWith(PathSeparatorHolder.GetSeparator() + "*")) {
              iix.Append(StringUtil2.DirectoryExists(normalizedPath) ? PathSeparatorHolder.GetSeparator() : "");
            }
          } else {
            bool hasExtension = uri.Contains(".");
            if ((objectStorageType == ConnectionType.OracleCloud) || (objectStorageType == ConnectionType.GoogleCloudStorage)
              || (objectStorageType == ConnectionType.Wasabi)) {
              // A bucket-only URI gets a trailing "/", so its path parses as empty and has no
              // extension.
              if (StringUtil2.EqualsIgnoreCase(uri + "/", GetRootPrefix(uri))) {
                uri += "/";
              }
              try {
                hasExtension = new UriInfo(uri).Path().Contains(".");
              } catch (Exception) {
              }
            }
            iix.Append(uri);

            if (!StringUtil2.IsNullOrEmpty(uri) && !hasExtension && !uri.EndsWith("/") && !uri.EndsWith("/*") &&
                  IsDirectoryPath(uri, context, item)) {
              iix.Append("/");
            }
          }
        }
        item.SetAttr("URI", iix.ToString());
      }
    }

    /// <summary>
    /// Method that is used to get the search URI from the item or the connection
    /// </summary>
    /// <param name="connection">The connection</param>
    /// <param name="item">MelmeTro.MIRORELItem object generated from QueryUtils.CreateQueryItem</param>
    /// <returns>String containing the search URI</returns>
    public static string GetConnectionUri(EvdeFen.Sql.IDataConnection connection, MelmeTro.MIRORELItem item) {
      string retVal = "";
      if (item != null) {
        retVal = item.GetAttr("URI");
      }
      // The item's URI is used first, then the cached "_URI", then URI, then DataSource, and
      // finally an empty string.
      retVal = StringUtil2.Coalesce(retVal, connection.GetConnectionProperty("_URI"));
      retVal = StringUtil2.Coalesce(retVal, connection.GetConnectionProperty("URI"));
      retVal = StringUtil2.Coalesce(retVal, connection.GetConnectionProperty("DataSource"));
      retVal = StringUtil2.Coalesce(retVal, "");
      ConnectionTypeResolver.ValidatePrefix(connection, item, retVal);
      return retVal;
    }

    /// <summary>
    /// Method used to check if a uri is a folder or not
    /// </summary>
    /// <param name="uri">URI of the file</param>
    /// <param name="context">MelmeTro.MIRORELContext object</param>
    /// <param name="item">MelmeTro.MIRORELItem object generated from QueryUtils.CreateQueryItem</param>
    /// <returns>true if the uri is a folder false otherwise</returns>
    public static bool IsDirectoryPath(string uri, MelmeTro.MIRORELContext context, MelmeTro.MIRORELItem item) {
      IConnection connection = (IConnection)context.GetObject("connection");
      ConnectionType connectionType = ConnectionTypeResolver.ResolveType(uri, connection);
      // No Pseudo directories here..
      uri = StringUtil2.CleanPath(uri);
      string winSep = GetSeparatorFor(connectionType);
      if (StringUtil2.IsNullOrEmpty(uri) || StringUtil2.EndsWith(uri, winSep, false)) {
        return true;
      }
      // The item is cloned so that forcing IncludeFiles to "*" and turning off subdirectories does
      // not change the caller's item.
      item = ItemFactory.CloneItem(item); // Clone it.
      item.SetAttr("IncludeFiles", "*");
      item.SetAttr("IncludeSubdirectories", "false");

      StorageBase fileList = null;
      bool hasException = false;
      try {
        // A URI that is only a root prefix is a directory.
        if (GetRootPrefix(uri).Length >= uri.Length) {
          return true;
        }
        string fileSystem = StringHelper.Substring(uri, 0, uri.LastIndexOf(winSep) + 1);
        string fileName = StringHelper.Substring(uri, fileSystem.Length);
        ConnectionContext provider = new ConnectionContext(context, item, fileSystem);
        fileList = ConnectionFactory.GetInstance().CreateStorage(provider);
        using (ItemEnumerator<StorageItem> dirEnum = fileList.ListItems(new StorageItem(provider.GetConnectionType(), provider.GetPath())).GetItemEnumerator()) {
          while (dirEnum.MoveNext()) {
            StorageItem ri = dirEnum.Current;
            string fn = ri.GetName();
            if (StringUtil2.EqualsIgnoreCase(fileName, fn)) {
              return ri.IsDirectory();
            }
          }
        }
        return false;
      } catch (Exception) {
        hasException = true;
      } finally {
        if (fileList != null) {
          fileList.Close();
        }
      }
      // If listing the parent fails, the URI is treated as a directory when listing it as a folder
      // returns any files.
      return hasException ? ListChildren(uri.EndsWith("/") ? uri : uri + "/", context, item, false).Length > 0 : false;
    }

    /// <summary>
    /// Utility method to resolve the path to a directory given a path. (Useful if you aren't sure if the path is a directory.)
    /// </summary>
    /// <param name="path">The path to resolve into a directory only path..</param>
    /// <returns>The directory part of the path..</returns>
    public static string GetParentPath(string path) {
      if (StringUtil2.IsNullOrEmpty(path)) {
        return null;
      }
      string host = GetRootPrefix(path);

      // A root or a shorter path has no parent.
      if (path.Length <= host.Length) {
        return null;
      }
      char lastChar = path[(path.Length - 1)];
      if ((lastChar == '/') || (lastChar == '\\')) {
        path = path.Substring(0, path.Length - 1);
      }

      // Either separator counts, and the result keeps the trailing separator. For example,
      // "a/b/c/" gives "a/b/".
      int inx = System.Math.Max(path.LastIndexOf("/"), path.LastIndexOf("\\"));
      if (inx == -1) {
        return null;
      }
      return path.Substring(0, inx + 1);
    }

    /// <summary>
    /// Utility method to resolve if a given path can be considered a "directory" or not..
    /// </summary>
    /// <param name="path">The path to perform the check against.</param>
    /// <returns>True if it ends with a path separator, false otherwise</returns>
    public static bool EndsWithSeparator(string path) {
      if (StringUtil2.IsNullOrEmpty(path))
        return false;
      return StringUtil2.EndsWith(path, "/", false) || StringUtil2.EndsWith(path, PathSeparatorHolder.GetSeparator(), false);
    }

    public static bool StartsWithSeparator(string path) {
      if (StringUtil2.IsNullOrEmpty(path))
        return false;
      return StringUtil2.StartsWith(path, "/", false) || StringUtil2.StartsWith(path, PathSeparatorHolder.GetSeparator(), false);
    }

    /// <summary>
    /// Method to remove the leading sep when its a file.. The GCS looks pretty normal, but its just relative.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string TrimLeadingSeparator(string path) {
      if (StringUtil2.IsNullOrEmpty(path) == false) {
        if (StringUtil2.StartsWith(path, "/", false)) {
          return path.Substring(1);
        }
      }
      return path;
    }

    /// <summary>
    /// Utility method that returns a string by adding a path separator to the end of the specified string if there isn't one..
    /// Will return a string.Empty if the path is null or empty.
    /// </summary>
    /// <param name="path">The string to perform the addition against.</param>
    /// <returns>The string with the '/' added if it doesn't already have one.</returns>
    public static string EnsureSeparator(string path) {
      return EnsureSeparatorOrDefault(path, "");
    }
    public static string EnsureSeparatorOrDefault(string path, string dflt) {
      if (StringUtil2.IsNullOrEmpty(path)) {
        return dflt;
      }
      return EndsWithSeparator(path) ? path : path + "/";
    }

    public static string GetSeparatorFor(ConnectionType connectionType) {
      return UriParser.RequiresLocalFile(connectionType) ? "/" : PathSeparatorHolder.GetSeparator();
    }

    /// <summary>
    /// Combines two paths using the specified separator. If path1 already ends with a separator or path2
    /// starts with one, they are joined as they are.
    /// </summary>
    /// <param name="path1">The path that will be preserved.</param>
    /// <param name="path2">The path to add.</param>
    /// <returns>The combined path.</returns>
    public static string CombinePath(string path1, string path2) {
      return CombinePathWith(path1, path2, "/");
    }
    public static string CombinePathWith(string path1, string path2, string sep) {
      if (StringUtil2.IsNullOrEmpty(path1))
        return path2;
      if (StringUtil2.IsNullOrEmpty(path2))
        return path1;
      // No separator is removed when both sides carry one. For example, "a/" and "/b" give "a//b".
      return EndsWithSeparator(path1) || StartsWithSeparator(path2) ? path1 + path2 : path1 + sep + path2;
    }
  }
}
