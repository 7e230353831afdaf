/*
 * Builds the text of an OData multipart batch body. Each AddRequest call appends one embedded HTTP
 * request to a shared buffer, and ToString then wraps that buffer with the batch delimiters. In
 * batch-only mode the requests are not wrapped one by one; ToString places them all inside a
 * single changeset. Otherwise each request gets its own changeset. In test mode both boundaries
 * are the fixed text "guid"; otherwise they come from StringUtil.m. SetBatchOnly and SetHttpVerb
 * must be called before the first AddRequest, because AddRequest reads them. SetBaseUrl must be
 * called before GetHost.
 */
using System;

namespace ODataProvider
{
	internal class BatchRequestBuilder
	{
		public static string NewLine = "\r\n";

		private bool testMode;

		private bool singleChangeset;

		private string batchBoundary = "";

		private string changesetBoundary = "";

		private string baseUrl = "";

		private string httpVerb = "";

		private SqlStringBuilder content = new SqlStringBuilder();

		public BatchRequestBuilder(bool testMode)
		{
			this.testMode = testMode;
			batchBoundary = (this.testMode ? "guid" : StringUtil.m());
			changesetBoundary = (this.testMode ? "guid" : StringUtil.m());
		}

		public void SetBaseUrl(string url)
		{
			baseUrl = url;
		}

		public void SetBatchOnly(bool value)
		{
			singleChangeset = value;
		}

		public string GetBatchBoundary()
		{
			return batchBoundary;
		}

		public void AddRequest(int index, string body, string requestPath, ItemList2<HttpHeader2> headers)
		{
			// Test mode with per-request changesets numbers each boundary from one, so index 0
			// gives "guid_1" and the output stays repeatable. In every other case the shared
			// changesetBoundary is used.
			string value = ((testMode && !singleChangeset) ? ("guid_" + (index + 1)) : changesetBoundary);
			if (!StringUtil.Nm(body))
			{
				HttpHeader2 contentLength = new HttpHeader2("Content-Length", "0");
				try
				{
					// If computing the length throws HttpRequestException, the header keeps its
					// initial value of "0" and is still added.
					contentLength.SetValue(StringUtil.NO(StringUtil.GE(body).Length));
				}
				catch (HttpRequestException)
				{
				}
				headers.Add(contentLength);
			}
			if (!singleChangeset)
			{
				// Without batch-only mode, every request opens its own batch part and declares its
				// own changeset boundary.
				content.OGI(BatchDelimiter(batchBoundary, false));
				content.OGI("Content-Type: multipart/mixed; boundary=changeset_").OGI(value).OGI(NewLine)
					.OGI(NewLine);
			}
			content.OGI(ChangesetDelimiter(value, false));
			content.OGI("Content-Type: application/http").OGI(NewLine).OGI("Content-Transfer-Encoding: binary")
				.OGI(NewLine)
				.OGI(NewLine);
			content.OGI(httpVerb).OGI(" ").OGI(requestPath)
				.OGI(" HTTP/1.1")
				.OGI(NewLine);
			using (ItemEnumerator<HttpHeader2> enumerator = headers.A())
			{
				while (enumerator.MoveNext())
				{
					HttpHeader2 header = enumerator.Current;
					content.OGI(header.Format()).OGI(NewLine);
				}
			}
			// The blank line separates the embedded headers from the body. A second blank line
			// follows only when StringUtil.Nm(body) is false.
			content.OGI(NewLine).OGI(body).OGI(NewLine);
			if (!StringUtil.Nm(body))
			{
				content.OGI(NewLine);
			}
			if (!singleChangeset)
			{
				content.OGI(ChangesetDelimiter(value, true));
			}
		}

		public override string ToString()
		{
			SqlStringBuilder builder = new SqlStringBuilder();
			// Batch-only mode emits the single batch part and changeset header here, then closes
			// that changeset after all appended requests.
			if (singleChangeset)
			{
				builder.OGI(BatchDelimiter(batchBoundary, false));
				builder.OGI("Content-Type: multipart/mixed; boundary=changeset_").OGI(changesetBoundary).OGI(NewLine)
					.OGI(NewLine);
			}
			builder.OGI(content.ToString());
			if (singleChangeset)
			{
				builder.OGI(ChangesetDelimiter(changesetBoundary, true));
			}
			builder.OGI(BatchDelimiter(batchBoundary, true));
			return builder.ToString();
		}

		public void SetHttpVerb(string verb)
		{
			httpVerb = verb;
		}

		public string GetHost()
		{
			string url = baseUrl;
			// If baseUrl has no "://", IndexOf returns -1, so the start position passed to
			// StringUtil2.d is 2.
			string text = StringUtil2.d(url, url.IndexOf("://") + 3);
			if (text.Contains("/"))
			{
				// Any text from the first "/" onward is cut away by passing that slash's position
				// as the end.
				text = StringUtil2.d(text, 0, text.IndexOf("/"));
			}
			return text;
		}

		private static string BatchDelimiter(string boundary, bool closing)
		{
			return Delimiter("batch", boundary, closing);
		}

		private static string ChangesetDelimiter(string boundary, bool closing)
		{
			// A closing changeset delimiter gets an extra CRLF. For example, ("abc", true) gives
			// "--changeset_abc--\r\n\r\n".
			return Delimiter("changeset", boundary, closing) + (closing ? NewLine : "");
		}

		/// <summary>
		/// Delimiter("batch", "guid", true) yields "--batch_guid--\r\n". When not closing, the
		/// trailing "--" is left off.
		/// </summary>
		private static string Delimiter(string kind, string boundary, bool closing)
		{
			SqlStringBuilder builder = new SqlStringBuilder();
			builder.OGI("--").OGI(kind).OGI("_")
				.OGI(boundary);
			if (closing)
			{
				builder.OGI("--");
			}
			builder.OGI(NewLine);
			return builder.ToString();
		}
	}
}
