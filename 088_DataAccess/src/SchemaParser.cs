/*
 * Builds a SchemaState from a schema XML file by streaming its elements. Include elements hand
 * .segment files to a SegmentParser2 and .codelist files to a CodeListParser, both sharing the
 * same SchemaState. Meta values are collected as text and applied when meta closes. Segments and
 * groups are recorded only inside a group named message or message_*. There depth counts open
 * groups, and a stack decides where each new node attaches: to the group on top, or to the
 * top-level elements when the stack is empty.
 */
using System;

namespace DataAccess
{
	internal sealed class SchemaParser : XmlTextParser
	{
		private SchemaState schema;

		private string release;

		private string agency;

		private string version;

		private string text;

		private string schemaPath;

		private int depth;

		private SchemaSegment current;

		private SegmentParser2 segmentParser;

		private CodeListParser codeListParser;

		private ObjectList3 stack;

		public SchemaParser(SchemaState state) : base(null, new object())
		{
			this.stack = new ObjectList3();
			this.schema = state;
			this.segmentParser = new SegmentParser2(state);
			this.codeListParser = new CodeListParser(state);
			this.depth = -1;
			this.current = null;
		}

		/// <summary>
		/// Resets per-file state so one parser can be reused; version is not reset here.
		/// </summary>
		public void Parse(string path)
		{
			this.depth = -1;
			this.current = null;
			this.release = null;
			this.agency = null;
			this.Finish();
			this.SetBuildDom(false);
			this.stack.Clear();
			this.schemaPath = path;
			this.ParseFile(path);
		}

		private void ProcessInclude(string href)
		{
			// The href is resolved against a TempFile built from schemaPath, so Parse must record
			// the path before reading. Other file endings are ignored.
			TempFile includeFile = new TempFile(new TempFile(this.schemaPath).h(), href);
			string name = EdiHelper.i(href);
			if (name.EndsWith(".segment", StringComparison.Ordinal))
			{
				this.segmentParser.a(includeFile.Pw());
				return;
			}
			if (name.EndsWith(".codelist", StringComparison.Ordinal))
			{
				this.codeListParser.ParseCodeList(includeFile.Pw());
			}
		}

		private void ApplyMeta()
		{
			// release and agency must both have closed before meta does; otherwise EdiHelper.iY's
			// error is thrown.
			if (this.agency == null || this.release == null)
			{
				throw EdiHelper.iY("Schema file is missing required information in the <Meta> element.");
			}
			if (StringUtil2.Gd(this.agency, "X12"))
			{
				this.schema.SetLevel(0);
				// For X12, a release ending in "0" has its number divided by 10 with integer
				// division (4010 becomes 401) before U(number, '0', 5) rebuilds it.
				int number = EdiHelper.U(this.release);
				if (this.release.EndsWith("0", StringComparison.Ordinal))
				{
					number /= 10;
				}
				this.release = EdiHelper.U(number, '0', 5);
				this.schema.SetSchemaName(this.release);
				return;
			}
			this.schema.SetLevel(1);
			// A null version adds nothing, since string concatenation treats null as empty.
			this.release = this.version + this.release;
			this.schema.SetSchemaName(this.release);
		}

		private void ReadAttributes()
		{
			for (int i = 0; i < this.Attributes.Count; i++)
			{
				HtmlAttribute attribute = (HtmlAttribute)this.Attributes[i];
				if (attribute.R("name"))
				{
					this.current.SetName(attribute.f());
				}
				else if (attribute.R("ref"))
				{
					this.current.SetDescription(attribute.f());
				}
				else if (attribute.R("minOccurs"))
				{
					this.current.SetMinOccurs(EdiHelper.U(attribute.f()));
				}
				else if (attribute.R("maxOccurs"))
				{
					string value = attribute.f();
					// "unbounded" is stored as -1; other values go through EdiHelper.U.
					if (StringUtil2.Gd(value, "unbounded"))
					{
						this.current.SetMaxOccurs(-1);
					}
					else
					{
						this.current.SetMaxOccurs(EdiHelper.U(value));
					}
				}
			}
		}

		private void PushSegment(SchemaSegment segment)
		{
			this.stack.Add(segment);
		}

		private SchemaSegment PeekSegment()
		{
			SchemaSegment result;
			if (this.stack.Count > 0)
			{
				result = (SchemaSegment)this.stack[this.stack.Count - 1];
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// On an empty stack this returns null and removes nothing.
		/// </summary>
		private SchemaSegment PopSegment()
		{
			SchemaSegment result = this.PeekSegment();
			if (result != null)
			{
				this.stack.f(this.stack.Count - 1);
			}
			return result;
		}

		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			// Cleared at every start tag, so an end tag sees only the text after its last child's
			// start.
			this.text = "";
			if (StringUtil2.Gd(localName, "Include"))
			{
				this.ProcessInclude(this.GetAttributeValue("href"));
				return;
			}
			if (this.depth >= 0)
			{
				if (StringUtil2.Gd(localName, "Segment"))
				{
					this.current = new SchemaSegment();
					this.ReadAttributes();
					SchemaSegment parent = null;
					// An LS segment opens a synthetic LSLoop1 group: depth rises, the loop is
					// pushed, and LS becomes its first child.
					if (this.current.GetName() != null && this.current.GetName().Equals("LS"))
					{
						this.current.SetDescription("LS");
						SchemaSegment loop = new SchemaSegment();
						loop.SetName("LSLoop1");
						this.depth++;
						this.PushSegment(loop);
					}
					parent = this.PeekSegment();
					if (parent != null)
					{
						parent.AddChild(this.current);
					}
					else
					{
						this.schema.AddElement(this.current);
					}
					// LE is added to the loop first; then the loop is popped and attached to its
					// parent or the top level, so LS through LE sit inside LSLoop1.
					if (this.current.GetName() != null && this.current.GetName().Equals("LE"))
					{
						this.current.SetDescription("LE");
						this.depth--;
						if (this.depth >= 0)
						{
							this.current = this.PopSegment();
							parent = this.PeekSegment();
							if (parent != null)
							{
								parent.AddChild(this.current);
							}
							else
							{
								this.schema.AddElement(this.current);
							}
							this.current = null;
						}
					}
				}
				else if (StringUtil2.Gd(localName, "Group"))
				{
					this.depth++;
					this.current = new SchemaSegment();
					this.PushSegment(this.current);
					this.ReadAttributes();
				}
			}
			else if (StringUtil2.Gd(localName, "Group"))
			{
				string name = EdiHelper.i(this.GetAttributeValue("name"));
				if (name.Equals("message") || name.StartsWith("message_", StringComparison.Ordinal))
				{
					// The message group's own node is never pushed, so its direct children attach
					// at the top level.
					this.depth = 0;
					this.stack.Clear();
				}
			}
		}

		public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			qualifiedName = EdiHelper.i(qualifiedName);
			if (qualifiedName.Equals("release"))
			{
				this.release = this.text.Trim();
				return;
			}
			if (qualifiedName.Equals("agency"))
			{
				this.agency = this.text.Trim();
				return;
			}
			if (qualifiedName.Equals("version"))
			{
				this.version = this.text.Trim();
				return;
			}
			if (qualifiedName.Equals("messagetype"))
			{
				this.schema.SetSchemaVersion(this.text.Trim());
				return;
			}
			if (qualifiedName.Equals("meta"))
			{
				this.ApplyMeta();
				return;
			}
			if (this.depth >= 0)
			{
				SchemaSegment parent = null;
				if (qualifiedName.Equals("group"))
				{
					// Closing the message group returns depth to -1 without popping anything.
					this.depth--;
					if (this.depth < 0)
					{
						return;
					}
					this.current = this.PopSegment();
					parent = this.PeekSegment();
					if (parent != null)
					{
						parent.AddChild(this.current);
					}
					else
					{
						this.schema.AddElement(this.current);
					}
					this.current = null;
				}
			}
		}

		public override void OnText(string value)
		{
			this.text += value;
		}
	}
}
