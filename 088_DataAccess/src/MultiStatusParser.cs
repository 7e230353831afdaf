/*
 * Parses a DAV multistatus response that is fed in as text and reports what it finds to the owning
 * DavRequest. A state machine follows the expected nesting: 0 outside, 1 in multistatus, 2 in
 * response, 3 in propstat, 4 in prop. Meanwhile depth counts unexpected elements so they can be
 * skipped, and inside prop it tracks nesting. When IsPropertyQuery is set, the standard DAV
 * properties and requested names are collected and each propstat becomes one AddResource call.
 * Otherwise each property's raw XML is stored in the request's property list and each response's
 * XML goes to NotifyPropertyNames.
 */
using System;
using System.Data.CData.Shared;
using System.Reflection;
using System.Resources;

namespace DataAccess
{
	internal sealed class MultiStatusParser : XmlTextParser
	{
		private bool isCollection;
		private DavRequest request;
		
		/// <summary>
		/// Each in-scope prefix is written with its URI as prefix="uri", followed by each current
		/// attribute as C()="f()". Namespace errors are ignored; attribute errors go through sF.
		/// The attributes are copied into savedAttributes, which OnEndElement reads when it stores
		/// a property outside property query mode.
		/// </summary>
		private string BuildNamespaceAttributes()
		{
			TextBuffer2 text = new TextBuffer2();
			for (int index = 0; index < prefixes.Count; index++)
			{
				try
				{
					text.Py("").Py((string) prefixes[index]).Py("=\"").Py((string) uris[index]).Py("\"");
				}
				catch (Exception)
				{
				}
			}
			for (int index = 0; index < Attributes.Count; index++)
			{
				HtmlAttribute attribute = (HtmlAttribute) Attributes[index];
				try
				{
					text.Py(attribute.C()).Py("=\"").Py(attribute.f()).Py("\"");
				}
				catch (EdiException ex)
				{
					sF(ex);
				}
			}
			savedAttributes = (ObjectList3) Attributes.Clone();
			return text.S();
		}
		
		private int state = 0;
		private int depth = 0;
		private TextBuffer2 currentText;
		private TextBuffer2 propertyXml;
		private ByteBuilder responseXml;
		private TextBuffer2 href = new TextBuffer2();
		private TextBuffer2 status = new TextBuffer2();
		private TextBuffer2 description = new TextBuffer2();
		private TextBuffer2 displayName = new TextBuffer2();
		private TextBuffer2 contentLanguage = new TextBuffer2();
		private TextBuffer2 contentLength = new TextBuffer2();
		private TextBuffer2 contentType = new TextBuffer2();
		private TextBuffer2 lastModified = new TextBuffer2();
		private int firstProperty = - 1;
		private ObjectList3 prefixes = new ObjectList3();
		private ObjectList3 uris = new ObjectList3();
		private ObjectList3 savedAttributes = new ObjectList3();
		internal MultiStatusParser(DavRequest owner, object context): base (null, context)
		{
			request = owner;
			SetBuildDom(false);
			SetTrackElements(true);
		}
		
		/// <summary>
		/// Each character goes to the open capture buffers before the base parser sees it, one
		/// character per call. A buffer created in a callback therefore gets only later text, and
		/// its start tag is written by hand instead.
		/// </summary>
		public override void AppendString(string text)
		{
			if (text == null || text.Length == 0)
			{
				return ;
			}
			for (int index = 0; index < text.Length; index++)
			{
				char ch = text[index];
				if (propertyXml != null)
				{
					propertyXml.Py(ch);
				}
				if (responseXml != null)
				{
					responseXml.D(ch);
				}
				base.AppendString(StringUtil2.o(text, index, index + 1));
			}
		}
		
		public override void FinishParsing()
		{
			base.FinishParsing();
			// Resetting state lets the next document start outside multistatus.
			state = 0;
		}
		
		
		public override void OnStartElement(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			// Because currentText is cleared on every start tag, text collects only into the most
			// recently opened element and not into text that follows one of its children.
			currentText = null;
			// Outside state 4, a nonzero depth means the parser is inside a skipped element, so
			// only its nesting is counted.
			if (depth > 0 && state != 4)
			{
				depth++;
				return ;
			}
			// Names are matched as namespace URI plus local name, so href in the "DAV:" namespace
			// becomes "DAV:href" whatever prefix the document used.
			string fullName = uri + localName;
			switch (state)
			{
			default:
				return ;
			case 0:
				if (fullName.Equals("DAV:multistatus"))
				{
					state = 1;
					return ;
				}
				else
				{
					depth++;
				}
				return ;
			case 1:
				if (fullName.Equals("DAV:response"))
				{
					state = 2;
					// Each response starts with an empty property list and fresh buffers. Its
					// start tag is rebuilt with namespace attributes, since its raw characters
					// were consumed before capture began.
					request.ClearProperties();
					responseXml = new ByteBuilder();
					href = new TextBuffer2();
					responseXml.l("<").l(qualifiedName).l(BuildNamespaceAttributes()).l(">");
					return ;
				}
				else
				{
					depth++;
				}
				return ;
			case 2:
				// href falls through to depth++, so its own end tag is absorbed by the depth check
				// and state stays 2; only propstat moves the state on.
				if (fullName.Equals("DAV:href"))
				{
					currentText = href;
				}
				else if (fullName.Equals("DAV:propstat"))
				{
					state = 3;
					// Properties added within this propstat start at this index, which
					// OnEndElement uses to give them the propstat's status.
					firstProperty = request.PropertyCount();
					status = new TextBuffer2();
					return ;
				}
				depth++;
				return ;
			case 3:
				if (fullName.Equals("DAV:status"))
				{
					currentText = status;
				}
				else if (fullName.Equals("DAV:prop"))
				{
					state = 4;
					return ;
				}
				else if (fullName.Equals("DAV:responsedescription"))
				{
					currentText = this.description;
				}
				depth++;
				return ;
			case 4:
				// Depth 0 means a direct child of prop. In property query mode, only the five
				// standard DAV properties and names in PropertyNames get a text buffer, and other
				// children are skipped. Otherwise capture of the child's raw XML starts with a
				// rebuilt start tag.
				if (depth == 0)
				{
					if (request.IsPropertyQuery)
					{
						if (fullName.Equals("DAV:displayname"))
						{
							currentText = new TextBuffer2();
						}
						else if (fullName.Equals("DAV:getcontentlanguage"))
						{
							currentText = new TextBuffer2();
						}
						else if (fullName.Equals("DAV:getcontentlength"))
						{
							currentText = new TextBuffer2();
						}
						else if (fullName.Equals("DAV:getcontenttype"))
						{
							currentText = new TextBuffer2();
						}
						else if (fullName.Equals("DAV:getlastmodified"))
						{
							currentText = new TextBuffer2();
						}
						else if (request.PropertyNames.S(localName) >= 0)
						{
							currentText = new TextBuffer2();
						}
					}
					else
					{
						propertyXml = new TextBuffer2();
						propertyXml.Py("<").Py(qualifiedName).Py(BuildNamespaceAttributes()).Py(isEmpty?"/>":">");
					}
				}
				depth++;
				return ;
			}
		}
		
		public override void OnEndElement(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			if (depth > 0 && state != 4)
			{
				depth--;
				return ;
			}
			switch (state)
			{
			default:
				return ;
			case 1:
				state = 0;
				return ;
			case 2:
				state = 1;
				// Outside property query mode, the href and the response's captured XML are handed
				// to the request.
				if (!request.IsPropertyQuery)
				{
					request.NotifyPropertyNames(href.S(), responseXml.l());
				}
				href = null;
				responseXml = null;
				return ;
			case 3:
				state = 2;
				if (request.IsPropertyQuery)
				{
					// Each propstat makes one AddResource call; any standard property that was
					// absent is passed as empty text.
					request.AddResource(href.S(), displayName.S(), contentLanguage.S(), this.contentLength.S(), contentType.S(), lastModified.S(), this.isCollection);
				}
				else
				{
					try
					{
						// For "HTTP/1.1 404 Not Found" the code is "404" and the text "Not Found",
						// which becomes "Not Found: reason" when a description was read. Every
						// property from firstProperty on receives that text through SetValue.
						string code = GetStatusCode(status.S());
						string text = GetStatusText(status.S());
						if (!code.Equals("200") && this.description.a() > 0)
						{
							text = text + ": " + this.description.S();
						}
						if (firstProperty > - 1 && status.a() > 0)
						{
							for (int index = firstProperty; index < request.PropertyCount(); index++)
							{
								request.GetProperty(index).SetValue(text);
							}
						}
					}
					catch (EdiException)
					{
					}
				}
				displayName = new TextBuffer2();
				contentLanguage = new TextBuffer2();
				this.contentLength = new TextBuffer2();
				contentType = new TextBuffer2();
				lastModified = new TextBuffer2();
				this.isCollection = false;
				// When names were requested, the custom properties gathered for one propstat are
				// cleared so the next propstat starts empty.
				if (request.PropertyNames.Y() > 0 && request.IsPropertyQuery)
				{
					request.ClearProperties();
				}
				firstProperty = - 1;
				status = new TextBuffer2();
				return ;
			case 4:
				// Depth 0 here is the end of prop itself. Otherwise the nesting is closed first,
				// and if that brings depth to 0, a direct child of prop has just ended.
				if (depth == 0)
				{
					state = 3;
				}
				else
				{
					depth--;
					if (depth == 0)
					{
						string fullName = uri + localName;
						try
						{
							if (request.IsPropertyQuery)
							{
								if (fullName.Equals("DAV:displayname"))
								{
									displayName = currentText;
								}
								else if (fullName.Equals("DAV:getcontentlanguage"))
								{
									contentLanguage = currentText;
								}
								else if (fullName.Equals("DAV:getcontentlength"))
								{
									this.contentLength = currentText;
								}
								else if (fullName.Equals("DAV:getcontenttype"))
								{
									contentType = currentText;
								}
								else if (fullName.Equals("DAV:getlastmodified"))
								{
									lastModified = currentText;
								}
								else if (request.PropertyNames.S(localName) >= 0)
								{
									// A requested custom property is appended with its local name,
									// namespace URI and collected text; a property with no text
									// gets "".
									int next = request.PropertyCount();
									request.ResizeProperties(next + 1);
									DavProperty property = request.GetProperty(next);
									property.SetName(localName);
									property.SetUri(uri);
									property.SetLanguage((currentText == null)?"":currentText.S());
								}
							}
							else
							{
								int next = request.PropertyCount();
								request.ResizeProperties(next + 1);
								DavProperty property = request.GetProperty(next);
								string attributes = "";
								// Saved attributes are written as V():C()="f()" joined by spaces,
								// then cleared for the next property.
								for (int index = 0; index < savedAttributes.Count; index++)
								{
									if (index > 0)
									{
										attributes += " ";
									}
									HtmlAttribute attribute = (HtmlAttribute) savedAttributes[index];
									attributes = attributes + attribute.V() + ":" + attribute.C() + "=\"" + attribute.f() + "\"";
								}
								savedAttributes.Clear();
								// The prefix is the part of the qualified name before ':', so
								// "D:getetag" gives "D" and an unprefixed name gives "". Its URI
								// comes from the request's bindings.
								string prefix = qualifiedName.IndexOf(":") >= 0?StringUtil2.o(qualifiedName, 0, qualifiedName.IndexOf(":")):"";
								property.SetPrefix(attributes);
								property.SetName(localName);
								property.SetUri(this.LookupNamespace(prefix));
								string xml = propertyXml.S();
								// The inner XML lies between the first '>' and the last '<', so
								// <D:getetag>"x"</D:getetag> gives "x" with its quotes. A
								// self-closed <a/> sets nothing, because its last '<' comes before
								// its first '>'.
								int start = xml.IndexOf(">") + 1;
								int end = xml.LastIndexOf("<");
								if (start > 0 && end > start)
								{
									property.SetLanguage(StringUtil2.o(xml, start, end));
								}
								propertyXml = null;
							}
						}
						catch (EdiException)
						{
						}
					}
					else if (depth == 1 && request.IsPropertyQuery && (uri + localName).Equals("DAV:collection"))
					{
						this.isCollection = true;
					}
				}
				return ;
			}
		}
		/// <summary>
		/// The five predefined entities map to their characters, and "#65" becomes 'A'. A name that
		/// matches nothing, or a number int.Parse rejects such as "#x41", leaves text.a() at 0, and
		/// then the entity is written back as &amp;name;.
		/// </summary>
		public override void OnEntity(string name, TextBuffer2 text)
		{
			text.g(0);
			if (name.Equals("lt"))
			{
				text.Py("<");
			}
			else if (name.Equals("gt"))
			{
				text.Py(">");
			}
			else if (name.Equals("amp"))
			{
				text.Py("&");
			}
			else if (name.Equals("apos"))
			{
				text.Py("\'");
			}
			else if (name.Equals("quot"))
			{
				text.Py("\"");
			}
			else if (name.StartsWith("#"))
			{
				try
				{
					char ch = (char) int.Parse(StringUtil2.GO(name, 1));
					text.Py(ch);
				}
				catch (Exception)
				{
				}
			}
			if (text.a() == 0)
			{
				text.Py("&" + name + ";");
			}
		}
		
		/// <summary>
		/// Returns the URI of the first binding whose q() equals the prefix, or "" when none does.
		/// Bindings are added only for new URIs, so a second prefix for a known URI is not found
		/// here.
		/// </summary>
		private string LookupNamespace(string prefix)
		{
			for (int index = 0; index < request.GetNamespaces().Count; index++)
			{
				NamespaceBinding binding = (NamespaceBinding) request.GetNamespaces()[index];
				if (binding.q().Equals(prefix))
				{
					return binding.x();
				}
			}
			return "";
		}
		
		protected internal string GetStatusCode(string line)
		{
			TokenReader reader = new TokenReader(line);
			try
			{
				// The code is the second value the reader returns; any exception yields "200".
				reader.w();
				return reader.w();
			}
			catch (Exception)
			{
				return "200";
			}
		}
		
		protected internal string GetStatusText(string line)
		{
			TokenReader reader = new TokenReader(line);
			try
			{
				reader.w();
				string code = reader.w();
				// The text starts one character after the first occurrence of the code. When
				// nothing is left, or on any exception, "OK" is returned.
				int start = line.IndexOf(code) + code.Length + 1;
				if (start < line.Length)
				{
					return StringUtil2.GO(line, start);
				}
				else
				{
					return "OK";
				}
			}
			catch (Exception)
			{
				return "OK";
			}
		}
		
		/// <summary>
		/// A URI the request has not seen is recorded with this prefix. In the local lists,
		/// redeclaring a prefix replaces its URI, and OnNamespaceEnd removes the prefix entirely.
		/// </summary>
		public override void OnNamespaceDeclaration(string prefix, string uri)
		{
			ObjectList3 known = request.GetNamespaces();
			bool found = false;
			for (int index = 0; index < known.Count; index++)
			{
				if (((NamespaceBinding) known[index]).x().Equals(uri))
				{
					found = true;
				}
			}
			if (!found)
			{
				request.GetNamespaces().Add(new NamespaceBinding(uri, prefix));
			}
			int position = prefixes.IndexOf(prefix);
			if (position < 0)
			{
				prefixes.Add(prefix);
				uris.Add(uri);
				return ;
			}
			uris.V(uri, position);
		}
		
		public override void OnNamespaceEnd(string prefix)
		{
			int position = prefixes.IndexOf(prefix);
			if (position > - 1)
			{
				prefixes.RemoveAt(position);
				uris.RemoveAt(position);
			}
		}
		
		public override void OnText(string text)
		{
			if (currentText != null)
			{
				currentText.Py(text);
			}
		}
		
		public override void OnEvdeFenSection(string kind, string text)
		{
			// Only sections whose kind is "CDATA" add their text.
			if (currentText != null && kind.Equals("CDATA"))
			{
				currentText.Py(text);
			}
		}
	}
}
