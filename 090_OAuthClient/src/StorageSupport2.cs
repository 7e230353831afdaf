using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>The names of a connection's state the storages read: AUTH_SCHEME, the AuthScheme connection property that REST_mpJ4.cs compares with None, OAUTH and HMAC.</summary>
	internal static class StateFieldnames
	{
		public const string AUTH_SCHEME = "AuthScheme";
	}

	/// <summary>A temporary file written as a stream (SchemaIni's copy of a remote schema.ini, read and deleted later).</summary>
	internal sealed class TempFileStream : FileStream
	{
		public TempFileStream(PathSeparatorHolder file) : base(file.k(), FileMode.Create, FileAccess.Write)
		{
		}
	}

	/// <summary>
	/// A multipart answer (Google Drive's batch copy, REST_mpJ4.cs): o takes its Content-Type header line, a its body, E
	/// splits the body at the boundary the header names, c counts the parts, V gives a part's content (what follows its
	/// own header lines). u reads or sets a configuration setting, as SslConfigurator asks of every component.
	/// </summary>
	internal sealed class MultipartReader : ComponentSettings
	{
		private readonly List<string> parts = new List<string>();
		private string headers = "";
		private string body = "";

		public string u(string setting) { return AddOption(setting); }

		public void o(string headerLines) { headers = headerLines ?? ""; }

		public void a(string text) { body = text ?? ""; }

		public void E()
		{
			parts.Clear();
			string boundary = null;
			foreach (string piece in headers.Split(';'))
			{
				string p = piece.Trim();
				if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
				{
					boundary = p.Substring(9).Trim('"');
				}
			}
			if (string.IsNullOrEmpty(boundary))
			{
				throw new MIRORELException("", "The multipart answer names no boundary.");
			}
			string[] sections = body.Split("--" + boundary);
			for (int i = 1; i < sections.Length; i++)
			{
				string section = sections[i];
				if (section.StartsWith("--"))
				{
					break;
				}
				int start = section.IndexOf("\r\n\r\n");
				parts.Add(start < 0 ? section.Trim() : section.Substring(start + 4).Trim());
			}
		}

		public int c() { return parts.Count; }

		public string V(int index) { return parts[index]; }
	}

	/// <summary>
	/// The data encoder of HttpResponseHandler's transfer events (trigger_OnTransfer): its listener, IEncoderListener,
	/// names no event for any caller to tell, so it tells none of the bytes given.
	/// Translate reads or sets a configuration setting, as SslConfigurator asks of every component.
	/// </summary>
	internal sealed partial class DataEncoder2 : ComponentSettings
	{
		public DataEncoder2(IEncoderListener listener) { }

		public string Translate(string setting) { return AddOption(setting); }

		public void SetBlockSize(int size) { }

		public void WriteBytes(byte[] data, int offset, int count) { }

		public void Flush() { }
	}

	internal sealed partial class ExecutionContext2
	{
		/// <summary>The receiver of the items given out (q): a sub-context made on it gives its items where this one does.</summary>
		public ICompilable GetRoot() { return this.q(); }

		/// <summary>The input item of the run, in place of the one it has.</summary>
		public void SetInputItem(Item input) { this.inputs[this.inputs.Count - 1] = input; }
	}

	internal partial class LogCategory
	{
		/// <summary>The category of a tag and sub-tag ("INFO", "Connec" is InfoConnect).</summary>
		internal static LogCategory Of(string tag, string subTag) { return new LogCategory(tag, subTag); }
	}

	internal static partial class TimeConstants
	{
		/// <summary>The type code of a type name (nbU).</summary>
		public static int GetTypeCode(string typeName) { return nbU(typeName); }
	}

	internal partial class SessionSettings
	{
		/// <summary>The culture of a name (ParseCulture).</summary>
		public static System.Globalization.CultureInfo Do(string name) { return ParseCulture(name); }
	}

	internal static partial class ProviderUtilities
	{
		/// <summary>Notes an operation of a kind ("diskio") on the session's connection (IConnection.D).</summary>
		public static void CheckAccess(IDataSession session, string kind, string operation) { ((IConnection)session).D(kind, operation); }
	}

	internal static partial class PipelineHelpers
	{
		public static object g(StateStore store, string name) { return GetStoredValue(store, name); }

		public static object H(MIRORELContext context, string name) { return GetStoredValue(context, name); }

		public static void S(MIRORELContext context, string name, object value) { SetStoredValue(context, name, value); }
	}

	public static partial class StringUtil2
	{
		/// <summary>The items from start up to end (excluded) joined by the separator (the flag, which the caller sets false, changes nothing).</summary>
		internal static string Join(string separator, string[] items, int start, int end, bool flag) { return Join(separator, items, start, end); }

		internal static string Join(string separator, string[] items, int start, int end)
		{
			StringBuilder text = new StringBuilder();
			for (int i = start; i < end && i < items.Length; i++)
			{
				text.Append(i > start ? separator : "").Append(items[i]);
			}
			return text.ToString();
		}

		internal static bool EndsWith(string text, string suffix, bool ignoreCase)
		{
			return text != null && suffix != null && text.EndsWith(suffix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}
	}

	/// <summary>More of the storages' names, as extensions.</summary>
	internal static class StorageSupportNames2
	{
		public static bool V(this BulkRowsManager rows, string table) { return rows.TableExists(table); }

		public static void j(this BulkRowsManager rows, string table, MIRORELItem row) { rows.InsertRow(table, row); }

		/// <summary>A log line of a level under a tag and sub-tag (RetryingStorage: "INFO", "Connec").</summary>
		public static void O(this IConnection connection, string message, int level, string tag, string subTag) { connection.Log(level, LogCategory.Of(tag, subTag), "{0}", message); }

		/// <summary>A DELETE request: Google Drive's deleteRequest, Box's DeleteTrashedItem (DELETE of a trashed item) and the storages' fourth call (the item's removal, as LocalFileProvider and FtpStorage make it), whose status alone is read.</summary>
		public static void E(this HttpRequestProcessor request) { request.Delete(); }

		/// <summary>The move of a Google Drive or OneDrive item: a PATCH of its parents or parent reference.</summary>
		public static void o(this HttpRequestProcessor request) { request.Patch(); }

		public static string c(this DataLakeRequest request, EvdeFen.Sql.IDataConnection connection, MIRORELItem item, string url, string account, string method, HeaderCollection headers) { return request.Send(connection, item, url, account, method, headers); }
	}
}

namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>Fills the buffer from the stream as far as it goes: the number of bytes read, 0 at its end.</summary>
		internal static int B(Stream stream, byte[] buffer)
		{
			int total = 0, read;
			while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
			{
				total += read;
			}
			return total;
		}

		/// <summary>Waits on a lock the caller holds, for the given milliseconds at most (the upload loops' pause between checks).</summary>
		internal static void uP(object monitor, int milliseconds) { System.Threading.Monitor.Wait(monitor, milliseconds); }

		internal static string Replace(string text, string oldValue, string newValue) { return StringUtil2.ReplaceAll(text, oldValue, newValue); }

		/// <summary>The items from start up to end joined (AzureBlobClient's status line text after its code).</summary>
		internal static string q(string separator, string[] items, int start, int end) { return Join(separator, items, start, end); }
	}

	internal static class StorageSupportNames3
	{
		/// <summary>The SharePoint client's listener (SetSink).</summary>
		public static void q(this SharePointClient client, IBinarySink sink) { client.SetSink(sink); }
	}

	internal partial class SharePointSoapStorage
	{
		public static ConnectionType[] GetSupportedTypes() { return attrs(); }
	}

	internal partial class OAuthOperations
	{
		public static ConnectionType[] GetSupportedTypes() { return attrs(); }
	}
}
