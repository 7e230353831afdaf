using System;
using System.IO;
using System.Text;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>The text, path and file helpers that the storage chain and the CSV reader call (ConnectionContext's file, PathResolver, the storages, CsvReadOperation, CsvSettings).</summary>
	public static partial class StringUtil2
	{
		/// <summary>A column name with only letters, digits and underscores (UseSimpleColumnNames): every other character an underscore.</summary>
		internal static string SimplifyColumnName(string name)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in name ?? "")
			{
				result.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
			}
			return result.ToString();
		}

		internal static ItemList<string> ToItemList(string[] values) { return ToList(values ?? new string[0]); }

		/// <summary>A delimiter written as hexadecimal bytes after "0x" ("0x7C" is "|", "0x0D0A" a line end): each byte a character.</summary>
		internal static string DecodeHex(string text) { return Encoding.Latin1.GetString(HexToBytes(text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? text.Substring(2) : text)); }

		/// <summary>The charset of a response told by its byte-order mark (found[0]), start_at[0] the mark's length; the given text otherwise.</summary>
		internal static string Jx(byte[] data, bool[] found, int[] startAt)
		{
			found[0] = true;
			if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) { startAt[0] = 3; return "utf-8"; }
			if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE) { startAt[0] = 2; return "utf-16"; }
			if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF) { startAt[0] = 2; return "utf-16BE"; }
			found[0] = false;
			return null;
		}

		/// <summary>The name of an object's class (LoggingSession's trace prefix).</summary>
		internal static string GetTypeName(object owner) { return owner == null ? "" : owner.GetType().Name; }

		/// <summary>A path without its "." segments and with each ".." taking its parent away ("a/./b/../c" is "a/c").</summary>
		internal static string CleanPath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return path;
			}
			System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
			string[] segments = path.Split('/');
			for (int i = 0; i < segments.Length; i++)
			{
				if (segments[i] == "." && i > 0) { continue; }
				if (segments[i] == ".." && parts.Count > 0 && parts[parts.Count - 1] != "" && parts[parts.Count - 1] != "..") { parts.RemoveAt(parts.Count - 1); continue; }
				parts.Add(segments[i]);
			}
			return string.Join("/", parts);
		}

		internal static string[] GetDirectories(string folder, string pattern) { return Directory.GetDirectories(folder, pattern); }

		internal static string[] GetFiles(string folder, string pattern) { return Directory.GetFiles(folder, pattern); }

		internal static bool ContainsText(string text, string part, bool ignoreCase) { return Contains(text, part, ignoreCase); }

		/// <summary>A URI as the storages' prefixes are written: trimmed, its backslashes made slashes.</summary>
		internal static string NormalizeUri(string uri) { return uri == null ? null : uri.Trim().Replace('\\', '/'); }

		/// <summary>A file:// URI as a local path.</summary>
		internal static string FileUriToPath(string uri) { return new Uri(uri).LocalPath; }

		/// <summary>A text without the given prefix at its start (a blob name after its container's "/").</summary>
		internal static string ud(string text, string prefix)
		{
			return text != null && prefix != null && prefix.Length > 0 && text.StartsWith(prefix) ? text.Substring(prefix.Length) : text;
		}

		/// <summary>Checks that an access key is base 64 (raises the decoder's error otherwise).</summary>
		internal static byte[] EG(string text) { return EZ(text); }

		/// <summary>Deletes a folder and what it holds; false when it is not there.</summary>
		internal static bool cY(string path)
		{
			if (!Directory.Exists(path))
			{
				return false;
			}
			Directory.Delete(path, true);
			return true;
		}

		/// <summary>Copies a file, replacing the target when asked.</summary>
		internal static void o(string source, string target, bool overwrite) { File.Copy(source, target, overwrite); }

		/// <summary>The folder for temporary files, without its last separator.</summary>
		internal static string c() { return Path.GetTempPath().TrimEnd('/', '\\'); }

		/// <summary>A path without its trailing separator: the folder whose entries a local listing reads.</summary>
		internal static string j(string path) { return path == null ? null : path.Length > 1 ? path.TrimEnd('/', '\\') : path; }

		internal static string Capitalize(string text) { return string.IsNullOrEmpty(text) ? text : char.ToUpperInvariant(text[0]) + text.Substring(1); }

		/// <summary>A message with its {n} values (the flag, which the caller sets false, changes nothing).</summary>
		internal static string FormatArgs(string format, bool flag, object[] args) { return ErrorFactory.c(format, args); }

		/// <summary>Refuses a URL that is not absolute http or https.</summary>
		internal static void CheckUrl(string url)
		{
			Uri parsed;
			if (!Uri.TryCreate(url, UriKind.Absolute, out parsed) || (parsed.Scheme != Uri.UriSchemeHttp && parsed.Scheme != Uri.UriSchemeHttps))
			{
				throw new MIRORELException("", ErrorFactory.H);
			}
		}

		/// <summary>A text split at a separator, each part trimmed when asked.</summary>
		internal static string[] Split(string text, bool trim, string separator) { return Split(text ?? "", trim, separator[0]); }

		/// <summary>A text split at the first separator only (one part when there is none).</summary>
		internal static string[] SplitOnce(string text, string separator) { return text.Split(separator, 2); }

		internal static string Trim(string text) { return text == null ? null : text.Trim(); }

		/// <summary>The "name=value;..." pairs of a connection's ExtendedProperties, names and values in two lists by position.</summary>
		internal static void ED(string text, ItemList2 keys, ItemList2 values)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			System.Data.Common.DbConnectionStringBuilder pairs = new System.Data.Common.DbConnectionStringBuilder();
			pairs.ConnectionString = text;
			foreach (string key in pairs.Keys)
			{
				keys.Add(key);
				values.Add(Convert.ToString(pairs[key]));
			}
		}
	}

	/// <summary>The storages' names for members of the file, path, match and connection classes, as extensions.</summary>
	internal static class StorageSupportNames
	{
		/// <summary>A group of the current match (MatchEnumerator moves onto its first match when made).</summary>
		public static string Group(this MatchEnumerator match, int group) { return match.HasMatch() ? match.GetGroupValue(group) : null; }

		/// <summary>Whether the text had a match.</summary>
		public static bool Find(this MatchEnumerator match) { return match.HasMatch(); }

		/// <summary>The names of a folder's entries (null when it is no folder).</summary>
		public static string[] VA(this PathSeparatorHolder folder)
		{
			string[] entries = folder.Vj();
			if (entries == null)
			{
				return null;
			}
			for (int i = 0; i < entries.Length; i++)
			{
				entries[i] = Path.GetFileName(entries[i]);
			}
			return entries;
		}

		public static bool Delete(this PathSeparatorHolder file) { return file.g(); }

		public static string GetFullPath(this StorageItem item) { return item.l(); }

		public static bool nyG(this IDataStream stream) { return stream.CanSeek(); }

		public static void hG(this IDataStream stream, long offset, SeekMode mode) { stream.Seek(offset, mode); }

		public static int Kn(this IDataStream stream, byte[] buffer, int offset, int length) { return stream.ReadRange(buffer, offset, length); }

		public static void Replace(this ItemList2 list, int index, object value) { list[index] = value; }

		public static bool ContainsTable(this InternalTableResolver tables, string name) { return tables.x(name); }

		public static ColumnInfoCollection GetTableColumns(this IConnection connection, string catalog, string schema, string table) { return connection.t(catalog, schema, table); }

		/// <summary>A connection property's value by name (the inline stream's source).</summary>
		public static string GetPropertyValue(this IConnection connection, string name) { return connection.GetConnectionProperty(name); }

		/// <summary>Resets the meta cache: the connection keeps none (MetadataSource reads the scripts at each call), so there is nothing to drop.</summary>
		public static void UO(this IConnection connection) { }

		/// <summary>Drops a bulk-row table (the ErrorInfo table of a new aggregate read; LogError makes it again).</summary>
		public static void o(this BulkRowsManager rows, string table) { rows.DropTableByName(table); }

		public static void c(this BulkRowsManager rows, string table, EvdeFen.Sql.ColumnInfo[] columns) { rows.CreateTable(table, columns); }

		/// <summary>The size, precision and scale of a column of a type; a negative precision or scale takes the type's default.</summary>
		public static EvdeFen.Sql.ResultDataType Describe(this ColumnSizeBase rules, int type, int size, int precision, int scale)
		{
			return rules.k(type, size, precision < 0 ? null : precision.ToString(), scale < 0 ? null : scale.ToString(), false);
		}
	}

	internal partial class PathSeparatorHolder
	{
		/// <summary>A new empty temporary file.</summary>
		public static PathSeparatorHolder CreateTemp(string prefix, string suffix)
		{
			string path = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N") + suffix);
			File.WriteAllBytes(path, new byte[0]);
			return new PathSeparatorHolder(path);
		}
	}

	public partial class DateParser
	{
		/// <summary>A date of a file filter (the two flags the caller gives, false and true, change nothing).</summary>
		public static DateParser Parse(string text, bool first, bool second) { return F(text); }
	}
}
