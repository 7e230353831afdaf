/*
 * Replays a recorded test file in place of a live HTTP exchange. Each ValidateRequest call reads
 * the next directive line from the static TestFileState and turns it into an ExpectedRequest. It
 * then checks the submitted URL, method, headers and post data against that request and feeds the
 * recorded request and response bytes to a TimeoutLogSink. Because the file state is static, every
 * validator shares one line position. ReloadTestFileIfChanged drops the cached file when another
 * path is configured, and a ProviderException moves the position back to the first line.
 * FetchVerifier is a separate static path that posts to a URL and checks the host and port in the
 * JSON reply.
 */
using System;

namespace DataAccess {

	internal class RequestValidator {

		/// <summary>
		/// When set, each request and each validation failure is echoed to the console.
		/// </summary>
		private static bool verbose = false;
		private int currentLine;
		/// <summary>
		/// Shared by every instance: the loaded lines and the index of the next directive line.
		/// </summary>
		private static TestFileState testFile = new TestFileState();
		/// <summary>
		/// Set by MarkInterrupted and cleared at the start of each ValidateRequest, so only a call
		/// made during the current request counts.
		/// </summary>
		private bool interrupted;
		private readonly HttpRequestConfig config;
		private readonly string testFilePath;
		/// <summary>
		/// Written to the sink and thrown for firedisconnect and firetimeout; firetimeout switches
		/// it to "Timeout" and the new value stays on this instance for later requests.
		/// </summary>
		private string disconnectMessage = "Disconnect error";

		public RequestValidator(HttpRequestConfig config) {
			this.config = config;
			testFilePath = config.GetTestFilePath();
		}

		/// <summary>
		/// sourcePath is null before any load, so the first call also clears; clearing sets lines
		/// to null, which makes the next LoadFile read the file again.
		/// </summary>
		public void ReloadTestFileIfChanged() {
			if (!testFilePath.Equals(testFile.sourcePath)) {
				testFile.ClearState();
			}
		}


		public static string FetchVerifier(HttpRequestConfig config, string url, string localHost, int localPort) {
			try {
				config.SetUrl(url);

				HttpRequest request = new HttpRequest(config);
				string response = new ResponseSink().Execute(request, "POST");

				JsonReader json = new JsonReader();
				json.Load(response);
				json.SetPath("/");

				// An empty reply object is reported as a test file problem rather than as a
				// missing key.
				if (json.GetChildCount() == 0) {
					throw new ProviderException("", "There is a problem with the test file.");
				}

				KeyValueMap<string, string> values = new KeyValueMap<string, string>();
				for (int i = 0; i < json.GetChildCount(); i++) {
					values.Put(json.GetChildName(i).ToLower(), StringUtil.Replace(json.GetChildValue(i), "\"", ""));
				}

				string expectedHost = values.Get("localhost");
				// A missing or unparsable localport takes the fallback 0 passed to ParseInt, so
				// only localPort 0 would then match.
				int expectedPort = StringUtil.ParseInt(values.Get("localport"), 0);

				if ("localhost".Equals(localHost)) {
					localHost = "127.0.0.1";
				}
				if ("localhost".Equals(expectedHost)) {
					expectedHost = "127.0.0.1";
				}
				if (!localHost.Equals(expectedHost)) {
					throw new ProviderException("", "A different localhost was expected");
				}
				if (localPort != expectedPort) {
					throw new ProviderException("", "A different port was expected");
				}
				return values.Get("verifier");

			} catch (ProviderException ex) {
				// Puts the shared file position back to the first line before the failure is
				// reported.
				ResetTestFile();
				if (verbose) {
					Console.Out.WriteLine("Verifier request failed validation: " + StringUtil.GetMessage(ex));
				}
				// Only the message is carried over; the caught exception is not attached to the
				// new one.
				throw new ProviderException("", StringUtil.GetMessage(ex));
			}
		}


		public static void ResetTestFile() {
			testFile.Reset();
		}


		/// <summary>
		/// Only takes effect if it is called while ValidateRequest is running for a request whose
		/// directive line says interrupted.
		/// </summary>
		public void MarkInterrupted() {
			interrupted = true;
		}


		/// <summary>
		/// Runs one exchange in a fixed order: load the file, read directives, check URL and
		/// method, check request headers, read request lines, then emit the status line and
		/// headers. After that it reads the response, validates the post data, sends request and
		/// response bytes, and finally raises any failure the directives asked for. Sink writes
		/// happen as each step passes, so a later failure leaves the earlier output already
		/// written.
		/// </summary>
		public void ValidateRequest(TimeoutLogSink sink, string method, object postData) {
			if (verbose) {
				Console.Out.WriteLine(method.ToUpper() + " " + config.GetUrl());
				if (postData is byte[]) {
					string encoded = StringUtil.Base64EncodeBytes((byte[]) postData);
					Console.Out.WriteLine("  " + encoded);
				} else if (postData is string) {
					string text = (string) postData;
					text = text.Replace("\n", "\n  ");
					Console.Out.WriteLine("  " + text);
				}
				Console.Out.WriteLine();
			}

			// Clears any interrupt left over from a previous request before this one starts.
			interrupted = false;

			string charset = config.GetCharset();
			// LoadFile returns at once while lines are cached, so the file is read once and then
			// stepped through one directive line per request.
			testFile.LoadFile(testFilePath, config);
			ExpectedRequest expected = new ExpectedRequest();
			expected.lines = testFile.lines;

			try {
				// An empty newLine means the file had no line breaks, so no directive line is read
				// and every range stays -1. Nothing is validated, and an empty response is sent.
				if (testFile.newLine.Length > 0) {
					string[] directives = ReadDirectiveLine();
					ApplyDirectives(expected, directives);
				}

				string requestText = "";
				string responseText = "";
				FileReadStream responseFile = null;

				if (!StringUtil.IsNullOrEmpty(expected.validateUrl)) {
					ValidateUrl(expected);
				}

				string expectedMethod = expected.GetHttpMethod();
				// The method is checked only when validatehttpmethod was given, and the comparison
				// ignores case.
				if (!StringUtil.IsNullOrEmpty(expectedMethod) && !StringSlicer.EqualsIgnoreCase(expectedMethod, method)) {
					throw new TimeParseException("The submitted method does not match the expected method. Submitted " +
						method + ". Expected " + expectedMethod + ".\r\nLines: " + expected.requestLinesStart + "-" + expected.responseLinesStart);
				}

				if (expected.HasRequestHeaders()) {
					ValidateRequestHeaders(expected, sink);
				}
				if (expected.HasRequestLines()) {
					requestText = ReadRequestLines(expected);
				}
				// WriteCount(0) and WriteCount(1) bracket the status line and response headers,
				// and both are written only when a status code was given.
				if (!StringUtil.IsNullOrEmpty(expected.statusCode)) {
					sink.WriteCount(0);
				}
				// Disconnect and timeout are raised after the request headers and lines were read,
				// but before any status line or response data reaches the sink.
				if (expected.fireDisconnect || expected.fireTimeout) {
					sink.WriteHeader(1, disconnectMessage);
					throw new TimeParseException(disconnectMessage);
				}
				if (expected.resetConnection) {
					throw new TimeParseException("Cannot conclude ssl handshake. Cause: Connection reset.");
				}
				if (!StringUtil.IsNullOrEmpty(expected.statusCode)) {
					// "1.1" is passed as the version; a status code that does not parse falls back
					// to 200.
					sink.WriteCounted("1.1", StringUtil.ParseInt(expected.statusCode, 200), "");
				}
				if (expected.HasResponseHeaders()) {
					WriteResponseHeaders(expected, sink);
				}
				if (!StringUtil.IsNullOrEmpty(expected.statusCode)) {
					sink.WriteCount(1);
				}

				// Inline response lines win over a streamresponse file, which is opened only when
				// no response range is set.
				if (expected.HasResponseLines()) {
					responseText = ReadResponseLines(expected);
				} else if (!StringUtil.IsNullOrEmpty(expected.responseFilePath)) {
					try {
						responseFile = new FileReadStream(expected.responseFilePath);
					} catch (Exception ex) {
						// Wrapping as ProviderException routes an open failure through the outer
						// catch, which resets the file position.
						throw new ProviderException("HttpOfflineTestReader",
							"Could not access " + expected.responseFilePath + ": " + StringUtil.GetMessage(ex), ex);
					}
				}

				try {
					// Post data is validated only when the directive line gave request lines;
					// without them the submitted body is not checked at all.
					if (!StringUtil.IsNullOrEmpty(requestText)) {
						ValidatePostData(requestText, postData, expected);
						byte[] requestBytes;
						if (expected.encodeRequest) {
							// With encoderequest, the file holds the request body as base64 text,
							// which is decoded before sending.
							requestBytes = StringUtil.Base64DecodeBytes(requestText);
						} else {
							requestBytes = StringUtil.GetBytes(requestText, charset);
						}
						// Request bytes go only to the sink (direction 0, no output stream), while
						// response bytes go to the config's request stream with direction 1.
						SendBytes(sink, requestBytes, null, 0, config.GetTransferDataLimit());
					}

					if (responseFile == null) {
						byte[] responseBytes;
						if (expected.encodeResponse) {
							responseBytes = StringUtil.Base64DecodeBytes(responseText);
						} else {
							responseBytes = StringUtil.GetBytes(responseText, charset);
						}
						SendBytes(sink, responseBytes, config.GetRequestStream(), 1, config.GetTransferDataLimit());
					} else {
						SendStream(sink, responseFile, config.GetRequestStream(), 1, config.GetTransferDataLimit());
					}

				} catch (Exception ex) {
					// Every failure in this block is rewrapped as ProviderException with the
					// original as inner exception. This includes post-data mismatches and stream
					// errors, so all of them reset the file position.
					throw new ProviderException("HttpOfflineTestReader", StringUtil.GetMessage(ex), ex);
				}

				// Raised only after the full response has been sent, so the sink has seen all the
				// data before the error.
				if (expected.incompleteResponse) {
					throw new FilterException("Http response data is incomplete.");
				}

				// The interrupted directive ends in an exception either way: ProviderException if
				// MarkInterrupted was not called, TimeParseException if it was.
				if (expected.interrupted) {
					if (!interrupted) {
						throw new ProviderException("HttpOfflineTestReader",
							"Expected the connection to be interrupted, but interrupt() was not called");
					}
					throw new TimeParseException("Interrupted.");
				}

			} catch (FilterException) {
				// Leaves without the position reset applied to ProviderException below.
				throw;
			} catch (ProviderException ex) {
				ResetTestFile();
				if (verbose) {
					Console.Out.WriteLine("Request failed validation: " + StringUtil.GetMessage(ex));
				}
				throw;
			}
		}


		private string[] ReadDirectiveLine() {
			currentLine = testFile.nextDataLine;
			string[] lines = testFile.lines;
			if (currentLine >= lines.Length) {
				// Reached when a nextdata offset pointed past the end of the file.
				throw new TimeParseException("The working line: " + currentLine + " is greater than file lines.");
			}
			string[] directives = StringUtil.Split(lines[currentLine], "|");
			for (int i = 0; i < directives.Length; i++) {
				directives[i] = StringUtil.Replace(directives[i], "%7C", "|");
				directives[i] = StringUtil.Replace(directives[i], " =", "=");
			}
			testFile.nextDataLine = 0;
			foreach (string directive in directives) {
				if (StringUtil.StartsWith(directive, "nextdata=", true)) {
					testFile.nextDataLine = currentLine + StringUtil.ToInt(StringSlicer.Substring(directive, 9));
					break;
				}
			}
			return directives;
		}


		/// <summary>
		/// Range directives take the form name=start,end with offsets counted from the directive
		/// line. Adding currentLine + 1 turns them into 1-based absolute numbers, which the readers
		/// later use as index minus one. Example: at index 10, requestlines=1,3 gives start 12 and
		/// end 14, and ReadRequestLines then reads indices 11 to 13, the three lines right after
		/// the directive.
		/// </summary>
		private void ApplyDirectives(ExpectedRequest expected, string[] directives) {
			foreach (string directive in directives) {
				string value = directive.Trim();
				string lower = value.ToLower();
				if (lower.StartsWith("requestheaders=")) {
					value = StringSlicer.Substring(value, 15);
					// A range without a comma, or with nothing before it, is ignored and the
					// fields keep -1.
					if (value.IndexOf(",") > 0) {
						expected.requestHeadersStart = StringUtil.ToInt(StringSlicer.Substring(value, 0, value.IndexOf(",")).Trim());
						// -1 stays as the unset marker, and a value that would still be 0 or below
						// after shifting is left unshifted; such ranges later fail the range check
						// in the reader.
						if (expected.requestHeadersStart != -1 && expected.requestHeadersStart + currentLine + 1 > 0) {
							expected.requestHeadersStart += currentLine + 1;
						}
						expected.requestHeadersEnd = StringUtil.ToInt(StringSlicer.Substring(value, value.IndexOf(",") + 1).Trim());
						if (expected.requestHeadersEnd != -1 && expected.requestHeadersEnd + currentLine + 1 > 0) {
							expected.requestHeadersEnd += currentLine + 1;
						}
					}
				} else if (lower.StartsWith("requestlines=")) {
					value = StringSlicer.Substring(value, 13);
					if (value.IndexOf(",") > 0) {
						expected.requestLinesStart = StringUtil.ToInt(StringSlicer.Substring(value, 0, value.IndexOf(",")).Trim());
						if (expected.requestLinesStart != -1 && expected.requestLinesStart + currentLine + 1 > 0) {
							expected.requestLinesStart += currentLine + 1;
						}
						expected.requestLinesEnd = StringUtil.ToInt(StringSlicer.Substring(value, value.IndexOf(",") + 1).Trim());
						if (expected.requestLinesEnd != -1 && expected.requestLinesEnd + currentLine + 1 > 0) {
							expected.requestLinesEnd += currentLine + 1;
						}
					}
				} else if (lower.StartsWith("responselines=")) {
					value = StringSlicer.Substring(value, 14);
					if (value.IndexOf(",") > 0) {
						expected.responseLinesStart = StringUtil.ToInt(StringSlicer.Substring(value, 0, value.IndexOf(",")).Trim());
						if (expected.responseLinesStart != -1 && expected.responseLinesStart + currentLine + 1 > 0) {
							expected.responseLinesStart += currentLine + 1;
						}
						expected.responseLinesEnd = StringUtil.ToInt(StringSlicer.Substring(value, value.IndexOf(",") + 1).Trim());
						if (expected.responseLinesEnd != -1 && expected.responseLinesEnd + currentLine + 1 > 0) {
							expected.responseLinesEnd += currentLine + 1;
						}
					}
				} else if (lower.StartsWith("responseheaders=")) {
					value = StringSlicer.Substring(value, 16);
					if (value.IndexOf(",") > 0) {
						expected.responseHeadersStart = StringUtil.ToInt(StringSlicer.Substring(value, 0, value.IndexOf(",")).Trim());
						if (expected.responseHeadersStart != -1 && expected.responseHeadersStart + currentLine + 1 > 0) {
							expected.responseHeadersStart += currentLine + 1;
						}
						expected.responseHeadersEnd = StringUtil.ToInt(StringSlicer.Substring(value, value.IndexOf(",") + 1).Trim());
						if (expected.responseHeadersEnd != -1 && expected.responseHeadersEnd + currentLine + 1 > 0) {
							expected.responseHeadersEnd += currentLine + 1;
						}
					}
				} else if (lower.StartsWith("validaterequest=")) {
					// Picks the comparison used by ValidatePostData; the default is "xml".
					expected.postDataType = StringSlicer.Substring(value, 16).Trim();

				} else if (lower.Equals("caseinsensitive")) {
					expected.caseSensitive = false;
				} else if (lower.Equals("ignoreorder")) {
					expected.ignoreOrder = true;
				} else if (lower.Equals("validaterequestheaders")) {
					expected.validateRequestHeaders = true;
				} else if (lower.Equals("encoderequest")) {
					expected.encodeRequest = true;
				} else if (lower.Equals("encoderesponse")) {
					expected.encodeResponse = true;
				} else if (lower.StartsWith("statuscode=")) {
					expected.statusCode = StringSlicer.Substring(value, 11).Trim();

				} else if (lower.StartsWith("validateurl=")) {
					expected.validateUrl = StringSlicer.Substring(value, 12).Trim();

				} else if (lower.StartsWith("validatehttpmethod=")) {
					expected.SetHttpMethod(StringSlicer.Substring(value, 19).Trim());

				} else if (lower.Equals("firedisconnect")) {
					expected.fireDisconnect = true;
				} else if (lower.Equals("firetimeout")) {
					expected.fireTimeout = true;
					// The shared message changes here, so the sink header and the thrown text both
					// read "Timeout".
					disconnectMessage = "Timeout";
				} else if (lower.Equals("normalizenewlines")) {
					expected.normalizeNewlines = true;
				} else if (lower.Equals("ressetconnection")) {
					expected.resetConnection = true;
				} else if (lower.Equals("interrupted")) {
					expected.interrupted = true;
				} else if (lower.Equals("incompleteresponse")) {
					expected.incompleteResponse = true;
				} else if (lower.StartsWith("skipheaders=")) {
					// The skip lists are cut from the lowercased text, so their entries are
					// lowercase. Header names are split on commas; URL parameters and request
					// elements are split on "+".
					expected.skipHeaders = StringUtil.Split(StringSlicer.Substring(lower, 12), ",");
				} else if (lower.StartsWith("skipurlparameters=")) {
					expected.skipUrlParameters = StringUtil.Split(StringSlicer.Substring(lower, 18), "+");
				} else if (lower.StartsWith("skiprequestelements=")) {
					expected.skipRequestElements = StringUtil.Split(StringSlicer.Substring(lower, 20), "+");

				} else if (lower.StartsWith("streamresponse=")) {
					// The streamed file is resolved against the test file's directory, using the
					// lowercased directive value as the file name.
					string directory = StringUtil.GetDirectoryName(testFilePath);
					expected.responseFilePath = StringUtil.CombinePath(directory, StringSlicer.Substring(lower, 15));
				}
			}
		}


		private void ValidateUrl(ExpectedRequest expected) {
			CompareUrls(expected, expected.validateUrl, config.GetUrl());
		}


		/// <summary>
		/// state may be null, which gives no skip list and shorter messages. Each query is split on
		/// "&amp;", and empty or skipped parameters are dropped before the rest are URL-decoded.
		/// The decoded bases must be equal, the counts must match, and every expected parameter
		/// must appear somewhere in the submitted list, in any order. Example: expected
		/// "/p?a=1&amp;b=2" and submitted "/p?b=2&amp;a=1" pass; with skipurlparameters=ts, a
		/// submitted "ts=123" is removed before counting.
		/// </summary>
		public static void CompareUrls(object state, string expectedUrl, string submittedUrl) {
			ExpectedRequest expected = (ExpectedRequest) state;
			ItemList<string> submittedParams = new ItemList<string>();
			ItemList<string> expectedParams = new ItemList<string>();
			string expectedBase = expectedUrl;
			string submittedBase = submittedUrl;

			// A '?' at index 0 does not start a query here, so the whole string is then treated as
			// the base.
			if (expectedUrl.IndexOf('?') > 0 && expectedUrl.Length > (expectedUrl.IndexOf('?'))) {
				expectedParams = StringUtil.ToList(StringUtil.Split(StringSlicer.Substring(expectedUrl, expectedUrl.IndexOf('?') + 1), "&"));
				for (int i = 0; i < expectedParams.Size(); i++) {
					if (!StringUtil.IsNullOrEmpty(expectedParams.GetString(i))) {
						if (expected == null || !MatchesAny(expected.skipUrlParameters, expectedParams.GetString(i))) {
							expectedParams.Set(StringUtil.UrlDecode((string) expectedParams[i]), i);
							continue;
						}
					}
					// Decrementing i after RemoveAt keeps the element that slid into this slot
					// from being skipped.
					expectedParams.RemoveAt(i);
					i--;
				}
				expectedBase = StringSlicer.Substring(expectedUrl, 0, expectedUrl.IndexOf('?'));
			}
			if (submittedBase.IndexOf('?') > 0 && submittedBase.Length > (submittedBase.IndexOf('?'))) {
				submittedParams = StringUtil.ToList(StringUtil.Split(StringSlicer.Substring(submittedBase, submittedBase.IndexOf('?') + 1), "&"));
				for (int i = 0; i < submittedParams.Size(); i++) {
					if (!StringUtil.IsNullOrEmpty(submittedParams.GetString(i))) {
						if (expected == null || !MatchesAny(expected.skipUrlParameters, submittedParams.GetString(i))) {
							submittedParams.Set(StringUtil.UrlDecode((string) submittedParams[i]), i);
							continue;
						}
					}
					submittedParams.RemoveAt(i);
					i--;
				}
				submittedBase = StringSlicer.Substring(submittedBase, 0, submittedBase.IndexOf('?'));
			}

			// Bases are compared exactly after decoding, so case and trailing slashes matter.
			if (!StringUtil.UrlDecode(submittedBase).Equals(StringUtil.UrlDecode(expectedBase))) {
				throw new TimeParseException("The submitted url does not match the expected url.\r\n" + "Submitted " + submittedUrl + ".\r\n" + "Expected " + expectedUrl +
					(expected == null ? "" : ".\r\nLines: " + expected.requestLinesStart + "-" + expected.responseLinesStart));
			}

			if (submittedParams.Size() != expectedParams.Size()) {
				throw new TimeParseException("The number of submitted parameters does not match the expected parameters.\r\n" + "Submitted " + submittedUrl +
					(expected == null ? "" : ".\r\nExpected " + expectedUrl + ".\r\nLines: " + expected.requestLinesStart + "-" + expected.responseLinesStart));
			}

			// Collects each absent expected parameter, joined with "&", for a single error
			// message.
			TextBuffer missing = new TextBuffer();
			foreach (string param in expectedParams) {
				if (!submittedParams.Contains(param)) {
					missing.Append(missing.GetLength() > 0 ? "&" : "").Append(param);
				}
			}

			if (missing.GetLength() > 0) {
				throw new TimeParseException("The submitted parameters do not match the expected parameters.\r\n" +
					"Missing parameters include " + missing + (expected == null ? "" : ".\r\nLines: " + expected.requestLinesStart + "-" + expected.responseLinesStart));
			}
		}


		/// <summary>
		/// Returns true as soon as value starts with one of patterns (StringUtil.StartsWith with
		/// its third argument true). An empty array returns false, so no skip directive means
		/// nothing is skipped.
		/// </summary>
		private static bool MatchesAny(string[] patterns, string value) {
			foreach (string pattern in patterns) {
				if (StringUtil.StartsWith(value, pattern, true)) {
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// The range must start at 1 or more, end at or after its start, and not pass the end of
		/// the file. remaining starts as end minus start, one less than the number of lines, and
		/// drops for each skipped header. If it reaches zero the method returns early, before the
		/// final count check. Example: a three-line range gives remaining 2, so the check passes
		/// once at least two headers count as matched.
		/// </summary>
		private void ValidateRequestHeaders(ExpectedRequest expected, TimeoutLogSink sink) {
			int remaining = 0;
			if (expected.requestHeadersEnd > expected.requestHeadersStart - 1 && expected.requestHeadersStart - 1 > -1 && expected.requestHeadersEnd <= expected.lines.Length) {
				ColumnIndex headers = config.BuildHeaders();
				int matched = 0;
				remaining = expected.requestHeadersEnd - expected.requestHeadersStart;
				for (int i = expected.requestHeadersStart - 1; i < expected.requestHeadersEnd; i++) {
					if (remaining == 0) {
						return;
					}

					string line = expected.lines[i];
					// Lines starting with ":" are not compared. A line with no colon is accepted
					// only if it contains "HTTP", as a request line would, and is then passed
					// over.
					if (!line.StartsWith(":")) {
						if (line.IndexOf(':') < 0) {
							if (!line.Contains("HTTP")) {
								throw new TimeParseException("The request header (" + line + ") is not valid.");
							}
							continue;
						}
						string name = StringSlicer.Substring(line, 0, line.IndexOf(":"));
						string value = StringSlicer.Substring(line, line.IndexOf(":") + 1).Trim();
						// Every named header is reported to the sink under a lowercased key before
						// the skip and match checks, so skipped headers still appear there.
						sink.WriteValue("HttpOfflineTestRequestHeaders:" + name.ToLower(), value);
						if (StringUtil.Contains(expected.skipHeaders, name.ToLower())) {
							remaining--;
							continue;
						}

						if (StringUtil.EqualsIgnoreCase(name, "Host") || StringUtil.EqualsIgnoreCase(name, "User-Agent") || StringUtil.EqualsIgnoreCase(name, "Content-Length")) {
							matched++; // don't know how to test Host and User-Agent
							continue;
						}

						// Only the exact pair "gzip, deflate" (ignoring case) is auto-accepted;
						// any other Accept-Encoding value goes through the normal comparison.
						if (StringUtil.EqualsIgnoreCase(name, "Accept-Encoding") && StringUtil.EqualsIgnoreCase(value, "gzip, deflate")) {
							matched++; // default request headers from HttpClient
							continue;
						}

						// A Cookie line passes if the config's request headers hold a Cookie key
						// or the config holds any cookie; its value is not compared.
						if (StringUtil.EqualsIgnoreCase(name, "Cookie")) {
							bool found = false;
							DictionaryEnumerator keys = config.GetRequestHeaders().GetKeys();
							while (keys.HasMoreElements()) {
								if (StringUtil.EqualsIgnoreCase((string) keys.NextElement(), name)) {
									found = true;
									break;
								}
							}
							if (!found && config.GetCookies().GetCount() == 0) {
								throw new TimeParseException("Cookie header is present in the test file but no cookies were found in the request.");
							}
							matched++;
							continue;
						} else if (headers.ContainsKey(name)) {
							string actual = (string) headers.Get(name);
							// The name test is case-sensitive here. Both sides get their OAuth
							// timestamp, nonce and signature replaced, so only the stable parts
							// are compared.
							if (name.Equals("Authorization") && value.Contains("OAuth")) {
								value = NormalizeOAuth(value);
								actual = NormalizeOAuth(actual);
							} else if (StringUtil.EqualsIgnoreCase((string) headers.Get("Authorization"), value)) {
								matched++; // it's probably in the URL parameters
								continue;
							}
							// The comparison is exact and case-sensitive.
							if (!actual.Equals(value)) {
								throw new TimeParseException("The request header (" + name + ") value does not match: \r\n" + "Expected: " + value + "\r\nActual: " + actual);
							}
							matched++;
						}
					}
				}

				if (matched < remaining) {
					throw new TimeParseException("There is a problem with the test. Please make sure all the " +
						"RequestHeaders are set properly.");
				}
			} else {
				throw new TimeParseException("There is a problem with the test. Please make sure the RequestHeaders are set properly.");
			}
		}


		private string ReadRequestLines(ExpectedRequest expected) {
			TextBuffer text = new TextBuffer();
			if (expected.requestLinesEnd > expected.requestLinesStart - 1 && expected.requestLinesStart - 1 > -1 && expected.requestLinesEnd <= expected.lines.Length) {
				for (int i = expected.requestLinesStart - 1; i < expected.requestLinesEnd; i++) {
					text.Append(expected.lines[i]);
					if (!config.IsTestFileByteData()) {
						text.Append("\r\n");
					}
				}
			} else {
				throw new TimeParseException("There is a problem with the test. Please make sure the RequestLines are set properly.");
			}
			return text.ToString();
		}


		/// <summary>
		/// Reports each response header line to the sink, and also splits Set-Cookie values at the
		/// first "=" into a cookie name and value. The separator is ": " until a line starting with
		/// ":" appears; that line is passed over and later lines split on a bare ":".
		/// </summary>
		private void WriteResponseHeaders(ExpectedRequest expected, TimeoutLogSink sink) {
			string separator = ": ";
			if (expected.responseHeadersEnd > expected.responseHeadersStart - 1 && expected.responseHeadersStart - 1 > -1 && expected.responseHeadersEnd <= expected.lines.Length) {
				for (int i = expected.responseHeadersStart - 1; i < expected.responseHeadersEnd; i++) {
					string line = expected.lines[i];
					if (line.StartsWith(":")) { // not possible to make Http3 connections through traffic generator.
						separator = ":";
						continue;
					}

					try {
						int index = line.IndexOf(separator);
						string name = StringSlicer.Substring(line, 0, index);
						string value = StringSlicer.Substring(line, index + separator.Length);
						sink.WriteValue("HttpOfflineTestResponseHeaders:" + name.ToLower(), value);
						if (StringUtil.EqualsIgnoreCase(name, "Set-Cookie")) {
							int equalsIndex = value.IndexOf("=");
							string cookieName = StringSlicer.Substring(value, 0, equalsIndex);
							sink.WriteFields(cookieName, StringSlicer.Substring(value, equalsIndex + 1), null, null, null, false);
						}
					} catch (Exception) {
						throw new TimeParseException("There is a problem with the test. Please make sure the " +
							"ResponseHeaders are specified properly.");
					}
				}
			} else {
				throw new TimeParseException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
			}
		}


		/// <summary>
		/// Builds the response body the same way ReadRequestLines builds the request body,
		/// including the trailing "\r\n" on each non-byte line.
		/// </summary>
		private string ReadResponseLines(ExpectedRequest expected) {
			TextBuffer text = new TextBuffer();
			if (expected.responseLinesEnd > expected.responseLinesStart - 1 && expected.responseLinesStart - 1 > -1 && expected.responseLinesEnd <= expected.lines.Length) {
				for (int i = expected.responseLinesStart - 1; i < expected.responseLinesEnd; i++) {
					text.Append(expected.lines[i]);
					if (!config.IsTestFileByteData()) {
						text.Append("\r\n");
					}
				}
			} else {
				throw new TimeParseException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
			}
			return text.ToString();
		}


		/// <summary>
		/// Compares the submitted body with the recorded request text according to the
		/// validaterequest type, after lowercasing it. Byte post data is turned into a string
		/// first. Null post data fails at once, and an unknown type fails at the end.
		/// </summary>
		private void ValidatePostData(string expectedText, object postData, ExpectedRequest expected) {
			if (postData == null) {
				throw new TimeParseException("Component failed to submit postdata when postdata was expected.");
			}

			byte[] bytes = postData is byte[] ? (byte[]) postData : null;
			string submitted = postData is string ? (string) postData : StringUtil.BytesToString(bytes);
			string type = expected.postDataType.ToLower();

			if (type.Equals("url")) {
				// Prefixing both sides with "URL?" makes CompareUrls treat the whole body as a
				// query string. The bases are then both "URL", and the parameters are compared in
				// any order with skipurlparameters applied.
				CompareUrls(expected, "URL?" + (expected.encodeRequest ? StringUtil.Base64DecodeString(expectedText).Trim() : expectedText.Trim()), "URL?" + submitted.Trim());
				return;
			}

			if (type.Equals("xml")) {
				ConnectionWrapper submittedXml = new ConnectionWrapper();
				ConnectionWrapper expectedXml = new ConnectionWrapper();
				// Both documents are loaded with the same setting and placed at the root element
				// "/[1]", so CompareXml starts from matching positions.
				submittedXml.SetConfig("ResolveXPathOnSet=false");
				expectedXml.SetConfig("ResolveXPathOnSet=false");
				submittedXml.LoadXml(submitted);
				expectedXml.LoadXml(expectedText);
				submittedXml.SetLabel("/[1]");
				expectedXml.SetLabel("/[1]");
				try {
					CompareXml(submittedXml, expectedXml, expected.caseSensitive, expected.ignoreOrder, expected.skipRequestElements);
				} catch (ProviderException ex) {
					// Adds the directive's request and response line numbers to the message and
					// drops the original exception.
					throw new ProviderException("", ex.GetMessageText() + " Lines: " + expected.requestLinesStart + "-" + expected.responseLinesStart + ".");
				}
				return;
			}

			if (type.Equals("json")) {
				JsonReader submittedJson = new JsonReader();
				JsonReader expectedJson = new JsonReader();
				submittedJson.Load(submitted);
				expectedJson.Load(expectedText);
				submittedJson.SetPath("/");
				expectedJson.SetPath("/");
				try {
					CompareJson(submittedJson, expectedJson, expected.caseSensitive, expected.ignoreOrder, expected.skipRequestElements);
				} catch (ProviderException ex) {
					throw new ProviderException("", ex.GetMessageText() + " Lines: " + expected.requestLinesStart + "-" + expected.responseLinesStart + ".");
				}
				return;
			}

			if (type.Equals("ndjson") || type.Equals("ldjson") || type.Equals("jsonlines") || type.Equals("jsonl")) {
				// Each line is parsed as its own JSON document and compared in order; the line
				// counts must match first. The failing index is added to the message.
				string[] submittedLines = StringUtil.Tokenize(submitted, true, "\n");
				string[] expectedLines = StringUtil.Tokenize(expectedText, true, "\n");
				if (submittedLines.Length != expectedLines.Length) {
					throw new TimeParseException("Unable to validate " + expected.postDataType + " request.  " +
						"The number of submitted lines does not match the number of lines in the file.");
				}
				for (int i = 0; i < submittedLines.Length; i++) {
					JsonReader submittedJson = new JsonReader();
					JsonReader expectedJson = new JsonReader();
					submittedJson.Load(submittedLines[i]);
					expectedJson.Load(expectedLines[i]);
					submittedJson.SetPath("/");
					expectedJson.SetPath("/");
					try {
						CompareJson(submittedJson, expectedJson, expected.caseSensitive, expected.ignoreOrder, expected.skipRequestElements);
					} catch (ProviderException ex) {
						throw new ProviderException("", ex.GetMessageText() + " Lines: " + expected.requestLinesStart + "-" + expected.responseLinesStart + "; Index: " + i + ".");
					}
				}
				return;
			}

			if (type.Equals("text")) {
				string submittedText = null;
				if (expected.encodeRequest) {
					// With encoderequest the file holds base64, so the submitted body is encoded
					// to match. Bytes are encoded as they are; a string is trimmed first.
					if (bytes != null) {
						submittedText = StringUtil.Base64EncodeBytes(bytes);
					} else {
						submittedText = StringUtil.Base64EncodeString(submitted.Trim());
					}
				} else {
					// The bytes are decoded with the configured charset; when that gives null or
					// empty, the trimmed string form is used instead.
					submittedText = StringUtil.GetString(bytes, config.GetCharset());
					if (StringUtil.IsNullOrEmpty(submittedText)) {
						submittedText = submitted.Trim();
					}
				}

				string expectedValue = expectedText;
				// Trimming removes the "\r\n" that ReadRequestLines appended; byte-data files keep
				// their text untouched.
				if (!config.IsTestFileByteData()) {
					expectedValue = expectedValue.Trim();
				}

				// CRLF becomes LF on both sides, and the submitted text is trimmed again after the
				// replacement.
				if (expected.normalizeNewlines) {
					submittedText = submittedText.Replace("\r\n", "\n");
					expectedValue = expectedValue.Replace("\r\n", "\n");
					submittedText = submittedText.Trim();
				}

				if (!((expected.caseSensitive && expectedValue.Equals(submittedText)) || (!expected.caseSensitive && StringUtil.EqualsIgnoreCase(expectedValue, submittedText)))) {
					throw new TimeParseException("The submitted request text does not match the expected request text.\r\n" +
						"Submitted: " + submittedText + ".\r\nExpected: " + expectedText.Trim());
				}
				return;
			}

			throw new TimeParseException("Unable to validate a request of type " + expected.postDataType + ". Only XML, JSON, " +
				"NDJSON, URL and TEXT are currently supported.");
		}


		/// <summary>
		/// Checks the tag name, prefix, child count and attribute count, then each expected
		/// attribute, then the element text. The text check is skipped when the tag starts with a
		/// skip entry or the expected text is "*". Attributes are found by name and prefix ignoring
		/// case; name and prefix case is then enforced when caseSensitive, and values must match
		/// exactly. Children are compared recursively by moving each wrapper's label to path/[n]
		/// and restoring it afterwards.
		/// </summary>
		private void CompareXml(ConnectionWrapper submitted, ConnectionWrapper expected, bool caseSensitive, bool ignoreOrder, string[] skipElements) {
			if ((!caseSensitive && !expected.GetTagName().ToLower().Equals(submitted.GetTagName().ToLower())) || (caseSensitive && !expected.GetTagName().Equals(submitted.GetTagName()))) {
				throw new TimeParseException("Element names do not match. Expected " + expected.GetTagName() + " but found " + submitted.GetTagName());
			} else if ((!caseSensitive && !expected.GetPrefix().ToLower().Equals(submitted.GetPrefix().ToLower())) || (caseSensitive && !expected.GetPrefix().Equals(submitted.GetPrefix()))) {
				throw new TimeParseException("Prefixes do not match. For element " + expected.GetTagName() + " expected prefix " +
					expected.GetPrefix() + " but found " + submitted.GetPrefix());
			} else if (expected.GetChildCount() != submitted.GetChildCount()) {
				throw new TimeParseException("Children count does not match for element " + expected.GetTagName() + ".");
			} else if (expected.GetAttributeCount() != submitted.GetAttributeCount()) {
				throw new TimeParseException("Attribute count does not match for element " + expected.GetTagName() + ".");
			}

			int childCount;
			for (int i = 0; i < expected.GetAttributeCount(); i++) {
				string name = expected.GetAttributeName(i);
				string prefix = expected.GetAttributePrefix(i);
				string value = expected.GetAttributeValue(i);
				string foundName = null;
				string foundPrefix = null;
				string foundValue = null;

				for (int k = 0; k < submitted.GetAttributeCount(); k++) {
					if (StringUtil.EqualsIgnoreCase(name, submitted.GetAttributeName(k)) && StringUtil.EqualsIgnoreCase(prefix, submitted.GetAttributePrefix(k))) {
						foundName = submitted.GetAttributeName(k);
						foundPrefix = submitted.GetAttributePrefix(k);
						foundValue = submitted.GetAttributeValue(k);
						break;
					}
				}

				if (foundName == null) {
					throw new TimeParseException("Provider missing attribute [" + name + "] for element [" + expected.GetTagName() + "]");
				} else if (caseSensitive && !name.Equals(foundName)) {
					throw new TimeParseException("Attributes do not match for element " + expected.GetTagName() +
						". Expected attribute named " + expected.GetAttributeName(i) + " but instead found " + submitted.GetAttributeName(i) + ".");
				} else if ((caseSensitive && !prefix.Equals(foundPrefix)) || (!caseSensitive && !StringUtil.EqualsIgnoreCase(prefix, foundPrefix))) {
					throw new TimeParseException("Attribute prefixes do not match for element " + expected.GetTagName() + " attribute " +
						expected.GetAttributeName(i) + ". Expected prefix " + expected.GetAttributePrefix(i) + " but instead found " + submitted.GetAttributePrefix(i) + ".");
				} else if (!value.Equals(foundValue)) {
					throw new TimeParseException("Attribute values do not match for element " + expected.GetTagName() + " attribute " +
						expected.GetAttributeName(i) + ". Expected value " + expected.GetAttributeValue(i) + " but instead found " + submitted.GetAttributeValue(i) + ".");
				}
			}

			if (!MatchesAny(skipElements, expected.GetTagName()) && !expected.GetText().Equals("*") && !expected.GetText().Equals(submitted.GetText())) {
				throw new TimeParseException("Element values do not match. Expected element " + expected.GetTagName() +
					" to have value " + expected.GetText() + ", but instead found " + submitted.GetText() + ".");
			}

			// The count is read before the loop because SetLabel moves the cursor away from this
			// element.
			childCount = expected.GetChildCount();
			for (int i = 0; i < childCount; i++) {
				string expectedPath = expected.GetPath();
				string submittedPath = submitted.GetPath();
				expected.SetLabel(expectedPath + "/[" + (i + 1) + "]");
				// Read before the cursor moves into the child, so it counts the submitted parent's
				// children, which the search below walks.
				int submittedChildCount = submitted.GetChildCount();
				submitted.SetLabel(submittedPath + "/[" + (i + 1) + "]");
				// With ignoreOrder, a child whose tag differs from the expected one at the same
				// position is replaced by the first submitted sibling with that tag, ignoring
				// case. Example: expected children b, c against submitted c, b make the first
				// expected child b compare with submitted [2].
				if (ignoreOrder && !StringUtil.EqualsIgnoreCase(submitted.GetTagName(), expected.GetTagName())) {
					bool found = false;
					for (int k = 0; k < submittedChildCount; k++) {
						submitted.SetLabel(submittedPath + "/[" + (k + 1) + "]");
						if (StringUtil.EqualsIgnoreCase(submitted.GetTagName(), expected.GetTagName())) {
							found = true;
							break;
						}
					}
					if (!found) {
						throw new TimeParseException("Element name not found in submitted xml. Expected " + expected.GetTagName() + " but could not find it.");
					}
				}
				CompareXml(submitted, expected, caseSensitive, ignoreOrder, skipElements);
				expected.SetLabel(expectedPath);
				submitted.SetLabel(submittedPath);
			}
		}


		/// <summary>
		/// Checks the name, child count and value (unless the name starts with a skip entry), then
		/// recurses into each child by appending /[n] to both paths and restoring them afterwards.
		/// </summary>
		private void CompareJson(JsonReader submitted, JsonReader expected, bool caseSensitive, bool ignoreOrder, string[] skipElements) {
			if ((!caseSensitive && !expected.GetName().ToLower().Equals(submitted.GetName().ToLower())) || caseSensitive && !expected.GetName().Equals(submitted.GetName())) {
				throw new TimeParseException("Element names do not match. Expected " + expected.GetName() + " but found " + submitted.GetName());
			} else if (expected.GetChildCount() != submitted.GetChildCount()) {
				throw new TimeParseException("Children count does not match for element " + expected.GetName() + ".");
			} else if (!MatchesAny(skipElements, expected.GetName()) && !expected.GetValue().Equals(submitted.GetValue())) {
				throw new TimeParseException("Element values do not match. Expected element " + expected.GetName() +
					" to have value " + expected.GetValue() + ", but instead found " + submitted.GetValue() + ".");
			}

			for (int childCount = expected.GetChildCount(), i = 0; i < childCount; i++) {
				string path = expected.GetPath();
				string submittedPath = submitted.GetPath();
				expected.SetPath(path + "/[" + (i + 1) + "]");
				submitted.SetPath(submittedPath + "/[" + (i + 1) + "]");
				if (ignoreOrder) {
					// With ignoreOrder, the position match is replaced when NodeNameMatcher.T
					// returns false for the two names, or both names are empty and the values
					// differ ignoring case. The submitted siblings are then scanned for the first
					// one T accepts; that one must have an equal value or a skipped name. If none
					// is accepted, the cursor is back on the submitted parent when the recursive
					// compare runs.
					if (!NodeNameMatcher.T(submitted.GetName(), expected.GetName()) || (submitted.GetName().Equals("") && expected.GetName().Equals("") && !StringUtil.EqualsIgnoreCase(submitted.GetValue(), expected.GetValue()))) {
						submitted.SetPath(submittedPath);
						for (int submittedCount = submitted.GetChildCount(), k = 0; k < submittedCount; k++) {
							submitted.SetPath(submittedPath + "/[" + (k + 1) + "]");
							if (NodeNameMatcher.T(submitted.GetName(), expected.GetName())) {
								if (MatchesAny(skipElements, expected.GetName()) || StringUtil.EqualsIgnoreCase(submitted.GetValue(), expected.GetValue())) {
									break;
								}
								throw new TimeParseException("Element values do not match. Expected element " + expected.GetName() +
									" to have value " + expected.GetValue() + ", but instead found " + submitted.GetValue() + ".");
							}
							submitted.SetPath(submittedPath);
						}
					}
				}
				CompareJson(submitted, expected, caseSensitive, ignoreOrder, skipElements);
				expected.SetPath(path);
				submitted.SetPath(submittedPath);
			}
		}


		/// <summary>
		/// Replaces the timestamp digits, the nonce and the signature with fixed placeholders, so
		/// two headers that differ only in these per-request values become equal. Example:
		/// oauth_nonce="k3x" becomes oauth_nonce="NONCE".
		/// </summary>
		private string NormalizeOAuth(string header) {
			string timestamp = "oauth_timestamp=\"TIMESTAMP\"";
			string nonce = "oauth_nonce=\"NONCE\"";
			string signature = "oauth_signature=\"CONSTANT_SIGNATURE\"";
			header = StringUtil.RegexReplace(header, "oauth_timestamp=\"\\d*?\"", timestamp);
			header = StringUtil.RegexReplace(header, "oauth_nonce=\".*?\"", nonce);
			header = StringUtil.RegexReplace(header, "oauth_signature=\".*?\"", signature);
			return header;
		}


		/// <summary>
		/// Null data still reaches SendStream with a null input, so only the end status is written
		/// for that direction.
		/// </summary>
		private void SendBytes(TimeoutLogSink sink, byte[] data, StreamWrapper output, int direction, int bufferSize) {
			if (data == null) {
				SendStream(sink, null, output, direction, bufferSize);
				return;
			}
			ByteArrayStream input = new ByteArrayStream(data);
			SendStream(sink, input, output, direction, bufferSize);
		}


		/// <summary>
		/// Copies input in chunks either to output or, when there is none, to the sink. A
		/// bufferSize below 1 falls back to 102400 bytes. A short final read is copied into an
		/// exact-length array, so the sink gets no leftover bytes from the previous chunk.
		/// WriteStatus runs after the last read. Both streams are closed in the finally block,
		/// including the config's request stream passed as output.
		/// </summary>
		private void SendStream(TimeoutLogSink sink, StreamWrapper input, StreamWrapper output, int direction, int bufferSize) {
			try {
				if (input != null) {
					if (bufferSize < 1) {
						bufferSize = 102400;
					}

					byte[] buffer = new byte[bufferSize];
					int read;
					while ((read = input.Read(buffer)) != -1) {
						if (output != null) {
							output.Write(buffer, 0, read);
						} else {
							byte[] chunk = buffer;
							if (read < buffer.Length) {
								chunk = new byte[read];
								Clock.ArrayCopy(buffer, 0, chunk, 0, read);
							}
							sink.WriteBinary(direction, read, 10, chunk);
						}
					}
				}
				sink.WriteStatus(direction);
			} finally {
				if (input != null) {
					input.CloseStream();
				}
				if (output != null) {
					output.CloseStream();
				}
			}
		}

	} // RequestValidator

} // DataAccess
