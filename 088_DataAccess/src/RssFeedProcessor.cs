/*
 * Turns feed files and MIRORELScript text into data the script engine runs. RssFeedProcessor sets
 * up the ExecutionContext and has its IFeedSource load. It gathers the results that reach
 * ApplyResult into items and, in merge mode, drops loaded entries whose rss:guid or rss:link
 * matches an entry kept earlier. FileFeedSource reads a whole file through the context's file
 * service and hands the decoded text to a FeedParser. MirorelScriptRunner feeds script text to a
 * ScriptParser that calls back into it, turns loose text into mirorel:print nodes and keeps the
 * finished tree in Document and Root. The element handlers run their children's handlers in order,
 * and IfElement and its fixed-operator subclasses choose between the children and the Else branch
 * from an expression or an attribute test.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace DataAccess
{
    internal sealed class RssFeedProcessor : IResultApplier
    {
        public string Label;

        /// <summary>
        /// When true, IsSameItem may match two items by rss:link if either one lacks rss:guid, and
        /// merge keys also record the link.
        /// </summary>
        public bool MatchByLink;

        private IFeedSource source;

        /// <summary>
        /// When true, Process skips both the xO call before loading and the matching o call in its
        /// finally block.
        /// </summary>
        public bool OmitHeader;

        /// <summary>
        /// Defaults to ModeNone, whose value 0 equals ModeMerge.
        /// </summary>
        public int InitialMode = ModeNone;

        /// <summary>
        /// ApplyResult passes each result to items.x, and merge mode replaces this list with a new
        /// one.
        /// </summary>
        private ObjectList items = new ObjectList();

        /// <summary>
        /// Process picks its path by value: 0, 1 and 3 load from the source, 2 loads nothing, and
        /// only 0 runs the merge step.
        /// </summary>
        public int mode = ModeAppend;

        /// <summary>
        /// After a merge, holds the list as it was loaded, before duplicates were dropped.
        /// </summary>
        private ObjectList previousItems = new ObjectList();

        private string path = "";

        /// <summary>
        /// The source comes from AttributeKeys.x with both strings, and e is also kept in path.
        /// </summary>
        public RssFeedProcessor(string d, string e)
        {
            path = e;
            source = AttributeKeys.x(d, e);
        }

        public RssFeedProcessor(ExecutionContext d, string e, string g)
        {
            path = g;
            source = AttributeKeys.i(d, e, g);
        }

        /// <summary>
        /// Reads from the given cache handler through a StreamItemSource, and path stays empty.
        /// </summary>
        public RssFeedProcessor(ExecutionContext d, string e, CacheHandlerBase g)
        {
            source = new StreamItemSource(g);
        }

        /// <summary>
        /// Guids decide when both items have one: differing guids mean different items even if
        /// their links match. Only when either side lacks a guid can equal rss:link values match,
        /// and then only if g is true. Two items with neither key never match.
        /// </summary>
        private bool IsSameItem(DataItem d, DataItem e, bool g) {
            var h = d.V("rss:guid", false);
            var j = e.V("rss:guid", false);
            var k = d.V("rss:link", false);
            var l = e.V("rss:link", false);
            if (h != null && j != null) {
                return h.Equals(j);
            }
            return k != null && l != null && g && k.Equals(l);
        }

        /// <summary>
        /// Each incoming result goes through DataItem.Y and then to items.x.
        /// </summary>
        public void ApplyResult(ExecutionContext d, DataItem e)
        {
            var g = DataItem.Y(e, false);
            items.x(g);
        }

        public ObjectList GetItems()
        {
            return items;
        }

        /// <summary>
        /// Uses a fresh, empty DataItem as e for Process.
        /// </summary>
        public void Run(ExecutionContext d)
        {
            Process(d, new DataItem());
        }

        /// <summary>
        /// Modes 0, 1 and 3 load. Before source.Load the context gets a new DataItem through xd, e
        /// through xK, an empty item through xO unless OmitHeader is set, and this processor
        /// through xy. The finally block makes the closing calls even when loading throws, and it
        /// calls o under the same OmitHeader test as xO so the two stay paired.
        /// </summary>
        public void Process(ExecutionContext d, DataItem e) {
            ObjectList g;
            if (mode == ModeMerge || mode == ModeAppend || mode == ModeUpdate) {
                var h = new DataItem();
                d.xd(h);
                d.xK(e);
                try {
                    if (!OmitHeader) {
                        d.xO(new DataItem());
                    }
                    d.xy(this);
                    source.Load(d, false);
                    // In update mode e is passed to items.Y only when items.f() is above 0; in the
                    // other loading modes it always is.
                    if (mode != ModeUpdate || items.f() > 0) {
                        items.Y(e, 0);
                    }
                }
                finally {
                    d.h();
                    d.a();
                    d.f();
                    if (!OmitHeader) {
                        d.o();
                    }
                }
            }
            g = null;
            // Merge passes previousItems.h(0) to items.Y, then keeps each later entry that
            // IsSameItem cannot match against g, a key list that starts with a rss:treatas marker.
            // Each kept entry adds to g a DataItem holding only its guid, and its link when
            // MatchByLink is set, so later duplicates are dropped. For example, entries with guids
            // 1, 2, 1 in turn keep the first two and drop the third. An entry with neither key
            // adds nothing to g and so never blocks a later entry.
            if (mode == ModeMerge) {
                previousItems = items;
                items = new ObjectList();
                g = items;
                // g is the empty list just created, and items is created again so that kept
                // entries and keys go to separate lists.
                items = new ObjectList();
                items.Y(previousItems.h(0), 0);
                var j = new DataItem();
                j.SetValueOrThrow("rss:treatas", "");
                if (g.f() > 0) {
                    g.Remove(0);
                }
                g.Y(j, 0);
                for (var k = 1; k < previousItems.f(); k++)
                {
                    var l = (DataItem)previousItems.h(k);
                    var p = false;
                    // The forward scan from k and the backward scan from k - 1 together cover
                    // every entry of g from index 1 up, so the marker at index 0 is never
                    // compared. The s < g.f() test skips starting points past the end of g.
                    for (var r = k; r < g.f(); r++) {
                        if (IsSameItem(l, (DataItem)g.h(r), MatchByLink)) {
                            p = true;
                            break;
                        }
                    }
                    if (!p) {
                        for (var s = k - 1; s >= 1 && s < g.f(); s--) {
                            if (IsSameItem(l, (DataItem)g.h(s), MatchByLink)) {
                                p = true;
                                break;
                            }
                        }
                    }
                    if (!p) {
                        items.Add(l);
                        var u = new DataItem();
                        var v = false;
                        if (l.U("rss:guid") != null) {
                            u.SetValue("rss:guid", l.U("rss:guid"));
                            v = true;
                        }
                        if (l.U("rss:link") != null && MatchByLink) {
                            u.SetValue("rss:link", l.U("rss:link"));
                            v = true;
                        }
                        if (v) {
                            g.Add(u);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any exception from items.h or from the cast gives null instead of propagating.
        /// </summary>
        public DataItem GetItem(int d) {
            try {
                return (DataItem) items.h(d);
            }
            catch (Exception) {
                return null;
            }
        }

        public int GetItemCount() {
            return items.f();
        }

        /// <summary>
        /// Mode values are compared only by number, so ModeSkip acts exactly like ModeAppend and
        /// ModeNone like ModeMerge. The fields are static and not readonly, so assigning one
        /// changes how Process reads mode for every instance.
        /// </summary>
        public static int ModeSkip = 1;

        public static int ModeAppend = 1;

        public static int ModeReplace = 2;

        public static int ModeUpdate = 3;

        public static int ModeMerge = 0;

        public static int ModeNone = 0;
    }

    /// <summary>
    /// Feed source for a single file, whose path is basePath followed directly by subPath with
    /// nothing inserted between them.
    /// </summary>
    internal sealed class FileFeedSource : IFeedSource
    {
        private FeedParser parser;

        private string subPath = "";

        private string basePath = "";

        public FileFeedSource(string a)
        {
            basePath = a;
        }

        /// <summary>
        /// Takes effect at the next Load, which joins it to basePath as given, so "feeds/" and
        /// "news.xml" give "feeds/news.xml".
        /// </summary>
        public void SetSubPath(string a)
        {
            this.subPath = a;
        }

        /// <summary>
        /// Opens the path through the context's "file.service" and reads it to the end before
        /// parsing. A non-null parser.Y() after parsing becomes a ProviderException carrying
        /// parser.i(). An IOException becomes a mirorel:call ProviderException that names the path.
        /// The stream is closed in finally, and a failing close is ignored.
        /// </summary>
        public void Load(ExecutionContext a, bool b) {
            var d = basePath + this.subPath;
            StreamWrapper e = null;
            try {
                var f = new byte[2048];
                var g = 0;
                var h = (string) d;
                e = (StreamWrapper) ((IServiceLocator) a.xl("file.service")).HL(h, "r", false);
                // A new parser is made on every call, so nothing carries over from an earlier
                // Load.
                parser = new FeedParser(a);
                // Read returns -1 at the end of the stream. Chunks of up to 2048 bytes are
                // collected, then decoded and fed to the parser as a whole.
                var m = new System.IO.MemoryStream();
                while ((g = e.Read(f)) != -1)
                {
                    m.Write(f, 0, g);
                }
                var n = m.ToArray();
                var j = StringSplitter.g(n, 0, n.Length);
                parser.Y(j);
                if (parser.Y() != null)
                {
                    throw new ProviderException(parser.Y(), parser.i());
                }
            }
            catch (System.IO.IOException k) {
                throw new ProviderException("mirorel:call", "The feed file " + d + " could not be read because of the following error. " + ErrorFormatter.a(k));
            } finally {
                try {
                    if (e != null) {
                        e.CloseStream();
                    }
                }
                catch (System.IO.IOException) {}
            }
        }

        /// <summary>
        /// Always throws, because file sources give no feed info.
        /// </summary>
        public FeedInfo GetInfo(ExecutionContext a)
        {
            throw new ProviderException("info_not_available", "Info is not available for file calls.");
        }
    }

    /// <summary>
    /// Serves as both callback arguments of the ScriptParser it creates. It turns text events into
    /// mirorel:print nodes under parser.jug and collects ProviderException messages in errors,
    /// which ParseScript checks after the whole text has been fed.
    /// </summary>
    internal sealed class MirorelScriptRunner : IScriptWriter, IRecordSource
    {
        /// <summary>
        /// Print node that AddPrintNode extends while parser.jug is still lastParent. AddColumn,
        /// FlushWrites and CommitChanges set it to null so that following text starts a new node.
        /// </summary>
        private CompiledScript lastPrint;

        /// <summary>
        /// Collected callback failures. ParseScript resets this to empty at its start, and any
        /// non-empty value makes parsing fail.
        /// </summary>
        private string errors;

        private ParseNode lastParent;

        public ParseNode Document;

        public ScriptElement Root;

        /// <summary>
        /// When true, ParseScript surrounds the text with an opening and a closing mirorel:script
        /// tag that declares the namespace.
        /// </summary>
        public bool EmitRootTag = true;

        private string fileName;

        private string scriptDirectory;

        private ScriptParser parser;

        /// <summary>
        /// Set after text or a markup print node is emitted; AddColumn and AddIndex then run
        /// FlushPendingLine first.
        /// </summary>
        private bool hasPendingText;

        private TextBuffer textBuffer = new TextBuffer();

        private bool strict;

        private string scriptText = "";

        private string charset;

        /// <summary>
        /// AddIndex turns this off for names accepted by InfoProvider.l.g, and AddColumn and
        /// ParseScript turn it back on. While it is off, AppendText drops its text.
        /// </summary>
        private bool acceptText = true;

        /// <summary>
        /// With a name, fileName comes from AttributeKeys.CG and scriptDirectory from fileName
        /// through AttributeKeys.D; a null name leaves both null.
        /// </summary>
        public MirorelScriptRunner(string b) {
            if (b != null)
            {
                fileName = AttributeKeys.CG(null, b);
                scriptDirectory = AttributeKeys.D(fileName);
            }
            lastParent = null;
            lastPrint = null;
        }

        public MirorelScriptRunner(string b, string d) {
            fileName = b;
            scriptDirectory = d;
            lastParent = null;
            lastPrint = null;
        }

        public ScriptElement GetRecordInfo() {
            return Root;
        }

        /// <summary>
        /// scriptDirectory is given to b.s.h before Root runs, and b.s.Xty is called in finally
        /// under the same null test, so the two calls pair even when Root throws. A null Root runs
        /// nothing.
        /// </summary>
        public void BindRecord(ExecutionContext b) {
            try {
                if (scriptDirectory != null) {
                    b.s.h(scriptDirectory);
                }
                if (Root != null) {
                    Root.HandleQuery(b);
                }
            } finally {
                if (scriptDirectory != null) {
                    b.s.Xty();
                }
            }
        }

        /// <summary>
        /// When AttributeKeys.o(charset) is true the text is read through AttributeKeys.o with
        /// ExplicitNullMarker.w, otherwise through AttributeKeys.R with charset. Either way it goes
        /// to ParseScript without a prefix or suffix.
        /// </summary>
        private void ParseFromFile(string b) {
            string d = null;
            if (AttributeKeys.o(charset)) {
                d = AttributeKeys.o(null, b, ExplicitNullMarker.w);
            }
            else
            {
                d = AttributeKeys.R(null, b, charset);
            }
            ParseScript(scriptDirectory, b, d, null, null);
        }

        /// <summary>
        /// Emits the buffer up to its last "\n", leaving out that newline and any "\r" right before
        /// it; for "x\r\n" the end index passed to StringSlicer.i is 1, not 2. Without any "\n" the
        /// whole buffer is emitted.
        /// </summary>
        private void FlushPendingLine() {
            var b = textBuffer.LastIndexOf2("\n");
            string d = null;
            if (b != -1) {
                if (b > 0 && textBuffer.Y(b - 1) == '\r') {
                    b--;
                }
                d = StringSlicer.i(textBuffer, 0, b);
            }
            else
            {
                d = textBuffer.ToString();
            }
            AddPrintNode(d);
        }

        /// <summary>
        /// Adds text under parser.jug. While jug is still lastParent and a print node exists, the
        /// text goes into that node through lastPrint.i, so several text events make one node.
        /// Otherwise a new mirorel:print ParseNode is built holding b, passed to ScriptExecutor.b,
        /// attached through d.x and remembered. Failures are recorded in errors instead of being
        /// thrown, and a null jug drops the text.
        /// </summary>
        private void AddPrintNode(string b) {
            try {
                var d = parser.jug;
                if (d == null)
                {
                    return;
                }
                if (lastParent == d && lastPrint != null)
                {
                    lastPrint.i(b);
                    return;
                }
                var e = new ParseNode(d, "http://www.melmetro.com/ns?MirorelOps/v2/", "mirorel:print", "mirorel", "print", new ObjectList(), new ObjectList(), -1, -1, parser, parser.jus);
                e.jvb.Append(b);
                ScriptExecutor.b(e);
                d.x(e);
                lastParent = d;
                lastPrint = (CompiledScript) e.jve;
            }
            catch (ProviderException g) {
                errors = errors + "Code: " + g.GetErrorCode() + "\nMessage: " + ErrorFormatter.a(g) + "\n";
            }
        }

        /// <summary>
        /// Text added by ClearBuffer since the last truncation is emitted together with b, and then
        /// the buffer is emptied. Null or empty text, or any text while acceptText is off, is
        /// ignored and leaves hasPendingText unchanged.
        /// </summary>
        public void AppendText(string b) {
            if (!acceptText || b == null || b.Length == 0) {
                return;
            }
            textBuffer.Append(b);
            AddPrintNode(textBuffer.ToString());
            hasPendingText = true;
            textBuffer.Truncate(0);
        }

        public void AppendLine(string b) {}

        /// <summary>
        /// Flushes pending text, resets the text state and turns acceptText back on. It then runs
        /// ScriptExecutor.b on parser.jug and drops lastPrint so that text after this event gets
        /// its own print node. Failures go to errors in a code -- details -- message form.
        /// </summary>
        public void AddColumn(string b, string d, string e, bool g) {
            if (hasPendingText && acceptText) {
                FlushPendingLine();
            }
            acceptText = true;
            textBuffer.Truncate(0);
            hasPendingText = false;
            var h = parser.jug;
            try {
                ScriptExecutor.b(h);
                if (lastPrint != null) {
                    lastPrint = null;
                }
            }
            catch (ProviderException j) {
                errors = errors + j.GetErrorCode() + " -- " + j.GetDetails() + " -- " + ErrorFormatter.a(j) + "\n";
            }
        }

        public void RemoveItem(string b) {}

        public void SetValueAt(int b, string d) {}

        public void SetValues(string b, string[] d) {}

        /// <summary>
        /// Appends b to textBuffer without emitting it; the next AppendText or FlushPendingLine
        /// emits it.
        /// </summary>
        public void ClearBuffer(string b) {
            textBuffer.Append(b);
        }

        /// <summary>
        /// Emits b wrapped as "&lt;!" + b + "&gt;" in a print node of its own. Because lastPrint is
        /// cleared, later text is never merged into it. An empty b or a null parser.jug does
        /// nothing.
        /// </summary>
        public void FlushWrites(string b) {
            if (b == null || b.Length == 0) {
                return;
            }
            var d = parser.jug;
            if (d == null) {
                return;
            }
            try {
                var e = new ParseNode(d, "http://www.melmetro.com/ns?MirorelOps/v2/", "mirorel:print", "mirorel", "print", new ObjectList(), new ObjectList(), -1, -1, parser, parser.jus);
                e.jvb.Append("<!" + b + ">");
                ScriptExecutor.b(e);
                d.x(e);
                lastPrint = null;
            }
            catch (ProviderException g) {
                errors = errors + "Code: " + g.GetErrorCode() + "\nMessage: " + ErrorFormatter.a(g) + "\n";
            }
            // Set even when building the node failed, so the next AddColumn or AddIndex still runs
            // FlushPendingLine.
            hasPendingText = true;
        }

        /// <summary>
        /// Works like FlushWrites but wraps b as "&lt;?" + b + "?&gt;".
        /// </summary>
        public void CommitChanges(string b) {
            if (b == null || b.Length == 0) {
                return;
            }
            var d = parser.jug;
            if (d == null) {
                return;
            }
            try {
                var e = new ParseNode(d, "http://www.melmetro.com/ns?MirorelOps/v2/", "mirorel:print", "mirorel", "print", new ObjectList(), new ObjectList(), -1, -1, parser, parser.jus);
                e.jvb.Append("<?" + b + "?>");
                ScriptExecutor.b(e);
                d.x(e);
                lastPrint = null;
            }
            catch (ProviderException g) {
                errors = errors + "Code: " + g.GetErrorCode() + "\nMessage: " + ErrorFormatter.a(g) + "\n";
            }
            hasPendingText = true;
        }

        public void RenameItem(string b, string d) {}

        /// <summary>
        /// Flushes pending text, then turns acceptText off when InfoProvider.l.g(d) is true; it
        /// stays off until the next AddColumn or ParseScript. The buffer is emptied either way.
        /// </summary>
        public void AddIndex(string b, string d, string e, bool g) {
            if (hasPendingText && acceptText) {
                FlushPendingLine();
            }
            if (InfoProvider.l.g(d)) {
                acceptText = false;
            }
            textBuffer.Truncate(0);
            hasPendingText = false;
        }

        public void SetOwner(string b, string d) {}

        /// <summary>
        /// A null or empty fileName, or any exception from RecordExists, gives false.
        /// </summary>
        public bool FileExists() {
            if (fileName == null || fileName.Equals(""))
            {
                return false;
            }
            IStorageProvider b = new FileSystemOpener(null);
            try {
                return b.RecordExists(fileName, "");
            }
            catch (Exception) {}
            return false;
        }

        /// <summary>
        /// Name and existence are checked first, so those cases fail with their own mirorel:parse
        /// messages before any read is tried.
        /// </summary>
        public void ParseFile() {
            if (fileName == null || fileName.Equals("")) {
                throw new ProviderException("mirorel:parse", "The script filename should be specified.");
            }
            if (!FileExists()) {
                throw new ProviderException("mirorel:parse", "The file '" + fileName + "' does not exist.");
            }
            ParseFromFile(fileName);
        }

        /// <summary>
        /// Feeds the parser, in order, the optional root tag, the prefix g, the body e, the suffix
        /// h and the closing tag. Callbacks made while feeding add to errors, which is checked once
        /// everything has been fed. Any exception, including the ProviderExceptions thrown here, is
        /// wrapped into one mirorel:parse error that carries the collected errors and the formatted
        /// exception.
        /// </summary>
        public void ParseScript(string b, string d, string e, string g, string h) {
            try {
                scriptDirectory = b;
                parser = new ScriptParser(this, this);
                parser.S(strict);
                parser.a(true);
                // A null file name is stored in parser.juv as an empty string.
                if (d == null)
                {
                    d = "";
                }
                parser.juv = d;
                parser.juw = b;
                ElementDefinition.n(parser);
                errors = "";
                scriptText = e;
                if (EmitRootTag) {
                    parser.U("<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:MIROREL=\"http://www.melmetro.com/ns?MirorelOps/v2/\">");
                }
                if (g != null) {
                    parser.U(g);
                }
                // jut and juu are captured after the root tag and prefix and just before the body,
                // so they hold parser.jus - 1 and parser.e as of the body's start.
                parser.jut = parser.jus - 1;
                parser.juu = parser.e;
                // Turned back on here so that an AddIndex from an earlier parse cannot make this
                // body's text be dropped.
                acceptText = true;
                parser.U(e);
                if (h != null) {
                    parser.U(h);
                }
                if (EmitRootTag) {
                    parser.U("</mirorel:script>");
                }
                if (!errors.Equals("")) {
                    throw new ProviderException("mirorel:parse", "\n" + errors);
                }
                ResolveRoot();
                if (Root == null) {
                    throw new ProviderException("mirorel:parse", "The MIRORELScript being parsed is not a well structured XML document.");
                }
            }
            catch (Exception j) {
                throw new ProviderException("mirorel:parse", "\n" + errors + "\n " + ErrorFormatter.a(j));
            }
        }

        /// <summary>
        /// After parser.J("/"), parser.jug becomes Document and its jve, cast to ScriptElement,
        /// becomes Root. A jve of another type makes the cast throw, which ParseScript wraps; a
        /// null jve leaves Root null and leads to the not-well-structured error.
        /// </summary>
        private void ResolveRoot()
        {
            parser.J("/");
            Document = parser.jug;
            Root = (ScriptElement)Document.jve;
        }
    }

    internal sealed class FinallyElement : IQueryHandler
    {
        private string name;

        private ParseNode node;

        internal static ElementDefinition Definition = new ElementDefinition("finally", "mirorel:finally", "api:finally", "arc:finally", System.Array.Empty<string>());

        /// <summary>
        /// Runs ScriptExecutor.b on node.x() first. The element is then accepted only when
        /// node.x().w() matches ForNode.jrj, TryElement.TryDefinition, KdI.o or
        /// ScriptElement.ScriptKeyword; anything else is a FormatterError at construction.
        /// </summary>
        public FinallyElement(ParseNode b)
        {
            node = b;
            name = Definition.Y(b);
            ScriptExecutor.b(node.x());
            if (!ForNode.jrj.g(node.x().w()) && !TryElement.TryDefinition.g(node.x().w()) && !KdI.o.g(node.x().w()) && !ScriptElement.ScriptKeyword.g(node.x().w())) {
                throw new FormatterError(GetHandlerName(), GetHandlerName() + " is not allowed as a child of " + node.x().Y() + ".", node);
            }
        }

        /// <summary>
        /// Gives the context node.L through xj and this handler through p, then runs each child's
        /// handler in order, skipping children whose jve is null. A ProviderException is reported
        /// through D and rethrown, and C(this) runs in finally on every path, so p and C always
        /// pair.
        /// </summary>
        public void HandleQuery(ExecutionContext b) {
            b.xj(node.L);
            b.p(this);
            try {
                var d = node.l().C();
                while (d.XtN()) {
                    var e = (IQueryHandler) ((ParseNode)d.XtX()).jve;
                    if (e != null) {
                        e.HandleQuery(b);
                    }
                }
            } catch (ProviderException f) {
                b.D(this, f);
                throw;
            } finally {
                b.C(this);
            }
        }

        public string GetHandlerName() {
            return name;
        }

        /// <summary>
        /// A CodeEmitter2 gets the handler name and then each child's commands in order; any other
        /// emitter gets only the name through p.
        /// </summary>
        public void HandleCommand(CodeEmitter b)
        {
            if (b is CodeEmitter2)
            {
                EmitCode((CodeEmitter2)b);
                return;
            }
            b.p(GetHandlerName());
        }

        private void EmitCode(CodeEmitter2 b)
        {
            b.q(GetHandlerName()).b();
            var d = node.l().C();
            while (d.XtN())
            {
                var e = (IQueryHandler) ((ParseNode)d.XtX()).jve;
                if (e != null)
                {
                    e.HandleCommand(b);
                }
            }
        }
    }

    internal sealed class FirstElement : IQueryHandler
    {
        private string name;

        private ParseNode node;

        internal static ElementDefinition Definition = new ElementDefinition("first", "mirorel:first", "api:first", "arc:first", System.Array.Empty<string>());

        /// <summary>
        /// Valid only when node.x().jve is a ForNode or EnumerateNode and the element has no
        /// attributes, with a null X also counting as none. Either failure is a FormatterError.
        /// </summary>
        public FirstElement(ParseNode a)
        {
            node = a;
            name = Definition.Y(a);
            ScriptExecutor.b(node.x());
            if (!(node.x().jve is ForNode) && !(node.x().jve is EnumerateNode)) {
                throw new FormatterError(GetHandlerName(), GetHandlerName() + " can only be within " + ElementDefinition.D(GetHandlerName(), "call") + " or " + ElementDefinition.D(GetHandlerName(), "enum") + ".", node);
            }
            if (a.X != null && a.X.f() != 0) {
                throw new FormatterError(GetHandlerName(), GetHandlerName() + " should not have any attributes.", node);
            }
        }

        /// <summary>
        /// Runs the children in order with the same xj, p, D and C calls as
        /// FinallyElement.HandleQuery.
        /// </summary>
        public void HandleQuery(ExecutionContext a) {
            a.xj(node.L);
            a.p(this);
            try {
                var b = node.l().C();
                while (b.XtN()) {
                    var d = (IQueryHandler) ((ParseNode)b.XtX()).jve;
                    if (d != null) {
                        d.HandleQuery(a);
                    }
                }
            } catch (ProviderException e) {
                a.D(this, e);
                throw;
            } finally {
                a.C(this);
            }
        }

        public string GetHandlerName() {
            return name;
        }

        /// <summary>
        /// Emits like FinallyElement: the name and then the children for a CodeEmitter2, and only
        /// the name otherwise.
        /// </summary>
        public void HandleCommand(CodeEmitter a)
        {
            if (a is CodeEmitter2)
            {
                EmitCode((CodeEmitter2)a);
                return;
            }
            a.p(GetHandlerName());
        }

        private void EmitCode(CodeEmitter2 a)
        {
            a.q(GetHandlerName()).b();
            var b = node.l().C();
            while (b.XtN())
            {
                var d = (IQueryHandler) ((ParseNode)b.XtX()).jve;
                if (d != null)
                {
                    d.HandleCommand(a);
                }
            }
        }
    }

    /// <summary>
    /// Its children run only when Matches is true, and the fields set by the constructors decide
    /// how Evaluate tests.
    /// </summary>
    internal class IfElement : IQueryHandler, IVisitor
    {
        private string name;

        protected internal FormatString Attr;

        protected internal string Action;

        protected internal IQueryHandler Else;

        protected internal FormatString Item;

        protected internal FormatString Value;

        protected internal FormatString Expression;

        protected internal ParseNode element;

        /// <summary>
        /// Default test when no operator attribute is given; each subclass sets its own fixed
        /// value.
        /// </summary>
        protected internal string Operator = "notnull";

        /// <summary>
        /// Static and keyed only by the rendered expression text, so any IfElement that renders the
        /// same text reuses the first stored result. Evaluate passes a null context to the
        /// expression.
        /// </summary>
        private static LruCache<string, bool> expressionCache = new LruCache<string, bool>();

        internal static ElementDefinition Definition = new ElementDefinition("if", "mirorel:if", "api:if", "arc:if", System.Array.Empty<string>());

        /// <summary>
        /// Leaves every test field null; each subclass calls this implicitly and then sets element
        /// and its own fields.
        /// </summary>
        public IfElement()
        {
            name = Definition.E("");
        }

        /// <summary>
        /// Each attribute name is tested with StringSlicer.o against the six known names, and any
        /// other name throws FormatterError. At least one of attr or exp is required.
        /// </summary>
        public IfElement(ParseNode a)
        {
            element = a;
            name = Definition.Y(a);
            this.Else = null;
            var b = 0;
            var d = element.X.C();
            while (d.XtN())
            {
                var g = (AttributeEntry) d.XtX();
                var e = g.Y();
                var f = g.q();
                if (StringSlicer.o(e, "attr"))
                {
                    Attr = new FormatString(f, element);
                }
                else if (StringSlicer.o(e, "value"))
                {
                    Value = new FormatString(f, element);
                }
                else if (StringSlicer.o(e, "action"))
                {
                    Action = f;
                }
                else if (StringSlicer.o(e, "item"))
                {
                    Item = new FormatString(f, element);
                }
                else if (StringSlicer.o(e, "operator"))
                {
                    Operator = StringUtil.aw(f);
                }
                else if (StringSlicer.o(e, "exp"))
                {
                    Expression = new FormatString(f, element);
                }
                else
                {
                    throw new FormatterError(name, "Unknown attribute " + e + ".", element);
                }
                b++;
            }
            if (Attr == null && Expression == null) {
                throw new FormatterError(name, "Attribute 'attr' or 'exp' must be specified for " + name + ".", element);
            }
        }

        /// <summary>
        /// The four string operators compare directly. For lessthan and greaterthan both sides are
        /// parsed as doubles, so "9" lessthan "10" is true. If either side fails to parse, string
        /// CompareTo decides instead, so "b" greaterthan "a" is true. Any other operator, such as
        /// null or notnull, returns false.
        /// </summary>
        private bool Compare(string a, string b) {
            var d = false;
            if (Operator.Equals("equals")) {
                return a.Equals(b);
            }
            if (Operator.Equals("equalsignorecase")) {
                return StringSlicer.o(a, b);
            }
            if (Operator.Equals("notequals")) {
                return !a.Equals(b);
            }
            if (Operator.Equals("notequalsignorecase")) {
                return !StringSlicer.o(a, b);
            }
            try {
                var e = double.Parse(a);
                var f = double.Parse(b);
                if (Operator.Equals("lessthan")) {
                    if (e < f) {
                        return true;
                    }
                }
                else
                {
                    if (Operator.Equals("greaterthan") && e > f) {
                        return true;
                    }
                }
            }
            catch (Exception) {
                if (Operator.Equals("lessthan")) {
                    if (a.CompareTo(b) < 0) {
                        d = true;
                    }
                }
                else
                {
                    if (Operator.Equals("greaterthan") && a.CompareTo(b) > 0)
                    {
                        d = true;
                    }
                }
            }
            return d;
        }

        /// <summary>
        /// When Matches holds, the children run first, and then an action of break or continue is
        /// thrown as BreakException or ScriptSkipException, so the children's effects stand.
        /// Otherwise only Else runs, if one is set. Context calls follow the same xj, p, D and C
        /// pattern as FinallyElement.
        /// </summary>
        public virtual void HandleQuery(ExecutionContext a) {
            a.xj(element.L);
            a.p(this);
            try {
                if (Matches(a)) {
                    var b = element.l().C();
                    while (b.XtN()) {
                        var d = (IQueryHandler) ((ParseNode)b.XtX()).jve;
                        if (d != null) {
                            d.HandleQuery(a);
                        }
                    }
                    if (Action != null) {
                        if (StringSlicer.o(Action, "break")) {
                            throw new BreakException(element);
                        }
                        if (StringSlicer.o(Action, "continue")) {
                            throw new ScriptSkipException(element);
                        }
                    }
                }
                else {
                    if (Else != null) {
                        Else.HandleQuery(a);
                    }
                }
            } catch (ProviderException e) {
                a.D(this, e);
                throw;
            } finally {
                a.C(this);
            }
        }

        /// <summary>
        /// Subclasses may override this; the default delegates to the static Evaluate.
        /// </summary>
        protected internal virtual bool Matches(ExecutionContext a)
        {
            return Evaluate(this, a);
        }

        /// <summary>
        /// With exp set, the attribute fields are ignored and the result comes from the expression
        /// alone. Otherwise the result comes from the item and attribute named by Item and Attr and
        /// from Operator.
        /// </summary>
        public static bool Evaluate(IfElement a, ExecutionContext b) {
            var d = false;
            if (a.Expression != null) {
                var e = a.Expression.Render(b);
                // An empty rendering yields false without touching the cache.
                if (!StringUtil.IsNullOrEmpty(e)) {
                    bool[] f = new bool[1];
                    if (expressionCache.TryGetValue(e, f)) {
                        d = f[0];
                    }
                    else {
                        DataAccess.Expression g = null;
                        try {
                            g = DataAccess.Expression.ParseWithFlags(e, 1);
                        }
                        catch (ExpressionException h) {
                            throw new FormatterError(a.GetHandlerName(), "Cannot parse expression: " + e + ". Error: " + StringUtil.sw(h), a.element);
                        }

                        // A null parse result caches nothing and yields false. The evaluated
                        // string is read through StringUtil.Id; when that throws
                        // TimeParseException, any non-empty string counts as true.
                        if (g != null) {
                            string i = null;
                            try {
                                i = g.EvaluateToString(null);
                            }
                            catch (ExpressionException j) {
                                throw new FormatterError(a.GetHandlerName(), "Failed to eval expression: " + e + ". Error: " + StringUtil.sw(j), a.element);
                            }
                            try {
                                d = StringUtil.Id(i, false);
                            }
                            catch (TimeParseException) {
                                d = !StringUtil.IsNullOrEmpty(i);
                            }
                            expressionCache.Put(e, d);
                        }
                    }
                }
            }
            else {
                DataItem k = null;
                string l = null;
                if (a.Item != null)
                {
                    k = b.xT(a.Item.Render(b));
                }
                // An attr containing '.' names both the item and the attribute and overrides Item,
                // so "feed.title" looks up item "feed" and attribute "title". Without a dot the
                // whole text is the attribute name, and the item comes from b.l() unless Item was
                // given.
                if (a.Attr != null) {
                    int m = -1;
                    if ((m = a.Attr.Render(b).IndexOf('.')) != -1) {
                        k = b.xT(a.Attr.Render(b).Substring(0, m));
                        l = a.Attr.Render(b).Substring(m + 1);
                    }
                    else
                    {
                        l = a.Attr.Render(b);
                        if (a.Item == null)
                        {
                            k = b.l();
                        }
                    }
                }
                // When k is null, null is true, hasvalue and notnull are false, and any other
                // operator throws.
                if (k == null) {
                    if (a.Operator.Equals("null")) {
                        d = true;
                    }
                    else if (a.Operator.Equals("hasvalue")) {
                        d = false;
                    }
                    else if (!a.Operator.Equals("notnull")) {
                        string n = "";
                        if (a.Item != null) {
                            n = "Item " + a.Item.Render(b);
                        }
                        else if (a.Attr != null)
                        {
                            n = "Attribute " + a.Attr.Render(b);
                        }
                        throw new FormatterError(a.GetHandlerName(), n + " does not exist, only null and notnull operators can be evaluated.", a.element);
                    }
                }
                else
                {
                    if (l != null) {
                        string o = null;
                        int q = k.g(l);
                        string r = a.Value != null ? a.Value.Render(b) : null;
                        // Once q > 0 and the value renders non-null, Compare decides for every
                        // operator, so null and notnull yield false here.
                        if (q > 0 && r != null) {
                            o = k.U(l);
                            d = a.Compare(o, r);
                        }
                        else if (a.Operator.Equals("null")) {
                            if (q == 0) {
                                d = true;
                            }
                        }
                        else if (a.Operator.Equals("notnull")) {
                            if (q > 0) {
                                d = true;
                            }
                        }
                        else if (a.Operator.Equals("hasvalue")) {
                            o = k.U(l);
                            if (o != null && !o.Equals("")) {
                                d = true;
                            }
                        }
                        else {
                            // Any other operator without both q > 0 and a value throws
                            // FormatterError.
                            if (q > 1) {
                                throw new FormatterError(a.GetHandlerName(), "The attribute '" + l + "' has more than one value. It cannot be compared with a single value.", a.element);
                            }
                            if (o == null) {
                                throw new FormatterError(a.GetHandlerName(), "The attribute '" + l + "' does not exist.", a.element);
                            }
                            throw new FormatterError(a.GetHandlerName(), "The value '" + a.Value + "' against which the attribute '" + l + "' was being compared evaluates to null.", a.element);
                        }
                    }
                    else if (a.Operator.Equals("notnull")) {
                        d = true;
                    }
                    else if (!a.Operator.Equals("null")) {
                        throw new FormatterError(a.GetHandlerName(), "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.", a.element);
                    }
                }
            }
            return d;
        }

        /// <summary>
        /// An ElseNode is passed to element.a and then kept as Else. HandleQuery runs it when
        /// Matches fails, and EmitCode emits it as the else branch. Other nodes are ignored.
        /// </summary>
        public void Visit(ParseNode a)
        {
            if (a.jve is ElseNode)
            {
                element.a(a);
                Else = (ElseNode)a.jve;
            }
        }

        public virtual string GetHandlerName()
        {
            return name;
        }

        public void HandleCommand(CodeEmitter a)
        {
            if (a is CodeEmitter2)
            {
                EmitCode((CodeEmitter2)a);
                return;
            }
            a.p(GetHandlerName());
        }

        /// <summary>
        /// Writes an if statement whose condition comes from EmitHeader, then the children's code,
        /// then the break or continue throw after them as in HandleQuery. An else block holding
        /// Else's code follows when Else is set, and a closing brace ends the statement.
        /// </summary>
        private void EmitCode(CodeEmitter2 a)
        {
            if (element != null)
            {
                a.g(element).b();
            }
            EmitHeader(a);
            var b = element.l().C();
            while (b.XtN())
            {
                var d = (IQueryHandler) ((ParseNode)b.XtX()).jve;
                if (d != null)
                {
                    d.HandleCommand(a);
                }
            }
            if (Action != null)
            {
                if (StringSlicer.o(Action, "break"))
                {
                    a.E("throw new MIRORELBreakException(null)").E();
                }
                if (StringSlicer.o(Action, "continue"))
                {
                    a.E("throw new MIRORELContinueException(null)").E();
                }
            }
            if (Else != null)
            {
                a.x().E("} else {").b().p();
                Else.HandleCommand(a);
            }
            a.x().E("}").b();
        }

        /// <summary>
        /// The condition is a MIRORELIfKeyWord.Exec call built from a.a, given the handler name and
        /// every test field, followed by a.h().
        /// </summary>
        protected internal virtual void EmitHeader(CodeEmitter2 a)
        {
            a.E("if (MIRORELIfKeyWord.Exec(");
            a.a("MIRORELIfKeyWord", new object[] { GetHandlerName(), Item, Attr, Operator, Value, Expression, Action }).E(", ");
            a.h().E(")) {").b().p();
        }
    }

    internal sealed class EqualsElement : IfElement
    {
        /// <summary>
        /// Kept apart from IfElement's name, which the implicit base constructor sets; the
        /// GetHandlerName override makes messages and emitted code use this one.
        /// </summary>
        private string name;

        internal static ElementDefinition Definition = new ElementDefinition("equals", "mirorel:equals", "api:equals", "arc:equals", new[] { "equal" });

        /// <summary>
        /// Accepts only attr, action, item, value and case, so exp and operator are rejected as
        /// unknown. Operator is fixed to equals, or to equalsignorecase when case is ignore or
        /// insensitive, and both attr and value are required.
        /// </summary>
        public EqualsElement(ParseNode a)
        {
            element = a;
            name = Definition.Y(a);
            this.Else = null;
            var b = 0;
            string d = null;
            var e = element.X.C();
            while (e.XtN())
            {
                var h = (AttributeEntry) e.XtX();
                var f = h.Y();
                var g = h.q();
                if (StringSlicer.o(f, "attr"))
                {
                    Attr = new FormatString(g, element);
                }
                else if (StringSlicer.o(f, "action"))
                {
                    Action = g;
                }
                else if (StringSlicer.o(f, "item"))
                {
                    Item = new FormatString(g, element);
                }
                else if (StringSlicer.o(f, "value"))
                {
                    Value = new FormatString(g, element);
                }
                else if (StringSlicer.o(f, "case"))
                {
                    d = g;
                }
                else
                {
                    throw new FormatterError(name, "Unknown attribute " + f + ".", element);
                }
                b++;
            }
            Operator = "equals";
            if (d != null) {
                if (StringSlicer.o(d, "ignore") || StringSlicer.o(d, "insensitive"))
                {
                    Operator = "equalsignorecase";
                }
            }
            if (Attr == null || Value == null) {
                throw new FormatterError(name, "Attribute 'attr' and 'value' must be specified for " + name + ".", element);
            }
        }

        public override string GetHandlerName()
        {
            return name;
        }
    }

    internal sealed class ExistElement : IfElement
    {
        internal static ElementDefinition Definition3 = new ElementDefinition("exist", "mirorel:exist", "api:exist", "arc:exist", new[] { "exists", "notnull" });

        private string name;

        /// <summary>
        /// Accepts attr, action and item only, and fixes the operator to notnull. Either attr or
        /// item is enough, so an item given alone tests only that the item is found.
        /// </summary>
        public ExistElement(ParseNode a)
        {
            element = a;
            name = Definition3.Y(a);
            this.Else = null;
            var b = element.X.C();
            while (b.XtN())
            {
                var f = (AttributeEntry) b.XtX();
                var d = f.Y();
                var e = f.q();
                if (StringSlicer.o(d, "attr"))
                {
                    Attr = new FormatString(e, element);
                }
                else if (StringSlicer.o(d, "action"))
                {
                    Action = e;
                }
                else if (StringSlicer.o(d, "item"))
                {
                    Item = new FormatString(e, element);
                }
                else
                {
                    throw new FormatterError(name, "Unknown attribute " + d + ".", element);
                }
            }
            Operator = "notnull";
            if (Attr == null && Item == null) {
                throw new FormatterError(name, "Attribute 'attr' must be specified for " + name + ".", element);
            }
        }

        public override string GetHandlerName()
        {
            return name;
        }
    }

        internal sealed class NotEqualsElement : IfElement
    {
        internal static ElementDefinition Definition2 = new ElementDefinition("notequals", "mirorel:notequals", "api:notequals", "arc:notequals", new[] { "notequal" });

        private string name;

        /// <summary>
        /// Mirrors EqualsElement with notequals, or notequalsignorecase when case is ignore or
        /// insensitive; attr and value are both required.
        /// </summary>
        public NotEqualsElement(ParseNode a)
        {
            element = a;
            name = Definition2.Y(a);
            this.Else = null;
            var b = 0;
            string d = null;
            var e = element.X.C();
            while (e.XtN())
            {
                var h = (AttributeEntry) e.XtX();
                var f = h.Y();
                var g = h.q();
                if (StringSlicer.o(f, "attr"))
                {
                    Attr = new FormatString(g, element);
                }
                else if (StringSlicer.o(f, "value"))
                {
                    Value = new FormatString(g, element);
                }
                else if (StringSlicer.o(f, "item"))
                {
                    Item = new FormatString(g, element);
                }
                else if (StringSlicer.o(f, "action"))
                {
                    Action = g;
                }
                else if (StringSlicer.o(f, "case"))
                {
                    d = g;
                }
                else
                {
                    throw new FormatterError(name, "Unknown attribute " + f + ".", element);
                }
                b++;
            }
            Operator = "notequals";
            if (d != null) {
                if (StringSlicer.o(d, "ignore") || StringSlicer.o(d, "insensitive"))
                {
                    Operator = "notequalsignorecase";
                }
            }
            if (Attr == null || Value == null) {
                throw new FormatterError(name, "Attribute 'attr' and 'value' must be specified for " + name + ".", element);
            }
        }

        public override string GetHandlerName()
        {
            return name;
        }
    }

    internal sealed class NotExistElement : IfElement
    {
        internal static ElementDefinition Definition4 = new ElementDefinition("notexist", "mirorel:notexist", "api:notexist", "arc:notexist", new[] { "notexists", "null" });

        private string name;

        /// <summary>
        /// Like ExistElement but with the operator fixed to null. It matches when the item is not
        /// found or the attribute's q is 0, while an item given alone that is found yields false.
        /// </summary>
        public NotExistElement(ParseNode a)
        {
            element = a;
            name = Definition4.Y(a);
            this.Else = null;
            var b = element.X.C();
            while (b.XtN())
            {
                var f = (AttributeEntry) b.XtX();
                var d = f.Y();
                var e = f.q();
                if (StringSlicer.o(d, "attr"))
                {
                    Attr = new FormatString(e, element);
                }
                else if (StringSlicer.o(d, "action"))
                {
                    Action = e;
                }
                else if (StringSlicer.o(d, "item"))
                {
                    Item = new FormatString(e, element);
                }
                else
                {
                    throw new FormatterError(name, "Unknown attribute " + d + ".", element);
                }
            }
            Operator = "null";
            if (Attr == null && Item == null) {
                throw new FormatterError(name, "Attribute 'attr' must be specified for " + name + ".", element);
            }
        }

        public override string GetHandlerName()
        {
            return name;
        }
    }
}
