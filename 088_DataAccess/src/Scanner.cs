using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// OAuthAuthorizer's JSON reader of token replies and JWT payloads, 087's JsonStreamParser in its DOM mode, over
	/// EvdeFen.Sql's JsonTree: the text parsed whole, the current node moved by XPath ("/" the top value, "name",
	/// "[n]" from 1, ".." the parent) or JSONPath ("$..."), read as its text, name, parent, children and JSON subtree.
	/// </summary>
	internal class Scanner
	{
		private readonly JsonTree tree = new JsonTree { MembersByPosition = true };
		private bool buildDom;
		private int options;

		public Scanner(object owner, object debug)
		{
		}

		// 087's JsonStreamParser.Restart
		public void b() { tree.Reset(); }

		// 087's JsonStreamParser.SetBuildDom
		public void f(bool value) { buildDom = value; }

		// 087's JsonStreamParser.SetAllOptions: a string's quotes off and its escapes undone
		public void i(bool value) { options = value ? 3 : 0; }

		// 087's JsonStreamParser.WriteText (a malformed text is a FormatException "Invalid JSON")
		public void aK(string text)
		{
			tree.Read(text);
			if (!buildDom)
			{
				tree.Root = tree.Current = null;
			}
		}

		// 087's JsonStreamParser.ContainsPath
		public bool z(string path)
		{
			return !string.IsNullOrEmpty(path) && path != "." && tree.Find(tree.Current, path) != null;
		}

		// 087's JsonStreamParser.SelectPathOrThrow
		public void aC(string path)
		{
			if (string.IsNullOrEmpty(path) || path == ".")
			{
				return;
			}
			if (tree.Root == null)
			{
				throw new EdiException(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			JsonTree.Node node = tree.Find(tree.Current, path);
			if (node == null)
			{
				throw new EdiException(10233, "Invalid XPath.");
			}
			tree.Current = node;
		}

		// XPath (OAuthAuthorizer's XmlPath/JWTXPath): the current node's path
		public string bF() { return tree.Current == null ? "" : tree.Current.Path; }

		// XText (087's JsonStreamParser.GetCurrentText): the current node's text
		public string bp() { return tree.Current == null ? "" : JsonTree.Value(tree.Current, options); }

		// XChildCount
		public int bE() { return tree.Current == null ? 0 : tree.Current.Children.Count; }

		// the current node's children, as OAuthAuthorizer's XmlChildName/XmlChildXText read them
		public ItemList<JsonNode> z()
		{
			return cnw == null ? new ItemList<JsonNode>() : cnw.GetChildren();
		}

		// XElement: the current node's name
		public string bV() { return tree.Current == null ? "" : tree.Current.Name; }

		// XParent: the name of the current node's parent
		public string bb() { return tree.Current == null || tree.Current.Parent == null ? "" : tree.Current.Parent.Name; }

		// XSubTree: the current node's JSON text
		public string bY() { return tree.Current == null ? "" : tree.Current.Text; }

		// 087's JsonStreamParser.RootNode as 087's OAuthSession walks it: the current node, its children linked as siblings
		internal JsonNode cnw
		{
			get { return tree.Current == null ? null : Mirror(tree.Current); }
		}

		private JsonNode Mirror(JsonTree.Node node)
		{
			int type = node.Kind == 0 ? JsonNodeBase<JsonNode>.ObjectNodeType : node.Kind == 1 ? JsonNodeBase<JsonNode>.ArrayNodeType : JsonNodeBase<JsonNode>.StringNodeType;
			JsonNode copy = new JsonNode(type, node.Name, node.Kind < 2 ? null : JsonTree.Value(node, options));
			JsonNode last = null;
			foreach (JsonTree.Node child in node.Children)
			{
				JsonNode item = Mirror(child);
				copy.AddChild(item);
				if (last != null)
				{
					last.nextSibling = item;
				}
				last = item;
			}
			return copy;
		}
	}

	partial class JsonNode
	{
		internal JsonNode nextSibling;

		// 087's JsonNode.FirstChild
		public JsonNode S() { return Lc() == 0 ? null : GetChildAt(0); }

		// 087's JsonNode.NextSibling
		public JsonNode V() { return nextSibling; }

		// the node's name (OAuthAuthorizer's XmlChildName)
		public string R() { return GetNodeName(); }
	}
}
