/*
 * Extracts the SAMLResponse value from an HTML page by feeding the page to a StreamClient with
 * this object as the listener. Only the input-tag callback acts; the other listener methods ignore
 * their events.
 */
using System;

namespace OAuthClient
{
	internal sealed partial class SamlResponseScraper : IParserHost
	{
		public string ReadSamlResponse(string html)
		{
			parser.Clear();
			parser.SetCompression(false);
			parser.SetBlocking(false);
			parser.SetListener(this);
			parser.Append(html);
			// An empty result throws, so callers never receive an empty string.
			if(StringUtil2.IsNullOrEmpty(samlResponse))
			{
				throw new TimeParseException("No SAML found in the HTML server response!");
			}
			return samlResponse;
		}
		public void HandleInputTag(string prefix, string name, string uri, bool selfClosing)
		{
			// The element name match is case-sensitive, while attribute names and the SAMLResponse
			// value ignore case. The value attribute is read only after the name attribute has
			// matched.
			if(name.Equals("input"))
			{
				bool isSamlInput = false;
				for(int i = 0; i < parser.GetHeaderCount(); i++)
				{
					if(StringUtil2.EqualsIgnoreCase(parser.GetHeaderName(i), "name") && StringUtil2.EqualsIgnoreCase(parser.GetHeaderData(i), "SAMLResponse"))
					{
						isSamlInput = true;
						break;
					}
				}
				if(isSamlInput)
				{
					for(int j = 0; j < parser.GetHeaderCount(); j++)
					{
						if(StringUtil2.EqualsIgnoreCase(parser.GetHeaderName(j), "value"))
						{
							samlResponse = parser.GetHeaderData(j);
							return;
						}
					}
				}
			}
		}
		public void OnComment(string text)
		{
		}
		public void OnDoctype(string text)
		{
		}
		public void OnCloseTag(string name)
		{
		}
		public void OnError(int code, string message)
		{
		}
		public void OnProcessingInstruction(string target, string[] values)
		{
		}
		public void OnEvdefen(string text)
		{
		}
		public void OnEndTag(string name)
		{
		}
		public void OnText(string text)
		{
		}
		public void OnAttribute(string name, string value)
		{
		}
		public void OnStartTagEnd(string prefix, string name, string uri, bool selfClosing)
		{
		}
		public void OnEntity(string name, string value)
		{
		}
		private string samlResponse = "";
		private readonly StreamClient parser = new StreamClient();
	}
}
