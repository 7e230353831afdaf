using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	// For the callers that each member names, with its twins.
	public static partial class StringUtil2
	{
		/// <summary>The values joined with the separator, a value that is itself a list giving its own values in place
		/// (CsvDataAccess's header and row lines: 089's twin writes StringUtil.Nr and 088's CsvDataAccess2 StringUtil.QC at the
		/// same places, and 087's XmlExtractFunction calls Join in the same form; 088's bP reads the inner list so).</summary>
		public static string oH(IList values, string separator, bool skipEmpty)
		{
			ArrayList items = new ArrayList();
			foreach (object value in values)
			{
				if (value is ICollection inner && !(value is string))
				{
					items.AddRange(inner);
				}
				else
				{
					items.Add(value);
				}
			}
			return Join(items, separator, skipEmpty);
		}

		/// <summary>An element's name as a column name: URI-encoded as gz gives it (JsonBase; 087's SqlFunctions.XmlMapping.cs calls gz
		/// and 089's RecordReader StringUtil.Ny at the same step, when names are not lower-cased).</summary>
		public static string ToColumnName(string name) { return gz(name); }

		/// <summary>A next-page token as the page log shows it, its access_token and refresh_token values masked (090's
		/// readable twins ThreadedPageProvider and ProviderUtilities.LogPageSuccess redact it at the same place with
		/// Redactor's key/value rule and SensitiveParams).</summary>
		public static string QR(string token)
		{
			if (token == null)
			{
				return null;
			}
			foreach (string key in new[] { "access_token", "refresh_token" })
			{
				string name = Regex.Escape(key);
				string pattern = "((" + name + "=(\"){1})(.+?)(\"){1}(?=[,&])|(" + name + "=(.+?)(?=[&]))|(" + name + "[:=](.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
				token = Regex.Replace(token, pattern, key + ":******", RegexOptions.IgnoreCase);
			}
			return token;
		}

		/// <summary>The inflated (raw deflate) bytes; data that is not deflated is a LocalizedException (MirorelUtils's
		/// DecompressBytes; 090's twin ResourceHelper.SafeInflate calls StringUtil2.Uc at the same place).</summary>
		public static byte[] om(byte[] data)
		{
			try
			{
				using (MemoryStream output = new MemoryStream())
				{
					using (DeflateStream inflater = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
					{
						inflater.CopyTo(output);
					}
					return output.ToArray();
				}
			}
			catch (InvalidDataException ex)
			{
				throw new LocalizedException(ex);
			}
		}
	}
}
