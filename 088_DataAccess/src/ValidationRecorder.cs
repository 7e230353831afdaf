using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The HTTP test log (OAuthFlow sends the OAuth verifier through it): one entry per exchange in the test file of a
	/// ResponseValidationOptions, a header line of " | "-separated options and the text blocks that its line ranges point at.
	/// It follows 090's ValidationRecorder (090_OAuthClient/src/ValidationRecorder.cs; 087's ValidationLogBuilder the same
	/// steps), whose TestOptions has 088's layout field for field: OptionalFlag(Two) expectSuccess/expectFailure, TestName
	/// testFileSource, Note sourceUrl (the sent headers, 087's RequestBody, where 090 keeps its own t), ReservedSetting
	/// testFileKey (the request text), ReservedSettingTwo testFileLabel (the received headers), Output extraOptions (the
	/// response body). Implemented here: the verifier request and the entry; the capture of a live exchange has no 088 caller.
	/// </summary>
	internal class ValidationRecorder
	{
		private static readonly System.Collections.Generic.Dictionary<string, string> responseFiles = new System.Collections.Generic.Dictionary<string, string>();
		private readonly ResponseValidationOptions options;
		private bool interrupted;

		public ValidationRecorder(ResponseValidationOptions options)
		{
			this.options = options;
		}

		// 090's SendVerifierRequest: a POST entry whose response body carries the verifier and the local host and port
		public static void SendVerificationRequest(ResponseValidationOptions options, string url, string verifier, string localHost, int localPort)
		{
			options.sourceUrl = "User-Agent: EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip";
			string body = "{\r\n  \"verifier\": \"" + verifier + "\",\r\n  \"localhost\": \"" + localHost + "\",\r\n  \"localport\": " + localPort + "\r\n}";
			options.extraOptions = new ByteBuffer(body);
			new ValidationRecorder(options).WriteTestEntry(url, "POST", "Status 200", "application/json");
		}

		public void Interrupt()
		{
			interrupted = true;
		}

		private void WriteTestEntry(string url, string method, string statusLine, string contentType)
		{
			bool requestsSkipped = options.expectSuccess == true;
			bool responsesSkipped = options.expectFailure == true;
			StringBuilder header = new StringBuilder();
			StringBuilder blocks = new StringBuilder();
			int last = 0;
			int end = last;
			if (options.checkHttpMethod)
			{
				header.Append("ValidateHTTPMethod=").Append(method.ToUpper());
			}
			if (options.requestHeadersCheck && !requestsSkipped)
			{
				end = AppendBlock(header, blocks, "RequestHeaders=", options.sourceUrl, options.sourceUrl, ref last);
			}
			bool requestLinesWritten = false;
			if (options.checkRequestLines && !StringUtil.IsNullOrEmpty(options.testFileKey) && !requestsSkipped)
			{
				string text = options.testFileKey.Trim();
				end = AppendBlock(header, blocks, "RequestLines=", options.testFileKey, text, ref last);
				string format = "TEXT";
				if (StringUtil.EqualsIgnoreCase(contentType, "application/x-www-form-urlencoded"))
				{
					format = "URL";
				}
				else if (text.StartsWith("<"))
				{
					format = "XML";
				}
				else if (text.StartsWith("{") || text.StartsWith("["))
				{
					format = "JSON";
				}
				header.Append(" | ").Append("ValidateRequest=").Append(format);
				if (options.encodeRequest)
				{
					Option(header, "EncodeRequest");
				}
				requestLinesWritten = true;
			}
			if (!requestLinesWritten)
			{
				if (header.Length > 1)
				{
					header.Append(" | ");
				}
				header.Append("RequestLines=-1,-1");
			}
			if (options.validateStatusCode)
			{
				string[] parts = statusLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length >= 2)
				{
					Option(header, "StatusCode=" + parts[1]);
				}
			}
			if (options.responseHeadersCheck && !StringUtil.IsNullOrEmpty(options.testFileLabel) && !responsesSkipped)
			{
				end = AppendBlock(header, blocks, "ResponseHeaders=", options.testFileLabel, options.testFileLabel, ref last);
			}
			if (options.checkResponseLines && !responsesSkipped)
			{
				end = AppendResponseLines(header, blocks, last);
			}
			if (options.ignoreOrder) Option(header, "IgnoreOrder");
			if (options.validateRequestHeaders) Option(header, "ValidateRequestHeaders");
			if (options.caseSensitive) Option(header, "CaseInsensitive");
			if (options.resetConnection) Option(header, "RessetConnection");
			if (options.interrupted && interrupted) Option(header, "Interrupted");
			if (options.checkUrl) Option(header, "ValidateURL=" + url.Replace("|", "%7C"));
			if (!StringUtil.IsNullOrEmpty(options.skipUrlParameters)) Option(header, "SkipURLParameters=" + options.skipUrlParameters);
			if (!StringUtil.IsNullOrEmpty(options.skipRequestElements)) Option(header, "SkipRequestElements=" + options.skipRequestElements);
			if (!StringUtil.IsNullOrEmpty(options.skipHeaders)) Option(header, "SkipHeaders=" + options.skipHeaders);
			Option(header, "NextData=" + (end + 3));
			header.Append(options.lineSeparator);
			try
			{
				File.AppendAllText(options.httpTestFile, header.ToString());
				File.AppendAllText(options.httpTestFile, blocks.ToString());
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		// A block of lines: its range (from the last line used plus 2, as many lines as the captured text) in the header, the text written and a separator line in the blocks
		private int AppendBlock(StringBuilder header, StringBuilder blocks, string name, string captured, string text, ref int last)
		{
			last += 2;
			int end = last + captured.Split(new string[] { options.lineSeparator }, StringSplitOptions.None).Length - 1;
			Option(header, name + last + "," + end);
			last = end;
			blocks.Append(text).Append(options.lineSeparator).Append(options.lineSeparator);
			return end;
		}

		// 090's AppendResponseLines: the body kept in a file under the test folder (testFileSource; one file per body, found by SHA-1), else inline
		private int AppendResponseLines(StringBuilder header, StringBuilder blocks, int last)
		{
			byte[] body = options.extraOptions.ToArray();
			options.extraOptions.Reset();
			if (body.Length == 0)
			{
				Option(header, "ResponseLines=-1,-1");
				return last;
			}
			if (options.encodeResponse)
			{
				Option(header, "EncodeResponse");
			}
			try
			{
				if (!StringUtil.IsNullOrEmpty(options.testFileSource))
				{
					Directory.CreateDirectory(options.testFileSource);
					string file = FindResponseFile(body);
					if (file == null)
					{
						file = Path.Combine(options.testFileSource, Path.GetFileNameWithoutExtension(options.httpTestFile) + "-" + Guid.NewGuid().ToString("N") + ".txt");
						File.WriteAllBytes(file, body);
						lock (responseFiles)
						{
							responseFiles[Convert.ToBase64String(System.Security.Cryptography.SHA1.HashData(body))] = file;
						}
					}
					Option(header, "StreamResponse=" + Path.GetRelativePath(Path.GetDirectoryName(Path.GetFullPath(options.httpTestFile)), file));
					return last;
				}
			}
			catch (Exception)
			{
			}
			string text = options.encodeResponse ? Convert.ToBase64String(body) : Encoding.UTF8.GetString(body);
			if (text.Trim().Length == 0)
			{
				Option(header, "ResponseLines=-1,-1");
				return last;
			}
			text = System.Text.RegularExpressions.Regex.Replace(text, "(?<!\\r)\\n", "\r\n");
			return AppendBlock(header, blocks, "ResponseLines=", text, text.Trim(), ref last);
		}

		// 090's FindResponseFile: a file of the test folder that holds the same bytes (the hashes kept for all recorders)
		private string FindResponseFile(byte[] body)
		{
			string hash = Convert.ToBase64String(System.Security.Cryptography.SHA1.HashData(body));
			lock (responseFiles)
			{
				string known;
				if (responseFiles.TryGetValue(hash, out known))
				{
					return known;
				}
			}
			foreach (string file in Directory.GetFiles(options.testFileSource, "*.txt"))
			{
				string fileHash = Convert.ToBase64String(System.Security.Cryptography.SHA1.HashData(File.ReadAllBytes(file)));
				lock (responseFiles)
				{
					responseFiles[fileHash] = file;
				}
				if (fileHash == hash)
				{
					return file;
				}
			}
			return null;
		}

		private static void Option(StringBuilder header, string text)
		{
			if (header.Length > 0)
			{
				header.Append(" | ");
			}
			header.Append(text);
		}
	}
}
