/*
 * Builds a MessageModel from an XML message schema through start-tag (ra), end-tag (rO) and
 * character-data (hT) handlers. Include tags pass .segment files to a SegmentParser and .codelist
 * files to a CodeFieldParser, combining the href with a SchemaPath built from the current schema
 * path. Segments and groups are collected only inside a Group named "message" or "message_…".
 * depth counts the open groups, and the stack holds the open group nodes. Each finished node is
 * attached to the group below it, or added as a top-level segment when none is open.
 */
using System;

namespace ODataProvider
{
	internal sealed class SchemaParser : XmlDocumentReader
	{
		private MessageModel model = null;

		private string release = null;

		private string agency = null;

		private string version = null;

		private string text = null;

		private string schemaPath = null;

		/// <summary>
		/// -1 means no message group is open; 0 is the message group itself, and each nested Group
		/// or LS loop adds one.
		/// </summary>
		private int depth = -1;

		private SchemaNode3 current = null;

		private SegmentParser segmentParser = null;

		private CodeFieldParser codeFieldParser = null;

		/// <summary>
		/// Open group nodes, innermost last; the message group itself is never pushed.
		/// </summary>
		private ObjectList2 stack = new ObjectList2();

		public SchemaParser(MessageModel model)
			: base(null, new object())
		{
			this.model = model;
			this.segmentParser = new SegmentParser(model);
			this.codeFieldParser = new CodeFieldParser(model);
			this.depth = -1;
			this.current = null;
		}

		/// <summary>
		/// Per-document state is reset so another schema can be loaded; the model is not cleared,
		/// so its contents build up across loads.
		/// </summary>
		public void Load(string path)
		{
			this.depth = -1;
			this.current = null;
			this.release = null;
			this.agency = null;
			this.Ye();
			this.mm(false);
			this.stack.Clear();
			this.schemaPath = path;
			this.JK(path);
		}

		private void LoadInclude(string href)
		{
			SchemaPath path = new SchemaPath(new SchemaPath(this.schemaPath).y(), href);
			string name = EdiUtilities.S(href);
			if (name.EndsWith(".segment", StringComparison.Ordinal))
			{
				this.segmentParser.m(path.uu());
				return;
			}
			if (name.EndsWith(".codelist", StringComparison.Ordinal))
			{
				this.codeFieldParser.ParseDocument(path.uu());
			}
		}

		/// <summary>
		/// Requires both agency and release. For X12 the version is set to 0, and a release ending
		/// in "0" has its number divided by 10 before EdiUtilities.y formats it with '0' and 5. For
		/// any other agency the version is set to 1 and the release becomes the version text
		/// followed by the release text. For example, "D" and "96A" give "D96A", and a null version
		/// adds nothing.
		/// </summary>
		private void ApplyMeta()
		{
			if (this.agency == null || this.release == null)
			{
				throw EdiUtilities.wS("Schema file is missing required information in the <Meta> element.");
			}
			if (StringHelper.SQ(this.agency, "X12"))
			{
				this.model.SetVersion(0);
				int num = EdiUtilities.m(this.release);
				if (this.release.EndsWith("0", StringComparison.Ordinal))
				{
					num /= 10;
				}
				this.release = EdiUtilities.y(num, '0', 5);
				this.model.SetRelease(this.release);
				return;
			}
			this.model.SetVersion(1);
			this.release = this.version + this.release;
			this.model.SetRelease(this.release);
		}

		private void ReadAttributes()
		{
			for (int i = 0; i < this.dlb.Count; i++)
			{
				XmlAttributeInfo attribute = (XmlAttributeInfo)this.dlb[i];
				if (attribute.C("name"))
				{
					this.current.SetName(attribute.u());
				}
				else if (attribute.C("ref"))
				{
					this.current.SetReference(attribute.u());
				}
				else if (attribute.C("minOccurs"))
				{
					this.current.SetMinOccurs(EdiUtilities.m(attribute.u()));
				}
				else if (attribute.C("maxOccurs"))
				{
					// "unbounded" is stored as -1; any other value goes through EdiUtilities.m.
					string value = attribute.u();
					if (StringHelper.SQ(value, "unbounded"))
					{
						this.current.SetMaxOccurs(-1);
					}
					else
					{
						this.current.SetMaxOccurs(EdiUtilities.m(value));
					}
				}
			}
		}

		private void Push(SchemaNode3 node)
		{
			this.stack.Add(node);
		}

		private SchemaNode3 Peek()
		{
			if (this.stack.Count > 0)
			{
				return (SchemaNode3)this.stack[this.stack.Count - 1];
			}
			return null;
		}

		private SchemaNode3 Pop()
		{
			SchemaNode3 node = this.Peek();
			if (node != null)
			{
				this.stack.N(this.stack.Count - 1);
			}
			return node;
		}

		public override void ra(string ns, string localName, string qualifiedName, bool isEmpty)
		{
			// Text is gathered per element, so it restarts at every start tag and rO reads only
			// the last element's text.
			this.text = "";
			if (StringHelper.SQ(localName, "Include"))
			{
				this.LoadInclude(this.JE("href"));
				return;
			}
			if (this.depth >= 0)
			{
				if (StringHelper.SQ(localName, "Segment"))
				{
					this.current = new SchemaNode3();
					this.ReadAttributes();
					// An LS segment opens a synthetic loop node named LSLoop1. The loop is pushed
					// before the parent lookup, so the LS segment becomes the loop's first child.
					if (this.current.GetName() != null && this.current.GetName().Equals("LS"))
					{
						this.current.SetReference("LS");
						SchemaNode3 loop = new SchemaNode3();
						loop.SetName("LSLoop1");
						this.depth++;
						this.Push(loop);
					}
					SchemaNode3 parent = this.Peek();
					if (parent != null)
					{
						parent.AddChild(this.current);
					}
					else
					{
						this.model.AddTopLevelSegment(this.current);
					}
					// An LE segment is added to the open loop and then closes it the way a Group
					// end tag does: depth drops, and the loop is popped and attached to its parent
					// or to the top level.
					if (this.current.GetName() != null && this.current.GetName().Equals("LE"))
					{
						this.current.SetReference("LE");
						this.depth--;
						if (this.depth < 0)
						{
							return;
						}
						this.current = this.Pop();
						parent = this.Peek();
						if (parent != null)
						{
							parent.AddChild(this.current);
						}
						else
						{
							this.model.AddTopLevelSegment(this.current);
						}
						this.current = null;
						return;
					}
				}
				else if (StringHelper.SQ(localName, "Group"))
				{
					this.depth++;
					this.current = new SchemaNode3();
					this.Push(this.current);
					this.ReadAttributes();
					return;
				}
			}
			else if (StringHelper.SQ(localName, "Group"))
			{
				string name = EdiUtilities.S(this.JE("name"));
				// Only this tag moves depth from -1 to 0. Because the message group is not pushed,
				// its direct children become top-level segments.
				if (name.Equals("message") || name.StartsWith("message_", StringComparison.Ordinal))
				{
					this.depth = 0;
					this.stack.Clear();
				}
			}
		}

		public override void rO(string ns, string localName, string qualifiedName, bool isEmpty)
		{
			qualifiedName = EdiUtilities.S(qualifiedName);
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
				this.model.SetMessageType(this.text.Trim());
				return;
			}
			if (qualifiedName.Equals("meta"))
			{
				this.ApplyMeta();
				return;
			}
			if (this.depth >= 0)
			{
				SchemaNode3 parent = null;
				if (qualifiedName.Equals("group"))
				{
					this.depth--;
					// Reaching -1 means the message group itself has closed. Nothing is popped,
					// and later segments and groups are skipped until another message group opens.
					if (this.depth < 0)
					{
						return;
					}
					// Example: the message start sets depth to 0, and an inner Group start raises
					// it to 1 and pushes G. G's segments attach to G. At G's end tag depth returns
					// to 0, and G is popped and, with the stack now empty, added as a top-level
					// segment.
					this.current = this.Pop();
					parent = this.Peek();
					if (parent != null)
					{
						parent.AddChild(this.current);
					}
					else
					{
						this.model.AddTopLevelSegment(this.current);
					}
					this.current = null;
				}
			}
		}

		public override void hT(string value)
		{
			this.text += value;
		}
	}
}
