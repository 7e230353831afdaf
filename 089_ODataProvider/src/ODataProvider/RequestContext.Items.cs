// The run's items and streams as 089's set, unset and validate keywords use them, each short name read from the place
// of the same call in its readable twin, 087's SetNode, UnsetStatement and ValidateStatement: RequestContext yO
// (TryGetItem: an item by its name, made lower-case, or none), yU (GetOrCreateItem: made when missing; names starting
// with '_' are the run's own), Z (GetItemOrNull), K (ClearItem: an item dropped, never one of the run's own), v
// (GetCurrentOutput), S (GetCurrentInput), Qo/ya (GetStoredStream/SetRequestStream: the stream a print writes to,
// which mirorel:set swaps for an OutputCapture (087's twin of the same name) to take its children's text, TextUtil.g, as its value);
// ODataEntryDocument WriteSetting (AddAttribute: the value set), DeleteSetting (RemoveAttributes), A (CountValues), i
// (GetValue: the first value), nc/ne (AddNamespace/RemoveNamespace: a prefix, lower-case, and its URI), CopyItems
// (MergeFrom: the other item's values added); NamespaceDeclaration (087's XmlNamespaceDeclaration: "xmlns:prefix=uri",
// i or Prefix the prefix, U or Uri the URI, both null for another text; Declare the text of a prefix and URI); KeyFactory.B and IsNullOrEmpty (087's IsBlank: null or "").
using System;
using System.Text;

namespace ODataProvider {
    internal sealed partial class RequestContext {
        private IRequestBody storedStream;

        public IRequestBody Qo() { return storedStream; }

        public void ya(IRequestBody stream) { storedStream = stream; }

        private static string ItemName(string name) {
            if (string.IsNullOrEmpty(name)) {
                throw new ConnectorException("mirorel:name_check", "The item name was null or empty.");
            }
            foreach (char c in name) {
                if (!(c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || c == '_')) {
                    throw new ConnectorException("mirorel:name_check", "The item name '" + name + "' is not a valid MelmeTro item name.");
                }
            }
            return name.ToLowerInvariant();
        }

        public ODataEntryDocument yO(string name) {
            try {
                return FindItem(ItemName(name));
            }
            catch (ConnectorException) {
                return null;
            }
        }

        public ODataEntryDocument Z(string name) { return yO(name); }

        public ODataEntryDocument yU(string name) {
            string key = ItemName(name);
            ODataEntryDocument item = FindItem(key);
            if (item == null) {
                if (key[0] == '_') {
                    throw new ConnectorException("mirorel:create_item", "Item names starting with the character '_' are reserved for internal items.Such items cannot be created.  Item name \"" + key + "\".");
                }
                item = GetOrCreateInput(key);
            }
            return item;
        }

        public void K(string name) {
            string key = ItemName(name);
            if (key[0] != '_') {
                items.Remove(key);
            }
        }

        public ODataEntryDocument v() { return GetCurrentOutput(); }

        /// <summary>OperationDescriptor's names for the current input and output item and for giving an item out to the
        /// run's sink (087's Publish: InvokeCallback).</summary>
        public ODataEntryDocument GetInputItem() { return GetCurrentInput(); }

        public ODataEntryDocument GetOutputItem() { return GetCurrentOutput(); }

        public void WriteItem(ODataEntryDocument item) { InvokeCallback(item); }

        public ODataEntryDocument S() { return GetCurrentInput(); }
    }

    internal partial class ODataEntryDocument {
        public void WriteSetting(string name, string value) { Entry.Lc(name, value); }

        public void DeleteSetting(string name) { Entry.Dh(name); }

        public int A(string name) { return Entry.Dc(name); }

        public string i(string name) { return Entry.Dq(name); }

        public void nc(string prefix, string uri) {
            if (!string.IsNullOrEmpty(prefix) && !string.IsNullOrEmpty(uri)) {
                namespaces[prefix.ToLowerInvariant()] = uri;
            }
        }

        public void ne(string prefix, string uri) {
            string current;
            if (!string.IsNullOrEmpty(prefix) && !string.IsNullOrEmpty(uri) && namespaces.TryGetValue(prefix.ToLowerInvariant(), out current) && current.Equals(uri)) {
                namespaces.Remove(prefix.ToLowerInvariant());
            }
        }

        /// <summary>The other item's values added to this one's (the run's items have no parents to copy).</summary>
        public void CopyItems(ODataEntryDocument other, bool withParents) {
            foreach (string name in other.Entry.ps()) {
                for (int i = 0; i < other.Entry.Dc(name); i++) {
                    Entry.Le(name, other.Entry.Lq(name, i));
                }
            }
        }
    }

    /// <summary>The item calls under the readable names OperationDescriptor gives them, read from its call sites (no
    /// twin holds them at the same places): Put and Set a value set (087's AddAttribute and ReplaceAttribute, both of
    /// which replace the value), Set of a list its values, Get the first value, Count/CountOf and GetAll the number and
    /// the list of a name's values (087's CountValues, FindValues: none for a name without values), GetNames("*") the
    /// names (087's SelectValues("*"), the only form called), Reset and AddNamespace 087's RemoveAttributes and
    /// AddNamespace. The flag of Get, CountOf and GetAll asks for the parents' values too: the driver's items have none.</summary>
    internal partial class ODataEntryDocument {
        /// <summary>An empty item of a name (087's AttributeItem(name): OperationDescriptor's info items, CallKeyword's
        /// records).</summary>
        public ODataEntryDocument(string name) { Name = name; }

        public void Put(string name, string value) { WriteSetting(name, value); }

        public void Set(string name, string value) { WriteSetting(name, value); }

        public void Set(string name, ObjectList values) {
            Entry.Dh(name);
            foreach (object value in values) Entry.Le(name, (string)value);
        }

        public string Get(string name) { return Entry.Dq(name); }

        public string Get(string name, bool inherit) { return Entry.Dq(name); }

        public int Count(string name) { return Entry.Dc(name); }

        public int CountOf(string name, bool inherit) { return Entry.Dc(name); }

        public ObjectList GetAll(string name, bool inherit) {
            if (Entry.Dc(name) == 0) return null;
            ObjectList values = new ObjectList();
            for (int i = 0; i < Entry.Dc(name); i++) values.Add(Entry.Lq(name, i));
            return values;
        }

        public ObjectList GetNames(string pattern) {
            ObjectList names = new ObjectList();
            foreach (string name in Entry.ps()) {
                if (pattern == "*" || string.Equals(pattern, name, StringComparison.OrdinalIgnoreCase)) names.Add(name);
            }
            return names;
        }

        public void Reset(string name) { DeleteSetting(name); }

        public void AddNamespace(string prefix, string uri) { nc(prefix, uri); }
    }

    internal sealed class NamespaceDeclaration {
        internal string i;
        internal string U;

        /// <summary>The prefix and URI under the names OperationDescriptor gives them (087's Prefix and Uri).</summary>
        internal string Prefix { get { return i; } set { i = value; } }
        internal string Uri { get { return U; } set { U = value; } }

        public NamespaceDeclaration() { }

        /// <summary>"xmlns:prefix=\"uri\"" of a prefix and URI, none (and both forgotten) when either is empty (087's
        /// BuildDeclaration).</summary>
        public string Declare(string prefix, string uri) {
            i = U = null;
            if (string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(uri)) {
                return null;
            }
            i = prefix;
            U = uri;
            return "xmlns:" + prefix + "=\"" + uri + "\"";
        }

        public NamespaceDeclaration(string text) {
            if (text == null || text.Length <= 6 || !text.StartsWith("xmlns:")) {
                return;
            }
            int equals = text.IndexOf('=', 6);
            string prefix = equals < 0 ? text.Substring(6) : text.Substring(6, equals - 6);
            foreach (char c in prefix) {
                if (!char.IsLetterOrDigit(c) || c > 'z') return;
            }
            if (equals < 0 || prefix.Length == 0) {
                return;
            }
            string uri = text.Substring(equals + 1);
            if (uri.StartsWith("\"")) {
                uri = uri.Substring(1);
                if (uri.EndsWith("\"")) uri = uri.Substring(0, uri.Length - 1);
            }
            i = prefix.ToLowerInvariant();
            U = uri;
        }
    }

    /// <summary>The text a run prints, kept in memory (087's OutputCapture): A its bytes.</summary>
    internal sealed class OutputCapture : System.IO.MemoryStream {
        public byte[] A() { return ToArray(); }
    }

    internal static partial class TextUtil {
        public static string g(byte[] bytes) { return Encoding.UTF8.GetString(bytes); }
    }

    internal static partial class KeyFactory {
        public static bool B(string text) { return text == null || text.Length == 0; }

        public static bool IsNullOrEmpty(string text) { return B(text); }
    }
}
