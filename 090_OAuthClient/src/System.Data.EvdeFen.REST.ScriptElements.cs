/*
 * Holds pieces of a script engine: a numeric feature switch that depends on the configured server
 * software, a deduplicator that loads feed items through a handler and drops repeats by guid or
 * link, a feed source that reads a whole file and parses it, a runner that turns script text into
 * an element tree with print nodes for literal text, and keyword elements for finally, first, if
 * (with four fixed-operator variants) and import. ParseSource builds the tree, and Execute then
 * runs the resulting root block. Each keyword checks its attributes and its parent when it is
 * constructed. Its Execute brackets the children with calls on the context, the closing call in a
 * finally block. A MIRORELException is handed to the context before it is rethrown.
 */
namespace OAuthClient
{
    /// <summary>
    /// Maps numeric feature codes to on or off. Only codes 1 and 9 depend on the environment, and
    /// both of them hinge on IsDesktopServer.
    /// </summary>
    internal sealed class ServerModeRules
    {
        /// <summary>
        /// Returns true only when a configuration object exists and the value it yields for
        /// SERVER_SOFTWARE starts with the desktop server prefix. With no configuration the result
        /// is false.
        /// </summary>
        internal static bool IsDesktopServer()
        {
            EngineConfig config = ContextProvider.S();
            if (config != null && config.d().b("SERVER_SOFTWARE").StartsWith("MelmeTro Desktop Server"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Codes 2, 3, 4, 5, 7, 8, 10 and 12 are always on. Code 1 is on everywhere except the
        /// desktop server, and code 9 is on only there. Every other code is off, including 0, 6, 11
        /// and negative values. For example, on a desktop server feature 1 gives false and feature
        /// 9 gives true.
        /// </summary>
        internal static bool IsFeatureEnabled(int feature)
        {
            // Every case assigns its own value, so this initial false is only a placeholder before
            // the switch.
            bool enabled = false;
            switch (feature)
            {
                case 1:
                    if (IsDesktopServer())
                    {
                        enabled = false;
                    }
                    else
                    {
                        enabled = true;
                    }
                    break;
                case 2:
                    enabled = true;
                    break;
                case 8:
                    enabled = true;
                    break;
                case 3:
                    enabled = true;
                    break;
                case 4:
                    enabled = true;
                    break;
                case 5:
                    enabled = true;
                    break;
                case 7:
                    enabled = true;
                    break;
                case 10:
                    enabled = true;
                    break;
                case 12:
                    enabled = true;
                    break;
                case 9:
                    if (IsDesktopServer())
                    {
                        enabled = true;
                    }
                    else
                    {
                        enabled = false;
                    }
                    break;
                default:
                    enabled = false;
                    break;
            }
            return enabled;
        }
    }

    internal sealed partial class FeedDeduplicator : ICompilable
    {

        /// <summary>
        /// The mode values overlap: ModeSingle and ModeDefault are both 1, and ModeGroup and
        /// ModeNone are both 0. A test against either name of a pair therefore matches the same
        /// mode. The fields are static and writable, so changing one affects every instance and
        /// every comparison in ProcessFeed.
        /// </summary>
        public static int ModeSingle = 1;
        public static int ModeDefault = 1;
        public static int ModeLatest = 2;
        public static int ModeAppend = 3;
        public static int ModeGroup = 0;
        public static int ModeNone = 0;

        public string tag;
        /// <summary>
        /// When true, two items that lack a guid on either side still count as the same if their
        /// links match. The link is also stored in the key kept for later comparisons.
        /// </summary>
        public bool matchByLink;
        /// <summary>
        /// The source of the feed. ProcessFeed calls its LoadFeed, and the constructors choose how
        /// it is obtained.
        /// </summary>
        private OperationHandler handler;
        /// <summary>
        /// When false, ProcessFeed gives the context an extra fresh Item before loading and calls
        /// cn() afterwards. When true, both of those steps are skipped.
        /// </summary>
        public bool useLocalContext;
        /// <summary>
        /// Starts as 0, the shared value of ModeGroup and ModeNone. Nothing shown here reads it.
        /// </summary>
        public int initialMode = ModeNone;
        /// <summary>
        /// The working list. AddItem appends to it, ProcessFeed inserts the input item at index 0,
        /// and the group step replaces it with a new list.
        /// </summary>
        private ItemList2 items = new ItemList2();
        /// <summary>
        /// Starts as 1 and decides what ProcessFeed does. With 0, 1 or 3 it loads through the
        /// handler, and with 0 it also runs the duplicate filter. With 2 the call does nothing.
        /// </summary>
        public int currentMode = ModeDefault;
        /// <summary>
        /// Receives the list as loaded, before the group step copies the non-duplicates into a new
        /// list.
        /// </summary>
        private ItemList2 previousItems = new ItemList2();
        private string source = "";

        /// <summary>
        /// The handler comes from resolving the URL against the given source.
        /// </summary>
        public FeedDeduplicator(string url, string source)
        {
            this.source = source;
            this.handler = ResourceHelper.ResolveUrl(url, source);
        }

        /// <summary>
        /// The handler is looked up by name within the execution context.
        /// </summary>
        public FeedDeduplicator(ExecutionContext2 context, string handlerName, string source)
        {
            this.source = source;
            this.handler = ResourceHelper.ResolveRequestHandler(context, handlerName, source);
        }

        /// <summary>
        /// The handler wraps the operation directly. The source field keeps its initial empty
        /// string, and the context and name arguments are not used.
        /// </summary>
        public FeedDeduplicator(ExecutionContext2 context, string handlerName, MelmeTro.MIRORELOperation operation)
        {
            this.handler = new OperationCall(operation);
        }

        /// <summary>
        /// Guids win when both items have one: equal guids mean the same item even if the links
        /// differ, and different guids mean different items even if the links match. Otherwise
        /// links are compared, but only when compareLinks is true and both links exist. For
        /// example, items with no guid and links "x" and "x" match only with compareLinks set;
        /// otherwise the result is false.
        /// </summary>
        private bool IsSameItem(Item first, Item second, bool compareLinks)
        {
            string firstGuid = first.TryGetValue("rss:guid", false);
            string secondGuid = second.TryGetValue("rss:guid", false);
            string firstLink = first.TryGetValue("rss:link", false);
            string secondLink = second.TryGetValue("rss:link", false);
            if (firstGuid != null && secondGuid != null)
            {
                return firstGuid.Equals(secondGuid);
            }
            return firstLink != null && secondLink != null && compareLinks ? firstLink.Equals(secondLink) : false;
        }

        /// <summary>
        /// Stores what Item.CloneItem returns rather than the passed item. The context parameter is
        /// not used.
        /// </summary>
        public void AddItem(ExecutionContext2 context, Item item)
        {
            Item copy = Item.CloneItem(item, false);
            this.items.g((object)copy);
        }

        /// <summary>
        /// Returns the live list, not a copy. After a group-mode ProcessFeed the field points at a
        /// new list, so a reference obtained before that call no longer reflects the result.
        /// </summary>
        public ItemList2 GetItems()
        {
            return this.items;
        }

        /// <summary>
        /// Runs the normal processing with a fresh, empty Item as the input.
        /// </summary>
        public void ProcessEmpty(ExecutionContext2 context)
        {
            this.ProcessFeed(context, new Item());
        }

        /// <summary>
        /// Loads the feed through the handler and places the input item at index 0 of the list. In
        /// group mode it then rebuilds the list, keeping the item at index 0 and dropping later
        /// items that repeat an earlier one by guid or, when matchByLink is set, by link.
        /// </summary>
        public void ProcessFeed(ExecutionContext2 context, Item input)
        {
            if (this.currentMode == FeedDeduplicator.ModeGroup || this.currentMode == FeedDeduplicator.ModeDefault || this.currentMode == FeedDeduplicator.ModeAppend)
            {
                Item localItem = new Item();
                // These two calls sit outside the try, so the cleanup in finally runs only after
                // both have completed.
                context.ES(localItem);
                context.Eu(input);
                try
                {
                    if (!this.useLocalContext)
                    {
                        context.ET(new Item());
                    }
                    // The deduplicator itself is handed to the context before the handler loads,
                    // so the load can reach this object.
                    context.En(this);
                    this.handler.LoadFeed(context, false);
                    // Outside append mode the input is always inserted. In append mode it is
                    // inserted only when D() reports more than zero, which is the same value
                    // GetItemCount returns.
                    if (this.currentMode != FeedDeduplicator.ModeAppend || this.items.D() > 0)
                    {
                        this.items.H((object)input, 0);
                    }
                }
                finally
                {
                    // Runs whether or not LoadFeed throws. The cn() call is tied to the same
                    // useLocalContext test as the ET() call before loading, so the two stay
                    // paired.
                    context.cc();
                    context.cE();
                    context.cT();
                    if (!this.useLocalContext)
                    {
                        context.cn();
                    }
                }
            }
            ItemList2 seen = null;
            if (this.currentMode == FeedDeduplicator.ModeGroup)
            {
                // After these lines previousItems holds the loaded list, and seen and items are
                // two separate new lists. The first list created here is reachable only through
                // seen.
                this.previousItems = this.items;
                this.items = new ItemList2();
                seen = this.items;
                this.items = new ItemList2();
                // The element at index 0 of the loaded list is carried over to the front of the
                // result without any duplicate check. Scanning therefore starts at index 1.
                this.items.H(this.previousItems.i(0), 0);
                Item marker = new Item();
                marker.SetAttribute("rss:treatas", "");
                if (seen.D() > 0)
                {
                    seen.Remove((object)0);
                }
                // A marker item sits at index 0 of seen. Both search loops stop before position 0,
                // so the marker is never compared.
                seen.H((object)marker, 0);
                for (int index = 1; index < this.previousItems.D(); ++index)
                {
                    Item current = (Item)this.previousItems.i(index);
                    bool found = false;
                    int position;
                    // The forward scan runs from position index to the end of seen, and the
                    // backward scan from index - 1 down to 1. Together they cover every key from
                    // position 1 on. For example, with index 3 and three entries in seen, the
                    // forward scan checks nothing and the backward scan checks positions 2 and 1.
                    for (position = index; position < seen.D(); ++position)
                    {
                        if (this.IsSameItem(current, (Item)seen.i(position), this.matchByLink))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        for (position = index - 1; position >= 1 && position < seen.D(); --position)
                        {
                            if (this.IsSameItem(current, (Item)seen.i(position), this.matchByLink))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    // Any item not matched is kept. Its key holds only the guid and, when
                    // matchByLink is set, the link.
                    if (!found)
                    {
                        this.items.Add((object)current);
                        Item key = new Item();
                        bool hasKey = false;
                        if (current.GetValue("rss:guid") != null)
                        {
                            key.AssignAttribute("rss:guid", current.GetValue("rss:guid"));
                            hasKey = true;
                        }
                        if (current.GetValue("rss:link") != null && this.matchByLink)
                        {
                            key.AssignAttribute("rss:link", current.GetValue("rss:link"));
                            hasKey = true;
                        }
                        // An item with neither a guid nor a usable link gets no key. Such items
                        // are always kept and can never match a later item.
                        if (hasKey)
                        {
                            seen.Add((object)key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any exception from the lookup or the cast gives null, so an index out of range and an
        /// entry that is not an Item are indistinguishable.
        /// </summary>
        public Item GetItemAt(int index)
        {
            try
            {
                return (Item)this.items.i(index);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public int GetItemCount()
        {
            return this.items.D();
        }
    }

    internal sealed partial class FileFeedSource : OperationHandler
    {
        /// <summary>
        /// A new parser is created on every LoadFeed, so no parse state carries over between loads.
        /// </summary>
        private FeedParser parser;
        /// <summary>
        /// Joined to basePath by plain concatenation, so basePath must end with its own separator.
        /// For example, "feeds/" plus "a.xml" gives "feeds/a.xml".
        /// </summary>
        private string fileName = "";
        private string basePath = "";

        public FileFeedSource(string basePath)
        {
            this.basePath = basePath;
        }

        public void SetFileName(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Opens the file through the context's "file.service" and reads it in 2048-byte chunks
        /// until k reports -1. The whole content is then given to the parser. If the parser's S()
        /// is not null afterwards, it and l() become a MIRORELException. The flag parameter is not
        /// used.
        /// </summary>
        public void LoadFeed(ExecutionContext2 context, bool flag)
        {
            string path = this.basePath + this.fileName;
            BinaryValue stream = null;
            try
            {
                byte[] buffer = new byte[2048];
                int count = 0;
                string target = path;
                // If Open throws, stream stays null, and the finally block checks for that before
                // calling nyK.
                stream = (BinaryValue)((MelmeTro.MIRORELFileService)context.EA("file.service")).Open(target, "r", false);
                this.parser = new FeedParser(context);
                // The chunks are collected and converted to text as a whole, so a chunk boundary
                // inside a multi-byte character does not split it.
                System.IO.MemoryStream content = new System.IO.MemoryStream();
                while ((count = stream.k(buffer)) != -1)
                {
                    content.Write(buffer, 0, count);
                }
                this.parser.q(StreamFactory.i(content.ToArray()));
                if (this.parser.S() != null)
                {
                    throw new MelmeTro.MIRORELException(this.parser.S(), this.parser.l());
                }
            }
            catch (System.IO.IOException ex)
            {
                // Only IOException is rewrapped, with the mirorel:call code and the path. Other
                // exceptions pass through unchanged.
                throw new MelmeTro.MIRORELException("mirorel:call", "The feed file " + path + " could not be read because of the following error. " + ErrorCodeException.MessageOf(ex));
            }
            finally
            {
                // An IOException from nyK is swallowed, so a failure there cannot replace an
                // exception already leaving the try block.
                try
                {
                    if (stream != null)
                    {
                        stream.nyK();
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

        public CacheInfo GetInfo(ExecutionContext2 context)
        {
            // This source never supplies cache info. Every call throws with the info_not_available
            // code.
            throw new MelmeTro.MIRORELException("info_not_available", "Info is not available for file calls.");
        }
    }

    internal sealed partial class MirorelScriptRunner : ScriptParserBase, IScriptHandler
    {
        /// <summary>
        /// When true, ParseSource surrounds the script text with a mirorel:script element that
        /// declares the namespace.
        /// </summary>
        public bool wrapInScript = true;
        /// <summary>
        /// Handlers add messages here while parsing. ParseSource clears it before feeding text and
        /// raises a mirorel:parse error if anything was added.
        /// </summary>
        private string errors;
        private TextBuilder2 textBuffer = new TextBuilder2();
        /// <summary>
        /// Together with lastPrint, lets consecutive text under the same parent extend one print
        /// element instead of creating a new one. CloseElement, PrintComment and
        /// PrintProcessingInstruction break that chain.
        /// </summary>
        private ElementNode lastParent;
        private string source = "";
        public ElementNode rootElement;
        /// <summary>
        /// Switched off by CloseEmptyElement for names that AttributeRules.C.P accepts. It is
        /// switched back on by CloseElement and at the start of the script text in ParseSource.
        /// While it is off, WriteOutput ignores text and pending lines are not flushed.
        /// </summary>
        private bool printEnabled = true;
        private PrintElement lastPrint;
        public RootDirective rootBlock;
        private string fileName;
        private string scriptName;
        private ParseContext parseContext;
        /// <summary>
        /// Set by WriteOutput, PrintComment and PrintProcessingInstruction. Text added only through
        /// AppendText is flushed at an element boundary only if one of those also ran.
        /// </summary>
        private bool hasOutput;
        private bool strictMode;
        /// <summary>
        /// When null or empty, files are read by ReadFileText; otherwise by ReadFileWithEncoding
        /// with this encoding.
        /// </summary>
        private string encoding;

        /// <summary>
        /// The script name is derived from the resolved path. With a null path both fields stay
        /// null, and ParseFile then throws.
        /// </summary>
        public MirorelScriptRunner(string path)
        {
            if (path != null)
            {
                this.fileName = ResourceHelper.ResolveFilePath(null, path);
                this.scriptName = ResourceHelper.GetScriptOutput(this.fileName);
            }
            this.lastParent = null;
            this.lastPrint = null;
        }

        public MirorelScriptRunner(string fileName, string scriptName)
        {
            this.fileName = fileName;
            this.scriptName = scriptName;
            this.lastParent = null;
            this.lastPrint = null;
        }

        public RootDirective GetRootBlock()
        {
            return this.rootBlock;
        }

        /// <summary>
        /// Does nothing visible when nothing has been parsed and rootBlock is null. U.k and U.t are
        /// guarded by the same null check, and U.t runs from finally even when the root block
        /// throws.
        /// </summary>
        public void Execute(ExecutionContext2 context)
        {
            try
            {
                if (this.scriptName != null)
                {
                    context.U.k(this.scriptName);
                }
                if (this.rootBlock != null)
                {
                    this.rootBlock.Execute(context);
                }
            }
            finally
            {
                if (this.scriptName != null)
                {
                    context.U.t();
                }
            }
        }

        private void LoadAndParse(string path)
        {
            string text = null;
            if (ResourceHelper.IsNullOrEmpty(this.encoding))
            {
                text = ResourceHelper.ReadFileText(null, path, BusContextBase.IsEnabled);
            }
            else
            {
                text = ResourceHelper.ReadFileWithEncoding((MelmeTro.MIRORELContext)null, path, this.encoding);
            }
            // Uses no prefix or suffix, so the file text is wrapped only by the script element
            // when wrapInScript is set.
            this.ParseSource(this.scriptName, path, text, (string)null, (string)null);
        }

        /// <summary>
        /// Sends one line to AddPrintNode. When S gives -1 for "\n" the whole buffer is used.
        /// Otherwise the text before that position is used, moved back one when the preceding
        /// character is '\r'. For example, "ab\r\ncd" yields "ab". Callers clear the buffer right
        /// after, so only that first line reaches a print node.
        /// </summary>
        private void FlushLine()
        {
            int lineEnd = this.textBuffer.S("\n");
            string line = null;
            if (lineEnd != -1)
            {
                if (lineEnd > 0 && this.textBuffer.D(lineEnd - 1) == '\r')
                {
                    --lineEnd;
                }
                line = StringHelper.g(this.textBuffer, 0, lineEnd);
            }
            else
            {
                line = this.textBuffer.ToString();
            }
            this.AddPrintNode(line);
        }

        /// <summary>
        /// Adds text under the current parse element. It appends to the last print element when
        /// that element belongs to the same parent; otherwise it creates a new mirorel:print
        /// element and remembers it. With no current element it does nothing.
        /// </summary>
        private void AddPrintNode(string text)
        {
            try
            {
                ElementNode parent = this.parseContext.d;
                if (parent == null)
                {
                    return;
                }
                if ((object)this.lastParent == (object)parent && this.lastPrint != null)
                {
                    this.lastPrint.a(text);
                    return;
                }
                ElementNode printNode = new ElementNode(parent, "http://www.melmetro.com/ns?MirorelOps/v2/", "mirorel:print", "mirorel", "print", new ItemList2(), new ItemList2(), -1, -1, this.parseContext, this.parseContext.jph);
                printNode.n.nwd(text);
                ContextRegistry.E(printNode);
                parent.x(printNode);
                this.lastParent = parent;
                this.lastPrint = (PrintElement)printNode.Q;
            }
            catch (MelmeTro.MIRORELException ex)
            {
                // Errors are collected rather than thrown, so parsing continues. ParseSource
                // raises them all once the whole text has been fed.
                this.errors = this.errors + "Code: " + (object)ex.GetCode() + "\nMessage: " + ErrorCodeException.MessageOf(ex) + "\n";
            }
        }

        /// <summary>
        /// Empty or null text and disabled printing are ignored. The buffer is printed as a whole
        /// and t(0) is then called on it, so each call produces print output immediately rather
        /// than waiting for an element boundary.
        /// </summary>
        public void WriteOutput(string text)
        {
            if (!this.printEnabled || text == null || text.Length == 0)
            {
                return;
            }
            this.textBuffer.nwd(text);
            this.AddPrintNode(this.textBuffer.ToString());
            this.hasOutput = true;
            this.textBuffer.t(0);
        }

        public void HandleDeclaration(string text)
        {
        }

        /// <summary>
        /// A pending line is flushed only when there was output and printing is enabled. Then
        /// printing is re-enabled and the buffer and flag are reset. Clearing lastPrint makes text
        /// after this element start a new print element, even under the same parent.
        /// </summary>
        public void CloseElement(string namespaceUri, string localName, string qualifiedName, bool selfClosing)
        {
            if (this.hasOutput && this.printEnabled)
            {
                this.FlushLine();
            }
            this.printEnabled = true;
            this.textBuffer.t(0);
            this.hasOutput = false;
            ElementNode current = this.parseContext.d;
            try
            {
                ContextRegistry.E(current);
                if (this.lastPrint != null)
                {
                    this.lastPrint = (PrintElement)null;
                }
            }
            catch (MelmeTro.MIRORELException ex)
            {
                // Uses a different message format from the other handlers, and also includes the
                // exception details.
                this.errors = this.errors + (object)ex.GetCode() + " -- " + ex.GetDetails() + " -- " + ErrorCodeException.MessageOf(ex) + "\n";
            }
        }

        public void HandleWhitespace(string text)
        {
        }

        public void HandleEntityRef(int code, string name)
        {
        }

        public void HandleDirective(string name, string[] arguments)
        {
        }

        /// <summary>
        /// Only buffers the text. It reaches the tree when FlushLine or WriteOutput runs later.
        /// </summary>
        public void AppendText(string text)
        {
            this.textBuffer.nwd(text);
        }

        /// <summary>
        /// Always creates its own print element holding the text inside "&lt;!" and "&gt;", so "--
        /// x --" becomes "&lt;!-- x --&gt;". Clearing lastPrint stops following text from being
        /// merged into it. The output flag is set even when creation failed.
        /// </summary>
        public void PrintComment(string text)
        {
            if (text == null || text.Length == 0)
            {
                return;
            }
            ElementNode parent = this.parseContext.d;
            if (parent == null)
            {
                return;
            }
            try
            {
                ElementNode printNode = new ElementNode(parent, "http://www.melmetro.com/ns?MirorelOps/v2/", "mirorel:print", "mirorel", "print", new ItemList2(), new ItemList2(), -1, -1, this.parseContext, this.parseContext.jph);
                printNode.n.nwd("<!" + text + ">");
                ContextRegistry.E(printNode);
                parent.x(printNode);
                this.lastPrint = null;
            }
            catch (MelmeTro.MIRORELException ex)
            {
                this.errors = this.errors + "Code: " + (object)ex.GetCode() + "\nMessage: " + ErrorCodeException.MessageOf(ex) + "\n";
            }
            this.hasOutput = true;
        }

        /// <summary>
        /// Same as PrintComment, but the text is wrapped in "&lt;?" and "?&gt;".
        /// </summary>
        public void PrintProcessingInstruction(string text)
        {
            if (text == null || text.Length == 0)
            {
                return;
            }
            ElementNode parent = this.parseContext.d;
            if (parent == null)
            {
                return;
            }
            try
            {
                ElementNode printNode = new ElementNode(parent, "http://www.melmetro.com/ns?MirorelOps/v2/", "mirorel:print", "mirorel", "print", new ItemList2(), new ItemList2(), -1, -1, this.parseContext, this.parseContext.jph);
                printNode.n.nwd("<?" + text + "?>");
                ContextRegistry.E(printNode);
                parent.x(printNode);
                this.lastPrint = null;
            }
            catch (MelmeTro.MIRORELException ex)
            {
                this.errors = this.errors + "Code: " + (object)ex.GetCode() + "\nMessage: " + ErrorCodeException.MessageOf(ex) + "\n";
            }
            this.hasOutput = true;
        }

        public void HandleAttribute(string name, string value)
        {
        }

        /// <summary>
        /// Flushes like CloseElement, but it does not re-enable printing or clear lastPrint. It can
        /// switch printing off, and printing stays off until the next CloseElement or the next
        /// ParseSource.
        /// </summary>
        public void CloseEmptyElement(string namespaceUri, string localName, string qualifiedName, bool selfClosing)
        {
            if (this.hasOutput && this.printEnabled)
            {
                this.FlushLine();
            }
            if (AttributeRules.C.P(localName))
            {
                this.printEnabled = false;
            }
            this.textBuffer.t(0);
            this.hasOutput = false;
        }

        public void HandleEndAttribute(string name, string value)
        {
        }

        /// <summary>
        /// Returns false for a missing or empty name. Any exception from the file service also
        /// gives false instead of propagating.
        /// </summary>
        public bool FileExists()
        {
            if (this.fileName == null || this.fileName.Equals(""))
            {
                return false;
            }
            IFileService service = (IFileService)new DefaultScriptLoader(null);
            try
            {
                return service.GI(this.fileName, "");
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// The two checks give distinct messages for a missing name and a missing file. Once both
        /// pass, reading and parsing go through LoadAndParse.
        /// </summary>
        public void ParseFile()
        {
            if (this.fileName == null || this.fileName.Equals(""))
            {
                throw new MelmeTro.MIRORELException("mirorel:parse", "The script filename should be specified.");
            }
            if (!this.FileExists())
            {
                throw new MelmeTro.MIRORELException("mirorel:parse", "The file '" + this.fileName + "' does not exist.");
            }
            this.LoadAndParse(this.fileName);
        }

        /// <summary>
        /// Feeds the optional wrapper, prefix, text, suffix and closing wrapper to the parser as
        /// one document. Errors gathered by the handlers during parsing are raised together. Any
        /// exception, including those raised here, is rewrapped as mirorel:parse with the collected
        /// errors prepended.
        /// </summary>
        public void ParseSource(string scriptName, string path, string text, string prefix, string suffix)
        {
            try
            {
                // A new parse context is made on every call, so the same runner can parse again
                // and replace the previous tree.
                this.scriptName = scriptName;
                this.parseContext = new ParseContext((IScriptHandler)this, (ScriptParserBase)this);
                this.parseContext.r(this.strictMode);
                this.parseContext.E(true);
                if (path == null)
                {
                    path = "";
                }
                this.parseContext.K = path;
                this.parseContext.a = scriptName;
                KeywordInfo.H(this.parseContext);
                // Must be cleared before the first S call, because the handlers append to it while
                // text is being fed.
                this.errors = "";
                this.source = text;
                // Wrapping in mirorel:script declares the mirorel namespace and gives a single root
                // element, so script text may contain several top-level elements.
                if (this.wrapInScript)
                {
                    this.parseContext.S("<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:MIROREL=\"http://www.melmetro.com/ns?MirorelOps/v2/\">");
                }
                if (prefix != null)
                {
                    this.parseContext.S(prefix);
                }
                // Captured after the wrapper and prefix have been fed and before the script text,
                // so these values reflect the point where the caller's text begins.
                this.parseContext.jpi = this.parseContext.jph - 1;
                this.parseContext.jpj = this.parseContext.e;
                // Resets printing so that an element in the prefix that switched it off does not
                // carry over into the script text.
                this.printEnabled = true;
                this.parseContext.S(text);
                if (suffix != null)
                {
                    this.parseContext.S(suffix);
                }
                if (this.wrapInScript)
                {
                    this.parseContext.S("</mirorel:script>");
                }
                // Collected handler errors are raised before ResolveRoot, so a tree built
                // alongside errors is never used.
                if (!this.errors.Equals(""))
                {
                    throw new MelmeTro.MIRORELException("mirorel:parse", "\n" + this.errors);
                }
                this.ResolveRoot();
                if (this.rootBlock == null)
                {
                    throw new MelmeTro.MIRORELException("mirorel:parse", "The MIRORELScript being parsed is not a well structured XML document.");
                }
            }
            catch (System.Exception ex)
            {
                throw new MelmeTro.MIRORELException("mirorel:parse", "\n" + this.errors + "\n " + ErrorCodeException.MessageOf(ex));
            }
        }

        /// <summary>
        /// Moves the parse context to "/" and takes the element found there as the root. Its Q must
        /// be a RootDirective. A null Q leaves rootBlock null, which ParseSource reports as a badly
        /// structured document, and any other type fails the cast inside ParseSource's try.
        /// </summary>
        private void ResolveRoot()
        {
            this.parseContext.F("/");
            this.rootElement = this.parseContext.d;
            this.rootBlock = (RootDirective)((ElementNode)this.rootElement).Q;
        }
    }

    internal sealed partial class FinallyElement : KeywordBase
    {
        /// <summary>
        /// The keyword under its plain and three prefixed names, with no aliases.
        /// </summary>
        internal static KeywordInfo FinallyKeyword = new KeywordInfo("finally", "mirorel:finally", "api:finally", "arc:finally", System.Array.Empty<string>());
        private string name;
        private ElementNode node;

        /// <summary>
        /// Construction fails unless one of the P checks on CallKeyword.CallKeywordInfo,
        /// ForEachElement.H, EnumElement.t or RootDirective.jtv accepts the parent's c() value. The
        /// error names the parent through its r() value.
        /// </summary>
        public FinallyElement(ElementNode element)
        {
            this.node = element;
            this.name = FinallyKeyword.r(element);
            ContextRegistry.E(this.node.H());
            if (!CallKeyword.CallKeywordInfo.P(this.node.H().c()) && !ForEachElement.H.P(this.node.H().c()) && !EnumElement.t.P(this.node.H().c()) && !RootDirective.jtv.P(this.node.H().c()))
            {
                throw new ScriptException(this.GetName(), this.GetName() + " is not allowed as a child of " + node.H().r() + ".", this.node);
            }
        }

        /// <summary>
        /// Runs every child keyword in document order and skips child nodes whose Q is null. A
        /// MIRORELException is given to context.c with this element before being rethrown with its
        /// stack kept. W runs in every case.
        /// </summary>
        public void Execute(ExecutionContext2 context)
        {
            context.Ev(this.node.A);
            context.Y((KeywordBase)this);
            try
            {
                AttributeEnumerator children = this.node.E().j();
                while (children.nwb())
                {
                    KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
                    if (child != null)
                    {
                        child.Execute(context);
                    }
                }
            }
            catch (MelmeTro.MIRORELException ex)
            {
                context.c((KeywordBase)this, ex);
                throw;
            }
            finally
            {
                context.W(this);
            }
        }

        public string GetName()
        {
            return this.name;
        }

        /// <summary>
        /// Only DefaultCodeBuilder is supported. Any other builder gets ThrowNotSupported with this
        /// keyword's name.
        /// </summary>
        public void Write(CodeBuilderBase builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                this.WriteCode((DefaultCodeBuilder)builder);
                return;
            }
            builder.ThrowNotSupported(this.GetName());
        }

        /// <summary>
        /// Writes a comment with the keyword name and then each child's code. No braces or
        /// indentation of its own are added.
        /// </summary>
        private void WriteCode(DefaultCodeBuilder builder)
        {
            builder.WriteComment(this.GetName()).WriteIndent();
            AttributeEnumerator children = this.node.E().j();
            while (children.nwb())
            {
                KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
                if (child != null)
                {
                    child.Write(builder);
                }
            }
        }
    }

    internal sealed partial class FirstElement : KeywordBase
    {
        /// <summary>
        /// The keyword under its plain and three prefixed names, with no aliases.
        /// </summary>
        internal static KeywordInfo FirstKeyword = new KeywordInfo("first", "mirorel:first", "api:first", "arc:first", System.Array.Empty<string>());
        private string name;
        private ElementNode node;

        /// <summary>
        /// Unlike FinallyElement, the parent is checked by the runtime type of its Q, which must be
        /// CallKeyword or EnumElementType. Attributes are rejected unless jpm is null or D() gives
        /// 0.
        /// </summary>
        public FirstElement(ElementNode element)
        {
            this.node = element;
            this.name = FirstKeyword.r(element);
            ContextRegistry.E(this.node.H());
            if (!(this.node.H().Q is CallKeyword) && !(this.node.H().Q is EnumElementType))
            {
                throw new ScriptException(this.GetName(), this.GetName() + " can only be within " + KeywordInfo.W(this.GetName(), "call") + " or " + KeywordInfo.W(this.GetName(), "enum") + ".", this.node);
            }
            if (element.jpm != null && element.jpm.D() != 0)
            {
                throw new ScriptException(this.GetName(), this.GetName() + " should not have any attributes.", this.node);
            }
        }

        /// <summary>
        /// Runs the children in order with the same context calls and error reporting as
        /// FinallyElement.
        /// </summary>
        public void Execute(ExecutionContext2 context)
        {
            context.Ev(this.node.A);
            context.Y((KeywordBase)this);
            try
            {
                AttributeEnumerator children = this.node.E().j();
                while (children.nwb())
                {
                    KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
                    if (child != null)
                    {
                        child.Execute(context);
                    }
                }
            }
            catch (MelmeTro.MIRORELException ex)
            {
                context.c((KeywordBase)this, ex);
                throw;
            }
            finally
            {
                context.W(this);
            }
        }

        public string GetName()
        {
            return this.name;
        }

        /// <summary>
        /// Only DefaultCodeBuilder is supported. Other builders get ThrowNotSupported.
        /// </summary>
        public void Write(CodeBuilderBase builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                this.WriteCode((DefaultCodeBuilder)builder);
                return;
            }
            builder.ThrowNotSupported(this.GetName());
        }

        /// <summary>
        /// Emits a name comment followed by each child's code.
        /// </summary>
        private void WriteCode(DefaultCodeBuilder builder)
        {
            builder.WriteComment(this.GetName()).WriteIndent();
            AttributeEnumerator children = this.node.E().j();
            while (children.nwb())
            {
                KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
                if (child != null)
                {
                    child.Write(builder);
                }
            }
        }
    }

    internal partial class IfElement : KeywordBase, IExecutable
    {

        /// <summary>
        /// Shared by all IfElement instances and keyed by the evaluated expression text. This is
        /// consistent because the parser receives only that text and a null argument, so the same
        /// text always gives the same boolean. Failed parses and evaluations throw before Put and
        /// are never cached.
        /// </summary>
        private static LruCache<string, bool> expressionCache = new LruCache<string, bool>();

        internal static KeywordInfo IfKeyword = new KeywordInfo("if", "mirorel:if", "api:if", "arc:if", System.Array.Empty<string>());

        private string name;

        protected internal ValueExpression attrExpression;

        protected internal string action;

        protected internal KeywordBase elseBranch;

        protected internal ValueExpression itemExpression;
        protected internal ValueExpression valueExpression;
        protected internal ValueExpression exprExpression;
        protected internal ElementNode node;
        /// <summary>
        /// Default operator, used when no operator attribute is given. Subclasses overwrite it with
        /// their fixed operator.
        /// </summary>
        protected internal string operatorName = "notnull";

        /// <summary>
        /// Leaves every expression and the node unset. Only the name is filled in.
        /// </summary>
        public IfElement()
        {
            this.name = IfElement.IfKeyword.j("");
        }

        /// <summary>
        /// Each attribute's local name is matched with StringHelper.i against attr, value, action,
        /// item, operator and exp, and any other name is rejected. A repeated attribute overwrites
        /// the earlier one. At least attr or exp must be present, and when exp is present Evaluate
        /// ignores the others.
        /// </summary>
        public IfElement(ElementNode element)
        {
            this.node = element;
            this.name = IfElement.IfKeyword.r(element);
            this.elseBranch = null;
            AttributeEnumerator attributes = this.node.jpm.j();
            while (attributes.nwb())
            {
                ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
                string attrName = attribute.GetLocalName();
                string attrValue = attribute.GetValue();
                if (StringHelper.i(attrName, "attr"))
                {
                    this.attrExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "value"))
                {
                    this.valueExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "action"))
                {
                    this.action = attrValue;
                }
                else if (StringHelper.i(attrName, "item"))
                {
                    this.itemExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "operator"))
                {
                    this.operatorName = StringUtil2.nx(attrValue);
                }
                else if (StringHelper.i(attrName, "exp"))
                {
                    this.exprExpression = new ValueExpression(attrValue, this.node);
                }
                else
                {
                    throw new ScriptException(this.name, "Unknown attribute " + attrName + ".", this.node);
                }
            }
            if (this.attrExpression == null && this.exprExpression == null)
            {
                throw new ScriptException(this.name, "Attribute 'attr' or 'exp' must be specified for " + this.name + ".", this.node);
            }
        }

        /// <summary>
        /// The four equality operators are handled first, as string tests. For lessthan and
        /// greaterthan both sides are parsed as doubles, and if either parse fails String.CompareTo
        /// is used instead. For example, "9" lessthan "10" is true numerically, but "9a" lessthan
        /// "10" falls back to text order and is false. Any other operator name gives false.
        /// </summary>
        private bool Compare(string left, string right)
        {
            bool result = false;
            if (this.operatorName.Equals("equals"))
            {
                return left.Equals(right);
            }
            if (this.operatorName.Equals("equalsignorecase"))
            {
                return StringHelper.i(left, right);
            }
            if (this.operatorName.Equals("notequals"))
            {
                return !left.Equals(right);
            }
            if (this.operatorName.Equals("notequalsignorecase"))
            {
                return !StringHelper.i(left, right);
            }
            try
            {
                // double.Parse follows the current culture, so the decimal separator it accepts
                // depends on the thread culture.
                double leftNumber = double.Parse(left);
                double rightNumber = double.Parse(right);
                if (this.operatorName.Equals("lessthan"))
                {
                    if (leftNumber < rightNumber)
                    {
                        return true;
                    }
                }
                else if (this.operatorName.Equals("greaterthan") && leftNumber > rightNumber)
                {
                    return true;
                }
            }
            catch (System.Exception)
            {
                if (this.operatorName.Equals("lessthan"))
                {
                    if (left.CompareTo(right) < 0)
                    {
                        result = true;
                    }
                }
                else if (this.operatorName.Equals("greaterthan") && left.CompareTo(right) > 0)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the children only when the condition holds, and only after they finish is the
        /// action applied. "break" throws BreakException2 and "continue" throws BreakException.
        /// When the condition fails and an else branch was attached, that branch runs instead.
        /// </summary>
        public virtual void Execute(ExecutionContext2 context)
        {
            context.Ev(this.node.A);
            context.Y((KeywordBase)this);
            try
            {
                if (this.EvaluateCondition(context))
                {
                    AttributeEnumerator children = this.node.E().j();
                    while (children.nwb())
                    {
                        KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
                        if (child != null)
                        {
                            child.Execute(context);
                        }
                    }
                    if (this.action != null)
                    {
                        if (StringHelper.i(this.action, "break"))
                        {
                            throw new BreakException2(this.node);
                        }
                        if (StringHelper.i(this.action, "continue"))
                        {
                            throw new BreakException(this.node);
                        }
                    }
                }
                else if (this.elseBranch != null)
                {
                    this.elseBranch.Execute(context);
                }
            }
            catch (MelmeTro.MIRORELException ex)
            {
                context.c((KeywordBase)this, ex);
                throw;
            }
            finally
            {
                context.W(this);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace how the condition is decided while keeping Execute.
        /// Here it delegates to the static Evaluate.
        /// </summary>
        protected internal virtual bool EvaluateCondition(ExecutionContext2 context)
        {
            return IfElement.Evaluate(this, context);
        }

        /// <summary>
        /// With exp set, the expression text decides the result and the attribute settings are
        /// ignored. Otherwise an item and an attribute name are found and tested with the operator.
        /// A blank expression gives false without consulting the cache.
        /// </summary>
        public static bool Evaluate(IfElement element, ExecutionContext2 context)
        {
            bool result = false;
            if (element.exprExpression != null)
            {
                string expression = element.exprExpression.B(context);
                if (!StringUtil2.Tk(expression))
                {
                    bool[] cached = new bool[1];
                    if (IfElement.expressionCache.TryGet(expression, cached))
                    {
                        result = cached[0];
                    }
                    else
                    {
                        ExpressionParser parser = null;
                        try
                        {
                            parser = ExpressionParser.r(expression, 1);
                        }
                        catch (ExpressionException ex)
                        {
                            throw new ScriptException(element.GetName(), "Cannot parse expression: " + expression + ". Error: " + StringUtil2.wZ(ex), element.node);
                        }
                        if (parser != null)
                        {
                            string evaluated = null;
                            try
                            {
                                evaluated = parser.c(null);
                            }
                            catch (ExpressionException ex)
                            {
                                throw new ScriptException(element.GetName(), "Failed to eval expression: " + expression + ". Error: " + StringUtil2.wZ(ex), element.node);
                            }
                            // kd reads the result as a boolean. When it throws TimeParseException,
                            // any text that is not blank counts as true.
                            try
                            {
                                result = StringUtil2.kd(evaluated, false);
                            }
                            catch (TimeParseException)
                            {
                                result = !StringUtil2.Tk(evaluated);
                            }
                            IfElement.expressionCache.Put(expression, result);
                        }
                    }
                }
            }
            else
            {
                Item item = null;
                string attrName = null;
                if (element.itemExpression != null)
                {
                    item = context.ER(element.itemExpression.B(context));
                }
                if (element.attrExpression != null)
                {
                    int dotIndex = -1;
                    // A dotted value splits at the first dot and overrides any item attribute. For
                    // example, "feed.title" looks up the item "feed" and the attribute "title",
                    // and "a.b.c" gives item "a" and attribute "b.c". B(context) is evaluated
                    // again for each use.
                    if ((dotIndex = element.attrExpression.B(context).IndexOf('.')) != -1)
                    {
                        item = context.ER(element.attrExpression.B(context).Substring(0, dotIndex));
                        attrName = element.attrExpression.B(context).Substring(dotIndex + 1);
                    }
                    else
                    {
                        attrName = element.attrExpression.B(context);
                        if (element.itemExpression == null)
                        {
                            // Without a dot or an item attribute, the item comes from context.x().
                            item = context.x();
                        }
                    }
                }
                // A missing item makes null true, while hasvalue and notnull stay false. Any other
                // operator throws, naming the item or attribute that was looked up.
                if (item == null)
                {
                    if (element.operatorName.Equals("null"))
                    {
                        result = true;
                    }
                    else if (element.operatorName.Equals("hasvalue"))
                    {
                        result = false;
                    }
                    else if (!element.operatorName.Equals("notnull"))
                    {
                        string subject = "";
                        if (element.itemExpression != null)
                        {
                            subject = "Item " + element.itemExpression.B(context);
                        }
                        else if (element.attrExpression != null)
                        {
                            subject = "Attribute " + element.attrExpression.B(context);
                        }
                        throw new ScriptException(element.GetName(), subject + " does not exist, only null and notnull operators can be evaluated.", element.node);
                    }
                }
                else if (attrName != null)
                {
                    string attrValue = null;
                    int valueCount = item.CountAttributeValues(attrName);
                    string compareValue = element.valueExpression != null ? element.valueExpression.B(context) : null;
                    // A comparison runs only when the attribute has at least one value and a value
                    // to compare against exists. Otherwise null, notnull and hasvalue are decided
                    // from the value count or value, and any other operator throws.
                    if (valueCount > 0 && compareValue != null)
                    {
                        attrValue = item.GetValue(attrName);
                        result = element.Compare(attrValue, compareValue);
                    }
                    else if (element.operatorName.Equals("null"))
                    {
                        if (valueCount == 0)
                        {
                            result = true;
                        }
                    }
                    else if (element.operatorName.Equals("notnull"))
                    {
                        if (valueCount > 0)
                        {
                            result = true;
                        }
                    }
                    else if (element.operatorName.Equals("hasvalue"))
                    {
                        attrValue = item.GetValue(attrName);
                        if (attrValue != null && !attrValue.Equals(""))
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        if (valueCount > 1)
                        {
                            throw new ScriptException(element.GetName(), "The attribute '" + attrName + "' has more than one value. It cannot be compared with a single value.", element.node);
                        }
                        if (attrValue == null)
                        {
                            throw new ScriptException(element.GetName(), "The attribute '" + attrName + "' does not exist.", element.node);
                        }
                        throw new ScriptException(element.GetName(), "The value '" + (object)element.valueExpression + "' against which the attribute '" + attrName + "' was being compared evaluates to null.", element.node);
                    }
                }
                else if (element.operatorName.Equals("notnull"))
                {
                    result = true;
                }
                else if (!element.operatorName.Equals("null"))
                {
                    throw new ScriptException(element.GetName(), "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.", element.node);
                }
            }
            return result;
        }

        /// <summary>
        /// Only an ElseKeyword child is attached. Any other child is ignored without error.
        /// </summary>
        public void SetElse(ElementNode child)
        {
            if (child.Q is ElseKeyword)
            {
                this.node.j(child);
                this.elseBranch = (ElseKeyword)child.Q;
            }
        }

        public virtual string GetName()
        {
            return this.name;
        }

        public void Write(CodeBuilderBase builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                this.WriteCode((DefaultCodeBuilder)builder);
                return;
            }
            builder.ThrowNotSupported(this.GetName());
        }

        /// <summary>
        /// Emits the if header, the children, optional throws for break and continue, an optional
        /// else block and the closing brace. Indent is opened in WriteCondition, swapped around "}
        /// else {" and closed at the end, so the levels balance.
        /// </summary>
        private void WriteCode(DefaultCodeBuilder builder)
        {
            if (this.node != null)
            {
                builder.WriteSourceComment(this.node).WriteIndent();
            }
            this.WriteCondition(builder);
            AttributeEnumerator children = this.node.E().j();
            while (children.nwb())
            {
                KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
                if (child != null)
                {
                    child.Write(builder);
                }
            }
            if (this.action != null)
            {
                if (StringHelper.i(this.action, "break"))
                {
                    // The generated code throws MIRORELBreakException for break and
                    // MIRORELContinueException for continue.
                    builder.Write("throw new MIRORELBreakException(null)").EndStatement();
                }
                if (StringHelper.i(this.action, "continue"))
                {
                    builder.Write("throw new MIRORELContinueException(null)").EndStatement();
                }
            }
            if (this.elseBranch != null)
            {
                builder.Outdent().Write("} else {").WriteIndent().Indent();
                this.elseBranch.Write(builder);
            }
            builder.Outdent().Write("}").WriteIndent();
        }

        /// <summary>
        /// The generated condition calls MIRORELIfKeyWord.Exec with a newly constructed keyword
        /// that carries all of this element's settings, plus the current context. Subclasses
        /// inherit this unchanged.
        /// </summary>
        protected internal virtual void WriteCondition(DefaultCodeBuilder builder)
        {
            builder.Write("if (MIRORELIfKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELIfKeyWord", new object[]{this.GetName(), (object)this.itemExpression, (object)this.attrExpression, (object)this.operatorName, (object)this.valueExpression, (object)this.exprExpression, (object)this.action}).Write(", ");
            builder.WriteCurrentContext().Write(")) {").WriteIndent().Indent();
        }
    }

    /// <summary>
    /// An if that always compares an attribute for equality. The implicit IfElement() call runs
    /// first and sets the base name, so this class keeps its own name and GetName override. The exp
    /// attribute is not accepted, so evaluation always takes the attribute path.
    /// </summary>
    internal sealed class EqualsElement : IfElement
    {
        internal static KeywordInfo EqualsKeyword = new KeywordInfo("equals", "mirorel:equals", "api:equals", "arc:equals", new string[]{"equal"});
        private string name;

        public EqualsElement(ElementNode element)
        {
            this.node = element;
            this.name = EqualsElement.EqualsKeyword.r(element);
            base.elseBranch = null;
            string caseMode = null;
            AttributeEnumerator attributes = this.node.jpm.j();
            while (attributes.nwb())
            {
                ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
                string attrName = attribute.GetLocalName();
                string attrValue = attribute.GetValue();
                if (StringHelper.i(attrName, "attr"))
                {
                    this.attrExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "action"))
                {
                    this.action = attrValue;
                }
                else if (StringHelper.i(attrName, "item"))
                {
                    this.itemExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "value"))
                {
                    this.valueExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "case"))
                {
                    caseMode = attrValue;
                }
                else
                {
                    throw new ScriptException(this.name, "Unknown attribute " + attrName + ".", this.node);
                }
            }
            this.operatorName = "equals";
            // A case value of "ignore" or "insensitive", as matched by StringHelper.i, switches to
            // equalsignorecase. Any other value keeps exact equality.
            if (caseMode != null && (StringHelper.i(caseMode, "ignore") || StringHelper.i(caseMode, "insensitive")))
            {
                this.operatorName = "equalsignorecase";
            }
            if (this.attrExpression == null || this.valueExpression == null)
            {
                throw new ScriptException(this.name, "Attribute 'attr' and 'value' must be specified for " + this.name + ".", this.node);
            }
        }

        public override string GetName()
        {
            return this.name;
        }
    }

    /// <summary>
    /// An if with the notnull operator fixed. It accepts only attr, item and action, and needs attr
    /// or item although the message names only attr.
    /// </summary>
    internal sealed class ExistElement : IfElement
    {
        internal static KeywordInfo ExistKeyword = new KeywordInfo("exist", "mirorel:exist", "api:exist", "arc:exist", new string[]{"exists", "notnull"});
        private string name;

        public ExistElement(ElementNode element)
        {
            this.node = element;
            this.name = ExistElement.ExistKeyword.r(element);
            this.elseBranch = null;
            AttributeEnumerator attributes = this.node.jpm.j();
            while (attributes.nwb())
            {
                ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
                string attrName = attribute.GetLocalName();
                string attrValue = attribute.GetValue();
                if (StringHelper.i(attrName, "attr"))
                {
                    this.attrExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "action"))
                {
                    this.action = attrValue;
                }
                else if (StringHelper.i(attrName, "item"))
                {
                    this.itemExpression = new ValueExpression(attrValue, this.node);
                }
                else
                {
                    throw new ScriptException(this.name, "Unknown attribute " + attrName + ".", this.node);
                }
            }
            this.operatorName = "notnull";
            if (this.attrExpression == null && this.itemExpression == null)
            {
                throw new ScriptException(this.name, "Attribute 'attr' must be specified for " + this.name + ".", this.node);
            }
        }

        public override string GetName()
        {
            return this.name;
        }
    }

    /// <summary>
    /// Mirrors EqualsElement with notequals and notequalsignorecase, again requiring both attr and
    /// value.
    /// </summary>
    internal sealed class NotEqualsElement : IfElement
    {
        internal static KeywordInfo NotEqualsKeyword = new KeywordInfo("notequals", "mirorel:notequals", "api:notequals", "arc:notequals", new string[]{"notequal"});
        private string name;

        public NotEqualsElement(ElementNode element)
        {
            this.node = element;
            this.name = NotEqualsElement.NotEqualsKeyword.r(element);
            this.elseBranch = null;
            string caseMode = null;
            AttributeEnumerator attributes = this.node.jpm.j();
            while (attributes.nwb())
            {
                ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
                string attrName = attribute.GetLocalName();
                string attrValue = attribute.GetValue();
                if (StringHelper.i(attrName, "attr"))
                {
                    this.attrExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "value"))
                {
                    this.valueExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "item"))
                {
                    this.itemExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "action"))
                {
                    this.action = attrValue;
                }
                else if (StringHelper.i(attrName, "case"))
                {
                    caseMode = attrValue;
                }
                else
                {
                    throw new ScriptException(this.name, "Unknown attribute " + attrName + ".", this.node);
                }
            }
            this.operatorName = "notequals";
            if (caseMode != null && (StringHelper.i(caseMode, "ignore") || StringHelper.i(caseMode, "insensitive")))
            {
                this.operatorName = "notequalsignorecase";
            }
            if (this.attrExpression == null || this.valueExpression == null)
            {
                throw new ScriptException(this.name, "Attribute 'attr' and 'value' must be specified for " + this.name + ".", this.node);
            }
        }

        public override string GetName()
        {
            return this.name;
        }
    }

    /// <summary>
    /// An if with the null operator fixed. It accepts only attr, item and action, and needs at
    /// least attr or item.
    /// </summary>
    internal sealed class NotExistElement : IfElement
    {
        internal static KeywordInfo NotExistKeyword = new KeywordInfo("notexist", "mirorel:notexist", "api:notexist", "arc:notexist", new string[]{"notexists", "null"});
        private string name;

        public NotExistElement(ElementNode element)
        {
            this.node = element;
            this.name = NotExistElement.NotExistKeyword.r(element);
            this.elseBranch = null;
            AttributeEnumerator attributes = this.node.jpm.j();
            while (attributes.nwb())
            {
                ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
                string attrName = attribute.GetLocalName();
                string attrValue = attribute.GetValue();
                if (StringHelper.i(attrName, "attr"))
                {
                    this.attrExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "action"))
                {
                    this.action = attrValue;
                }
                else if (StringHelper.i(attrName, "item"))
                {
                    this.itemExpression = new ValueExpression(attrValue, this.node);
                }
                else
                {
                    throw new ScriptException(this.name, "Unknown attribute " + attrName + ".", this.node);
                }
            }
            this.operatorName = "null";
            if (this.attrExpression == null && this.itemExpression == null)
            {
                throw new ScriptException(this.name, "Attribute 'attr' must be specified for " + this.name + ".", this.node);
            }
        }

        public override string GetName()
        {
            return this.name;
        }
    }

    internal sealed partial class ImportElement : KeywordBase
    {
        internal static KeywordInfo ImportKeyword = new KeywordInfo("import", "mirorel:import", "api:import", "arc:import", System.Array.Empty<string>());
        private string name;
        private ValueExpression libExpression;
        protected internal ElementNode node;
        private ValueExpression nsExpression;
        private ValueExpression prefixExpression;
        private string basePath;

        /// <summary>
        /// The base path is taken from the node's jps.a when the element is built and is used later
        /// as the last place to resolve the library. The lib attribute is required, and prefix
        /// requires ns.
        /// </summary>
        public ImportElement(ElementNode element)
        {
            this.node = element;
            this.name = ImportElement.ImportKeyword.r(element);
            this.basePath = this.node.jps.a;
            ContextRegistry.E(element.H());
            AttributeEnumerator attributes = this.node.jpm.j();
            while (attributes.nwb())
            {
                ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
                string attrName = attribute.GetLocalName();
                string attrValue = attribute.GetValue();
                if (StringHelper.i(attrName, "lib"))
                {
                    this.libExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "prefix"))
                {
                    this.prefixExpression = new ValueExpression(attrValue, this.node);
                }
                else if (StringHelper.i(attrName, "ns"))
                {
                    this.nsExpression = new ValueExpression(attrValue, this.node);
                }
                else
                {
                    throw new ScriptException(this.GetName(), "Unknown attribute " + attrName + ".", this.node);
                }
            }
            if (this.libExpression == null)
            {
                throw new ScriptException(this.GetName(), "Attribute 'lib' must be specified for " + this.GetName() + ".", this.node);
            }
            if (this.prefixExpression != null && this.nsExpression == null)
            {
                throw new ScriptException(this.GetName(), "Attribute 'ns' must be specified with the 'prefix' attribute in " + this.GetName() + ".", this.node);
            }
        }

        /// <summary>
        /// Every path through the loop body ends in break, so it runs at most once and stops at the
        /// first candidate that cT accepts. It tries the name under context.jrm.x, with and without
        /// ".dll". For names containing '~' it then tries ResolveFilePath, and finally the base
        /// path. If nothing is accepted, the raw value is passed on. For example, with "util" the
        /// second check may turn it into V(x, "util") + ".dll".
        /// </summary>
        public void Execute(ExecutionContext2 context)
        {
            string library = this.libExpression.B(context);
            while (!StringUtil2.cx(library))
            {
                string candidate = StringUtil2.V(context.jrm.x, library);
                if (StringUtil2.cT(candidate))
                {
                    library = candidate;
                    break;
                }
                if (StringUtil2.cT(candidate + ".dll"))
                {
                    library = candidate + ".dll";
                    break;
                }
                if (library.IndexOf('~') != -1)
                {
                    candidate = ResourceHelper.ResolveFilePath(context, library);
                    if (StringUtil2.cT(candidate))
                    {
                        library = candidate;
                        break;
                    }
                    if (StringUtil2.cT(candidate + ".dll"))
                    {
                        library = candidate + ".dll";
                        break;
                    }
                }
                candidate = StringUtil2.V(this.basePath, library);
                if (StringUtil2.cT(candidate))
                {
                    library = candidate;
                    break;
                }
                if (!StringUtil2.cT(candidate + ".dll"))
                {
                    break;
                }
                library = candidate + ".dll";
                break;
            }
            // The namespace and prefix are evaluated only when their attributes were given;
            // otherwise null is passed.
            context.k().KQ(library, this.nsExpression != null ? this.nsExpression.B(context) : null, this.prefixExpression != null ? this.prefixExpression.B(context) : null);
        }

        public string GetName()
        {
            return this.name;
        }

        /// <summary>
        /// Import has no code form. Every builder gets ThrowNotSupported.
        /// </summary>
        public void Write(CodeBuilderBase builder)
        {
            builder.ThrowNotSupported(this.GetName());
        }
    }
}
