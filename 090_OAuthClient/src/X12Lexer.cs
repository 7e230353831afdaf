// X12Lexer: OAuthAuthorizer's JSON reader of token replies, JWT payloads and service account keys, 088's Scanner
// (087's JsonStreamParser in its DOM mode) over EvdeFen.Sql's JsonTree, under 090's names.
using System.Collections.Generic;
using EvdeFen.Sql;

namespace OAuthClient {
  internal class X12Lexer {
    private readonly JsonTree tree = new JsonTree { MembersByPosition = true };
    private bool buildDom;
    private int options;

    public X12Lexer(object owner, object context) { }

    // 088's Scanner.b (Restart)
    public void k() { tree.Reset(); }

    // 088's Scanner.f (SetBuildDom)
    public void i(bool value) { buildDom = value; }

    // 088's Scanner.i (SetAllOptions): a string's quotes off and its escapes undone
    public void a(bool value) { options = value ? 3 : 0; }

    // 088's Scanner.aK (WriteText): the text parsed whole
    public void yP(string text) {
      tree.Read(text);
      if (!buildDom) {
        tree.Root = tree.Current = null;
      }
    }

    // 088's Scanner.z (ContainsPath)
    public bool yq(string path) {
      return !string.IsNullOrEmpty(path) && path != "." && tree.Find(tree.Current, path) != null;
    }

    // 088's Scanner.aC (SelectPathOrThrow)
    public void ya(string path) {
      if (string.IsNullOrEmpty(path) || path == ".") {
        return;
      }
      if (tree.Root == null) {
        throw new CryptoException(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");
      }
      JsonTree.Node node = tree.Find(tree.Current, path);
      if (node == null) {
        throw new CryptoException(10233, "Invalid XPath.");
      }
      tree.Current = node;
    }

    // 088's Scanner.bF (XPath): the current node's path
    public string kE() { return tree.Current == null ? "" : tree.Current.Path; }

    // 088's Scanner.bp (XText): the current node's text
    public string kd() { return tree.Current == null ? "" : JsonTree.Value(tree.Current, options); }

    // 088's Scanner.bE (XChildCount)
    public int kU() { return tree.Current == null ? 0 : tree.Current.Children.Count; }

    // 088's Scanner.z() (the children, as XChildName/XChildXText read them)
    public List<JsonEntry> km() {
      List<JsonEntry> children = new List<JsonEntry>();
      for (JsonEntry child = d == null ? null : d.W(); child != null; child = child.i()) {
        children.Add(child);
      }
      return children;
    }

    // 088's Scanner.bV (XElement): the current node's name
    public string ko() { return tree.Current == null ? "" : tree.Current.Name; }

    // 088's Scanner.bb (XParent): the name of the current node's parent
    public string kp() { return tree.Current == null || tree.Current.Parent == null ? "" : tree.Current.Parent.Name; }

    // 088's Scanner.bY (XSubTree): the current node's JSON text
    public string kY() { return tree.Current == null ? "" : tree.Current.Text; }

    // 088's Scanner.cnw: the current node, its children linked as siblings
    internal JsonEntry d {
      get { return tree.Current == null ? null : Mirror(tree.Current); }
    }

    private JsonEntry Mirror(JsonTree.Node node) {
      JsonEntry copy = new JsonEntry(node.Name, node.Kind < 2 ? "" : JsonTree.Value(node, options));
      JsonEntry last = null;
      foreach (JsonTree.Node child in node.Children) {
        JsonEntry item = Mirror(child);
        if (last == null) {
          copy.firstChild = item;
        } else {
          last.nextSibling = item;
        }
        last = item;
      }
      return copy;
    }
  }

  // a node of X12Lexer's tree, 088's JsonNode as 088's Scanner mirrors it: its name, its text, its first child and next sibling
  internal sealed class JsonEntry {
    private readonly string name;
    private readonly string text;
    internal JsonEntry firstChild;
    internal JsonEntry nextSibling;

    public JsonEntry(string name, string text) {
      this.name = name ?? "";
      this.text = text ?? "";
    }

    // 088's JsonNode.S (FirstChild)
    public JsonEntry W() { return firstChild; }

    // 088's JsonNode.V (NextSibling)
    public JsonEntry i() { return nextSibling; }

    // 088's JsonNode.R: the name
    public string M() { return name; }

    // 088's JsonNode.Lt: the text (a string's, a number's; "" for an object or array)
    public string x() { return text; }
  }
}
