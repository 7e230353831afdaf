// XmlItemWriter, the XML writer of JsonItemParser (an element tree built from paths "a/b[1]/c@id" with values, written as XML),
// held by no part of 090: following its readable twin 088's XPathXmlWriter (src/XPathXmlWriter.cs), with the short names
// JsonItemParser calls at the end (Y clears, j the XML declaration, o the Row mode, r adds a path and its value).
using System;
using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>
	/// Builds an XML tree from path expressions such as "a/b[1]/c@id", then serializes it on
	/// ToString. Calls between Clear() accumulate into the same tree.
	/// </summary>
	internal class XmlItemWriter
	{
		public XmlItemWriter()
		{
			this.elements = new List<XmlWriterNode>();
		}

		public void WriteXPath(string xpath, string value)
		{
			this.AddXPath(xpath, value, true);
		}

		public void AddXPath(string xpath, string value, bool escapeText)
		{
			try
			{
				string[] steps = StringUtil2.D(xpath, false, '/', false);
				for (int i = 0; i < steps.Length; i++)
				{
					string step = steps[i];
					if (!step.Equals(""))
					{
						string id = this.GetElementName(step);
						int index = 0;
						if (step.IndexOf('[') > -1)
						{
							index = this.GetIndex(step);
						}
						string text = this.GetAttributeName(step);
						// With no current node the step is resolved against the top-level
						// elements; later steps are resolved against the children of the node
						// chosen by the previous step.
						if (this.current == null)
						{
							int count = 0;
							for (int j = 0; j < this.elements.Count; j++)
							{
								XmlWriterNode node = this.elements[j];
								if (this.rowMode && node.GetChildren().Count > 0 && node.GetChild(0).GetName().Equals("Row"))
								{
									this.current = node;
									break;
								}
								if (node.GetName().Equals(id))
								{
									if (index == count)
									{
										this.current = node;
										break;
									}
									count++;
								}
							}
							// Missing top-level siblings are padded with empty elements so that
							// index n lands on the nth element with this name. For example, "a[2]"
							// with no "a" yet adds two empty "a" elements first.
							while (!this.rowMode && count < index)
							{
								this.elements.Add(new XmlWriterNode(id, "", "", null, escapeText));
								count++;
							}
							if (this.current == null)
							{
								this.current = new XmlWriterNode(id, value, text, null, escapeText);
								this.elements.Add(this.current);
							}
							else if (!StringUtil2.Tk(text))
							{
								this.current.AddAttribute(text, value);
							}
							else if (this.rowMode && index > 0 && this.current.GetChild(0).GetName().Equals("Row"))
							{
								XmlWriterNode row = new XmlWriterNode("Row", value, text, null, escapeText);
								this.current.AddChild(row);
								this.current = row;
							}
						}
						else
						{
							bool found = false;
							int matches = -1;
							int lastMatch = -1;
							// Counts same-named children only up to the requested index. matches
							// ends as the zero-based position of lastMatch, or stays at -1 when
							// none exist.
							for (int j = 0; matches < index && j < this.current.GetChildren().Count; j++)
							{
								if (this.current.GetChild(j).GetName().Equals(id))
								{
									found = true;
									matches++;
									lastMatch = j;
								}
							}
							if (!found)
							{
								if (this.rowMode && this.elements.Count == index && id.Equals("Row"))
								{
									for (int j = 0; j < this.elements.Count; j++)
									{
										XmlWriterNode node = this.elements[j];
										if (node.GetName().Equals(this.current.GetName()))
										{
											XmlWriterNode row = new XmlWriterNode("Row", node.GetText());
											this.elements[0].AddChild(row);
											matches++;
										}
									}
									this.elements.RemoveAt(1);
								}
								// Pads with empty siblings up to index - 1 so the new child
								// becomes the element at the requested index.
								while (matches < index - 1)
								{
									XmlWriterNode filler = new XmlWriterNode(id, "", "", null, escapeText);
									this.current.AddChild(filler);
									matches++;
								}
								XmlWriterNode child = new XmlWriterNode(id, StringUtil2.Tk(text) ? value : "", null, null, escapeText);
								child.AddAttribute(text, !StringUtil2.Tk(text) ? value : "");
								this.current.AddChild(child);
								this.current = child;
							}
							else if (matches == index)
							{
								if (i == steps.Length - 1)
								{
									this.current = this.current.GetChild(lastMatch);
									if (!StringUtil2.Tk(text))
									{
										this.current.AddAttribute(text, value);
									}
									else
									{
										this.current.SetText(value);
									}
									this.current.SetEscapeText(escapeText);
								}
								else
								{
									this.current = this.current.GetChild(lastMatch);
								}
							}
							else if (matches < index)
							{
								if (this.rowMode && id.Equals("Row"))
								{
									XmlWriterNode row = new XmlWriterNode(id, value, text, null, escapeText);
									this.current.AddChild(row);
									if (i != steps.Length - 1)
									{
										this.current = row;
									}
								}
								else if (this.rowMode && index > 0 && this.current.GetChild(0).GetChildren().Count > 0 && this.current.GetChild(0).GetChild(0).GetName().Equals("Row"))
								{
									this.current = this.current.GetChild(lastMatch);
									XmlWriterNode row = new XmlWriterNode("Row", value, text, null, escapeText);
									this.current.AddChild(row);
									this.current = row;
								}
								else
								{
									while (matches < index - 1)
									{
										XmlWriterNode filler = new XmlWriterNode(id, "", "", null, escapeText);
										this.current.AddChild(filler);
										matches++;
									}
									XmlWriterNode child = new XmlWriterNode(id, value, text, null, escapeText);
									this.current.AddChild(child);
									this.current = child;
								}
							}
							else
							{
								// An index more than one past the existing same-named children is
								// rejected here only when no padding branch applies.
								throw new MelmeTro.MIRORELException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
							}
						}
					}
				}
			}
			catch (MelmeTro.MIRORELException ex)
			{
				// Failures are rethrown as a single exception type carrying the details of the
				// original.
				throw new TimeParseException("Error adding XPath: " + ex.GetDetails());
			}
			finally
			{
				// Cleared even after an exception, so the next call starts its search at the
				// top-level elements.
				this.current = null;
			}
		}

		public void Clear()
		{
			for (int i = 0; i < this.elements.Count; i++)
			{
				(this.elements[i]).ClearChildren();
			}
			this.elements.Clear();
			this.current = null;
			// Clears the cached serialization too, so the next ToString rebuilds it from the
			// emptied tree.
			this.output.t(0);
		}

		private string GetAttributeName(string step)
		{
			int position = step.IndexOf('@');
			if (position == -1)
			{
				return "";
			}
			return StringHelper.S(step, position + 1);
		}

		private int GetIndex(string step)
		{
			int open = step.IndexOf('[');
			int close = step.IndexOf(']');
			// A step whose brackets are not both present is treated as index 0.
			string s = "0";
			if (open >= 0 && close >= 0)
			{
				s = StringHelper.S(step, open + 1, close);
			}
			int result;
			try
			{
				result = StringUtil2.nc(s);
			}
			catch (Exception)
			{
				throw new MelmeTro.MIRORELException("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + step);
			}
			return result;
		}

		private string GetElementName(string step)
		{
			int open = step.IndexOf('[');
			if (open >= 0)
			{
				return StringHelper.S(step, 0, open);
			}
			if (step.IndexOf('@') >= 0)
			{
				int at = step.IndexOf('@');
				return StringHelper.S(step, 0, at);
			}
			return step;
		}

		public void SetDeclaration(bool value)
		{
			this.includeDeclaration = value;
		}

		public void SetRowMode(bool value)
		{
			this.rowMode = value;
		}

		public override string ToString()
		{
			// The buffer is reused across calls, so it is emptied first to avoid appending a
			// second copy.
			this.output.t(0);
			if (this.includeDeclaration)
			{
				this.output.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}
			for (int i = 0; i < this.elements.Count; i++)
			{
				(this.elements[i]).Write("", this.output);
			}
			return this.output.ToString();
		}

		private List<XmlWriterNode> elements;

		private XmlWriterNode current;

		private bool includeDeclaration = true;

		private bool rowMode;

		internal TextBuilder2 output = new TextBuilder2();
	
		public void Y() { this.Clear(); }

		public void j(bool declaration) { this.SetDeclaration(declaration); }

		public void o(bool rowMode) { this.SetRowMode(rowMode); }

		public void r(string xpath, string value) { this.WriteXPath(xpath, value); }
	}
}
