// The run's stacks, items and helpers as 089's CallKeyword names them, each read from the place of the same call in its
// readable twin, 087's CallKeyword (Prepare and the clean-up after the call): RequestContext yR/u (PushCallback,
// PopCallback: the call itself is the sink of its operation's rows), yL/t (PushInput, PopInput), yV/QA (PushOutput,
// PopOutput), yp/N() (PushData, PopData), yB (CreateUniqueName), yy (GetOrCreateInput), H() (GetCurrentData), g()
// (GetInputStream: the stream a print writes to), l() (GetItems: the items by name); KeyFactory A (NormalizeText: the
// name lowered, as CallKeyword's comment says), rd (NormalizeItemName), nJ (SplitTrimmed: the pieces between separators,
// " ,\t" by default, trimmed, none empty); ODataEntryDocument nG (MergeFrom), nJ (ReplaceAttribute/ReplaceAttributeValues),
// i(name, flag) (TryGetValue), nq (MatchKeys), nM (FindValues), its (name, caseSensitive, hashBased) constructor (the
// driver's items are lists without case, which 087 makes of false, false); ExecuteDelegate and ExceptionFilterDelegate
// (SectionDelegate, ExceptionDelegate); StopProcessingException and SkipRecordException (BreakException and
// StopException, which 087's break keyword throws; 089 holds none, so nothing throws them); TextUtil.W and
// Stream.OUY (ByteCodec.v and DataStream.WI: a text written to the response as UTF-8 bytes); KeyFactory m and rg
// (ParseIntOrZero, IsInteger); FeatureFlags.S, the run's auth token (087's options.dzk, which an authtoken attribute
// replaces for the call); DomNode.jrt, the parsed script an element stands in, with its folder jrg and name w (087's
// edb.ecr and edb.A: the parser's PendingText and StringDataLabel, 089's lastMessage and placeholderText).
using System.Collections.Generic;

namespace ODataProvider {
    internal sealed partial class RequestContext {
        public void yR(IPageLimiter callback) { callbacks.Add(callback); }

        public void u() { callbacks.RemoveAt(callbacks.Count - 1); }

        public void yL(ODataEntryDocument input) { inputs.Add(input); }

        public void t() { inputs.RemoveAt(inputs.Count - 1); }

        public void yV(ODataEntryDocument output) { outputs.Add(output); }

        public void QA() { outputs.RemoveAt(outputs.Count - 1); }

        public void yp(ODataEntryDocument item) { data.Add(item); }

        public void N() { data.RemoveAt(data.Count - 1); }

        public string yB(string prefix) { return CreateUniqueName(prefix); }

        public ODataEntryDocument yy(string name) { return GetOrCreateInput(name); }

        public ODataEntryDocument H() { return GetCurrentData(); }

        public IRequestBody g() { return Qo(); }

        public Dictionary<string, ODataEntryDocument> l() { return items; }
    }

    internal delegate void ExecuteDelegate(RequestContext context);

    internal delegate bool ExceptionFilterDelegate(ConnectorException error, RequestContext context);

    internal sealed class StopProcessingException : ConfigurationException {
        public StopProcessingException(DomNode node) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", node) { }
    }

    internal sealed class SkipRecordException : ConfigurationException {
        public SkipRecordException(DomNode node) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", node) { }
    }

    internal static partial class TextUtil {
        public static byte[] W(string text) { return System.Text.Encoding.UTF8.GetBytes(text); }
    }

    internal static class ItemTableNames {
        public static void OUY(this System.IO.Stream stream, byte[] bytes) { stream.Write(bytes, 0, bytes.Length); }

        /// <summary>An item put in the table under a name (087's GetItems().a).</summary>
        public static void S(this Dictionary<string, ODataEntryDocument> table, string name, ODataEntryDocument item) { table[name] = item; }
    }

    internal sealed partial class FeatureFlags {
        public string S;
    }

    internal sealed partial class DomNode {
        internal ParsedScript jrt { get { return new ParsedScript(Parser); } }
    }

    internal sealed class ParsedScript {
        internal readonly string jrg;
        internal readonly string w;

        internal ParsedScript(MarkupParser parser) {
            jrg = parser == null ? null : parser.lastMessage;
            w = parser == null ? null : parser.placeholderText;
        }
    }

    internal static partial class KeyFactory {
        public static int m(string text) {
            int value;
            return int.TryParse(text, out value) ? value : 0;
        }

        public static bool rg(string text) {
            int value;
            return int.TryParse(text, out value);
        }

        public static string A(string text) { return StringUtil.NU(text); }

        public static string rd(string name) {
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

        public static ObjectList nJ(string text, string separators) {
            if (separators == null) {
                separators = " ,\t";
            }
            ObjectList list = new ObjectList();
            string current = "";
            foreach (char c in text) {
                if (separators.IndexOf(c) >= 0) {
                    if (current.Length > 0) {
                        list.Add(current.Trim());
                        current = "";
                    }
                }
                else {
                    current += c;
                }
            }
            if (current.Length > 0) {
                list.Add(current.Trim());
            }
            return list;
        }
    }

    internal partial class ODataEntryDocument {
        public ODataEntryDocument(string name, bool caseSensitive, bool hashBased) : this(name) { }

        public void nG(ODataEntryDocument other, bool withParents) { CopyItems(other, withParents); }

        public void nJ(string name, string value) { Set(name, value); }

        public void nJ(string name, ObjectList values) {
            if (values == null) {
                DeleteSetting(name);
            }
            else {
                Set(name, values);
            }
        }

        public string i(string name, bool inherit) { return Get(name, inherit); }

        public ObjectList nq(string pattern, bool inherit) { return GetNames(pattern); }

        public ObjectList nM(string name, bool inherit) { return GetAll(name, inherit); }
    }
}
