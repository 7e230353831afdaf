/*
 * Represents a node in a parsed markup tree. Each node keeps parent and doubly linked sibling and
 * child pointers, plus its resolved name, attributes, namespace declarations, source line, text
 * and a Tag slot that keyword classes read. AppendChild and RemoveChild maintain the links and the
 * child count, and every structural change clears the list cached by GetChildren. Select walks a
 * token stream of path steps, one token per level, recursing into the chosen child.
 * ResolveNamespace searches local declarations first and then ancestors.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed partial class ElementNode : CloneableBase {
	private ElementNode parent; // parent
	private ElementNode previousSibling; // prev sibling
	private ElementNode nextSibling; // next sibling
	private ElementNode firstChild; // first child
	private ElementNode lastChild; // last child
	internal ObjectList Namespaces; // local namespaces
	internal ObjectList Attributes; // attributes
	internal ObjectList childList; // list of child nodes (cache)
	internal int IncludeDepth;
	internal int LoopCount;
	internal int IncludeCount;
	internal int RecursionCount;
	internal int LineNumber;
	private int childCount;

	/// <summary>
	/// True when this node built its own ResolvedName, false when it was handed one by the internal
	/// constructor.
	/// </summary>
	private bool ownsName;
	private ResolvedName name;
	internal object Tag;
	internal MarkupParser2 Parser;
	/// <summary>
	/// Holds nodes that RemoveChild was asked to remove while they were not linked in; InsertAfter
	/// refuses to add any node listed here.
	/// </summary>
	internal ObjectList excluded = new ObjectList();
	internal TextBuilder Text = new TextBuilder(0x10);

	public ElementNode() {
		Namespaces = new ObjectList();
		Attributes = new ObjectList();
		name = new ResolvedName();
		ownsName = true;
	}

	/// <summary>
	/// Builds its own ResolvedName from the strings given. Setting the parent here does not link
	/// the node into the parent's children; AppendChild does that.
	/// </summary>
	public ElementNode(ElementNode item, string url, string dynatext, string xmltext, string textFormat, ObjectList attrs, ObjectList nsDecls, int inclDepth, int inclCount, MarkupParser2 ctx, int lineCount) {
		parent = item;
		name = new ResolvedName(xmltext, textFormat, url, dynatext);
		ownsName = true;
		Attributes = attrs;
		Namespaces = nsDecls;
		IncludeDepth = inclDepth;
		IncludeCount = inclCount;
		Parser = ctx;
		LineNumber = lineCount;
	}

	/// <summary>
	/// Shares the given ResolvedName instead of creating one, hence ownsName is false.
	/// </summary>
	internal ElementNode(ElementNode item, ResolvedName spec, ObjectList attrs, ObjectList nsDecls, int inclDepth, int inclCount, MarkupParser2 ctx, int lineCount) {
		parent = item;
		name = spec;
		ownsName = false;
		Attributes = attrs;
		Namespaces = nsDecls;
		IncludeDepth = inclDepth;
		IncludeCount = inclCount;
		LineNumber = lineCount;
		Parser = ctx;
	}

	public bool HasChild(ElementNode item) {
		for (ElementNode child = firstChild; child != null; child = child.nextSibling) {
			if (item == child) {
				return true;
			}
		}
		return false;
	}

	public string GetRawName() {
		return name.RawName;
	}

	public string GetNamespaceUri() {
		return name.NamespaceUri;
	}

	public string GetPrefix() {
		return name.Prefix;
	}

	public string GetLocalName() {
		return name.LocalName;
	}

	/// <summary>
	/// Joins raw names from the root down. For example, a root "a" with child "b" gives "/a/b" for
	/// the child.
	/// </summary>
	public string GetPath() {
		string _base = "";
		if (parent != null) {
			_base = parent.GetPath();
		}
		return _base + "/" + GetRawName();
	}

	public ElementNode GetParent() {
		return parent;
	}

	public void SetParent(ElementNode item) {
		parent = item;
	}

	public int GetChildCount() {
		return childCount;
	}

	/// <summary>
	/// Built lazily from the linked list and reused until a change clears it. Callers receive the
	/// cached list itself.
	/// </summary>
	public ObjectList GetChildren() {
		if (childList == null) {
			childList = new ObjectList(childCount);
			for (ElementNode current = firstChild; current != null; current = current.nextSibling) {
				childList.Add(current);
			}
		}
		return childList;
	}

	/// <summary>
	/// A declaration matches on either its prefix or its URI and yields the URI. The search returns
	/// "" when the root is reached without a match.
	/// </summary>
	public string ResolveNamespace(string n) {
		for (int i = 0; i < Namespaces.GetCount(); i++) {
			NamespaceEntry ns = (NamespaceEntry)Namespaces.Fetch(i);
			if (ns.GetPrefix().Equals(n) || ns.GetUri().Equals(n)) {
				return ns.GetUri();
			}
		}
		if (parent == null) {
			return "";
		}
		return parent.ResolveNamespace(n);
	}

	/// <summary>
	/// Steps can be "." for this node, ".." for the parent, or a name with an optional prefix,
	/// followed by an optional bracket predicate. With noLoop, the step is tested against this node
	/// itself instead of its children, and a successful step continues from this node.
	/// </summary>
	public ElementNode Select(DelimitedTokenizer info, bool noLoop) {
		ElementNode item = null;
		string xpath = info.NextToken();
		if (xpath.Equals(".")) {
			item = this;
		} else if (xpath.Equals("..")) {
			item = parent;
		} else {
			int pos = 0;
			int arrpos = 0;
			string param = "";
			// Splits a step such as "item[2]" into the name "item" and the predicate text "2".
			if ((pos = xpath.IndexOf('[')) > -1) {
				arrpos = xpath.IndexOf(']', pos);
				param = StringHelper.Substring(xpath, pos + 1, arrpos).Trim();
				xpath = StringHelper.Substring(xpath, 0, pos).Trim();
			}
			// The prefix is replaced by its resolved URI plus "/", so "x:item" with x bound to
			// "urn:a" becomes "urn:a/item". An unresolved prefix fails the whole select with null.
			if ((pos = xpath.IndexOf(':')) != -1) {
				string prefix = ResolveNamespace(StringHelper.Substring(xpath, 0, pos).Trim());
				if (prefix.Length == 0) {
					return null;
				}
				if (!prefix.EndsWith("/")) {
					prefix += "/";
				}
				xpath = prefix + StringHelper.Substring(xpath, pos + 1).Trim();
			}
			if (xpath.Length > 0 & noLoop && !MatchesName(xpath)) {
				return null;
			}
			// Predicates apply only when this node has children; otherwise the step falls through
			// and item stays null unless noLoop.
			if (param.Length > 0 && firstChild != null) {
				// Counts position from 1 among children matching the name. A number outside
				// 1..childCount fails, and when fewer children match, the walk ends with null.
				// With noLoop only [1] is accepted.
				if (IsNumber(param)) {
					pos = ParseNumber(param);
					if (pos < 1 || pos > childCount) {
						return null;
					}
					if (!noLoop) {
						item = firstChild;
						while (item != null) {
							if (item.MatchesName(xpath)) {
								pos--;
							}
							if (pos == 0) {
								break;
							}
							item = item.nextSibling;
						}
					} else {
						if (pos != 1) {
							return null;
						}
					}
				} else if (param.StartsWith("@")) {
					string attr = "";
					string val = "";
					if ((pos = param.IndexOf('=', 1)) > 1) {
						attr = StringHelper.Substring(param, 1, pos).Trim();
						pos++;
						arrpos = param.Length - 1;
						char c = param[arrpos];
						if (c == '"' || c == '\'') {
							while (pos < arrpos && param[pos] == c) {
								pos++;
							}
						}
						c = param[arrpos];
						if (c == '"' || c == '\'') {
							while (arrpos >= pos && param[arrpos] == c) {
								arrpos--;
							}
						}
						val = StringHelper.Substring(param, pos, arrpos + 1).Trim();
					} else {
						attr = StringHelper.Substring(param, 1).Trim();
					}
					if (!noLoop) {
						item = firstChild;
						while (item != null) {
							if (item.MatchesName(xpath) && item.HasAttribute(attr, val)) {
								break;
							}
							item = item.nextSibling;
						}
					} else {
						if (!this.HasAttribute(attr, val)) {
							return null;
						}
					}
				} else if (param.StartsWith("last()")) {
					arrpos = 0;
					if ((pos = param.IndexOf('-')) > -1) {
						string n = StringHelper.Substring(param, pos + 1).Trim();
						if (IsNumber(n)) {
							arrpos = ParseNumber(n);
						} else {
							return null;
						}
					}
					item = lastChild;
					while (item != null) {
						if (item.MatchesName(xpath)) {
							if (arrpos == 0) {
								break;
							}
							arrpos--;
						}
						item = item.previousSibling;
					}
				} else {
					return null;
				}
			} else if (!noLoop) {
				item = firstChild;
				while (item != null) {
					if (item.MatchesName(xpath)) {
						break;
					}
					item = item.nextSibling;
				}
			}
		}
		// In noLoop mode the result is this node whenever the checks above did not reject it, so
		// the next token is resolved among its children.
		if (noLoop) {
			item = this;
		}
		// Remaining tokens are always resolved in child-search mode from the node just chosen.
		if (info.HasNextToken() && item != null) {
			return item.Select(info, false);
		}
		return item;
	}

	/// <summary>
	/// An empty name or "*" matches any node.
	/// </summary>
	public bool MatchesName(string n) {
		if (n.Length == 0 || n.Equals("*")) {
			return true;
		}
		return name.MatchesName(n);
	}

	private static bool IsNumber(string n) {
		for (int i = 0; i < n.Length; i++) {
			if (!char.IsDigit(n[i])) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Expects digits already checked by IsNumber, and has no overflow check. An empty string gives
	/// 0.
	/// </summary>
	private static int ParseNumber(string n) {
		int x = 0;
		for (int i = 0; i < n.Length; i++) {
			x = x * 10 + (n[i] - 48);
		}
		return x;
	}

	/// <summary>
	/// An optional "prefix:" in attr restricts which attributes are compared. Name and value must
	/// be equal exactly, so the comparison is case-sensitive.
	/// </summary>
	public bool HasAttribute(string attr, string val) {
		string prefix = "";
		int pos = attr.IndexOf(':');
		if (pos >= 0) {
			prefix = StringHelper.Substring(attr, 0, pos);
			attr = StringHelper.Substring(attr, pos + 1);
		}
		for (int i = 0; i < Attributes.GetCount(); i++) {
			ConfigAttribute at = (ConfigAttribute)Attributes.GetAt(i);
			if (prefix.Length > 0 && !at.GetPrefix().Equals(prefix)) {
				continue;
			}
			if (at.GetName().Equals(attr) && at.GetValue().Equals(val)) {
				return true;
			}
		}
		return false;
	}

	public void AppendChild(ElementNode item) {
		item.parent = this;
		InsertAfter(lastChild, item);
	}

	/// <summary>
	/// A node in excluded is neither counted nor linked. A null prev, or an empty list, inserts at
	/// the front through InsertFirst.
	/// </summary>
	private void InsertAfter(ElementNode prev, ElementNode item) {
		if (excluded.IndexOf(item) != -1) {
			return;
		}
		childCount++;
		if (firstChild == null || lastChild == null || prev == null) {
			InsertFirst(item);
		} else {
			ElementNode next = prev.nextSibling;
			prev.nextSibling = item;
			item.previousSibling = prev;
			item.nextSibling = next;
			if (next == null) {
				lastChild = item;
			}
			this.childList = null;
		}
	}

	private void InsertFirst(ElementNode item) {
		if (firstChild == null) {
			firstChild = lastChild = item;
			item.nextSibling = null;
			item.previousSibling = null;
		} else {
			item.nextSibling = firstChild;
			firstChild.previousSibling = item;
			firstChild = item;
		}
		this.childList = null;
	}

	/// <summary>
	/// Ignored unless the node's parent field is this node. If it claims this parent but is not
	/// linked, it is recorded in excluded, which blocks a later insertion. The removed node keeps
	/// its own parent and sibling fields.
	/// </summary>
	public void RemoveChild(ElementNode item) {
		if (item.parent != this) {
			return;
		}
		if (!HasChild(item)) {
			this.excluded.Add(item);
		} else {
			childCount--;
			ElementNode prev = item.previousSibling;
			ElementNode next = item.nextSibling;
			if (prev == null) {
				firstChild = next;
			} else {
				prev.nextSibling = next;
			}
			if (next == null) {
				lastChild = prev;
			} else {
				next.previousSibling = prev;
			}
			this.childList = null;
		}
	}

	/// <summary>
	/// The position is zero-based; a negative or too-large position yields the first child or null
	/// respectively.
	/// </summary>
	public ElementNode GetChildAt(int pos) {
		ElementNode item = firstChild;
		while (pos-- > 0 && item != null) {
			item = item.nextSibling;
		}
		return item;
	}

	public string GetText() {
		return Text.ToString();
	}

	/// <summary>
	/// The shallow copy shares child links, the Attributes and Namespaces lists, the excluded list
	/// and the Text builder with the original.
	/// </summary>
	public override object Clone() {
		return MemberwiseClone();
	}
}
}
