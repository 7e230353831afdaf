/*
 * Holds a forest of JsonNode roots addressed by slash-separated paths with bracketed indexes, and
 * serializes them back to JSON text. ClearPath walks an existing path and empties its last node.
 * AddDocumentNodes walks a parsed JsonDocument recursively and turns every scalar, empty array or
 * empty object into a leaf path. SetIndexedNode descends through indexes from the shared
 * currentNode cursor, padding missing positions. Clear resets roots, cursor and output buffer
 * together, so reuse after Clear starts from an empty tree.
 */
using System;

namespace DataAccess
{
		internal partial class JsonNodeTree
		{
			/// <summary>
			/// Token codes compared with the document's current token in AddDocumentNodes and
			/// translated by ToValueKind; codes 0 and 1 mark containers.
			/// </summary>
			private const int ObjectToken = 0;
			private const int ArrayToken = 1;
			private const int StringToken = 2;
			private const int NumberToken = 3;
			private const int BooleanToken = 4;
			private const int NullToken = 5;
			private ObjectList rootNodes;
			/// <summary>
			/// Cursor moved by SetIndexedNode as it descends; Clear sets it back to null.
			/// </summary>
			private JsonNode currentNode;
			/// <summary>
			/// When set, ClearPath rewrites Row segments through StringUtil.CH before splitting the
			/// path.
			/// </summary>
			protected internal bool isRowMode;
			public void SetIndent(bool b)
			{
				this.IndentOutput = b;
			}
			protected internal bool keepEmpty;
			protected internal bool strictPaths;
			protected internal bool IndentOutput = true;
			public void SetRowMode(bool b)
			{
				isRowMode = b;
			}
			private TextBuffer textBuffer = new TextBuffer();
			/// <summary>
			/// Any value other than a double quote is pushed recursively onto every node by
			/// ToString before writing.
			/// </summary>
			private char quoteChar = '"';
			protected internal TextBuffer OutputBuffer = new TextBuffer(1024);
			protected internal ItemList<int> IndexMap = new ItemList<int>();
			public JsonNodeTree()
			{
				rootNodes = new ObjectList();
			}
			public void AddLeaf(string b, string d)
			{
				l(b, d, JsonNodeBase<JsonNode>.DefaultValueKind);
			}
			public void Clear()
			{
				// Children of each root are cleared before the root list itself is emptied.
				for (int b = 0; b < rootNodes.f(); b++)
				{
					((JsonNode) rootNodes.f(b)).ClearChildren();
				}
				rootNodes.Clear();
				this.currentNode = null;
				this.lastPath = null;
				textBuffer.Truncate(0);
			}
			/// <summary>
			/// Follows the path segment by segment and clears the children of the final node only;
			/// if any name is missing or an index is out of range it returns without clearing
			/// anything.
			/// </summary>
			private void ClearPath(string b)
			{
				b = JsonPathReader.UnescapePath(b);
				if (isRowMode)
				{
					b = StringUtil.CH(b, "/Row[", "[");
					b = StringUtil.CH(b, "/Row", "[0]");
				}
				string[] d = StringUtil.M(b, false, '/', true);
				JsonNode e = null;
				for (int f = 0; f < d.Length; f++)
				{
					string h = d[f];
					if (!h.Equals(""))
					{
						// A segment that still contains '/' gets it written back as "\/" before
						// its name is compared.
						if (h.IndexOf('/') >= 0)
						{
							h = h.Replace("/", "\\/");
						}
						bool j = f == d.Length - 1;
						string k = StripIndexer(h);
						// {-1} marks "no index"; indexes are parsed only when '[' appears after
						// the first character.
						int[] m = new int[]{-1};
						if (h.IndexOf('[') > 0)
						{
							m = this.ParseIndexes(h);
						}
						// The first segment is matched against root names only; indexes parsed
						// from it are never applied.
						if (e == null)
						{
							foreach (object t in rootNodes)
							{
								if (((JsonNode) t).GetNodeName().Equals(k))
								{
									e = (JsonNode) t;
									break;
								}
							}
							if (e == null)
							{
								return;
							}
						}
						else
						{
							bool v = false;
							int y = -1;
							// The loop stops at the first child whose name matches, so duplicate
							// names resolve to the earliest child.
							for (int z = 0; !v && z < e.GetChildren().Y(); z++)
							{
								if (e.GetChildAt(z).GetNodeName().Equals(k))
								{
									v = true;
									y = z;
								}
							}
							if (!v)
							{
								return;
							}
							e = e.GetChildAt(y);
							// Each index descends one more level, so "b[1][0]" moves to child b,
							// then its child 1, then that node's child 0.
							if (m[0] >= 0)
							{
								for (int aa = 0; aa < m.Length; aa++)
								{
									if (m[aa] < e.GetChildren().Y())
									{
										e = e.GetChildAt(m[aa]);
									}
									else
									{
										return;
									}
								}
							}
						}
						if (j)
						{
							e.ClearChildren();
						}
					}
				}
			}
			/// <summary>
			/// b is a cursor over the parsed document, d the cursor path (".[j]" for a position,
			/// "." plus a name for a member) and e the tree path being built. Because J moves the
			/// shared cursor, including inside recursive calls, f is reset to d and the cursor
			/// repositioned after every child. For example, if b.i() gives "n" for a member holding
			/// two scalars, leaves land at e/n[0] and e/n[1], each with a kind from ToValueKind.
			/// </summary>
			private void AddDocumentNodes(JsonDocument b, string d, string e)
			{
				string f = d;
				b.J(f);
				int h = b.Y();
				// Empty containers still produce a leaf, written as "[]" or "{}", so they survive
				// serialization.
				if (h == 0)
				{
					if (b.U() == ArrayToken)
					{
						AddLeaf(e, "[]");
						return;
					}
					if (b.U() == ObjectToken)
					{
						AddLeaf(e, "{}");
					}
				}
				for (int j = 0; j < h; j++)
				{
					if (b.U() == ArrayToken)
					{
						f = f + ".[" + j + "]";
						b.J(f);
						if (b.U() == ArrayToken || b.U() == ObjectToken)
						{
							AddDocumentNodes(b, f, e + "[" + j + "]");
						}
						else
						{
							l(e + "[" + j + "]", b.E(), ToValueKind(b.U()));
						}
					}
					else if (b.U() == ObjectToken)
					{
						b.J(f + ".[" + j + "]");
						// The member's name segment is read after positioning on the j-th member
						// and becomes both the next cursor step and a '/' segment of the tree
						// path.
						f = f + "." + b.i();
						if (b.U() == ArrayToken || b.U() == ObjectToken)
						{
							AddDocumentNodes(b, f, e + "/" + b.i());
						}
						else
						{
							l(e + "/" + b.i(), b.E(), ToValueKind(b.U()));
						}
					}
					f = d;
					b.J(f);
				}
			}
			/// <summary>
			/// Containers and any unknown code fall back to the default kind.
			/// </summary>
			private int ToValueKind(int b)
			{
				switch (b)
				{
				case NumberToken:
					return JsonNodeBase<JsonNode>.NumberValueKind;
				case BooleanToken:
					return JsonNodeBase<JsonNode>.BooleanValueKind;
				case NullToken:
					return JsonNodeBase<JsonNode>.NullValueKind;
				case StringToken:
					return JsonNodeBase<JsonNode>.StringValueKind;
				default:
					return JsonNodeBase<JsonNode>.DefaultValueKind;
				}
			}
			/// <summary>
			/// Appends empty-named, null-kind nodes of type e until the child count reaches d. For
			/// example, with one child and d = 3, two nodes are added, so position 3 is where the
			/// next append lands. Nothing happens when there are already d or more children.
			/// </summary>
			private void PadChildren(JsonNode b, int d, int e)
			{
				for (int f = b.GetChildren().Y(); f < d; f++)
				{
					JsonNode h = new JsonNode(e, "", null, JsonNodeBase<JsonNode>.NullValueKind);
					b.AddChild(h);
				}
			}
			/// <summary>
			/// b holds the indexes, d chooses an object (true) or array as the final node, e is the
			/// type used for padding and intermediate nodes, and f and h are the value and its
			/// kind. A cursor that is not yet StringNodeType first has its content moved into a
			/// single new child: an object keeps its value, anything else keeps its children. The
			/// cursor is then retyped.
			/// </summary>
			private void SetIndexedNode(int[] b, bool d, int e, string f, int h)
			{
				JsonNode j = null;
				if (this.currentNode.GetNodeType() != JsonNodeBase<JsonNode>.StringNodeType)
				{
					if (this.currentNode.GetNodeType() == JsonNodeBase<JsonNode>.ObjectNodeType)
					{
						j = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeType, "", this.currentNode.GetNodeValue(), this.currentNode.GetValueType());
					}
					else
					{
						j = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeType, "", "", JsonNodeBase<JsonNode>.DefaultValueKind, this.currentNode.GetChildren());
					}
					this.currentNode.SetNodeType(JsonNodeBase<JsonNode>.StringNodeType);
					this.currentNode.ClearChildren();
					this.currentNode.AddChild(j);
					j = null;
				}
				for (int m = 0; m < b.Length; m++)
				{
					if (d)
					{
						this.PadChildren(this.currentNode, b[m], m == b.Length - 1 ? JsonNodeBase<JsonNode>.ObjectNodeType : e);
					}
					else
					{
						this.PadChildren(this.currentNode, b[m], m == b.Length - 1 ? JsonNodeBase<JsonNode>.ArrayNodeType : e);
					}
					// An index equal to the child count means a new node is appended there; a
					// smaller index reuses and retypes the existing child. For example, with
					// indexes {2}, d true and one child, padding adds one node, and then an object
					// carrying f is appended as child 2.
					if (b[m] == this.currentNode.GetChildren().Y())
					{
						if (m == b.Length - 1)
						{
							if (d)
							{
								// A new final object is created only when there is a value or the
								// kind is null; otherwise the cursor stays where it is.
								if (f != null || h == JsonNodeBase<JsonNode>.NullValueKind)
								{
									j = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeType, "", f, h);
								}
							}
							else
							{
								j = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeType, "", "");
							}
						}
						else
						{
							j = new JsonNode(e, "", "");
						}
						if (j != null)
						{
							this.currentNode.AddChild(j);
							this.currentNode = j;
						}
					}
					else
					{
						this.currentNode = this.currentNode.GetChildAt(b[m]);
						if (m == b.Length - 1)
						{
							if (d)
							{
								// An existing final object takes the value only while it has no
								// children, so nodes already holding children keep them.
								if (this.currentNode.GetChildren().Y() == 0)
								{
									this.currentNode.SetNodeType(JsonNodeBase<JsonNode>.ObjectNodeType);
									this.currentNode.SetNodeValue(f);
									this.currentNode.SetValueType(h);
								}
							}
							else
							{
								this.currentNode.SetNodeType(JsonNodeBase<JsonNode>.ArrayNodeType);
							}
						}
						else
						{
							this.currentNode.SetNodeType(JsonNodeBase<JsonNode>.StringNodeType);
						}
					}
				}
			}
			/// <summary>
			/// The text is split at ']' via StringUtil.CX, and the text after each '[' goes through
			/// StringUtil.aM. Any failure becomes a ProviderException that quotes the whole path.
			/// Text without ']' after its first character yields {-1}.
			/// </summary>
			private int[] ParseIndexes(string b)
			{
				int[] d;
				if (b.IndexOf(']') > 0)
				{
					string[] e = StringUtil.CX(b, true, ']');
					d = new int[e.Length];
					for (int f = 0; f < e.Length; f++)
					{
						try
						{
							int h = e[f].IndexOf('[');
							d[f] = StringUtil.aM(e[f].Substring(h + 1));
						}
						catch (System.Exception)
						{
							throw new ProviderException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + b);
						}
					}
				}
				else
				{
					d = new int[]{-1};
				}
				return d;
			}
			/// <summary>
			/// Hands the text and the position of its first '[' to StringSlicer.T; text without '['
			/// comes back unchanged.
			/// </summary>
			private string StripIndexer(string b)
			{
				int d = b.IndexOf('[');
				if (d >= 0)
				{
					return StringSlicer.T(b, 0, d);
				}
				return b;
			}
			/// <summary>
			/// Rebuilds the shared buffer on every call and writes each root in order with the
			/// indent setting. A result that is exactly "[]" or "{}" is returned as an empty
			/// string.
			/// </summary>
			public override string ToString()
			{
				textBuffer.Truncate(0);
				for (int b = 0; b < rootNodes.f(); b++)
				{
					JsonNode d = (JsonNode) rootNodes.f(b);
					if (this.quoteChar != '"')
					{
						this.ApplyQuoteChar(d);
					}
					d.SetQuoteChar(this.quoteChar);
					d.J("", textBuffer, this.IndentOutput);
				}
				return ((textBuffer.ToString().Equals("[]") || textBuffer.ToString().Equals("{}")) ? "" : textBuffer.ToString());
			}
			private void ApplyQuoteChar(JsonNode b)
			{
				b.SetQuoteChar(this.quoteChar);
				foreach (JsonNode e in b.GetChildren())
				{
					this.ApplyQuoteChar(e);
				}
			}
			/// <summary>
			/// Starts as "" but Clear sets it to null.
			/// </summary>
			private string lastPath = "";
		}
}
