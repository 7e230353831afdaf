using System;

namespace DataAccess
{
	/// <summary>StringUtil's members under the short names that the OAuth, HTTP and connection files call.</summary>
	internal static partial class StringUtil
	{
		// A name URI-encoded ("ENSURE URI-ENCODED NAMES"): 087's StringUtil2.gz at the same steps (QueryResultSet.cs:263 where ListResultSet calls aR, SqlFunctions.XmlMapping.cs where XmlRecordParser does).
		public static string aR(string name) { return name == null ? null : UrlEncode(name); }

		// An OEM OAuth page given URL-encoded: 087's OAuthHelper.DecodeValue and MirorelUtils.DecodeText (gf, the URL decoding) at the same place.
		public static string LoadContent(string text) { return text == null || text.Length == 0 ? text : UrlDecode(text); }

		// The property names sorted, so the pool key does not follow insertion order: 089's twin ConnectionPool calls StringUtil.Sort(names.ToArray()) at the same place.
		public static string[] MU(string[] names)
		{
			string[] sorted = (string[])names.Clone();
			Array.Sort(sorted, StringComparer.Ordinal);
			return sorted;
		}

		// A next-page token as the page log shows it: 087's twin of LogPageSuccess (SqlFunctions.PageReaders.cs) calls StringUtil2.QR there.
		public static string ix(string token) { return SqlFunctions.StringUtil2.QR(token); }

		// A certificate store type's number from its name (OAuthSettings.SetJwtCertStoreTypeName: -1 is invalid), in CertificateHelper's list; 090's ParseCertStoreType (Ix) reads an empty name as 0.
		public static int ParseCertStoreType(string name)
		{
			if (IsNullOrEmpty(name))
			{
				return 0;
			}
			for (int type = 0; ; type++)
			{
				string typeName = CertificateHelper.StoreTypeToString(type);
				if (typeName.Equals(type.ToString(System.Globalization.CultureInfo.InvariantCulture)))
				{
					return -1;
				}
				if (typeName.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return type;
				}
			}
		}

		// A test file's text in a charset: the twins read it there with StringUtil2.u(path, "utf-8") (087's db2.cs) and StringUtil.P (089's ResponseValidation).
		public static string b(string path, string charset) { return ReadFile(path, charset); }

		// A test file's lines: 087's twin (SqlFunctions.OfflineTestReplay.cs ProcessRequest) splits it with StringUtil2.a(content, false, separator, false).
		public static string[] SplitLines(string text, bool trim, string separator, bool skipEmpty) { return SqlFunctions.StringUtil2.a(text, trim, separator, skipEmpty); }

		// A recorded request or response body in the test file's charset: 087's twin calls StringUtil2.QS(text, charset) at the same place.
		public static byte[] GetBytes(string text, string charset) { return StringSlicer.GetBytesWithCharset(text, charset); }

		// The query parameters of a URL as a list: 087's twin (CompareUrls) calls StringUtil2.oB(StringUtil2.SG(query, "&")) there.
		public static ItemList<string> ToList(string[] items) { return new ItemList<string>(items); }

		// OAuth 1.0's encoding (OAuthClient.Encode: "OAuth 1.0 and 2.0 use different URL-encoding routines"): RFC 5849 3.6, the unreserved characters kept, every other byte of UTF-8 as %XX.
		public static string at(string value) { return Uri.EscapeDataString(value ?? ""); }

		// The token secret in the signature key (RFC 5849 3.4.2, encoded as each key part); 087's OAuthSession2 calls cP(gf(secret), true) at the same place, the one call.
		public static string IR(string value, bool oauth) { return at(value); }
	}

	internal partial class StringSlicer
	{
		// The rest of a buffer from a start: JsonPathReader's name after the repeat root, as i(buffer, start, end) cuts a range.
		public static string i(TextBuffer a, int d) { return SliceTextFrom(a, d); }
	}
}

namespace DataAccess
{
	internal static partial class StringUtil
	{
		// Whether the driver runs on Google App Engine: GoogleOAuthProcedure readies the platform's HTTP client then, as 090's readable twins do "if using GAE" (GetAttachments, GetViews; DownloadDocument refuses "in the GAE platform"); 090's StringUtil2.V reads GAE_APPLICATION.
		public static bool V() { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAE_APPLICATION")); }

		// A path relative to a folder: the stream folder of a generated HTTP test file is its first folder under the test root; 090's twin GetStreamDirSetting calls kk(genPath, streamDir) there.
		public static string KY(string path, string folder) { return System.IO.Path.GetRelativePath(folder, path); }

		// A fresh OAuth 1.0 nonce: 087's twin OAuthSession2.BuildAuthorizationHeader adds StringUtil2.Y() as oauth_nonce at the same step.
		public static string J() { return SqlFunctions.StringUtil2.Y(); }

		// A form-encoded token answer ("a=1&b=2") as names and values, as 087's twin OAuthSession2 reads it at the same place:
		// the text URL-decoded, split on '&', an '=' at the very start or end of a pair no separator ("x=" is the name "x=",
		// empty value); the one caller passes 3.
		public static void q(string text, ObjectList names, ObjectList values, int mode)
		{
			foreach (string pair in UrlDecode(text).Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && eq < pair.Length - 1)
				{
					names.Add(pair.Substring(0, eq));
					values.Add(pair.Substring(eq + 1));
				}
				else
				{
					names.Add(pair);
					values.Add("");
				}
			}
		}

		// The browser URL as the OAuth log shows it, the values of the sensitive parameters masked: 090's twin
		// (OAuthSignatureBuilder) logs redactor.Redact(url, "key_value") with the request's GetSensitiveUrlParams, whose
		// key/value rule (RedactionRule) replaces each key's value by "key:******".
		public static string IsNullOrEmpty(ItemList2<string> keys, string url)
		{
			if (url == null || keys == null)
			{
				return url;
			}
			for (int i = 0; i < keys.GetCount(); i++)
			{
				string key = System.Text.RegularExpressions.Regex.Escape(keys.GetAt(i));
				string pattern = "((" + key + "=(\"){1})(.+?)(\"){1}(?=[,&])|(" + key + "=(.+?)(?=[&]))|(" + key + "[:=](.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
				url = System.Text.RegularExpressions.Regex.Replace(url, pattern, keys.GetAt(i) + ":******", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}
			return url;
		}

		// Readies the platform's HTTP client for a context when V() holds (090's StringUtil2.Eh at the same step): the requests of this build run over .NET's own HTTP stack, so nothing is left to set up.
		public static void aY(CacheContext context, object settings) { }
	}
}
