// What 089's CallKeyword calls and no part held, read from the same places in its readable twin, 087's CallKeyword:
// ColumnDescriptor S/n/jnb/V (ParsedItemName's HasVersion, HasWildcard, FullName, ItemName); ODataEntryDocument W/H
// (AddParent, ClearParents: the parents an item reads on from, kept in its store), N (SetValues: the prefixes an
// unprefixed name is also read under, CallKeyword's ignoreprefix), nh (TrySetAttribute: false for a name that does not
// parse or holds a "*") and d (Clone); RequestContext yc (InvokeCallback), D (the run's variables, where a saved feed
// is kept under its cache URI), y/d (AddParameter/RemoveParameter: a call's HTTP settings by operation name without
// its query string) and X (ResolveService: a formatter by name through the engine's resolver of types, TypeResolver);
// HttpSettings (FeedOptions: the call's user, password, token, method, auth scheme, headers, proxy and TLS protocols);
// KeyFactory y (BuildQueryString; FeatureFlags.K, JB, rA, t and nF are in CallKeyword.Options.cs)
// and W (ResolveResource: a remote URL refused, any other name the operation of that name);
// OperationHandle (087's OperationCall: the operation resolved by its type name through TypeResolver on its first run,
// the query string's values as its inputs, whose parent is the caller's current input, run on the context with the
// call as its sink; an rsbcache:// name a saved feed, 087's CachedFeedCall); TemplateFormatter (087's Formatter: header, record, footer); GlobMatcher.C (a glob with case, for
// CaseKeyword's match mode 1, where N is the one without case).
using System;
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    internal sealed partial class ColumnDescriptor {
        public bool S { get { return IsMulti; } }

        public bool n { get { return IsWildcard; } }

        public string jnb { get { return FullName; } }

        public string V { get { return ItemName; } }
    }

    internal static partial class GlobMatcher {
        public static bool C(string text, string pattern) { return Matches(text, pattern); }
    }

    internal partial class ODataEntryDocument {
        public void W(ODataEntryDocument parent) {
            DataRow2.Store store = Entry.store;
            if (store.Parents == null) {
                store.Parents = new List<ODataEntryDocument>();
            }
            else if (store.Parents.Contains(parent)) {
                return;
            }
            store.Parents.Add(parent);
        }

        public void H() {
            if (Entry.store.Parents != null) {
                Entry.store.Parents.Clear();
            }
        }

        public void N(ObjectList prefixes) { Entry.store.Prefixes = prefixes; }

        /// <summary>The item that a read of name finds, as 087's lookups search: this item, an unprefixed name under each
        /// of its prefixes (name then reads the prefixed one), with inherit each parent in turn, the first that holds
        /// it; an item already on the way is not searched again (087's searching flag). None when no item holds it.</summary>
        internal ODataEntryDocument Find(ref string name, bool inherit) { return Find(ref name, inherit, new HashSet<ODataEntryDocument>()); }

        private ODataEntryDocument Find(ref string name, bool inherit, HashSet<ODataEntryDocument> seen) {
            if (!seen.Add(this)) {
                return null;
            }
            if (Entry.Dc(name) > 0) {
                return this;
            }
            if (Entry.store.Prefixes != null && name.IndexOf(':') == -1) {
                foreach (object prefix in Entry.store.Prefixes) {
                    if (Entry.Dc(prefix + ":" + name) > 0) {
                        name = prefix + ":" + name;
                        return this;
                    }
                }
            }
            if (inherit && Entry.store.Parents != null) {
                foreach (ODataEntryDocument parent in Entry.store.Parents) {
                    string candidate = name;
                    ODataEntryDocument holder = parent.Find(ref candidate, true, seen);
                    if (holder != null) {
                        name = candidate;
                        return holder;
                    }
                }
            }
            return null;
        }

        public bool nh(string name, string value) {
            ColumnDescriptor key = ColumnDescriptor.ParseItemName(name);
            if (key == null || key.IsWildcard) {
                return false;
            }
            if (key.IsMulti && key.VersionNumber > 0) {
                qa(key.QualifiedName, value, key.VersionNumber - 1);
            }
            else {
                WriteSetting(key.QualifiedName, value);
            }
            return true;
        }

        public static ODataEntryDocument d(ODataEntryDocument source, bool withParents) {
            ODataEntryDocument copy = new ODataEntryDocument(source.Name);
            copy.CopyItems(source, false);
            copy.Entry.store.Prefixes = source.Entry.store.Prefixes;
            if (withParents && source.Entry.store.Parents != null) {
                copy.Entry.store.Parents = new List<ODataEntryDocument>(source.Entry.store.Parents);
            }
            return copy;
        }
    }

    internal sealed class RunVariables : Dictionary<string, object> {
        public void S(string name, object value) { this[name] = value; }
    }

    internal sealed partial class RequestContext {
        public readonly RunVariables D = new RunVariables();
        private readonly Dictionary<string, HttpSettings> httpParameters = new Dictionary<string, HttpSettings>();

        public void yc(ODataEntryDocument item) { InvokeCallback(item); }

        public void y(HttpSettings settings) { httpParameters[OperationName(settings.U)] = settings; }

        public void d(HttpSettings settings) { httpParameters.Remove(OperationName(settings.U)); }

        private static string OperationName(string url) {
            int query = url.IndexOf('?');
            return query == -1 ? url : url.Substring(0, query);
        }

        public TemplateFormatter X(string name) {
            Type type = name == null ? null : ((TypeResolver) TypeResolver.GetInstance()).ResolveType(name);
            if (type == null || !typeof(TemplateFormatter).IsAssignableFrom(type)) {
                throw new ConnectorException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
            }
            return (TemplateFormatter) Activator.CreateInstance(type, true);
        }
    }

    internal interface TemplateFormatter {
        string Lb(ODataEntryReader row, string[] parameters);

        string DU(ODataEntryReader row);

        string pn();
    }

    internal sealed class HttpSettings {
        public string U;
        public string jnu;
        public string T;
        public string M;
        public string N;
        public int D;
        public string H;
        public string a;
        public int W;
        public string C;
        public string L;
        public int J;
        public int jnw;
        public int l;
    }

    internal sealed class OperationHandle {
        private readonly string source;
        private CommandBase operation;

        public OperationHandle(string path) { source = path; }

        public void nV(RequestContext context, bool useStreams) {
            if (source.StartsWith("rsbcache://local/", StringComparison.OrdinalIgnoreCase)) {
                RunSavedFeed(context);
                return;
            }
            ODataEntryDocument inputs = new ODataEntryDocument();
            string name = KeyFactory.ParseQuery(source, inputs);
            if (operation == null) {
                Type type = ((TypeResolver) TypeResolver.GetInstance()).ResolveType(name);
                if (type == null || !typeof(CommandBase).IsAssignableFrom(type)) {
                    throw new ConnectorException("mirorel:load_operation", "The operation '" + name + "' could not be found.");
                }
                operation = (CommandBase) Activator.CreateInstance(type, true);
            }
            inputs.W(context.GetCurrentInput());
            context.ExecuteCallable(operation, inputs, null, null, null);
        }

        /// <summary>A feed a call saved (087's CachedFeedCall): its first record merged into the current data item, each
        /// other one handed to the sink as the current output item.</summary>
        private void RunSavedFeed(RequestContext context) {
            ObjectList entries = null;
            if (source.IndexOf("rsbcache://local/mem/") != -1) {
                object saved;
                context.D.TryGetValue(source, out saved);
                entries = saved as ObjectList;
            }
            else if (source.IndexOf("rsbcache://local/disk/") != -1) {
                string path = System.Net.WebUtility.UrlDecode(source.Substring("rsbcache://local/disk/".Length));
                RecordDiffer collector = new RecordDiffer(null, path);
                collector.V = path;
                collector.o = RecordDiffer.A;
                collector.d = 2;
                collector.N(context);
                entries = new ObjectList();
                for (int index = 0; index < collector.C(); index++) {
                    entries.Add(collector.C(index));
                }
            }
            else {
                throw new ConnectorException("mirorel:saved_feed", "The URL specified '" + source + "', is not a valid MelmeTro saved feed URL.");
            }
            if (entries == null) {
                throw new ConnectorException("mirorel:saved_feed", "The feed '" + source + "' is not one of the saved feeds.");
            }
            if (entries.Count > 0) {
                MergeWithParents(context.H(), (ODataEntryDocument) entries[0]);
                ODataEntryDocument output = context.v();
                for (int index = 1; index < entries.Count; index++) {
                    output.OUk("*");
                    MergeWithParents(output, (ODataEntryDocument) entries[index]);
                    context.InvokeCallback(output);
                }
            }
        }

        private static void MergeWithParents(ODataEntryDocument target, ODataEntryDocument source) {
            target.nG(source, true);
            if (source.Entry.store.Parents != null) {
                foreach (ODataEntryDocument parent in source.Entry.store.Parents) {
                    target.W(parent);
                }
            }
        }
    }

    internal static partial class KeyFactory {
        public static OperationHandle W(RequestContext context, string folder, string url) {
            if (string.IsNullOrEmpty(url)) {
                throw new ConnectorException("mirorel:url_check", "The URL was null or empty.");
            }
            string lower = url.ToLowerInvariant();
            if (lower.StartsWith("http://") || lower.StartsWith("https://")) {
                throw new ConnectorException("mirorel:engine", "This version of the MelmeTro Engine does not support remote (http) calls.");
            }
            return new OperationHandle(url);
        }

        /// <summary>The path before "?"; each key=value after it decoded and added to the inputs (a key without "=" an
        /// empty value, an empty key none).</summary>
        internal static string ParseQuery(string url, ODataEntryDocument inputs) {
            int query = url.IndexOf('?');
            if (query == -1) {
                return url;
            }
            foreach (string pair in url.Substring(query + 1).Split('&')) {
                string[] parts = pair.Split(new char[] { '=' }, 2);
                string key = System.Net.WebUtility.UrlDecode(parts[0]);
                if (key.Length > 0) {
                    inputs.Entry.Le(key, parts.Length > 1 ? System.Net.WebUtility.UrlDecode(parts[1]) : "");
                }
            }
            return url.Substring(0, query);
        }

        /// <summary>The item's own values as key=value pairs joined by "&amp;", keys sorted, both decoded.</summary>
        public static string y(ODataEntryDocument item) {
            List<string> keys = new List<string>(item.Entry.ps());
            keys.Sort(StringComparer.Ordinal);
            StringBuilder builder = new StringBuilder();
            foreach (string key in keys) {
                if (builder.Length > 0) {
                    builder.Append('&');
                }
                builder.Append(System.Net.WebUtility.UrlDecode(key)).Append('=').Append(System.Net.WebUtility.UrlDecode(item.Entry.Dq(key) ?? ""));
            }
            return builder.ToString();
        }
    }
}
