/*
 * Holds the options for comparing an HTTP exchange against a recorded request file, kept as public
 * fields. Create fills them from a comma-separated option string, the request and response file
 * paths, and the line endings found in the request file. ToString writes the set flags and string
 * settings back out as a comma-joined list in a fixed order, with AppendSeparator placing the
 * commas between items. Beyond these two conversions the class has no behaviour, and callers read
 * and write the fields directly.
 */
using System;

namespace ODataProvider
{
	/// <summary>
	/// Configuration options for the HTTPTest configs.
	/// </summary>
	///
	internal class ResponseValidation
	{
		public bool? statusMatch;
		public bool? contentMatch;
		public bool checkStatusCode;
		public bool checkResponseHeaders;
		public bool checkRequestHeaders;
		public bool checkResponseLines;
		public bool checkRequestLines;
		public bool validateUrl;
		public bool validateHttpMethod;
		public bool caseInsensitive;
		public bool ignoreOrder;
		public bool validateRequestHeaders;
		public bool encodeRequest;
		public bool encodeResponse;
		public bool resetConnection;
		public bool interrupted;
		public string skipHeaders;
		public string skipUrlParameters;
		public string skipRequestElements;
		public string lineSeparator;
		public string requestFile;
		public string responseFile;
		public string expectedHeaders;
		public string expectedBody;
		public string expectedStatus;


		/// <summary>
		/// Parses an HTTPTest block from a config file into the different attributes.
		/// </summary>
		public static ResponseValidation Create(string requestFile, string responseFile, string options)
		{
			// content stays null unless the request file check passes, so every later use of it
			// has to be guarded by exists.
			string content = null;
			ResponseValidation result = new ResponseValidation();
			bool exists = new ContentInspector(requestFile).f();

			if (exists)
			{
				content = StringUtil.P(requestFile, "utf-8");
			}
			// Example: a file with only LF line endings gives "\n", while a file with any CRLF, or
			// a missing file, keeps "\r\n". The exists test comes first, so the null content is
			// never dereferenced.
			result.lineSeparator = "\r\n";
			if ((exists) && (!content.Contains("\r\n")) && content.Contains("\n"))
			{
				result.lineSeparator = "\n";
			}
			result.requestFile = requestFile;
			result.responseFile = responseFile;

			// With no options, the line-by-line checks of request and response are turned on and
			// every other flag keeps its default of false.
			if (StringUtil.Nm(options))
			{
				result.checkRequestLines = true;
				result.checkResponseLines = true;
				return result;
			}

			string[] parts = StringUtil.NU(options, ",");
			// Each part sets at most one field, because the first matching branch wins, and parts
			// that match no branch are ignored.
			foreach (string part in parts)
			{
				if (StringUtil.TL(part, "StatusCode"))
				{
					result.checkStatusCode = true;
				}
				else if (StringUtil.TL(part, "RequestHeaders"))
				{
					result.checkRequestHeaders = true;
				}
				else if (StringUtil.TL(part, "ResponseHeaders"))
				{
					result.checkResponseHeaders = true;
				}
				else if (StringUtil.TL(part, "RequestLines"))
				{
					result.checkRequestLines = true;
				}
				else if (StringUtil.TL(part, "ResponseLines"))
				{
					result.checkResponseLines = true;
				}
				else if (StringUtil.TL(part, "ValidateUrl"))
				{
					result.validateUrl = true;
				}
				else if (StringUtil.TL(part, "ValidateHttpMethod"))
				{
					result.validateHttpMethod = true;
				}
				else if (StringUtil.TL(part, "ValidateRequestHeaders"))
				{
					result.validateRequestHeaders = true;
				}
				else if (StringUtil.TL(part, "IgnoreOrder"))
				{
					result.ignoreOrder = true;
				}
				else if (StringUtil.TL(part, "CaseInsensitive"))
				{
					result.caseInsensitive = true;
				}
				else if (StringUtil.TL(part, "EncodeRequest"))
				{
					result.encodeRequest = true;
				}
				else if (StringUtil.TL(part, "EncodeResponse"))
				{
					result.encodeResponse = true;
				}
				else if (StringUtil.TL(part, "RessetConnection"))
				{
					result.resetConnection = true;
				}
				else if (StringUtil.TL(part, "Interrupted"))
				{
					result.interrupted = true;
				}
				else if (StringUtil.TN(part, "SkipURLParameters=", true))
				{
					// 18 is the length of "SkipURLParameters=", so the value is read from just
					// after the equals sign. The 20 and 12 below match their own prefixes in the
					// same way.
					result.skipUrlParameters = StringUtil2.d(part, 18);
				}
				else if (StringUtil.TN(part, "SkipRequestElements=", true))
				{
					result.skipRequestElements = StringUtil2.d(part, 20);
				}
				else if (StringUtil.TN(part, "SkipHeaders=", true))
				{
					result.skipHeaders = StringUtil2.d(part, 12);
				}
			}

			return result;
		}


		/// <summary>
		/// Converts an HTTPTest block into a string representation.
		/// </summary>
		public override string ToString()
		{
			// Items appear in the order of these checks, not in the order they were given to
			// Create.
			SqlStringBuilder builder = new SqlStringBuilder();
			if (this.checkStatusCode)
			{
				builder.OGI("StatusCode");
			}
			if (this.checkRequestHeaders)
			{
				this.AppendSeparator(builder);
				builder.OGI("RequestHeaders");
			}
			if (this.checkResponseHeaders)
			{
				this.AppendSeparator(builder);
				builder.OGI("ResponseHeaders");
			}
			if (this.checkRequestLines)
			{
				this.AppendSeparator(builder);
				builder.OGI("RequestLines");
			}
			if (this.checkResponseLines)
			{
				this.AppendSeparator(builder);
				builder.OGI("ResponseLines");
			}
			if (this.validateUrl)
			{
				this.AppendSeparator(builder);
				builder.OGI("ValidateUrl");
			}
			if (this.validateHttpMethod)
			{
				this.AppendSeparator(builder);
				builder.OGI("ValidateHttpMethod");
			}
			if (this.ignoreOrder)
			{
				this.AppendSeparator(builder);
				builder.OGI("IgnoreOrder");
			}
			if (this.validateRequestHeaders)
			{
				this.AppendSeparator(builder);
				builder.OGI("ValidateRequestHeaders");
			}
			if (this.caseInsensitive)
			{
				this.AppendSeparator(builder);
				builder.OGI("CaseSensitive");
			}
			if (this.encodeRequest)
			{
				this.AppendSeparator(builder);
				builder.OGI("EncodeRequest");
			}
			if (this.encodeResponse)
			{
				this.AppendSeparator(builder);
				builder.OGI("EncodeResponse");
			}
			if (this.resetConnection)
			{
				this.AppendSeparator(builder);
				builder.OGI("RessetConnection");
			}
			if (this.interrupted)
			{
				this.AppendSeparator(builder);
				builder.OGI("Interrupted");
			}
			// lineSeparator is written as it is stored, so the output holds the actual CR and LF
			// characters.
			if (!StringUtil.Nm(lineSeparator))
			{
				this.AppendSeparator(builder);
				builder.OGI("LineSeparator=").OGI(lineSeparator);
			}
			if (!StringUtil.Nm(requestFile))
			{
				this.AppendSeparator(builder);
				builder.OGI("HttpTestFile=").OGI(requestFile);
			}
			if (!StringUtil.Nm(skipHeaders))
			{
				this.AppendSeparator(builder);
				builder.OGI("SkipHeaders=").OGI(skipHeaders);
			}
			if (!StringUtil.Nm(skipUrlParameters))
			{
				this.AppendSeparator(builder);
				builder.OGI("SkipURLParameters=").OGI(skipUrlParameters);
			}
			if (!StringUtil.Nm(skipRequestElements))
			{
				this.AppendSeparator(builder);
				builder.OGI("SkipRequestElements=").OGI(skipRequestElements);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Writes a comma only when builder.W() is above zero. The StatusCode item never calls
		/// this, because it is always the first one checked.
		/// </summary>
		private void AppendSeparator(SqlStringBuilder builder)
		{
			if (builder.W() > 0)
			{
				builder.OGI(",");
			}
		}


		public ValueList resultText = new ValueList();
	}
}
