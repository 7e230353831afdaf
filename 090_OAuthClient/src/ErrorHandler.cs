using System;
using System.Text;
using System.Xml;

namespace OAuthClient
{
	/// <summary>
	/// The error reader of an HTTP answer of 400 or more (held by no part; following its readable twin 087's
	/// ResponseParser): made with the answer's content type (its charset; JSON or XML, any other form is not read)
	/// and the request settings' error code paths, error message paths and retry rules. r takes the body as it comes
	/// (the parts are joined until they make a whole document): the code paths' values go first as "[code] ", the
	/// message paths' values follow (a value that is an object or array gives its first text), each once; if a retry
	/// rule's path holds its value (EQUALS, or CONTAINS), r gives the error with the code read (else the rule's) and the
	/// message, carrying the rule's retry count and wait. a gives the error of a status that is worth a retry (429,
	/// 502, 503, 504, 524), F the message gathered.
	/// </summary>
	internal partial class ErrorHandler
	{
		private readonly ItemQueue<string> codePaths;
		private readonly ItemQueue<string> messagePaths;
		private readonly ItemQueue<FilterCondition> rules;
		private readonly bool json;
		private readonly bool xml;
		private readonly string charset = "utf-8";
		private readonly StringBuilder message = new StringBuilder();
		private readonly ItemList<string> seenValues = new ItemList<string>();
		private readonly StringBuilder content = new StringBuilder();
		private string errorCode;
		private bool read;

		public ErrorHandler(string contentType, HttpRequestSettings settings)
		{
			if (!StringUtil2.Tk(contentType))
			{
				foreach (string part in contentType.Split(';'))
				{
					string item = part.Trim();
					if (item.StartsWith("charset", StringComparison.OrdinalIgnoreCase) && item.IndexOf('=') > 0)
					{
						charset = item.Substring(item.IndexOf('=') + 1).Trim().Trim('"');
					}
				}
				json = contentType.IndexOf("json", StringComparison.OrdinalIgnoreCase) > -1;
				xml = !json && contentType.IndexOf("xml", StringComparison.OrdinalIgnoreCase) > -1;
			}
			codePaths = settings.GetErrorCodePaths();
			messagePaths = settings.GetErrorMessagePaths();
			rules = settings.GetRetryRules();
		}

		private bool allTexts;
		private int statusCode;

		/// <summary>The status code of the answer: the error code (M) when the answer names none.</summary>
		public void k(int code) { statusCode = code; }

		/// <summary>
		/// Whether a message path that selects a JSON object or array gives all its texts (true) or its first one (false,
		/// the default): the flag of 087's twin ResponseParser (mClearErrSet), which picks StypeMessage or UnStypeMessage.
		/// </summary>
		public void Y(bool value) { allTexts = value; }

		/// <summary>Reads a whole answer (r over all its bytes).</summary>
		public FilterCondition j(byte[] data) { return this.r(data, 0, data.Length); }

		/// <summary>The error code read from the answer, else the status code given by k.</summary>
		public string M() { return StringUtil2.Tk(errorCode) ? statusCode.ToString() : errorCode; }

		/// <summary>The message gathered from the answer.</summary>
		public string F()
		{
			return message.ToString();
		}

		public FilterCondition r(byte[] data, int offset, int count)
		{
			if (read || !json && !xml)
			{
				return null;
			}
			try
			{
				content.Append(StringUtil2.uy(Slice(data, offset, count), charset));
				FilterCondition error = json ? this.ReadJson(content.ToString()) : this.ReadXml(content.ToString());
				read = true;
				return error;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static byte[] Slice(byte[] data, int offset, int count)
		{
			byte[] part = new byte[count];
			Buffer.BlockCopy(data, offset, part, 0, count);
			return part;
		}

		public FilterCondition a(int statusCode)
		{
			switch (statusCode)
			{
				case 429:
					return new FilterCondition("429", "Too many requests");
				case 502:
					return new FilterCondition("502", "Bad Gateway");
				case 503:
					return new FilterCondition("503", "Service Unavailable");
				case 504:
					return new FilterCondition("504", "Gateway Timeout");
				case 524:
					return new FilterCondition("524", "A Timeout Occurred");
				default:
					return null;
			}
		}

		private FilterCondition ReadJson(string text)
		{
			FormattedFileParser reader = new FormattedFileParser();
			reader.E(text);
			reader.x();
			FilterCondition matched = null;
			foreach (FilterCondition rule in rules)
			{
				if (reader.OT(rule.GetFieldValue()))
				{
					reader.OU(rule.GetFieldValue());
					if (this.Matches(rule, reader.dp()))
					{
						matched = rule;
						break;
					}
				}
			}
			foreach (string path in codePaths)
			{
				if (reader.OT(path))
				{
					reader.OU(path);
					this.AddCode(reader.g() == 5 ? null : reader.dp());
				}
			}
			foreach (string path in messagePaths)
			{
				if (reader.OT(path))
				{
					reader.OU(path);
					string value = reader.g() == 0 || reader.g() == 1 ? (allTexts ? AllTexts(reader) : FirstText(reader)) : reader.dp();
					this.AddMessage(value);
				}
			}
			return this.Result(matched);
		}

		/// <summary>Every text under the selected object or array (depth first), each followed by a space (087's ResponseParser.StypeMessage).</summary>
		private static string AllTexts(FormattedFileParser reader)
		{
			string parent = reader.dC();
			StringBuilder texts = new StringBuilder();
			int count = reader.S();
			for (int i = 0; i < count; i++)
			{
				reader.OU(reader.W(i));
				if (reader.g() == 0 || reader.g() == 1)
				{
					texts.Append(AllTexts(reader));
				}
				else if (!StringUtil2.Tk(reader.dp()))
				{
					texts.Append(reader.dp()).Append(' ');
				}
				reader.OU(parent);
			}
			return texts.ToString();
		}

		/// <summary>The first text under the selected object or array (depth first).</summary>
		private static string FirstText(FormattedFileParser reader)
		{
			string parent = reader.dC();
			string found = null;
			int count = reader.S();
			for (int i = 0; i < count && StringUtil2.Tk(found); i++)
			{
				reader.OU(reader.W(i));
				found = reader.g() == 0 || reader.g() == 1 ? FirstText(reader) : reader.dp();
				reader.OU(parent);
			}
			return found;
		}

		private FilterCondition ReadXml(string text)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(text);
			FilterCondition matched = null;
			foreach (FilterCondition rule in rules)
			{
				string value = XmlValue(document, rule.GetFieldValue());
				if (value != null && this.Matches(rule, value))
				{
					matched = rule;
					break;
				}
			}
			foreach (string path in codePaths)
			{
				this.AddCode(XmlValue(document, path));
			}
			foreach (string path in messagePaths)
			{
				this.AddMessage(XmlValue(document, path));
			}
			return this.Result(matched);
		}

		/// <summary>The text of the element (or "element@attribute") at a path "/a/b", whatever the namespaces; null if absent.</summary>
		private static string XmlValue(XmlDocument document, string path)
		{
			if (StringUtil2.Tk(path))
			{
				return null;
			}
			string attribute = null;
			int at = path.IndexOf('@');
			if (at > -1 && at < path.Length - 1)
			{
				attribute = path.Substring(at + 1);
				path = path.Substring(0, at);
			}
			StringBuilder xpath = new StringBuilder();
			foreach (string step in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				xpath.Append("/*[local-name()='").Append(step.Replace("'", "")).Append("']");
			}
			XmlNode node = xpath.Length == 0 ? document.DocumentElement : document.SelectSingleNode(xpath.ToString());
			if (node == null)
			{
				return null;
			}
			if (attribute != null)
			{
				XmlAttribute value = node.Attributes == null ? null : node.Attributes[attribute];
				return value == null ? null : value.Value;
			}
			return node.InnerText;
		}

		private bool Matches(FilterCondition rule, string value)
		{
			value = value ?? "";
			return StringUtil2.kC(rule.GetCompareOperator(), "CONTAINS") ? value.Contains(rule.GetFieldName()) : value.Equals(rule.GetFieldName());
		}

		private void AddCode(string value)
		{
			if (StringUtil2.Tk(value))
			{
				return;
			}
			message.Insert(0, "[" + value + "] ");
			errorCode = value;
		}

		private void AddMessage(string value)
		{
			if (!StringUtil2.Tk(value) && !seenValues.Contains(value))
			{
				message.Append(value + (value.EndsWith(".") ? " " : ". "));
				seenValues.Add(value);
			}
		}

		private FilterCondition Result(FilterCondition matched)
		{
			if (matched == null)
			{
				return null;
			}
			string code = StringUtil2.Tk(errorCode) ? matched.GetCode() : errorCode;
			FilterCondition error = new FilterCondition(code, message.ToString());
			error.CopyFrom(matched);
			return error;
		}
	}
}
