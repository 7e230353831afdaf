/*
 * Static helpers for name parsing and formatting, path and URL resolution, file reading, escaping
 * and small text parsers. ResolveRequestHandler is the dispatcher: it picks an OperationHandler
 * from the URL's scheme or extension, using CombinePathWithBase and the CreateHandler pair.
 * ParseItemName turns an item name into ColumnKey parts with a state machine over the State
 * constants. GetCachedItem keeps the parsed results in two static LRU caches. The path helpers use
 * the configuration from ContextProvider.S() when there is one, and otherwise fall back on the
 * execution context.
 */
using System;
using System.Security.Authentication;
using System.IO;
using System.Text;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class ResourceHelper
	{
		/// <summary>
		/// Parser states for ParseItemName: Initial before any ':' or '#', Namespace after ':',
		/// Version after '#', and AtPrefix after a leading '@'.
		/// </summary>
		internal static int StateVersion = 2;
		internal static int StateNamespace = 1;
		internal static int StateAtPrefix = 3;
		internal static int StateInitial = 0;

		public static bool IsNullOrEmpty(string value)
		{
			// Null and "" both count as empty; whitespace does not.
			return value == null || !(value.Length > 0);
		}

		public static bool MatchesPattern(string value, string pattern)
		{
			return StringUtil2.ky(value, pattern);
		}

		public static string ToNormalizedName(string value)
		{
			return StringUtil2.nx(value);
		}

		/// <summary>
		/// Output modes that FormatActionName chooses between.
		/// </summary>
		internal static int ModeOps = 0;
		internal static int ModeUrl = 1;
		public static bool IsDebugEnabled = false;

		public static string ToOpsName(string name)
		{
			return FormatActionName(name, ModeOps);
		}

		public static string ToNamespacedName(string name)
		{
			return FormatActionName(name, ModeUrl);
		}

		internal static string FormatActionName(string name, int mode)
		{
			if (name == null || name.Length == 0)
			{
				return null;
			}

			int dotIndex = name.LastIndexOf('.');
			char[] chars = name.ToCharArray();

			// A name that contains a dot or starts with an upper-case letter gives null.
			if (dotIndex != -1 || (chars[0] >= 'A' && chars[0] <= 'Z'))
			{
				return null;
			}

			// Finds the first upper-case letter. A name without one, such as "get", has no split
			// point and gives null.
			int upperIndex = -1;
			for (int j = 0; j < chars.Length; j++)
			{
				char ch = chars[j];
				if (ch >= 'A' && ch <= 'Z')
				{
					upperIndex = j;
					break;
				}
			}
			if (upperIndex != -1 && upperIndex != 0)
			{
				// Upper-cases the first letter by ASCII offset. For "getUser", upperIndex is 3, so
				// the prefix is "Get"; ModeOps joins it with "Ops." and StringHelper.S(name, 3).
				chars[0] = (char)((int)chars[0] - 32);

				if (mode == ModeOps)
				{
					return new string(chars, 0, upperIndex) + "Ops." + StringHelper.S(name, upperIndex);
				}
				else if (mode == ModeUrl)
				{
					return ToNormalizedName(new string(chars, 0, upperIndex)) + ":" + ToNormalizedName(StringHelper.S(name, upperIndex));
				}
			}

			return null;
		}

		/// <summary>
		/// "X.FooOps.Bar" becomes "fooBar". Kinds 2 to 4 also remove an "MelmeTro.Formatters." prefix
		/// and lower-case the rest.
		/// </summary>
		public static string NormalizeFormatterName(string name, int kind)
		{
			string result = name;
			string[] parts = StringUtil2.LP(name, '.');
			if (parts.Length > 1)
			{
				int opsIndex = parts[parts.Length - 2].IndexOf("Ops");
				if (opsIndex != -1)
				{
					char[] chars = parts[parts.Length - 2].Substring(0, opsIndex).ToCharArray();
					// A prefix of a single letter, or one that starts in lower case, leaves the
					// name unchanged, so "X.AOps.Bar" stays as it is.
					if (chars.Length > 1 && (chars[0] >= 'A' && chars[0] <= 'Z'))
					{
						chars[0] = (char)((int)chars[0] + 32);
						result = new string(chars) + parts[parts.Length - 1];
					}
				}
			}

			int prefixIndex = 0;
			if (kind == 2 || kind == 3 || kind == 4)
			{
				// Only the first occurrence of the prefix is used, and the rest is lower-cased
				// only when the prefix is found.
				if ((prefixIndex = result.IndexOf("MelmeTro.Formatters.")) != -1)
				{
					result = StringHelper.S(result, (prefixIndex + "MelmeTro.Formatters.".Length)).ToLower();
				}
			}

			return result;
		}

		public static string GetOperationName(MelmeTro.MIRORELOperation operation)
		{
			// The simple runtime type name, without a namespace.
			return operation.GetType().Name;
		}

		public static void AppendTrace(string entry, FeatureFlags flags)
		{
			if (entry == null || flags == null)
			{
				return;
			}
			if (flags.A == null)
			{
				flags.A = "";
			}
			// Each entry is preceded by a tab, so "x" and then "y" give "\tx\ty".
			flags.A = flags.A + "\t" + entry;
		}

		internal static bool ContainsText(string text, FeatureFlags flags)
		{
			if (text == null || flags == null || flags.A == null)
			{
				return false;
			}
			// Case-insensitive substring test against the whole of flags.A.
			if (flags.A.ToLower().IndexOf(text.ToLower()) != -1)
			{
				return true;
			}

			return false;
		}

		internal static string XmlEscape(string text)
		{
			if (text == null)
			{
				return null;
			}

			TextBuilder2 result = new TextBuilder2(text.Length);

			for (int i = 0; i < text.Length; i ++)
			{
				char ch = text[i];
				// Values 128 to 255, and a non-ASCII character in last position, become decimal
				// entities, so 'é' becomes "&#233;". A valid surrogate pair is copied raw and both
				// of its characters are consumed. Any other higher character becomes an entity.
				if (ch > 127)
				{
					if (ch < 256 || i >= text.Length - 1)
					{
						result.nwd("&#" + (int)ch + ";");
					}
					else if (i < text.Length - 1)
					{
						char next = text[i + 1];
						if (char.IsSurrogatePair(ch, next))
						{
							result.nwd(ch).nwd(next);
							i++;
						}
						else
						{
							result.nwd("&#" + (int)ch + ";");
						}
					}
				}
				else
				{
					if (ch < 32)
					{
						// Tab, newline and carriage return are copied as they are and skip the
						// switch.
						if (ch == '\t' || ch == '\n' || ch == '\r')
						{
							result.nwd(ch);
							continue;
						}
					}
					switch (ch)
					{
						case '<':
						{
							result.nwd("&lt;");
							break;
						}
						case '>':
						{
							result.nwd("&gt;");
							break;
						}
						case '\'':
						{
							result.nwd("&apos;");
							break;
						}
						case '\"':
						{
							result.nwd("&quot;");
							break;
						}
						case '&':
						{
							result.nwd("&amp;");
							break;
						}
						default:
						{
							result.nwd(ch);
							break;
						}
					}
				}
			}

			return result.ToString();
		}

		public static string GetResourceText(string name)
		{
			// Gives null when no ResourceProvider is available.
			ResourceProvider provider = ResourceProvider.r();
			if (provider == null)
			{
				return null;
			}

			return provider.x(name);
		}

		public static string ParseQueryString(string url, Item item)
		{
			string path = url;
			int queryIndex = url.IndexOf('?');

			if (queryIndex != -1)
			{
				path = StringHelper.S(url, 0, queryIndex);

				string[] pairs = StringHelper.S(url, queryIndex + 1).Split('&');

				foreach (string pair in pairs)
				{
					// Each piece is split on its first '=' only, so "a=b=c" gives key "a" and
					// value "b=c". Pieces with an empty key are skipped, and a piece without '='
					// stores "". Values are stored under the key plus '#'.
					string[] parts = pair.Split(new char[] { '=' }, 2);
					string key = UrlDecode(parts[0]);
					string value = "";
					if (!key.Equals(""))
					{
						if (parts.Length > 1)
						{
							value = UrlDecode(parts[1]);
						}
						item.TrySetAttribute(key + "#", value);
					}
				}
			}
			return path;
		}

		public static string GetTimestamp()
		{
			// Local time with its UTC offset, which ends in a form such as "+02:00".
			return DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
		}

		internal static string BuildQueryString(Item item)
		{
			TextBuilder2 result = new TextBuilder2();

			ItemList2 names = item.FindAttributes(null, false);
			// Pairs are written in sorted name order and joined by '&', with name and value
			// URL-encoded; an empty value gives "name=".
			names.Sort();

			for (int i = 0; i < names.D(); i ++)
			{
				string name = (string)names.i(i);
				string value = item.TryGetValue(name, false);
				if (i != 0)
				{
					result.nwd('&');
				}
				result.nwd(UrlEncode(name));
				result.nwd('=');
				result.nwd(UrlEncode(value));
			}

			return result.ToString();
		}

		public static OperationHandler ResolveUrl(string basePath, string url)
		{
			// A null context skips the resource lookup, and every script handler it creates is an
			// IncludeBase.
			return ResolveRequestHandler(null, basePath, url);
		}

		public static OperationHandler CreateHandler(ExecutionContext2 context, string path)
		{
			// ScriptInclude is chosen only when a context exists and its cI().i is set; otherwise
			// IncludeBase is used.
			if (context != null && context.cI().i)
			{
				return new ScriptInclude(context, path);
			}

			return new IncludeBase(context, path);
		}

		public static OperationHandler CreateHandlerWithName(ExecutionContext2 context, string url, string basePath)
		{
			if (context != null && context.cI().i)
			{
				return new ScriptInclude(context, url, basePath);
			}

			return new IncludeBase(context, url, basePath);
		}

		public static OperationHandler ResolveRequestHandler(ExecutionContext2 context, string basePath, string url)
		{
			OperationHandler handler = null;
			if (url == null || url.Length <= 0)
			{
				throw new MelmeTro.MIRORELException("mirorel:url_check", "The URL was null or empty.");
			}

			// lowerUrl is the lower-cased URL cut at the first '?', so the scheme and extension
			// tests ignore case and query. The handlers still receive the original url.
			int queryIndex = url.IndexOf('?');
			string lowerUrl = url.ToLower();
			if (queryIndex != -1)
			{
				lowerUrl = StringHelper.S(lowerUrl, 0, queryIndex);
			}

			if (context != null && context.cI().jlo)
			{
				bool found = false;
				if (context.cI().C != null && context.cI().C.Length > 0)
				{
					if (new PathSeparatorHolder(CombineWithNullBase(context.cI().C, lowerUrl)).r())
					{
						found = true;
					}
				}
				if (!found && ResourceProvider.r() != null && ResourceProvider.r().x(lowerUrl.ToUpper()) != null)
				{
					string query = queryIndex != -1 ? StringHelper.S(url, queryIndex) : "";
					url = "resource://" + lowerUrl.ToUpper() + query;
					lowerUrl = StripQuery(url).ToLower();
				}
			}

			if (lowerUrl.StartsWith("http://") || lowerUrl.StartsWith("https://"))
			{
				throw new MelmeTro.MIRORELException("mirorel:engine", "This version of the MelmeTro Engine does not support remote (http) calls.");
			}

			if (lowerUrl.StartsWith("rsbcache://local/"))
			{
				handler = new CachedFeedCall(url);
			}
			else if (lowerUrl.StartsWith("file://"))
			{
				// The file path comes from the URL without its query, keeping its case.
				string filePath = CombinePathWithBase(context, basePath, StringHelper.S(StripQuery(url), "file://".Length));
				handler = new FileFeedSource("file://" + filePath);
			}
			else if (lowerUrl.StartsWith("resource://"))
			{
				if (lowerUrl.EndsWith(".mirorel") || lowerUrl.EndsWith(".rsd"))
				{
					handler = CreateHandler(context, url);
				}
				else
				{
					throw new MelmeTro.MIRORELException("mirorel:call", "Only .mirorel resources can be executed using a resource:// call.");
				}
			}
			else if (lowerUrl.StartsWith("compiled://") || lowerUrl.StartsWith("template://") || lowerUrl.EndsWith(".xlsx") || lowerUrl.EndsWith(".xltx"))
			{
				handler = CreateHandlerWithName(context, url, basePath);
			}
			else if (lowerUrl.StartsWith("database://"))
			{
				handler = CreateHandler(context, url);
			}
			else if (lowerUrl.EndsWith(".mirorel") || lowerUrl.EndsWith(".rst") || lowerUrl.EndsWith(".rsd") || lowerUrl.EndsWith(".rsc") || lowerUrl.EndsWith(".rse"))
			{
				// Script extensions are resolved against basePath before the handler is made.
				string scriptPath = CombinePathWithBase(context, basePath, url);
				if (handler == null)
				{
					handler = CreateHandler(context, scriptPath);
				}
			}
			else
			{
				// Anything without a known scheme or extension, such as "lookup", becomes an
				// OperationCall.
				handler = new OperationCall(url);
			}

			return handler;
		}

		/// <summary>
		/// Any MIRORELException gives back null or a partly set handler, never an error.
		/// </summary>
		public static IScriptHandler TryImportItem(ExecutionContext2 context, string path, string source, string target)
		{
			IScriptHandler handler = null;
			try
			{
				// Falls back to the given path when GetRelativePath gives nothing.
				string relativePath = GetRelativePath(path);
				if (IsNullOrEmpty(relativePath))
				{
					relativePath = path;
				}
				// Builds the dotted name that CodeBuilderBase derives from a script path. A
				// handler is created only when context.k().hv finds that name with 5.
				string className = CodeBuilderBase.GetPackageFromPath(relativePath) + "." + CodeBuilderBase.GetClassName(relativePath);
				if (context.k().hv(className, 5) != null)
				{
					handler = context.Ec(className);

					FileInclude.ApplyLocation(context, handler, source, target);
				}
			}
			catch (MelmeTro.MIRORELException)
			{
			}
			return handler;
		}

		public static MirorelScriptRunner OpenFileItem(ExecutionContext2 context, string path, string name)
		{
			MirorelScriptRunner runner = null;
			// Text from context.u(path) is parsed directly. Otherwise the file is parsed only if
			// DefaultScriptLoader's GI check passes, and an IOException gives null.
			string source = context.u(path);
			if (source != null)
			{
				runner = new MirorelScriptRunner(null);

				runner.ParseSource(name, path, source, null, null);
			}
			else if (!StringUtil2.Tk(path))
			{
				try
				{
					if (new DefaultScriptLoader(null).GI(path, ""))
					{
						runner = new MirorelScriptRunner(path, name);

						runner.ParseFile();
					}
				}
				catch (System.IO.IOException)
				{
				}
			}

			return runner;
		}

		public static string GetDirectoryPath(string path)
		{
			string directory = path;
			directory = System.IO.Path.GetDirectoryName(path);
			// GetDirectoryName gives null for a root or null path and "" for a bare file name;
			// only other results are made absolute.
			if (!string.IsNullOrEmpty (directory))
			{
				directory = System.IO.Path.GetFullPath(directory);
			}
			return directory;
		}

		public static string GetEngineUrl()
		{
			string url = "";
			if (ContextProvider.S() != null)
			{
				try
				{
					UriInfo uri = new UriInfo(ContextProvider.S().d().r());
					// The port is left out when it is the default for the scheme; any exception
					// while building the URL leaves "".
					string port = uri.IsDefaultPort() ? "" : ":" + uri.Port();
					url = uri.Scheme() + "://" + uri.Host() + port + uri.Path();
				}
				catch (System.Exception)
				{
				}
			}
			return url;
		}

		public static string GetScriptOutput(string path)
		{
			IFileService service = new DefaultScriptLoader(null);
			try
			{
				// Any exception gives null.
				return service.nyC(path);
			}
			catch (System.Exception)
			{
			}
			return null;
		}

		public static string ReadFileText(MelmeTro.MIRORELContext context, string path, bool useDefaultEncoding)
		{
			// false selects "utf-8"; true passes "", so OpenReader falls back to Encoding.Default.
			return ReadFileWithEncoding(context, path, useDefaultEncoding ? "" : "utf-8");
		}

		public static string ReadFileWithEncoding(MelmeTro.MIRORELContext context, string path, string encoding)
		{
			TextBuilder2 content = new TextBuilder2();
			System.IO.Stream stream = null;
			try
			{
				ExecutionContext2 execution = null;
				if (context != null)
				{
					execution = ((ScriptContext)((MelmeTro.MIRORELContext)context)).GetExecution();
				}

				stream = ((MelmeTro.MIRORELFileService)new DefaultScriptLoader(execution)).Open(path, "r", false);

				System.IO.TextReader reader = OpenReader((BinaryValue)stream, encoding);
				// Reads in chunks of 204,800 characters until Read returns 0.
				char[] buffer = new char[1024 * 200];
				int count = 0;
				while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
				{
					content.Kb(buffer, 0, count);
				}
			}
			catch (System.IO.IOException ex)
			{
				// An IO failure is rethrown as a MIRORELException that names the path.
				throw new MelmeTro.MIRORELException("CRSBUtils", "Could not read the file " + path + ". " + ErrorCodeException.MessageOf(ex));
			}
			finally
			{
				// Errors from Close are ignored, so they cannot replace the result or the
				// exception already thrown.
				try
				{
					if (stream != null)
					{
						stream.Close();
					}
				}
				catch (System.Exception)
				{
				}
			}
			return content.ToString();
		}

		public static string ReadFileDefault(MelmeTro.MIRORELContext context, string path)
		{
			// Always reads as UTF-8.
			return ReadFileText(context, path, false);
		}

		public static System.IO.TextReader OpenReader(BinaryValue stream, string encoding)
		{
			if (IsNullOrEmpty(encoding))
			{
				return new System.IO.StreamReader(stream, System.Text.Encoding.Default);
			}

			// Encoding.GetEncoding throws for an unknown encoding name.
			return new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(encoding));
		}

		public static string GetFileNameResolved(string path)
		{
			EngineConfig config = ContextProvider.S();
			if (config != null)
			{
				// A path starting with '~' is first mapped through the configuration when one
				// exists; only the file name is returned.
				if (path.StartsWith("~"))
				{
					path= config.x(path);
				}
			}
			path = System.IO.Path.GetFileName (path);
			return path;
		}

		public static string GetFullPathSafe(string path)
		{
			path = System.IO.Path.GetFullPath(path);
			return path;
		}

		internal static int ParseIntSafe(string text)
		{
			int value = 0;
			try
			{
				// Any failure gives 0, so "0" and "abc" give the same result.
				value = int.Parse(text);
			}
			catch (System.Exception)
			{
			}
			return value;
		}

		public static string ChangeExtension(string path, string extension)
		{
			string result = null;
			string fileName = GetFileNameResolved(path);
			// Only names ending in ".mirorel" are changed; all others give null.
			if (fileName != null && fileName.EndsWith(".mirorel"))
			{
				// "dir/report.mirorel" with "html" gives "report.html"; only the file name is
				// returned, never a directory.
				result = StringHelper.S(fileName, 0, fileName.Length - ".mirorel".Length) + "." + extension;
			}
			return result;
		}
		public static string GetStackTrace (Exception ex)
		{
			return ex.StackTrace;
		}

		public static string StripQuery(string url)
		{
			int queryIndex = url.IndexOf('?');
			if (queryIndex != -1)
			{
				url = StringHelper.S(url, 0, queryIndex);
			}
			return url;
		}

		internal static string GetBase64Text(string text)
		{
			return StringUtil2.ER(StringUtil2.uL(StreamFactory.q(text), false));
		}

		internal static string GetEncodedText(string text)
		{
			return StreamFactory.S(GetDecodedBytes(text));
		}

		internal static byte[] GetDecodedBytes(string text)
		{
			return SafeInflate(StreamFactory.q(text));
		}

		public static byte[] SafeInflate(byte[] data)
		{
			try
			{
				return StringUtil2.Uc(data);
			}
			catch (TimeParseException)
			{
				// A TimeParseException from StringUtil2.Uc gives an empty array; other exceptions
				// propagate.
				return new byte[0];
			}
		}

		public static string ToLowerAlphanumeric(string text)
		{
			if (text == null)
			{
				return null;
			}

			string result = "";
			for (int i = 0; i < text.Length; i ++)
			{
				char ch = text[i];
				// Upper-case ASCII is lowered, lower case and digits are kept, and any other
				// character makes the whole result null: "Ab1" gives "ab1", "a_b" gives null, ""
				// gives "".
				if (ch >= 'A' && ch <= 'Z')
				{
					result = result + ((char)(ch + 32)).ToString();
				}
				else if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
				{
					result = result + ch;
				}
				else
				{
					return null;
				}
			}

			return result;
		}

		internal static bool IsInteger(string text)
		{
			bool isInteger = false;
			try
			{
				// int.Parse accepts surrounding whitespace and a sign, so " -12 " counts as an
				// integer. "2147483648" overflows and does not.
				int.Parse(text);
				isInteger = true;
			}
			catch (System.Exception)
			{
			}
			return isInteger;
		}

		internal static ColumnKey GetItemName(string name)
		{
			return GetCachedItem(name, false);
		}

		internal static ColumnKey GetCachedItem(string name, bool caseSensitive)
		{
			LruCache<string, ColumnKey> cache;
			// Separate caches keep case-sensitive and lower-cased parses apart, because the same
			// name parses differently in each.
			if (caseSensitive)
			{
				cache = caseSensitiveItems;
			}
			else
			{
				cache = lowerCaseItems;
			}
			ColumnKey[] found = new ColumnKey[1];
			bool hit = false;
			try
			{
				// A MIRORELException from the cache counts as a miss.
				hit = cache.TryGet(name, found);
			}
			catch (MelmeTro.MIRORELException)
			{
			}
			if (hit)
			{
				return found[0];
			}

			ColumnKey parsed = ParseItemName(name, caseSensitive);
			// Null results are not cached, so an invalid name is parsed again on every call.
			if (parsed != null)
			{
				cache.Put(name, parsed);
			}

			return parsed;
		}

		internal static ColumnKey ParseItemName(string name, bool caseSensitive)
		{
			if (name == null || name.Equals(""))
			{
				return null;
			}

			bool allowAnyChar = false;

			allowAnyChar = true;
			char[] chars = new char[name.Length];
			int length = 0;
			ColumnKey key = new ColumnKey();
			int state = StateInitial;

			for (int i = 0; i < name.Length; i ++)
			{
				char ch = name[i];
				if ((ch >= 'a' && ch <= 'z') || ch == '_' || ch == '-' || ch == '@')
				{
					// A leading '@' sets key.n and switches to AtPrefix, where upper case and
					// other characters are copied as they are.
					if (i == 0 && ch == '@')
					{
						state = StateAtPrefix;
						key.n = true;
					}
					else
					{
						// Letters after '#' make the name invalid, because only a numeric version
						// may follow.
						if (state == StateVersion)
						{
							return null;
						}
						chars[length++] = ch;
					}
				}
				else if (ch >= 'A' && ch <= 'Z')
				{
					if (state == StateVersion)
					{
						return null;
					}

					if (state != StateAtPrefix)
					{
						// Outside AtPrefix, upper case is lowered by ASCII offset unless
						// caseSensitive is set.
						chars[length++] = (char)(caseSensitive ? (ch) : (ushort)(ch + 32));
					}
					else
					{
						chars[length++] = ch;
					}
				}
				else if (ch >= '0' && ch <= '9')
				{
					chars[length++] = ch;
				}
				else if (ch == ':')
				{
					// The first ':' splits off the namespace into key.B; a later ':' is kept as a
					// plain character.
					if (state == StateInitial || state == StateAtPrefix)
					{
						key.B = length > 0 ? new string(chars, 0, length) : null;
						length = 0;
						state = StateNamespace;
					}
					else if (allowAnyChar)
					{
						chars[length++] = ch;
					}
					else
					{
						return null;
					}
				}
				else if (ch == '#')
				{
					if (state == StateAtPrefix)
					{
						chars[length++] = ch;
					}
					else
					{
						// '#' needs a non-empty name before it, may appear only once, and is
						// refused after a '*'.
						if (length == 0)
						{
							return null;
						}
						if (state == StateVersion)
						{
							return null;
						}
						if (key.jlk)
						{
							return null;
						}

						key.K = new string(chars, 0, length);
						key.T = true;
						length = 0;
						state = StateVersion;
					}
				}
				else if (ch == '*')
				{
					if (state == StateVersion)
					{
						return null;
					}
					if (state == StateAtPrefix)
					{
						chars[length++] = ch;
					}
					else
					{
						// '*' sets key.jlk and stays in the name; it is refused inside the
						// version.
						key.jlk = true;
						chars[length++] = ch;
					}
				}
				else if (state == StateAtPrefix)
				{
					chars[length++] = ch;
				}
				else if (allowAnyChar)
				{
					chars[length++] = ch;
				}
				else
				{
					return null;
				}
			}

			if (length > 0)
			{
				if (state == StateAtPrefix)
				{
					// The text after '@' is parsed again through the case-insensitive cache, so
					// "@Foo" gives K "@foo". An invalid rest makes the whole name null.
					ColumnKey inner = GetItemName(new string(chars, 0, length));
					if (inner == null)
					{
						return null;
					}
					else
					{
						key.K = "@" + inner.K;
					}
				}
				else if (state == StateVersion)
				{
					key.Q = new string(chars, 0, length);
					try
					{
						// The version must parse as a non-zero int, so "x#0" and "x#1:2" give
						// null.
						key.X = int.Parse (key.Q);
						if (key.X == 0)
						{
							return null;
						}
					}
					catch (System.Exception)
					{
						return null;
					}
				}
				else
				{
					key.K = new string(chars, 0, length);
				}
			}

			if (key.K != null)
			{
				if (key.B == null && key.Q == null)
				{
					key.F = key.K;
					key.r = key.K;
				}
				else
				{
					// Worked example, case-insensitive "ns:Name#2": B is "ns", K "name", Q "2", X
					// 2, F "ns:name" and r "ns:name#2".
					TextBuilder2 fullName = new TextBuilder2((key.B != null ? key.B.Length : 0) + key.K.Length + 2);
					if (key.B != null)
					{
						fullName.nwd(key.B).nwd(':');
					}
					fullName.nwd(key.K);
					key.F = key.B == null ? key.K : fullName.ToString();
					if (key.Q != null)
					{
						fullName.nwd('#').nwd(key.Q);
					}
					key.r = fullName.ToString();
				}

				return key;
			}

			// Null when no name part was found, as with "ns:".
			return null;
		}

		internal static string NormalizeItemName(string name)
		{
			TextBuilder2 result = new TextBuilder2();
			if (name == null || name.Equals(""))
			{
				throw new MelmeTro.MIRORELException("mirorel:name_check", "The item name was null or empty.");
			}

			for (int i = 0; i < name.Length; i ++)
			{
				char ch = name[i];
				// "Order_ID" gives "order_id"; any character other than letters, digits and '_'
				// throws.
				if (ch >= 'A' && ch <= 'Z')
				{
					result.nwd((char)(ch + 32));
				}
				else if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
				{
					result.nwd(ch);
				}
				else if (ch == '_')
				{
					result.nwd(ch);
				}
				else
				{
					throw new MelmeTro.MIRORELException("mirorel:name_check", "The item name '" + name + "' is not a valid MelmeTro item name.");
				}
			}

			return result.ToString();
		}

		public static string ResolveFilePath(ExecutionContext2 context, string path)
		{
			string resolved = path;
			if (resolved == null || resolved.Length <= 0)
			{
				return "";
			}
			// A '~' path maps through the configuration, or, without one, against the context's
			// base from context.U.a(). Other non-http paths are joined to that base.
			if (resolved[0] == '~')
			{
				EngineConfig config = ContextProvider.S();
				if (config != null)
				{
					resolved = config.x(resolved);
				}
				else if (context != null)
				{
					resolved = CombinePathWithBase(context, (string)context.U.a(), resolved);
				}
			}
			else if (context != null && !path.StartsWith("http://") && !path.StartsWith("https://"))
			{
				resolved = CombinePathWithBase(context, (string)context.U.a(), resolved);
			}

			// Any non-http path that is still not rooted is made absolute against the process's
			// current directory.
			if (!path.StartsWith("http://") && !path.StartsWith("https://") && !System.IO.Path.IsPathRooted(resolved))
			{
				resolved = System.IO.Path.GetFullPath(resolved);
			}

			return resolved;
		}

		public static string GetRelativePath(string path)
		{
			EngineConfig config = ContextProvider.S();
			if (!IsNullOrEmpty(path))
			{
				path = NormalizeSlashes(path);
				string root = "";
				if (config != null)
				{
					// The root is the configuration's mapping of "~", or
					// BusContextBase.GetHostInfo() when there is no configuration. Both sides are
					// slash-normalized before the case-sensitive prefix test.
					root = config.x("~");
				}
				else
				{
					root = BusContextBase.GetHostInfo();
				}
				if (!IsNullOrEmpty(root))
				{
					root = NormalizeSlashes(root);
					if (path.StartsWith(root))
					{
						path = StringHelper.S(path, root.Length);
					}
					// A leading '/' that is left after the root comes off is dropped as well, so
					// the result is relative.
					if (path.StartsWith("/"))
					{
						path = (path.Length > 1 ? StringHelper.S(path, 1) : "");
					}
				}
			}
			return path;
		}

		public static string CombineWithNullBase (string basePath, string path)
		{
			return CombinePathWithBase(null, basePath, path);
		}

		public static string CombinePathWithBase(ExecutionContext2 context, string basePath, string path)
		{
			if (path == null)
			{
				return null;
			}
			// An empty path gives basePath itself; null gives null.
			if (path.Length == 0)
			{
				return basePath;
			}

			string result = path;
			if (result[0] == '~')
			{
				EngineConfig config = ContextProvider.S();
				if (config != null)
				{
					// The query is split off before config.x maps the '~' path, and is then
					// appended again unchanged.
					string query = "";
					int queryIndex = - 1;
					if ((queryIndex = result.IndexOf('?')) != -1)
					{
						query = StringHelper.S(result, queryIndex);
						result = StringHelper.S(result, 0, queryIndex);
					}
					result = config.x(result);
					result = result + query;
					return result;
				}
				else if (context != null)
				{
					// Without a configuration, "~" alone gives context.jrm.B, and a longer path is
					// resolved again against that base after every "~/" in it is removed.
					if (path.Length <= 1)
					{
						return context.jrm.B;
					}
					return CombinePathWithBase(context, context.jrm.B, path.Replace("~/", ""));
				}
			}
			// Rooted paths, and any path with an empty base, come back unchanged; Path.Combine
			// joins the rest.
			if (!System.IO.Path.IsPathRooted(path) && !IsNullOrEmpty(basePath))
			{
				result = System.IO.Path.Combine(basePath, path);
			}

			return result;
		}

		public static string NormalizeSlashes(string path)
		{
			return path.Replace("\\", "/");
		}

		public static ItemList2 SplitList(string text, string separators)
		{
			if (separators == null)
			{
				// The default separators are space, comma and tab.
				separators = " ,\t";
			}

			ItemList2 items = new ItemList2();
			string current = "";
			for (int i = 0; i < text.Length; i ++)
			{
				char ch = text[i];
				int index = 0;
				index = 0;
				for (;index < separators.Length;index ++)
				{
					char separator = separators[index];
					if (ch == separator)
					{
						// A separator with nothing collected is skipped, so runs of separators
						// give no empty items: "a, b,,c" gives "a", "b" and "c".
						if (current.Equals(""))
						{
							break;
						}
						items.Add(current.Trim());
						current = "";
						break;
					}
				}
				// index reaches separators.Length only when ch matched no separator.
				if (index == separators.Length)
				{
					current = current + ch.ToString();
				}
			}
			if (!current.Equals(""))
			{
				items.Add(current.Trim());
			}

			return items;
		}

		public static string UrlDecode(string text)
		{
			if (text == null || text.Length <= 0)
			{
				return text;
			}

			try
			{
				return StringUtil2.Tx(text);
			}
			catch (MelmeTro.MIRORELException)
			{
				// A decoding failure gives "" instead of an exception; null and "" pass through
				// unchanged.
				return "";
			}
		}

		public static string UrlEncode(string text)
		{
			if (text == null || text.Length <= 0)
			{
				return text;
			}

			return StringUtil2.Tq(text);
		}

		public static bool ParseFunctionArguments(string text, Item item)
		{
			bool found = false;
			if (text == null)
			{
				return false;
			}

			int index = text.IndexOf('(');
			int closeIndex = text.LastIndexOf(')');

			// Needs at least one character between the first '(' and the last ')', so "f()"
			// returns false and leaves item untouched.
			if (index != -1 && closeIndex != -1 && closeIndex > index + 1)
			{
				found = true;
				text = StringHelper.S(text, index + 1, closeIndex);

				TextBuilder2 builder = new TextBuilder2();
				bool inQuotes = false;
				char quoteChar = '\'';
				for (int pos = 0; pos < text.Length; pos ++)
				{
					char ch = text[pos];

					// Quote characters are removed and their contents kept as written, while
					// spaces and tabs outside quotes are dropped, so "f(Name = 'a b')" collects
					// "Name=a b".
					if (inQuotes)
					{
						if (ch == quoteChar)
						{
							inQuotes = false;
						}
						else
						{
							builder.nwd(ch);
						}
					}
					else
					{
						if (ch == '\'' || ch == '\"')
						{
							quoteChar = ch;
							inQuotes = true;
						}
						else if (ch != ' ' && ch != '\t')
						{
							builder.nwd(ch);
						}
					}
				}

				string args = builder.ToString();

				string[] parts = null;
				if (args.IndexOf(',') > (-1))
				{
					parts = StringUtil2.EK(args, true, ',');
				}
				else
				{
					parts = new string[] { args };
				}

				for (int k = 0; k < parts.Length; k ++)
				{
					index = parts[k].IndexOf('=');
					if (index != -1)
					{
						// The key before the first '=' is lower-cased and the value kept as is; a
						// part without '=' is stored as "_defaultVALUE".
						item.AssignAttribute(parts[k].Substring(0, index).ToLower(), parts[k].Substring(index + 1));
					}
					else
					{
						item.AssignAttribute("_defaultVALUE", parts[k]);
					}
				}
			}

			return found;
		}

		public static bool EqualsIgnoreCase(string value, string pattern)
		{
			// A glob match of value against pattern after both are lower-cased, not plain
			// equality.
			return GlobMatcher.IsMatch(value.ToLower(), pattern.ToLower());
		}

		public static bool IsDisabled()
		{
			return false;
		}
		/// <summary>
		/// Each cache is keyed by the raw input name and built with 256 as its constructor
		/// argument.
		/// </summary>
		private static LruCache<string,ColumnKey> caseSensitiveItems = new LruCache<string,ColumnKey>(256);
		private static LruCache<string,ColumnKey> lowerCaseItems = new LruCache<string,ColumnKey>(256);

		public static AttributeEnumerator GetUserInfo(HeaderCollection headers)
		{
			return headers.E();
		}

		public static string ExecuteDatabaseScript(ExecutionContext2 context, string script)
		{
			if (context != null)
			{
				if (!StringUtil2.Tk(FeedUrls.b) && !StringUtil2.Tk(script))
				{
					// Runs in a child execution whose jrm is a FeatureFlags.N copy of the
					// caller's, with o cleared.
					ExecutionContext2 execution = context.D(context.q(), context.O, context.jru);
					execution.jrm = FeatureFlags.N(context.jrm);
					execution.jrm.o = null;

					ScriptContext scriptContext = new ScriptContext(execution);

					MelmeTro.MIRORELItem input = ((MelmeTro.MIRORELContext)scriptContext).CreateItem();
					input.SetAttr("type", "database");
					input.SetAttr("script", script);

					// Sends an item with type "database" and the script to FeedUrls.b and returns
					// the first result's "data" attribute; when there is no result it gives null.
					MelmeTro.MIRORELItem[] results = ((MelmeTro.MIRORELContext)scriptContext).GetFeed(FeedUrls.b, input);

					if (results != null && results.Length > 0)
					{
						if (results[0] != null)
						{
							return results[0].GetAttr("data");
						}
					}
				}
			}
			return null;
		}

		public static int ParseSslProtocols(string value)
		{
			// -1 means no usable value: empty input, a failed numeric parse, or no recognized
			// protocol name.
			int protocols = -1;
			if (!StringUtil2.Tk(value))
			{
				// When StringUtil2.cs accepts the value, StringUtil2.kW reads it with a fallback
				// of -1; otherwise the value is read as protocol names.
				if (StringUtil2.cs(value))
				{
					try
					{
						protocols = StringUtil2.kW(value, -1);
					}
					catch (System.Exception)
					{
					}
				}
				else
				{
					int flags = 0;
					// Recognized names are OR-ed into one mask and unknown names are ignored. With
					// both tokens recognized, "tls1.1, tls1.2" gives Tls11 | Tls12 = 768 | 3072 =
					// 3840.
					foreach (string token in StringUtil2.r(value, true, new char[] {',', ';', ' ', '\t', '\n'}, false, true))
					{
						string name = StringUtil2.nx(token);
						if (name.Equals("sslv2") || name.Equals("ssl2"))
						{
							flags = flags | ((int)SslProtocols.Ssl2);
						}
						else if (name.Equals("sslv3") || name.Equals("ssl3"))
						{
							flags = flags | ((int)SslProtocols.Ssl3);
						}
						else if (name.Equals("tlsv1.0") || name.Equals("tls1.0") || name.Equals("tls1") || name.Equals("tlsv1"))
						{
							flags = flags | ((int)SslProtocols.Tls);
						}
						else if (name.Equals("tlsv1.1") || name.Equals("tls1.1"))
						{
							flags = flags | ((int)SslProtocols.Tls11);
						}
						else if (name.Equals("tlsv1.2") || name.Equals("tls1.2"))
						{
							flags = flags | ((int)SslProtocols.Tls12);
						}
						else if (name.Equals("tlsv1.3") || name.Equals("tls1.3"))
						{
							flags = flags | Tls13Protocol;
						}
					}
					if (flags != 0)
					{
						protocols = flags;
					}
				}
			}
			return protocols;
		}

		private const int Tls13Protocol = 12288;
	}
}
