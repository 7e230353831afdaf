/*
 * Static helpers that the resource engine calls for names, paths, text and resource lookup.
 * ResolveResource lower-cases the URL without its query only to pick a handler by scheme or
 * extension. It then hands the original URL, or a path resolved through ResolveRelativePath, to
 * CreateResource, CreateResourceWithName or another operation type. Item names go through
 * ParseItemName or GetCachedItemName, which keep BuildItemName results in two shared static
 * caches, one per case mode. Path helpers resolve '~' through the current host when there is one
 * and otherwise through the request's DefaultDirectory, while other helpers escape XML, split
 * query strings and argument lists, read whole files and turn protocol name lists into bit flags.
 */
using System;

namespace SqlFunctions {
	internal sealed class MirorelUtils {
		public static bool IsBlank(string text) {
			// Text made only of whitespace is not blank here.
			return text == null || text.Length <= 0;
		}

		public static bool PatternMatches(string text, string pattern) {
			return StringUtil2.cF(text, pattern);
		}

		public static string NormalizeText(string text) {
			return StringUtil2.gI(text);
		}

		public static string ToOpsName(string name) {
			return ConvertResourceName(name, ModeOps);
		}

		public static string ToQualifiedName(string name) {
			return ConvertResourceName(name, ModeQualified);
		}

		/// <summary>
		/// Only names that have no '.', do not start with 'A'-'Z', and have an uppercase letter
		/// after the first character are converted; every other input gives null. The first
		/// character is lowered by 32 in code value, which turns 'a'-'z' into 'A'-'Z'. For
		/// "userName" the uppercase index is 4, so ModeOps returns "User" + "Ops." +
		/// StringHelper.Y(name, 4), and any mode other than ModeOps and ModeQualified gives null.
		/// </summary>
		internal static string ConvertResourceName(string name, int mode) {
			if (name == null || name.Length == 0)
				return null;
			int dotIndex = name.LastIndexOf('.');
			char[] chars = name.ToCharArray();
			if (dotIndex != -1 || (chars[0] >= 'A' && chars[0] <= 'Z'))
				return null;
			int upperIndex = -1;
			for (int i = 0; i < chars.Length; i++) {
				char c = chars[i];
				if (c < 'A' || c > 'Z')
					continue;
				upperIndex = i;
				break;
			}

			if (upperIndex != -1 && upperIndex > 0) {
				chars[0] = (char) (chars[0] - 32);
				if (mode == ModeOps)
					return new string(chars, 0, upperIndex) + "Ops." + StringHelper.Y(name, upperIndex);
				if (mode == ModeQualified) {
					return NormalizeText(new string(chars, 0, upperIndex)) + ":" + NormalizeText(StringHelper.Y(name, upperIndex));
				}

				return null;
			}

			return null;
		}

		/// <summary>
		/// This works as the reverse of the Ops form: "X.UserOps.Name" gives "userName", built from
		/// the last two dot-separated parts. For kinds 2 to 4, a "MelmeTro.Formatters." prefix is
		/// also cut and the rest lower-cased.
		/// </summary>
		public static string NormalizeFormatterName(string name, int kind) {
			string result = name;
			int formatterIndex;
			string[] parts = StringUtil2.Sc(name, '.');
			if (parts.Length > 1) {
				int opsIndex = parts[parts.Length - 2].IndexOf("Ops");
				if (opsIndex != -1) {
					char[] chars = parts[parts.Length - 2].Substring(0, opsIndex).ToCharArray();
					// A prefix shorter than two characters, or one not starting with 'A'-'Z',
					// leaves the name as it was; the first "Ops" found anywhere in the part is
					// used.
					if (chars.Length > 1 && chars[0] >= 'A' && chars[0] <= 'Z') {
						chars[0] = (char) (chars[0] + 32);
						result = new string(chars) + parts[parts.Length - 1];
					}
				}
			}

			if ((kind == 2 || kind == 3 || kind == 4) && (formatterIndex = result.IndexOf("MelmeTro.Formatters.")) != -1)
				result = StringHelper.Y(result, formatterIndex + "MelmeTro.Formatters.".Length).ToLower();
			return result;
		}

		public static string GetTypeName(OperationBase operation) {
			return operation.GetType().Name;
		}

		/// <summary>
		/// Each line is added after a tab, so the log itself starts with a tab: lines "a" then "b"
		/// give "\ta\tb". A null line or null settings object is ignored.
		/// </summary>
		public static void AppendLogLine(string line, ResourceSettings settings) {
			if (line == null || settings == null)
				return;
			if (settings.TraceLog == null)
				settings.TraceLog = "";
			settings.TraceLog = settings.TraceLog + "\t" + line;
		}

		/// <summary>
		/// Matching is a case-insensitive substring search over the whole log built up by
		/// AppendLogLine.
		/// </summary>
		internal static bool ContainsLogText(string text, ResourceSettings settings) {
			if (text == null || settings == null || settings.TraceLog == null)
				return false;
			if (settings.TraceLog.ToLower().IndexOf(text.ToLower()) != -1)
				return true;
			return false;
		}

		/// <summary>
		/// Characters 128 to 255 become decimal references, so 'é' gives "&amp;#233;". Higher
		/// characters are written unchanged only when they form a surrogate pair with the next
		/// character, which is then skipped. Otherwise, and always when they are the last
		/// character, they also become references. Tab, newline and carriage return pass through,
		/// as do all other characters below 128 apart from the five handled in the switch.
		/// </summary>
		internal static string EscapeXml(string text) {
			if (text == null)
				return null;
			TextBuilder builder = new TextBuilder(text.Length);
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (c > 127) {
					if (c < 256 || i >= text.Length - 1)
						builder.oS("&#" + (int) c + ";");
					else if (i < text.Length - 1) {
						char next = text[i + 1];
						if (char.IsSurrogatePair(c, next)) {
							builder.oS(c).oS(next);
							i++;
						} else {
							builder.oS("&#" + (int) c + ";");
						}
					}

					continue;
				}

				if (c < ' ' && (c == '\t' || c == '\n' || c == '\r')) {
					builder.oS(c);
					continue;
				}

				switch (c) {
					default:
						builder.oS(c);
						break;

					case '<':
						builder.oS("&lt;");
						break;

					case '>':
						builder.oS("&gt;");
						break;

					case '\'':
						builder.oS("&apos;");
						break;

					case '"':
						builder.oS("&quot;");
						break;

					case '&':
						builder.oS("&amp;");
						break;
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Returns null when the default connection has no script registry.
		/// </summary>
		public static string ResolveResourceText(string name) {
			ScriptRegistry registry = ScriptRegistry.ForDefaultConnection();
			if (registry == null)
				return null;
			return registry.GetScript(name);
		}

		/// <summary>
		/// Each key=value pair is decoded and stored under the key with "#" appended. Pairs with an
		/// empty key are dropped, and a key with no "=" gets an empty value. For example
		/// "a.mirorel?x=1&amp;y" stores x#=1 and y#= and returns "a.mirorel".
		/// </summary>
		public static string ParseQueryString(string url, AttributeItem attributes) {
			string path = url;
			int queryIndex = url.IndexOf('?');
			if (queryIndex != -1) {
				path = StringHelper.e(url, 0, queryIndex);
				string[] pairs = StringHelper.Y(url, queryIndex + 1).Split('&');
				for (int i = 0; i < pairs.Length; i++) {
					// A limit of 2 keeps any later '=' in the value, so "k=a=b" stores the decoded
					// "a=b" under "k#".
					string[] parts = pairs[i].Split(new char[] {'='}, 2);
					string key = DecodeText(parts[0]);
					string value = "";
					if (!key.Equals("")) {
						if (parts.Length > 1)
							value = DecodeText(parts[1]);
						attributes.TrySetAttribute(key + "#", value);
					}
				}
			}

			return path;
		}

		/// <summary>
		/// Local time to the second, followed by the UTC offset in +hh:mm form.
		/// </summary>
		public static string GetIsoTimestamp() {
			return DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
		}

		/// <summary>
		/// Keys are sorted first, so the output order does not depend on the order the attributes
		/// were added. Pairs are joined with '&amp;', and each key and value goes through
		/// DecodeText before it is written.
		/// </summary>
		internal static string BuildQueryString(AttributeItem attributes) {
			TextBuilder builder = new TextBuilder();
			ObjectList keys = attributes.MatchKeys(null, false);
			keys.Sort();
			for (int i = 0; i < keys.GetCount(); i++) {
				string key = (string) keys.GetAt(i);
				string value = attributes.TryGetValue(key, false);
				if (i != 0)
					builder.oS('&');
				builder.oS(DecodeText(key));
				builder.oS('=');
				builder.oS(DecodeText(value));
			}

			return builder.ToString();
		}

		// ==============================================================
		// ROUTINES TO SEARCH FOR AND RETURN THE PROPER DATA ACCESS CLASS
		// ==============================================================

		/// <summary>
		/// Returns the operation for the given URL without a request.
		/// </summary>
		public static ICallbackInvoker OpenResource(string integration, string url) {
			return ResolveResource(null, integration, url);
		}

		/// <summary>
		/// Creates the operation that runs the given input for the request.
		/// </summary>
		public static ICallbackInvoker CreateResource(RequestContext request, string input) {
			// The IsScripted option selects InputOperation; a null request or unscripted options
			// give a ResourceOperation.
			if (request != null && (request.GetOptions()).IsScripted)
				return new InputOperation(request, input);
			return new ResourceOperation(request, input);
		}

		/// <summary>
		/// Creates the operation that runs the given input for the request and integration.
		/// </summary>
		public static ICallbackInvoker CreateResourceWithName(RequestContext request, string input, string integration) {
			if (request != null && (request.GetOptions()).IsScripted)
				return new InputOperation(request, input, integration);
			return new ResourceOperation(request, input, integration);
		}

		/// <summary>
		/// Searches based on the URL passed in to the server.  Loads up
		/// resource:// and database:// as well as mirorel, rsd, rst, etc.
		/// </summary>
		public static ICallbackInvoker ResolveResource(RequestContext request, string integration, string url) {
			ICallbackInvoker invoker = null;
			if (url == null || url.Length <= 0)
				throw new ProviderException("mirorel:url_check", "The URL was null or empty.");
			// lowerUrl is a lower-cased copy without the query and is used only for the scheme and
			// extension tests below. url keeps its case and query, and it is what the operations
			// receive.
			int queryIndex = url.IndexOf('?');
			string lowerUrl = url.ToLower();
			if (queryIndex != -1) {
				lowerUrl = StringHelper.e(lowerUrl, 0, queryIndex);
			}

			if (request != null && (request.GetOptions()).UseEmbeddedResources) {
				bool found = false;
				if (request.GetOptions().SearchPaths != null && request.GetOptions().SearchPaths.Length > 0) {
					string filePath = ResolveFilePath(request.GetOptions().SearchPaths, lowerUrl);
					if (new FileEntry(filePath).Exists()) {
						found = true;
					}
				}

				if (!found) {
					if (ScriptRegistry.ForDefaultConnection() != null) {
						string script = ScriptRegistry.ForDefaultConnection().GetScript(lowerUrl.ToUpper());
						if (script != null) {
							string query = queryIndex != -1 ? StringHelper.Y(url, queryIndex) : "";
							url = "resource://" + lowerUrl.ToUpper() + query;
							lowerUrl = "resource://" + lowerUrl;
						}
					}
				}
			}

			if (lowerUrl.StartsWith("http://") || lowerUrl.StartsWith("https://")) {
				throw new ProviderException("mirorel:engine",
					"This version of the MelmeTro Engine does not support remote (http) calls.");
			}

			if (lowerUrl.StartsWith("rsbcache://local/")) {
				invoker = new CachedFeedCall(url);
			} else if (lowerUrl.StartsWith("file://")) {
				string resolvePathName = ResolveRelativePath(request, integration, StringHelper.Y(url, "file://".Length));
				invoker = new FileFeedSource("file://" + resolvePathName);
			} else if (lowerUrl.StartsWith("resource://")) {
				// Only .mirorel and .rsd are accepted here, even though the error message names only
				// .mirorel.
				if (lowerUrl.EndsWith(".mirorel") || lowerUrl.EndsWith(".rsd")) {
					invoker = CreateResource(request, url);
				} else {
					throw new ProviderException("mirorel:call", "Only .mirorel resources can be executed using a resource:// call.");
				}
			} else if (lowerUrl.StartsWith("compiled://") || lowerUrl.StartsWith("template://") || lowerUrl.EndsWith(".xlsx") ||
			           lowerUrl.EndsWith(".xltx")) {
				invoker = CreateResourceWithName(request, url, integration);
			} else if (lowerUrl.StartsWith("database://")) {
				invoker = CreateResource(request, url);
			} else if (lowerUrl.EndsWith(".mirorel") || lowerUrl.EndsWith(".rst") || lowerUrl.EndsWith(".rsd") || lowerUrl.EndsWith(".rsc") ||
			           lowerUrl.EndsWith(".rse")) {
				string resolvedPath = ResolveRelativePath(request, integration, url);
				if (invoker == null)
					invoker = CreateResource(request, resolvedPath);
			} else {
				// Anything not matched above becomes an OperationCall on the original URL.
				invoker = new OperationCall(url);
			}

			return invoker;
		}

		/// <summary>
		/// Looks up the compiled context for the package and applies the
		/// group and integration redirect to it.  Returns null if it is not found.
		/// </summary>
		public static ContextLoader TryLoadResource(RequestContext request, string packageName, string group, string integration) {
			ContextLoader loader = null;

			// request must not be null. A ProviderException from any step is swallowed: the result
			// is null if it came before ResolveContext returned, and the resolved loader if it
			// came from ApplyRedirect.
			try {
				// If nothing is left after the application home is stripped, the raw package name
				// is used.
				string path = NormalizeUrlPath(packageName);
				if (IsBlank(path)) {
					path = packageName;
				}

				string qualifiedName = CodeBuilder.GetNamespaceName(path) + "." + CodeBuilder.GetClassName(path);

				//check to see that the internal table has the key
				if ((request.GetReporter()).Kg(qualifiedName, 5) != null) {
					loader = request.ResolveContext(qualifiedName);
					ResourceRedirect.ApplyRedirect(request, loader, group, integration);
				}
			} catch (ProviderException) {
			}

			return loader;
		}

		/// <summary>
		/// Returns a script runner for the package, parsed from the request's stored
		/// value or, if the file exists, run from the file.
		/// </summary>
		public static ScriptRunner OpenLocalFile(RequestContext request, string packageName, string sourceText) {
			// A stored string value for the package takes priority and is parsed together with
			// sourceText. Only when there is none is the file service asked whether the package
			// exists as a file, which is then run. An IOException, or neither source being
			// present, leaves the result null.
			ScriptRunner runner = null;
			string value = request.GetStringValue(packageName);
			if (value != null) {
				runner = new ScriptRunner((string) null);
				runner.ParseScript(sourceText, packageName, value, null, null);
			} else {
				if (!StringUtil2.ge(packageName)) {
					try {
						if (new FileServiceRouter(null).FileExists(packageName, "")) {
							runner = new ScriptRunner(packageName, sourceText);
							runner.Run();
						}
					} catch (System.IO.IOException) {
					}
				}
			}

			return runner;
		}

		// ============================
		// END DATA ACCESS CODE SEARCH
		// ============================

		/// <summary>
		/// Returns the full path of the directory that holds the given path.
		/// </summary>
		public static string GetFullDirectory(string path) {
			// Path.GetDirectoryName gives "" for a bare file name and null for a root, and those
			// are returned as they are. Anything else is made absolute against the current
			// directory, so "a/b.txt" gives the full path of "a".
			string directory = path;
			directory = System.IO.Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory)) {
				directory = System.IO.Path.GetFullPath(directory);
			}

			return directory;
		}

		/// <summary>
		/// Returns a String that represents the current application URL.
		/// Returns an empty string if there is no context.
		/// </summary>
		public static string GetCurrentHostUrl() {
			string result = "";
			if (HostLocator.GetCurrentHost() != null) {
				// Any exception while reading or parsing the host's URL leaves the result empty,
				// just as having no host does.
				try {
					ParsedUri uri = new ParsedUri((HostLocator.GetCurrentHost()).F().v());
					string port = uri.w() ? "" : ":" + uri.f();
					result = (uri.r()) + "://" + (uri.X()) + port + uri.a();
				} catch (System.Exception) {
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the containing directory of the given path from the file service.
		/// </summary>
		public static string ReadTextFile(string path) {
			// Any exception from the file service gives null.
			IDirectoryFileService fileService = new FileServiceRouter(null);
			try {
				return fileService.GetContainingDirectory(path);
			} catch (System.Exception) {
			}

			return null;
		}

		public static string ReadTextContent(ConnectionProperties connection, string name, bool useDefaultEncoding) {
			// True passes an empty encoding name, which CreateTextReader turns into
			// Encoding.Default; false forces UTF-8.
			return ReadTextWithEncoding(connection, name, useDefaultEncoding ? "" : "utf-8");
		}

		/// <summary>
		/// Returns the entire contents of the resource named by <code>name</code>.
		/// </summary>
		public static string ReadTextWithEncoding(ConnectionProperties connection, string name, string encoding) {
			// The whole resource is read in chunks of 200 * 1024 characters into one builder. A
			// non-null connection must be an OperationContext for the cast, and its n() result
			// becomes the request for the file service. An IOException is rethrown as a
			// ProviderException naming the file, and the stream is closed in every case, with
			// close errors ignored.
			TextBuilder builder = new TextBuilder();
			System.IO.Stream stream = null;
			try {
				RequestContext request = null;
				if (connection != null)
					request = ((OperationContext) (object) connection).n();
				stream = ((IFileService) new FileServiceRouter(request)).OpenStream(name, "r", false);
				System.IO.TextReader reader = CreateTextReader((DataStream) stream, encoding);
				char[] buffer = new char[200 * 1024];
				int count = 0;
				while ((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
					builder.SJ(buffer, 0, count);
				}
			} catch (System.IO.IOException ex) {
				throw new ProviderException("CRSBUtils", "Could not read the file " + name + ". " + ExceptionFormatter.H(ex));
			} finally {
				try {
					if (stream != null)
						stream.Close();
				} catch (System.Exception) {
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Returns the entire contents of the resource named by <code>name</code>.
		/// </summary>
		public static string ReadText(ConnectionProperties connection, string name) {
			// Passing false means UTF-8 rather than the default encoding.
			return ReadTextContent(connection, name, false);
		}

		/// <summary>
		/// A blank name selects Encoding.Default; any other name goes to Encoding.GetEncoding,
		/// which throws for names it does not know.
		/// </summary>
		public static System.IO.TextReader CreateTextReader(DataStream stream, string encoding) {
			if (IsBlank(encoding))
				return new System.IO.StreamReader((System.IO.Stream) stream, System.Text.Encoding.Default);
			return new System.IO.StreamReader((System.IO.Stream) stream, System.Text.Encoding.GetEncoding(encoding));
		}

		/// <summary>
		/// Returns the file name of the file or URL, without a path.
		/// </summary>
		public static string GetResolvedFileName(string path) {
			HttpContext context = HostLocator.GetCurrentHost();

			// A "~" path is first mapped through the current host, when there is one, so the file
			// name is taken from the mapped path.
			if (context != null && path.StartsWith("~"))
				path = context.j(path);

			path = System.IO.Path.GetFileName(path);

			return path;
		}

		/// <summary>
		/// Return the full, normalized file name.
		/// </summary>
		public static string GetFullPathName(string path) {
			path = System.IO.Path.GetFullPath(path);
			return path;
		}

		internal static int ParseIntOrZero(string text) {
			// Any parse failure, null included, gives 0, so "0" and "12a" both return 0.
			int value = 0;
			try {
				value = int.Parse(text);
			} catch (System.Exception) {
			}

			return value;
		}

		/// <summary>
		/// Only names ending in ".mirorel" are changed, for example "~/a/b.mirorel" with "rsd" gives
		/// "b.rsd". The directory is always dropped, and other names give null.
		/// </summary>
		public static string ChangeResourceExtension(string path, string extension) {
			string result = null;
			string fileName = GetResolvedFileName(path);
			if (fileName != null && fileName.EndsWith(".mirorel"))
				result = StringHelper.e(fileName, 0, fileName.Length - ".mirorel".Length) + "." + extension;
			return result;
		}

		public static string GetStackTrace(System.Exception exception) {
			return exception.StackTrace;
		}

		public static string StripQueryString(string url) {
			int queryIndex = url.IndexOf('?');
			if (queryIndex != -1)
				url = StringHelper.e(url, 0, queryIndex);
			return url;
		}

		internal static string EncodeTextHex(string text) {
			return StringUtil2.oP(StringUtil2.Si(ByteCodec.v(text), false));
		}

		internal static string EncodeTextBase64(string text) {
			return ByteCodec.Q(DecodeTextBytes(text));
		}

		internal static byte[] DecodeTextBytes(string text) {
			return DecompressBytes(ByteCodec.v(text));
		}

		/// <summary>
		/// A LocalizedException from the helper becomes an empty array, so a failure cannot be told
		/// apart from empty output.
		/// </summary>
		public static byte[] DecompressBytes(byte[] data) {
			try {
				return StringUtil2.om(data);
			} catch (LocalizedException) {
				return new byte[0];
			}
		}

		/// <summary>
		/// ASCII letters are lowered and digits kept, and any other character makes the whole
		/// result null. So "Ab1" gives "ab1", "a_b" gives null, and an empty name gives "".
		/// </summary>
		public static string ToSafeLowerName(string name) {
			if (name == null)
				return null;
			string result = "";
			for (int i = 0; i < name.Length; i++) {
				char c = name[i];
				if (c >= 'A' && c <= 'Z')
					result = result + ((char) (c + 32));
				else if (c >= 'a' && c <= 'z' || c >= '0' && c <= '9')
					result = result + c;
				else
					return null;
			}

			return result;
		}

		/// <summary>
		/// Null, empty and out-of-range text such as "2147483648" all give false, because int.Parse
		/// throws for them.
		/// </summary>
		internal static bool IsInteger(string text) {
			bool isInteger = false;
			try {
				int.Parse(text);
				isInteger = true;
			} catch (System.Exception) {
			}

			return isInteger;
		}

		internal static ParsedItemName ParseItemName(string name) {
			return GetCachedItemName(name, false);
		}

		/// <summary>
		/// The two caches keep lower-cased and case-kept parses of the same raw name apart. A
		/// ProviderException from the lookup counts as a miss. Null results are never stored, so a
		/// name that fails to parse is parsed again on every call.
		/// </summary>
		internal static ParsedItemName GetCachedItemName(string name, bool keepCase) {
			BoundedCache<string, ParsedItemName> cache = keepCase ? caseSensitiveNameCache : lowerCaseNameCache;
			ParsedItemName[] cached = new ParsedItemName[1];
			bool found = false;
			try {
				found = cache.Y(name, cached);
			} catch (ProviderException) {
			}

			if (found)
				return cached[0];
			ParsedItemName parsed = BuildItemName(name, keepCase);
			if (parsed != null)
				cache.X(name, parsed);
			return parsed;
		}

		/// <summary>
		/// Walks the name once as a small state machine. Letters, digits and most other characters
		/// collect in buffer, ':' ends the namespace, '#' ends the item name and starts the
		/// version, and a leading '@' switches to StateAtPrefix. With keepCase false, "NS:Item#2"
		/// gives Namespace "ns", ItemName "item", Version "2", QualifiedName "ns:item" and FullName
		/// "ns:item#2". Null comes back for an empty name, a name with no item part such as "ns:",
		/// a zero or non-numeric version, or a letter, '_', '-' or '*' after '#'.
		/// </summary>
		internal static ParsedItemName BuildItemName(string name, bool keepCase) {
			if (name == null || name.Equals(""))
				return null;
			bool lenient = false;
			lenient = true;
			char[] buffer = new char[name.Length];
			int length = 0;
			ParsedItemName result = new ParsedItemName();
			int state = StateStart;
			for (int index = 0; index < name.Length; index++) {
				char c = name[index];
				if (c >= 'a' && c <= 'z' || c == '_' || c == '-' || c == '@') {
					// '@' counts as a prefix only as the first character; anywhere else it is kept
					// like a letter.
					if (index == 0 && c == '@') {
						state = StateAtPrefix;
						result.IsAtPrefixed = true;
					} else {
						if (state == StateHashed)
							return null;
						buffer[length++] = c;
					}

					continue;
				}

				if (c >= 'A' && c <= 'Z') {
					if (state == StateHashed)
						return null;
					// Inside an '@' name the case is kept here, but the recursive parse at the end
					// lowers it anyway, even when keepCase is true.
					if (state != StateAtPrefix)
						buffer[length++] = keepCase ? c : (char) (c + 32);
					else
						buffer[length++] = c;
					continue;
				}

				if (c >= '0' && c <= '9') {
					buffer[length++] = c;
					continue;
				}

				// Only the first ':' splits off the namespace, which is null when nothing comes
				// before it; a later ':' stays in the item name. After an '@' prefix the ':' still
				// ends the namespace, so "@ns:x" gives Namespace "ns", ItemName "x" and
				// IsAtPrefixed true.
				if (c == ':') {
					if (state == StateStart || state == StateAtPrefix) {
						result.Namespace = length <= 0 ? null : new string(buffer, 0, length);
						length = 0;
						state = StateNamespace;
					} else if (lenient) {
						buffer[length++] = c;
					} else {
						return null;
					}

					continue;
				}

				// '#' needs a non-empty item name before it and is refused after a wildcard or an
				// earlier '#'. It sets HasVersion even when no digits follow, so "item#" is
				// accepted with Version null and FullName "item".
				if (c == '#') {
					if (state == StateAtPrefix) {
						buffer[length++] = c;
						continue;
					}

					if (length == 0)
						return null;
					if (state == StateHashed)
						return null;
					if (result.HasWildcard)
						return null;
					result.ItemName = new string(buffer, 0, length);
					result.HasVersion = true;
					length = 0;
					state = StateHashed;
					continue;
				}

				// '*' sets HasWildcard outside an '@' name and is kept in the text in both cases.
				if (c == '*') {
					if (state == StateHashed)
						return null;
					if (state == StateAtPrefix)
						buffer[length++] = c;
					else {
						result.HasWildcard = true;
						buffer[length++] = c;
					}

					continue;
				}

				if (state == StateAtPrefix) {
					buffer[length++] = c;
					continue;
				}

				if (lenient) {
					buffer[length++] = c;
					continue;
				}

				return null;
			}

			// At the end the buffer holds whatever the last state was collecting. An '@' name is
			// parsed again without the '@', and only that parse's ItemName is kept, so "@Foo#2"
			// gives ItemName "@foo" with no version.
			if (length > 0)
				if (state == StateAtPrefix) {
					ParsedItemName inner = ParseItemName(new string(buffer, 0, length));
					if (inner == null)
						return null;
					result.ItemName = "@" + inner.ItemName;
				} else if (state == StateHashed) {
					result.Version = new string(buffer, 0, length);
					try {
						// A version of 0 is rejected, but leading zeros are allowed, so "item#03"
						// keeps Version "03" with VersionNumber 3.
						result.VersionNumber = int.Parse(result.Version);
						if (result.VersionNumber == 0)
							return null;
					} catch (System.Exception) {
						return null;
					}
				} else {
					result.ItemName = new string(buffer, 0, length);
				}

			// QualifiedName leaves out the version and FullName includes it. With neither a
			// namespace nor a version, both are equal to ItemName.
			if (result.ItemName != null) {
				if (result.Namespace == null && result.Version == null) {
					result.QualifiedName = result.ItemName;
					result.FullName = result.ItemName;
				} else {
					TextBuilder nameBuilder = new TextBuilder((result.Namespace != null ? result.Namespace.Length : 0) + result.ItemName.Length + 2);
					if (result.Namespace != null)
						nameBuilder.oS(result.Namespace).oS(':');
					nameBuilder.oS(result.ItemName);
					result.QualifiedName = result.Namespace != null ? nameBuilder.ToString() : result.ItemName;
					if (result.Version != null)
						nameBuilder.oS('#').oS(result.Version);
					result.FullName = nameBuilder.ToString();
				}

				return result;
			}

			return null;
		}

		/// <summary>
		/// Unlike BuildItemName, this accepts only ASCII letters, digits and '_', lowering the
		/// letters. It throws ProviderException for null, empty or any other character, so
		/// "My_Item2" gives "my_item2".
		/// </summary>
		internal static string NormalizeItemName(string name) {
			TextBuilder builder = new TextBuilder();
			if (name == null || name.Equals(""))
				throw new ProviderException("mirorel:name_check", "The item name was null or empty.");
			for (int i = 0; i < name.Length; i++) {
				char c = name[i];
				if (c >= 'A' && c <= 'Z')
					builder.oS((char) (c + 32));
				else if (c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || c == '_')
					builder.oS(c);
				else
					throw new ProviderException("mirorel:name_check",
						"The item name '" + name + "' is not a valid MelmeTro item name.");
			}

			return builder.ToString();
		}

		// RESOURCE & DIRECTORY ATTRIBUTE UTILITIES

		/// <summary>
		/// Resolves a mirorel-relative or engine-relative or even real filename for the purposes of finding
		/// the file.
		/// <pre>
		///      ~/script.mirorel
		///      file://~/script.mirorel
		///      script.mirorel
		///      schema.sql (html, txt, lib, xml, etc.)
		///      file://c:\lib\schema.sql
		/// </pre>
		/// </summary>
		/// <param name="request"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string ResolvePath(RequestContext request, string path) {
			string resolved = path;

			// first try to resolve the relative path
			if (resolved == null || resolved.Length <= 0) {
				return "";
			}

			// A '~' path goes through the current host when there is one, otherwise through
			// ResolveRelativePath with request.hostCallbacks.H() as the base; with neither, it is
			// left as it is. Other paths are combined with that same base unless they are http or
			// https URLs.
			if (resolved[0] == '~') {
				HttpContext config = HostLocator.GetCurrentHost();
				if (config != null)
					resolved = config.j(resolved);
				else if (request != null)
					resolved = ResolveRelativePath(request, (string) request.hostCallbacks.H(), resolved);
			} else {
				if (request != null && !path.StartsWith("http://") && !path.StartsWith("https://"))
					resolved = ResolveRelativePath(request, (string) request.hostCallbacks.H(), resolved);
			}

			// Any result that is still relative and is not an http or https URL is made absolute
			// against the process's current directory.
			if (!path.StartsWith("http://") && !path.StartsWith("https://") &&
			    !System.IO.Path.IsPathRooted(resolved))
				resolved = System.IO.Path.GetFullPath(resolved);
			return resolved;
		}

		/// <summary>
		/// Takes a path name and removes the application home path from it if it is found.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string NormalizeUrlPath(string path) {
			// Backslashes become '/' in both path and home before they are compared, and the home
			// prefix match is case-sensitive. If home is "C:/app", then "C:\app\x\a.rsd" gives
			// "x/a.rsd". A leading '/' is also dropped, but only when home is not blank.
			HttpContext context = HostLocator.GetCurrentHost(); // home configuration
			if (!IsBlank(path)) {
				path = ToForwardSlashes(path);
				string home = "";
				if (context != null)
					home = context.j("~");
				else
					home = NullMarker.s();
				if (!IsBlank(home)) {
					home = ToForwardSlashes(home);
					if (path.StartsWith(home)) {
						path = StringHelper.Y(path, home.Length);
					}

					if (path.StartsWith("/"))
						path = path.Length <= 1 ? "" : StringHelper.Y(path, 1);
				}
			}

			return path;
		}

		public static string ResolveFilePath(string relativePath, string path) {
			return ResolveRelativePath(null, relativePath, path);
		}

		/// <summary>
		/// Adds in the relative path information if the path is not an absolute file path.  For
		/// a path starting with "~", only the path component is altered and the QueryString is re-appended.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="relative_path"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string ResolveRelativePath(RequestContext request, string relative_path, string path) {
			if (path == null)
				return null;
			if (path.Length == 0)
				return relative_path;
			// From here on, rooted paths, and every path when the base is blank, come back
			// unchanged; other paths are joined to the base with Path.Combine.
			string resolved = path;

			// if we have a configuration available, use it
			if (path[0] == '~') {
				HttpContext context = HostLocator.GetCurrentHost();
				if (context != null) {
					// The query is split off so that only the path part is mapped by the host,
					// then appended again, so "~/a.rsd?x=1" keeps its "?x=1".
					string query = "";
					int queryIndex = -1;
					if ((queryIndex = resolved.IndexOf('?')) != -1) {
						query = StringHelper.Y(resolved, queryIndex);
						resolved = StringHelper.e(resolved, 0, queryIndex);
					}

					resolved = context.j(resolved);
					resolved = resolved + query;
					return resolved;
				}

				// Without a host, "~" alone returns the request's DefaultDirectory. Other '~'
				// paths have every "~/" removed and are then resolved against it, so "~/a/b.rsd"
				// becomes DefaultDirectory combined with "a/b.rsd".
				if (request != null) {
					if (path.Length <= 1) return request.options.DefaultDirectory;
					else return ResolveRelativePath(request, request.options.DefaultDirectory, path.Replace("~/", ""));
				}
			}

			//if the path is not an absolute path (does not include drive info) then 
			//append the relative environmental info
			if (!System.IO.Path.IsPathRooted(path) && !IsBlank(relative_path))
				resolved = System.IO.Path.Combine(relative_path, path);
			return resolved;
		}

		public static string ToForwardSlashes(string path) {
			return path.Replace("\\", "/");
		}

		// =========================================
		// Parsing Utilities
		// =========================================
		public static ObjectList SplitTrimmed(string text, string separators) {
			// Runs of separators produce no empty entries and each token is trimmed, so "a, b,,c"
			// with the default separators gives "a", "b", "c". Null text throws.
			if (separators == null)
				separators = " ,\t";
			ObjectList list = new ObjectList();
			String current = "";
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				int k = 0;
				for (k = 0; k < separators.Length; k++) {
					char separator = separators[k];
					if (c != separator)
						continue;
					if (current.Equals(""))
						break;
					list.Add(current.Trim());
					current = "";
					break;
				}

				// k reaches separators.Length only when c matched no separator, so separator
				// characters are never kept.
				if (k == separators.Length)
					current = current + c;
			}

			if (!current.Equals(""))
				list.Add(current.Trim());
			return list;
		}

		public static string DecodeText(string text) {
			// Null and empty are returned unchanged, and a ProviderException from the helper gives
			// "".
			if (text == null || text.Length <= 0)
				return text;
			try {
				return StringUtil2.gf(text);
			} catch (ProviderException) {
				return "";
			}
		}

		public static bool ParseArguments(string text, AttributeItem attributes) {
			bool found = false;
			if (text == null)
				return false;
			// Only the text between the first '(' and the last ')' is read, and it must hold at
			// least one character; otherwise the method returns false without touching attributes.
			int openIndex = text.IndexOf('(');
			int closeIndex = text.LastIndexOf(')');
			if (openIndex != -1 && closeIndex != -1 && closeIndex > openIndex + 1) {
				found = true;
				text = StringHelper.e(text, openIndex + 1, closeIndex);
				TextBuilder builder = new TextBuilder();
				// Quotes are removed and spaces and tabs outside them are dropped, so "f(Name = 'a
				// b')" leaves "Name=a b", which is stored as "name" = "a b". Names are
				// lower-cased, while values keep their case.
				bool inQuotes = false;
				char quote = '\'';
				for (int k = 0; k < text.Length; k++) {
					char c = text[k];
					if (inQuotes) {
						if (c == quote)
							inQuotes = false;
						else
							builder.oS(c);
						continue;
					}

					if (c == '\'' || c == '"') {
						quote = c;
						inQuotes = true;
					} else if (c != ' ' && c != '\t') {
						builder.oS(c);
					}
				}

				string stripped = builder.ToString();
				string[] arguments;
				if (stripped.IndexOf(',') > -1)
					arguments = StringUtil2.ou(stripped, true, ',');
				else
					arguments = new string[] {stripped};
				// Only the first '=' splits a name from its value, and every argument without '='
				// is stored under the same "_defaultVALUE" key.
				for (int i = 0; i < arguments.Length; i++) {
					openIndex = arguments[i].IndexOf('=');
					if (openIndex != -1)
						attributes.ReplaceAttribute(arguments[i].Substring(0, openIndex).ToLower(), arguments[i].Substring(openIndex + 1));
					else
						attributes.ReplaceAttribute("_defaultVALUE", arguments[i]);
				}
			}

			return found;
		}

		/// <summary>
		/// Returns a boolean indicating whether the pattern string matches the text string.
		/// The case of the Strings is ignored.
		/// </summary>
		/// <param name="text">The Text to look for a match in.</param>
		/// <param name="pattern">The pattern to search for in the text input.</param>
		/// <returns></returns>
		public static bool MatchesPattern(string text, string pattern) {
			return GlobMatcher.d(text.ToLower(), pattern.ToLower());
		}

		public static bool IsLegacyMode() {
			return false;
		}

		public static ItemEnumerator GetEntryEnumerator(SynchronizedHashtable table) {
			return table.GetKeyReader();
		}

		/// <summary>
		/// Runs the script as a database call through the internal connection and
		/// returns the "data" value of the first row.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="script"></param>
		/// <returns></returns>
		public static string QueryDatabaseScript(RequestContext request, string script) {
			if (request != null && !StringUtil2.ge(RequestHost.internalValue) && !StringUtil2.ge(script)) {
				// The child request gets its own settings copy with ScriptText cleared, which
				// leaves the parent's settings untouched. The query is sent with
				// RequestHost.internalValue and the parameters type "database" and the script.
				// Null also comes back when no rows, or a null first row, are returned.
				RequestContext childRequest = request.CloneContext(request.GetCurrentCallback(), request.inputStream, request.requestStream);
				childRequest.options = ResourceSettings.CloneSettings(request.options);
				childRequest.options.ScriptText = null;
				OperationContext context = new OperationContext(childRequest);
				DataRow2 parameters = ((ConnectionProperties) context).Bq();
				parameters.pU("type", "database");
				parameters.pU("script", script);
				DataRow2[] rows = ((ConnectionProperties) context).QueryItems(RequestHost.internalValue, parameters);
				if (rows != null && rows.Length != 0 && rows[0] != null) {
					return rows[0].UM("data");
				}
			}

			return null;
		}

		/// <summary>
		/// Returns -1 for blank text or when no name is recognized. Text that StringUtil2.gP
		/// accepts is converted whole by StringUtil2.z, with -1 as the fallback. Otherwise each
		/// known name ORs in its own two-bit mask and unknown names are skipped, so if the names
		/// come out as "tls1.2" and "tls1.3" the result is 0xc00 | 0x3000 = 0x3c00.
		/// </summary>
		public static int ParseSslProtocols(string text) {
			int result = -1;
			if (!StringUtil2.ge(text)) {
				if (StringUtil2.gP(text)) {
					try {
						result = StringUtil2.z(text, -1);
					} catch (System.Exception) {
					}
				} else {
					int flags = 0;
					string[] names = StringUtil2.G(text, true, new char[] {',', ';', ' ', '\t', '\n'}, false, true);
					for (int i = 0; i < names.Length; i++) {
						string protocol = StringUtil2.gI(names[i]);
						if (protocol.Equals("sslv2") || protocol.Equals("ssl2"))
							flags |= 0xc;
						else if (protocol.Equals("sslv3") || protocol.Equals("ssl3"))
							flags |= 0x30;
						else if (protocol.Equals("tlsv1.0") || protocol.Equals("tls1.0") || protocol.Equals("tls1") || protocol.Equals("tlsv1"))
							flags |= 0xc0;
						else if (protocol.Equals("tlsv1.1") || protocol.Equals("tls1.1"))
							flags |= 0x300;
						else if (protocol.Equals("tlsv1.2") || protocol.Equals("tls1.2"))
							flags |= 0xc00;
						else if (protocol.Equals("tlsv1.3") || protocol.Equals("tls1.3"))
							flags |= 0x3000;
					}

					if (flags != 0)
						result = flags;
				}
			}

			return result;
		}

		// Fields
		internal static int StateHashed = 2;
		internal static int StateNamespace = 1;
		internal static int StateAtPrefix = 3;
		internal static int StateStart = 0;
		/// <summary>
		/// Modes for ConvertResourceName: 0 gives the Ops form and 1 gives the qualified form.
		/// </summary>
		internal static int ModeOps = 0;
		internal static int ModeQualified = 1;
		public static bool IsStrictMode = false;
		/// <summary>
		/// One cache for each keepCase mode, keyed by the raw name and shared by every caller of
		/// GetCachedItemName.
		/// </summary>
		private static BoundedCache<string, ParsedItemName> caseSensitiveNameCache = new BoundedCache<string, ParsedItemName>(256);
		private static BoundedCache<string, ParsedItemName> lowerCaseNameCache = new BoundedCache<string, ParsedItemName>(256);
	}
}
