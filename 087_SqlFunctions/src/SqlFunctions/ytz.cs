/*
 * Records one HTTP exchange as a test entry: ValidationLogBuilder builds a pipe-separated
 * directive line plus the text blocks it points to, and appends both to options.HttpTestFile.
 * HandleWrite passes type-1 chunks to options.Extensions, and HandleResponse copies headers and
 * body from the finished request into the options before writing the entry. The ResponseLines
 * block is derived from options.Extensions, so HandleWrite calls must come before HandleResponse
 * for that data to appear. SendVerificationRequest fills the options itself and writes a fixed
 * POST entry. PayloadListener and LifecycleListener attach themselves to a RequestExecutor in
 * PrepareRequest and detach in CompleteRequest.
 */
using System;

namespace SqlFunctions
{
	internal class ValidationLogBuilder
	{
		private readonly HttpTestOptions options;

		private bool interrupted;

		public ValidationLogBuilder(HttpTestOptions c)
		{
			options = c;
		}

		/// <summary>
		/// Overwrites RequestBody and Extensions on the passed options. verifier and localHost are
		/// placed between quotes as given, and localPort as a bare number, so port 8080 gives
		/// "localport": 8080.
		/// </summary>
		public static void SendVerificationRequest(HttpTestOptions testOptions, string url, string verifier, string localHost, int localPort)
		{
			testOptions.RequestBody = "User-Agent: EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip";
			string text = "{\r\n  \"verifier\": \"" + verifier + "\",\r\n  \"localhost\": \"" + localHost + "\",\r\n  \"localport\": " + localPort + "\r\n}";
			testOptions.Extensions = new ByteWriter(text);
			new ValidationLogBuilder(testOptions).WriteLogEntry(url, "POST", "Status 200", "application/json");
		}

		public void MarkInterrupted()
		{
			interrupted = true;
		}

		/// <summary>
		/// Ignores every type except 1; a ProviderException from the write is swallowed, so callers
		/// never see it.
		/// </summary>
		public void HandleWrite(int type, byte[] buffer, int offset, int count)
		{
			if (type != 1)
			{
				return;
			}
			try
			{
				options.Extensions.w(buffer, offset, count);
			}
			catch (ProviderException)
			{
			}
		}

		/// <summary>
		/// Acts only in phase 1.
		/// </summary>
		public void HandleResponse(NativeRequest request, ConnectionSettings3 settings, string charset, int phase, string contentType)
		{
			if (phase != 1)
			{
				return;
			}
			string sentHeaders = request.Xz("SentHeaders");
			string receivedHeaders = request.Jv();
			// Header text is converted from CRLF only when the options use another separator.
			if (!options.LineSeparator.Equals("\r\n"))
			{
				sentHeaders = StringUtil2.oT(sentHeaders, "\r\n", options.LineSeparator);
				receivedHeaders = StringUtil2.oT(receivedHeaders, "\r\n", options.LineSeparator);
			}
			string requestContentType = request.P();
			options.RequestBody = sentHeaders.Trim();
			options.CustomOptions = receivedHeaders.Trim();
			// Both flags are OR-ed with their current value, so once true they stay true for later
			// calls on the same options.
			options.EncodeRequest = options.EncodeRequest || !settings.IsTextContentType(requestContentType);
			options.EncodeResponse = options.EncodeResponse || !settings.IsTextContentType(contentType);
			try
			{
				options.ResponseBody = ((!options.EncodeRequest) ? StringUtil2.QQ(request.r(), charset) : StringUtil2.oY(request.r()));
			}
			catch (ProviderException)
			{
			}
			WriteLogEntry(settings.GetUrl(), request.c(), request.d(), requestContentType);
			// Cleared after each entry, so a MarkInterrupted call marks only the next entry
			// written.
			interrupted = false;
		}

		/// <summary>
		/// start and end track line positions inside content. Each block adds 2 to start and spans
		/// as many lines as the array StringUtil2.SG returns; end is its last line, and NextData is
		/// end + 3. For example, a 3-piece block gives start 2 and end 4, a following 2-piece block
		/// gives start 6 and end 7, and NextData is 10.
		/// </summary>
		private void WriteLogEntry(string url, string method, string statusLine, string contentType)
		{
			bool? responseCompareEnabled = options.ResponseCompareEnabled;

			bool? requestCompareEnabled = options.RequestCompareEnabled;

			TextBuilder entry = new TextBuilder();
			int start = 0;
			int end = start;
			TextBuilder content = new TextBuilder();
			if (options.ValidateHttpMethod)
			{
				entry.oS("ValidateHTTPMethod=").oS(method.ToUpper());
			}
			if (options.RequestHeaders)
			{
				// Request headers are written only when ResponseCompareEnabled is null or false.
				if (!responseCompareEnabled.HasValue || !(bool)responseCompareEnabled)
				{
					start += 2;
					int length = StringUtil2.SG(options.RequestBody, options.LineSeparator).Length;
					if (entry.P() > 0)
					{
						entry.oS(" | ");
					}
					end = start + length - 1;
					entry.oS("RequestHeaders=").oS(start).oS(",")
						.oS(end);
					start = end;
					content.oS(options.RequestBody).oS(options.LineSeparator);
					AppendSeparator(options, content);
				}
			}
			bool requestLinesWritten = false;
			// This block reads options.ResponseBody, which HandleResponse fills from the request.
			if (options.RequestLines && !StringUtil2.ge(options.ResponseBody))
			{
				if (!responseCompareEnabled.HasValue || !(bool)responseCompareEnabled)
				{
					start += 2;
					int length2 = StringUtil2.SG(options.ResponseBody, options.LineSeparator).Length;
					if (entry.P() > 0)
					{
						entry.oS(" | ");
					}
					end = start + length2 - 1;
					entry.oS("RequestLines=").oS(start).oS(",")
						.oS(end);
					start = end;
					// The format is URL when StringUtil2.ch holds for the form content type, then
					// XML for text starting with "<", JSON for "{" or "[", and TEXT otherwise.
					string requestFormat = "TEXT";
					string requestText = options.ResponseBody.Trim();
					if (StringUtil2.ch(contentType, "application/x-www-form-urlencoded"))
					{
						requestFormat = "URL";
					}
					else if (requestText.StartsWith("<"))
					{
						requestFormat = "XML";
					}
					else if (requestText.StartsWith("{") || requestText.StartsWith("["))
					{
						requestFormat = "JSON";
					}
					entry.oS(" | ").oS("ValidateRequest=").oS(requestFormat);
					if (options.EncodeRequest)
					{
						if (entry.P() > 0)
						{
							entry.oS(" | ");
						}
						entry.oS("EncodeRequest");
					}
					content.oS(requestText.Trim()).oS(options.LineSeparator);
					AppendSeparator(options, content);
					requestLinesWritten = true;
				}
			}
			// Without a written request block, the placeholder range -1,-1 is recorded.
			if (!requestLinesWritten)
			{
				if (entry.P() > 1)
				{
					entry.oS(" | ");
				}
				entry.oS("RequestLines=-1,-1");
			}
			if (options.StatusCode)
			{
				string[] array = StringUtil2.ox(statusLine, true, " ");
				// A status code is written only when StringUtil2.ox gives at least two elements,
				// and element 1 is used.
				if (array.Length >= 2)
				{
					if (entry.P() > 0)
					{
						entry.oS(" | ");
					}
					entry.oS("StatusCode=").oS(array[1]);
				}
			}
			if (options.ResponseHeaders && !StringUtil2.ge(options.CustomOptions))
			{
				if (!requestCompareEnabled.HasValue || !(bool)requestCompareEnabled)
				{
					start += 2;
					int length3 = StringUtil2.SG(options.CustomOptions, options.LineSeparator).Length;
					if (entry.P() > 0)
					{
						entry.oS(" | ");
					}
					end = start + length3 - 1;
					entry.oS("ResponseHeaders=").oS(start).oS(",")
						.oS(end);
					start = end;
					content.oS(options.CustomOptions).oS(options.LineSeparator);
					AppendSeparator(options, content);
				}
			}
			if (options.ResponseLines && (!requestCompareEnabled.HasValue || !(bool)requestCompareEnabled))
			{
				string responseText = "";
				if (options.EncodeResponse)
				{
					try
					{
						responseText = StringUtil2.oY(options.Extensions.Y());
					}
					catch (ProviderException)
					{
					}
				}
				else
				{
					responseText = StringUtil2.Qh(options.Extensions.Y());
				}
				options.Extensions.T();
				if (options.EncodeResponse)
				{
					if (entry.P() > 0)
					{
						entry.oS(" | ");
					}
					entry.oS("EncodeResponse");
				}
				if (!responseText.Trim().Equals(""))
				{
					start += 2;
					// The pattern matches a newline that is not preceded by a carriage return.
					responseText = StringUtil2.oI(responseText, "(?<!\\r)\\n", "\r\n");
					int length4 = StringUtil2.SG(responseText, options.LineSeparator).Length;
					if (entry.P() > 0)
					{
						entry.oS(" | ");
					}
					end = start + length4 - 1;
					entry.oS("ResponseLines=").oS(start).oS(",")
						.oS(end);
					content.oS(responseText.Trim()).oS(options.LineSeparator);
					AppendSeparator(options, content);
				}
				else
				{
					if (entry.P() > 0)
					{
						entry.oS(" | ");
					}
					entry.oS("ResponseLines=-1,-1");
				}
			}
			if (options.IgnoreOrder)
			{
				if (entry.P() > 0)
				{
					entry.oS(" | ");
				}
				entry.oS("IgnoreOrder");
			}
			if (options.ValidateRequestHeaders)
			{
				if (entry.P() > 0)
				{
					entry.oS(" | ");
				}
				entry.oS("ValidateRequestHeaders");
			}
			if (options.CaseSensitive)
			{
				if (entry.P() > 0)
				{
					entry.oS(" | ");
				}
				entry.oS("CaseInsensitive");
			}
			if (options.ResetConnection)
			{
				if (entry.P() > 0)
				{
					entry.oS(" | ");
				}
				entry.oS("RessetConnection");
			}
			if (options.Interrupted && interrupted)
			{
				if (entry.P() > 0)
				{
					entry.oS(" | ");
				}
				entry.oS("Interrupted");
			}
			if (options.ValidateUrl)
			{
				if (entry.P() > 0)
				{
					entry.oS(" | ");
				}
				entry.oS("ValidateURL=").oS(StringUtil2.oT(url, "|", "%7C"));
			}
			if (!StringUtil2.ge(options.SkipUrlParameters))
			{
				if (entry.P() > 0)
				{
					entry.oS(" | ");
				}
				entry.oS("SkipURLParameters=").oS(options.SkipUrlParameters);
			}
			if (!StringUtil2.ge(options.SkipRequestElements))
			{
				if (entry.P() > 0)
				{
					entry.oS(" | ");
				}
				entry.oS("SkipRequestElements=").oS(options.SkipRequestElements);
			}
			if (!StringUtil2.ge(options.SkipHeaders))
			{
				if (entry.P() > 0)
				{
					entry.oS(" | ");
				}
				entry.oS("SkipHeaders=").oS(options.SkipHeaders);
			}
			if (entry.P() > 0)
			{
				entry.oS(" | ");
			}
			// With no blocks written, end is still 0, so this gives NextData=3.
			entry.oS("NextData=").oS(end + 3);
			entry.oS(options.LineSeparator);
			try
			{
				// The directive line is appended before its content; a ProviderException from
				// either write is swallowed.
				StringUtil2.u(entry.ToString(), options.HttpTestFile, true);
				StringUtil2.u(content.ToString(), options.HttpTestFile, true);
			}
			catch (ProviderException)
			{
			}
		}

		private static void AppendSeparator(HttpTestOptions testOptions, TextBuilder builder)
		{
			builder.oS(testOptions.LineSeparator);
		}
	}

	internal class PayloadListener : RequestBase, IDataListener, ResultListener
	{
		protected internal override void PrepareRequest(RequestExecutor request)
		{
			request.SetResultListener((ResultListener)this);
		}

		protected internal override void CompleteRequest(RequestExecutor request)
		{
			request.SetResultListener((ResultListener)null);
		}

		/// <summary>
		/// offset and length are not used; the whole payload is forwarded from index 0.
		/// </summary>
		public virtual void WriteChunk(int type, long offset, int length, byte[] payload)
		{
			base.WriteRange(type, payload, 0, payload.Length);
		}
	}

	internal class LifecycleListener : RequestBase, IBulkWriter
	{
		protected internal override void PrepareRequest(RequestExecutor request)
		{
			request.SetStreamListener((IBulkWriter)this);
		}

		protected internal override void CompleteRequest(RequestExecutor request)
		{
			request.SetStreamListener((IBulkWriter)null);
		}
	}

	internal class NullHandler
	{
	}
}
