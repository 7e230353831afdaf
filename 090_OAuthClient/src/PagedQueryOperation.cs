/*
 * Runs one Box API request (GET, POST, PUT or DELETE) and streams the JSON reply into rows. Exec
 * configures the shared parser and registers this object as the request's output stream, and
 * OnDataChunk passes each direction-1 chunk to the parser. For GET, the parser calls SinkContext
 * per row. SinkContext turns Box error rows into exceptions and, on the row where the count
 * reaches the parser's yC value, writes rows@next with the next page's URL and running total. That
 * URL comes from stream_position, offset or marker paging. HandleRequestError decides which
 * request failures become key-not-found, are rethrown or are dropped.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	internal partial class PagedQueryOperation : MIRORELOperation, IItemReceiver, MIRORELCallback, IResponseCallback, IOutputStream {
		private string requestUrl = "";

		private int limit = -1;
		/// <summary>
		/// itemCount counts rows sunk during this call, and resultsSoFar is the total from earlier
		/// pages, read from the resultsSoFar input.
		/// </summary>
		private int itemCount;
		private int resultsSoFar;
		/// <summary>
		/// Collects response bytes across chunks before their text is handed to the parser.
		/// </summary>
		private ByteBuffer2 buffer = new ByteBuffer2();
		private JsonItemParser parser;
		private bool hasError;
		private string errorMessage;

		public static readonly string JsonContentType = "application/json";
		public static readonly string JsonPatchContentType = "application/json-patch+json";
		private int errorCode;
		private MIRORELException pendingException;

		/// <summary>
		/// Called once per parsed row. Each row that does not throw is pushed, whether or not
		/// rows@next was added. rows@next has the form |nextUrl|count, where count is itemCount
		/// plus resultsSoFar, so a caller can request the next page with it.
		/// </summary>
		public void SinkContext(MIRORELContext context)
		{
			itemCount = checked(itemCount + 1);
			MIRORELItem outputItem = context.GetOutputItem();
			if (!StringUtil2.Tk(outputItem.GetAttr("type")))
			{
				// Every error row throws except a 404 row for which Tk(recurring) is false, and
				// that row continues as an ordinary row.
				if (StringUtil2.kC(outputItem.GetAttr("type"), "error") && (!StringUtil2.kC(outputItem.GetAttr("status"), "404") || StringUtil2.Tk(context.GetInput("recurring"))))
				{
					string text = "";
					// The message joins the context_info_errors_message values with ", " up to the
					// first index Tk rejects, so values A and B give "A, B". Without a first
					// value, the message attribute is used.
					if (!StringUtil2.Tk(context.GetOutputItem().GetAttr("context_info_errors_message", 0)))
					{
						int num = 0;
						while (!StringUtil2.Tk(context.GetOutputItem().GetAttr("context_info_errors_message", num)))
						{
							text += context.GetOutputItem().GetAttr("context_info_errors_message", num);
							checked
							{
								num++;
								if (!StringUtil2.Tk(context.GetOutputItem().GetAttr("context_info_errors_message", num)))
									text += ", ";
							}
						}
					}
					else
						text = context.GetOutputItem().GetAttr("message");
					throw new MIRORELException(context.GetOutputItem().GetAttr("status"), text);
				}
			}
			if(hasError)
				throw new MIRORELException(errorCode.ToString(), !StringUtil2.Tk(context.GetOutputItem().GetAttr("message")) ? context.GetOutputItem().GetAttr("message") : errorMessage);
			// Paging is worked out only on the row that brings itemCount to the parser's yC value.
			// The checks try chunk_size, then total_count, then next_marker.
			if (parser.GetItems().yC() == itemCount)
			{
				string text = "rows@next";
				string nextMarker = outputItem.GetAttr("next_marker");
				// Stream paging replaces the stream_position value in requestUrl with
				// next_stream_position, or appends it with &, which needs an existing query
				// string. Example: stream_position=100 with next_stream_position 250 becomes
				// stream_position=250. rows@next is set only while the yC count is at most
				// chunk_size.
				if (!StringUtil2.Tk(outputItem.GetAttr("chunk_size", 0))) {
					if (requestUrl.Contains("stream_position=")) {
						int endIndex = requestUrl.IndexOf("stream_position=") + "stream_position=".Length;
						long oldStreamPosition = long.Parse(StringHelper.S(requestUrl, endIndex));
						requestUrl = StringUtil2.JE(requestUrl, "stream_position=" + oldStreamPosition, "stream_position=" + outputItem.GetAttr("next_stream_position", 0));
					} else {
						requestUrl += "&stream_position=" + outputItem.GetAttr("next_stream_position", 0);
					}
					if (parser.GetItems().yC() <= int.Parse(outputItem.GetAttr("chunk_size", 0)))
						context.SetOutput(text, "|" + requestUrl + "|" + (itemCount + resultsSoFar));
				} else if (!StringUtil2.Tk(outputItem.GetAttr("total_count", 0))) {
					// Offset paging turns an existing offset=N into offset=N+max(itemCount,30),
					// where 7 is the length of "offset=". Example: offset=0 with 12 rows gives
					// offset=30. Without an offset, offset=itemCount+resultsSoFar is appended.
					// rows@next is set only while itemCount+resultsSoFar is below total_count.
					if (requestUrl.Contains("offset=")) {
						int startOffsetValue = requestUrl.IndexOf("offset=");
						startOffsetValue += 7;
						int oldOffsetValue = int.Parse(StringHelper.S(requestUrl, startOffsetValue));
						requestUrl = StringUtil2.JE(requestUrl, "offset=" + oldOffsetValue, "offset=" + (oldOffsetValue + Math.Max(itemCount, 30)));
					} else { requestUrl += "&offset=" + (itemCount + resultsSoFar); }
					if (itemCount + resultsSoFar < int.Parse(outputItem.GetAttr("total_count", 0)))
						context.SetOutput(text, "|" + requestUrl + "|" + (itemCount + resultsSoFar));
				} else if(!StringUtil2.Tk(nextMarker)) {
					if(requestUrl.Contains("&marker=")) {
						string oldMarker = StringHelper.S(requestUrl, requestUrl.IndexOf("&marker=") + "&marker=".Length);
						requestUrl = StringUtil2.JE(requestUrl, "&marker=" + oldMarker, "&marker=" + nextMarker);
					} else {
						requestUrl = requestUrl + "&marker=" + nextMarker;
					}
					context.SetOutput(text, "|" + requestUrl + "|" + (itemCount + resultsSoFar));
				}
			}
			context.PushItem();
		}

		/// <summary>
		/// requesttype must be set, since a null value fails at input.Equals. After the request,
		/// FlushPending also runs when HandleRequestError has dropped the failure. An exception
		/// other than MIRORELException skips both HandleRequestError and FlushPending.
		/// </summary>
		public void Exec(MIRORELContext context)
		{
			if (StringUtil2.Tk(context.GetInput("accesstoken")))
				throw ErrorMessages.CreateException("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", Array.Empty<object>());
			HeaderCollection mp = new HeaderCollection();
			HttpRequestSettings tp = new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context));
			string sharedLinkPassword = "";
			string xpath = "/json";
			bool isJsonPatch = false;
			bool jTF = false;
			requestUrl = context.GetInput("url");
			string input = context.GetInput("requesttype");
			string input2 = context.GetInput("query:table");
			bool getFileMetaData = StringUtil2.kC(input2, "filemetadatainstances");
			parser = new JsonItemParser(context);
			// File metadata instances are parsed flat, with nesting level 1, no empty values and
			// no repeat ordering. The GET branch applies the same settings again.
			if (getFileMetaData)
			{
				parser.SetIncludeEmpty(false);
				parser.SetNestingLevel(1);
				parser.SetRepeatOrder(false);
			}
			parser.SetUseVectorItems(true);
			parser.SetPushMode(JsonItemParser.PushAsDelimited);
			tp.SetAccept(JsonContentType);
			tp.SetAuthorization("Bearer " + context.GetInput("accesstoken"));
			var AsUserId = context.GetInput("AsUserId");
			if(!StringUtil2.Tk(AsUserId))
				tp.SetHeader("As-User", AsUserId);
			tp.SetUrl(requestUrl);
			// These paging fields are always mapped to fixed names so that SinkContext can read
			// next_stream_position, chunk_size, total_count, offset and next_marker from each row.
			mp.t("/json/next_stream_position", "next_stream_position");
			mp.t("/json/chunk_size", "chunk_size");
			mp.t("/json/total_count", "total_count");
			mp.t("/json/offset", "offset");
			mp.t("/json/next_marker", "next_marker");
			if (!StringUtil2.Tk(context.GetInput("sharedlinkpassword")))
				sharedLinkPassword = context.GetInput("sharedlinkpassword");
			// A sharedlink input goes into the BoxApi header as shared_link=L, followed by
			// &shared_link_password=P when a password is given. Querying shareditems without a
			// sharedlink goes to ValidateTableKey instead.
			if (!StringUtil2.Tk(context.GetInput("sharedlink")))
				tp.SetHeader("BoxApi", "shared_link=" + context.GetInput("sharedlink") + (StringUtil2.Tk(sharedLinkPassword) ? "" : "&shared_link_password=" + sharedLinkPassword));
			else if (StringUtil2.kC("shareditems", input2))
				ErrorMessages.ValidateTableKey(input2);
			if (!StringUtil2.Tk(context.GetInput("isjsonpatch")))
				isJsonPatch = StringUtil2.kd(context.GetInput("isjsonpatch"), true);
			string requestBody = null;
			// Only this branch reads the paging inputs, sets the column maps and registers this
			// object as the item sink.
			if (input.Equals("GET"))
			{
				if (!StringUtil2.Tk(context.GetInput("limit")))
					limit = int.Parse(context.GetInput("limit"));
				if (!StringUtil2.Tk(context.GetInput("resultsSoFar")))
					resultsSoFar = int.Parse(context.GetInput("resultsSoFar"));
				HeaderCollection currentColMap = new HeaderCollection();
				// Aggregate xpath and name pairs are lower-cased into the value map. Element map
				// pairs join mp, except for file metadata.
				for (int aggregateColIndex = 0; aggregateColIndex < context.GetInputCount("aggregatexpaths"); aggregateColIndex = checked(aggregateColIndex + 1))
					currentColMap.t(context.GetInput("aggregatexpaths", aggregateColIndex).ToLower(), context.GetInput("aggregatenames", aggregateColIndex).ToLower());
				if(!getFileMetaData)
					for (int dynamicColIndex = 0; dynamicColIndex < context.GetInputCount("elementmap:path"); dynamicColIndex = checked(dynamicColIndex + 1))
						mp.t(context.GetInput("elementmap:path", dynamicColIndex).ToLower(), context.GetInput("elementmap:name", dynamicColIndex).ToLower());
				if (!StringUtil2.Tk(context.GetInput("subRepeatElement")))
					parser.AddRepeatPath(context.GetInput("subRepeatElement"));
				if (!StringUtil2.Tk(context.GetInput("repeatElementXpath")))
					xpath = context.GetInput("repeatElementXpath");
				parser.SetItemSink(this);
				if (getFileMetaData)
				{
					parser.SetNestingLevel(1);
					parser.SetIncludeEmpty(false);
					parser.SetRepeatOrder(false);
				}
				else
				{
					parser.SetKeepAttributes(false);
					parser.SetFormat("json");
					parser.SetValueMap(currentColMap);
				}
				parser.SetUseVectorItems(true);
				jTF = true;
			}
			else if(input.Equals("POST"))
			{
				tp.SetContentType(JsonContentType);
				requestBody = context.GetInput("postdata");
				jTF = true;
			}
			else if(input.Equals("PUT"))
			{
				if (isJsonPatch)
					tp.SetContentType(JsonPatchContentType);
				else tp.SetContentType(JsonContentType);
				requestBody = context.GetInput("postdata");
				tp.SetUrl(requestUrl);
				jTF = true;
			}
			else if(input.Equals("DELETE"))
				jTF = true;
			HttpRequestProcessor request = new HttpRequestProcessor(tp);
			request.B((IOutputStream)this);
			if (requestBody != null)
				request.P(requestBody);
			// Any other request type stops here, after the processor is built but before V and Y
			// run.
			if(!jTF)
				return;
			// xpath is /json unless repeatElementXpath was given for a GET.
			parser.ApplySchemaPath(mp, xpath, true);
			try
			{
				request.V(input);
			}
			catch (MIRORELException ex)
			{
				HandleRequestError(ex, AsUserId);
			}
            finally
			{
                request.Y();
            }
			parser.FlushPending();
		}

		/// <summary>
		/// The checks run in order. A 401 and Unauthorized text is wrapped in WrapperException.
		/// Code 404 or a KeyNotFoundStrings match becomes InternalException("Key not found!"). A
		/// Continues match, such as the access-denied or terms-of-service texts, is dropped only
		/// inside the asUserId branch. Everything else is rethrown unchanged.
		/// </summary>
		private void HandleRequestError(MIRORELException exception, string asUserId)
		{
			string text = StringUtil2.wZ(exception);
			string I = exception.GetCode();
			if (StringUtil2.En(text, "401", true) && StringUtil2.En(text, "Unauthorized", true))
				throw new WrapperException(I, exception);
			string[] KeyNotFoundStrings = new string[]{"[400] Bad Request. 'file_version' is required.", "[400] Invalid metadata scope."};
			if (((StringUtil2.kC("404", I) || StringUtil2.ET(KeyNotFoundStrings, text.Trim(), true)))) {
				throw new InternalException("Key not found!");
			}
			bool shouldContinue = false;
			string[] Continues = new string[]{"Access denied - insufficient permission", "User must accept custom terms of service before action can be taken.", "User needs to complete email confirmation"};
			if(!StringUtil2.Tk(asUserId))
				foreach (string I2 in Continues)
					if (StringUtil2.En(text, I2, true))
						shouldContinue = true;
			if (!shouldContinue)
				throw exception;
		}
		/// <summary>
		/// The item and status callbacks below are empty. Rows arrive through SinkContext and body
		/// bytes through OnDataChunk.
		/// </summary>
		public virtual void SinkItems(ItemList<MIRORELItem> items)
		{
		}

		public virtual void FireItem(MIRORELItem item)
		{
		}

		public virtual void OnStatusMessage(int code, string message)
		{
		}

		public virtual void OnInfoLine(string name, int code, string message)
		{
		}

		public virtual void OnWarning(int code, string message)
		{
		}

		public virtual void OnStatusCode(int code)
		{
		}

		public virtual void OnErrorMessage(int code, string message)
		{
		}

		public virtual void OnHeaderReceived(string name, string value)
		{
		}

		public virtual void OnNotice(int code, string name, string message)
		{
		}

		public virtual void OnFlags(string name, bool[] flags)
		{
		}

		public virtual void OnRecordField(string value1, string value2, string value3, string value4, string value5, bool flag)
		{
		}

		public virtual void OnBinaryChunk(byte[] data, string value1, string value2, string value3, bool[] flags)
		{
		}

		public virtual void OnText(string text)
		{
		}

		public virtual void OnCount(int count)
		{
		}

		public virtual void OnNamedValue(string name, int code, string value)
		{
		}

		/// <summary>
		/// Only direction-1 data is parsed. Each chunk is appended to buffer, and the text taken
		/// from buffer goes straight to the parser. A parser exception is stored in
		/// pendingException rather than thrown from this callback.
		/// </summary>
		public virtual void OnDataChunk(int direction, long position, int length, byte[] data)
		{
			if (direction == 1)
				try {
					buffer.AppendBytes(data);
					parser.ParseText(buffer.TakeUtf8Text());
				} catch (MIRORELException Ex) {
					pendingException = Ex;
				}
		}

		public string Info()
		{
			return null;
		}
	}
}
