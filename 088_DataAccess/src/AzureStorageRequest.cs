using System.Text;
using System.Xml;

namespace DataAccess
{
	// the Azure Storage request of FileClientBase and BlobClientBase (090's FileServiceClient and BlobServiceClient send theirs
	// through their common base and signer)
	internal static class AzureStorageRequest
	{
		// 090's FileServiceClient/BlobServiceClient request step: x-ms-version and x-ms-date, the Shared Key Authorization when
		// the account key is set, over eX; the XML of the answer (empty for none)
		internal static XmlDocument Send(ComponentBase client, string account, string key, string method, string requestUrl, string headers, byte[] body)
		{
			string date = System.DateTime.UtcNow.ToString("R");
			headers = (headers ?? "") + "x-ms-date: " + date + "\r\nx-ms-version: 2018-03-28\r\n";
			string saved = client.authorization;
			if (key.Length > 0) client.authorization = "SharedKey " + account + ":" + Sign(account, key, method, requestUrl, headers, body == null ? 0 : body.Length, client.contentType);
			string savedHeaders = client.otherHeaders;
			client.url = requestUrl;
			client.ces = body;
			client.otherHeaders = headers;
			try { client.eX(method == "GET" ? 1 : method == "HEAD" ? 3 : method == "PUT" ? 5 : 6); }
			finally { client.ces = null; client.otherHeaders = savedHeaders; client.authorization = saved; }
			var doc = new XmlDocument();
			if (method == "GET" && client.returnedContentType.Contains("xml") && client.responseBody.Length > 0)
				doc.LoadXml(Encoding.UTF8.GetString(client.responseBody).TrimStart('\uFEFF'));
			return doc;
		}

		// the Shared Key signature (Azure Storage's string to sign: the verb, the standard headers, the x-ms- headers sorted and
		// the canonical resource with its query parameters sorted), HMAC-SHA256 with the base64 account key
		private static string Sign(string account, string key, string method, string requestUrl, string headers, int length, string contentType)
		{
			var uri = new System.Uri(requestUrl);
			var msHeaders = new System.Collections.Generic.SortedDictionary<string, string>(System.StringComparer.Ordinal);
			foreach (string line in headers.Split("\r\n", System.StringSplitOptions.RemoveEmptyEntries))
			{
				int colon = line.IndexOf(':');
				msHeaders[line.Substring(0, colon).Trim().ToLowerInvariant()] = line.Substring(colon + 1).Trim();
			}
			// the standard headers in their order (Content-Encoding, -Language, -Length, -MD5, -Type, Date, If-Modified-Since,
			// If-Match, If-None-Match, If-Unmodified-Since, Range), each empty when not sent
			var text = new StringBuilder(method).Append("\n\n\n").Append(length > 0 ? length.ToString() : "").Append("\n\n")
				.Append(length > 0 ? contentType : "").Append("\n\n\n\n").Append(msHeaders.GetValueOrDefault("if-none-match", "")).Append("\n\n\n");
			foreach (var header in msHeaders)
				if (header.Key.StartsWith("x-ms-")) text.Append(header.Key).Append(':').Append(header.Value).Append('\n');
			text.Append('/').Append(account).Append(uri.AbsolutePath);
			var parameters = new System.Collections.Generic.SortedDictionary<string, string>(System.StringComparer.Ordinal);
			foreach (string pair in uri.Query.TrimStart('?').Split('&', System.StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = pair.IndexOf('=');
				parameters[System.Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals)).ToLowerInvariant()] = equals < 0 ? "" : System.Uri.UnescapeDataString(pair.Substring(equals + 1));
			}
			foreach (var parameter in parameters) text.Append('\n').Append(parameter.Key).Append(':').Append(parameter.Value);
			using var hmac = new System.Security.Cryptography.HMACSHA256(System.Convert.FromBase64String(key));
			return System.Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text.ToString())));
		}
	}
}
