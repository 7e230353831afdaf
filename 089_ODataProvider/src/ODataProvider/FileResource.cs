// A compiled script of the driver (FileResource), like its readable twin, 087's ScriptRunner: made from a path
// (the file is read by K) or from none (R parses a script given as text, with the folder and name it stands for and
// an optional text before and after it), it builds the script's keyword tree from MarkupParser's events (each closed
// element gets its keyword from ContextValidator.S; text between elements becomes print nodes, of which only the
// text up to the first line end is kept; comments and processing instructions print as written; the text of the
// info element does not print) inside a wrapping mirorel:script element, gathers the errors of the events and throws
// them all at the end as "mirorel:parse", and takes the keyword of the document's root node as its root (GetDocument).
// OUp runs the root on a run, the script's folder being the run's current folder meanwhile. ParserEventSink is the
// interface of MarkupParser's listener: its short names lead to the names that OperationDescriptor, its other
// listener, gives its handlers.
using System;
using System.Text;

namespace ODataProvider {
    /// <summary>What MarkupParser tells of the markup it reads (087's IMarkupEventSink). The event each short name
    /// stands for is read from MarkupParser's Notify* method that calls it; the handler names are OperationDescriptor's,
    /// matched by argument list (ReadElement reads its element at the end tag, as 087's CommandResult does; OnElement
    /// the start tag; OnStartTag the only one that takes a string array, an entity's value; OnPosition the only one of
    /// a code and a text, an error; OnNamespace a prefix and a URI; OnAttribute the other pair, a declaration). OUF
    /// (a namespace's end), OUq (the XML declaration) and OUJ (the DOCTYPE) go to OnEndTag, OnSectionBegin and
    /// OnSectionEnd in that order: OperationDescriptor's three bodies are empty, so no caller settles it.</summary>
    internal partial interface ParserEventSink {
        void OnText(string text);
        void OnNamespace(string prefix, string uri);
        void OnEndTag(string name);
        void OnWhitespace(string text);
        void OnStartTag(string name, string[] value);
        void OnElement(string namespaceUri, string name, string qualifiedName, bool empty);
        void ReadElement(string namespaceUri, string name, string qualifiedName, bool empty);
        void OnSectionBegin(string text);
        void OnComment(string text);
        void OnAttribute(string name, string value);
        void OnSectionEnd(string text);
        void OnPosition(int code, string text);

        void OUG(string text) { OnText(text); }
        void Yp(string prefix, string uri) { OnNamespace(prefix, uri); }
        void OUF(string uri) { OnEndTag(uri); }
        void OUM(string text) { OnWhitespace(text); }
        void Yx(string name, string[] value) { OnStartTag(name, value); }
        void bx(string namespaceUri, string name, string qualifiedName, bool empty) { OnElement(namespaceUri, name, qualifiedName, empty); }
        void bs(string namespaceUri, string name, string qualifiedName, bool empty) { ReadElement(namespaceUri, name, qualifiedName, empty); }
        void OUq(string text) { OnSectionBegin(text); }
        void OUb(string text) { OnComment(text); }
        void Yk(string name, string value) { OnAttribute(name, value); }
        void OUJ(string text) { OnSectionEnd(text); }
        void Ys(int code, string text) { OnPosition(code, text); }
    }

    internal sealed class FileResource : ParserEventSink {
        private const string MirorelNamespace = "http://www.melmetro.com/ns?MirorelOps/v2/";
        private PrintKeyword currentPrint;
        private DomNode currentPrintParent;
        private string errors;
        private DomNode rootNode;
        private ScriptBlock root;
        private readonly string scriptPath;
        private string folder;
        private MarkupParser parser;
        private bool hasPendingText;
        private bool printText = true;
        private readonly StringBuilder textBuffer = new StringBuilder();

        public FileResource(string path) {
            if (path != null) {
                scriptPath = System.IO.Path.GetFullPath(path);
                folder = System.IO.Path.GetDirectoryName(scriptPath);
            }
        }

        /// <summary>The root keyword of the script (087's Root, GetRoot).</summary>
        public ScriptBlock GetDocument() { return root; }

        /// <summary>Runs the script (087's Execute): its folder is the run's current folder meanwhile.</summary>
        public void OUp(RequestContext context) {
            try {
                if (folder != null) {
                    context.PushFolder(folder);
                }
                if (root != null) {
                    root.Execute(context);
                }
            }
            finally {
                if (folder != null) {
                    context.PopFolder();
                }
            }
        }

        /// <summary>Reads and parses the script's file (087's Run with ParseFile).</summary>
        public void K() {
            if (string.IsNullOrEmpty(scriptPath)) {
                throw new ConnectorException("mirorel:parse", "The script filename should be specified.");
            }
            if (!System.IO.File.Exists(scriptPath)) {
                throw new ConnectorException("mirorel:parse", "The file '" + scriptPath + "' does not exist.");
            }
            R(folder, scriptPath, System.IO.File.ReadAllText(scriptPath), null, null);
        }

        /// <summary>Parses a script given as text (087's ParseScript): the folder, the name it stands for (none: ""),
        /// the text, and texts written before and after it.</summary>
        public void R(string directory, string name, string text, string before, string after) {
            try {
                folder = directory;
                parser = new MarkupParser(this, this);
                parser.EnableRawCapture(false);
                parser.SetBuildTree(true);
                // 087's StringDataLabel ("string-data") and PendingText (""): the two text fields that end both parsers
                parser.placeholderText = name ?? "";
                parser.lastMessage = directory;
                // the scheme prefixes of the keywords are read as raw text (087's RegisterSchemes: AddRawTextTag)
                parser.AddPrefixFilter("mirorel:");
                parser.AddPrefixFilter("api:");
                parser.AddPrefixFilter("arc:");
                errors = "";
                parser.ParseText("<mirorel:script xmlns:mirorel=\"" + MirorelNamespace + "\" xmlns:MIROREL=\"" + MirorelNamespace + "\">");
                if (before != null) {
                    parser.ParseText(before);
                }
                // 087's ExtraCounter and ExtraIndex, the line and offset where the script's own text starts: the two
                // int fields that follow the listener in both parsers, in the same order
                parser.bytePosition = parser.lineNumber - 1;
                parser.errorCount = parser.charPosition;
                printText = true;
                parser.ParseText(text);
                if (after != null) {
                    parser.ParseText(after);
                }
                parser.ParseText("</mirorel:script>");
                if (!errors.Equals("")) {
                    throw new ConnectorException("mirorel:parse", "\n" + errors);
                }
                parser.ValidateXPath("/");
                rootNode = parser.domRoot;
                root = (ScriptBlock)rootNode.jrs;
                if (root == null) {
                    throw new ConnectorException("mirorel:parse", "The MIRORELScript being parsed is not a well structured XML document.");
                }
            }
            catch (Exception e) {
                throw new ConnectorException("mirorel:parse", "\n" + errors + "\n " + ExceptionFormatter.N(e));
            }
        }

        /// <summary>Only the text up to the first line end prints; a carriage return before it is dropped.</summary>
        private void FlushText() {
            string text = textBuffer.ToString();
            int end = text.IndexOf('\n');
            if (end != -1) {
                if (end > 0 && text[end - 1] == '\r') {
                    end--;
                }
                text = text.Substring(0, end);
            }
            PrintText(text);
        }

        private void PrintText(string text) {
            try {
                DomNode parent = parser.domRoot;
                if (parent == null) {
                    return;
                }
                if (parent == currentPrintParent && currentPrint != null) {
                    currentPrint.AppendOutput(text);
                }
                else {
                    DomNode print = NewPrintNode(parent, text);
                    currentPrintParent = parent;
                    currentPrint = (PrintKeyword)print.jrs;
                }
            }
            catch (ConnectorException e) {
                errors = errors + "Code: " + e.GetSourceCode() + "\n" + "Message: " + ExceptionFormatter.N(e) + "\n";
            }
        }

        /// <summary>A mirorel:print child of the node holding the text, with its keyword made.</summary>
        private DomNode NewPrintNode(DomNode parent, string text) {
            DomNode print = new DomNode(parent, new NameInfo("mirorel", "print", MirorelNamespace, "mirorel:print"), new ObjectList(), new ObjectList(), -1, -1, parser, parser.lineNumber);
            print.jro.Append(text);
            ContextValidator.S(print);
            parent.P(print);
            return print;
        }

        private void PrintMarkup(string text) {
            DomNode parent = parser.domRoot;
            if (parent == null) {
                return;
            }
            try {
                NewPrintNode(parent, text);
                currentPrint = null;
            }
            catch (ConnectorException e) {
                errors = errors + "Code: " + e.GetSourceCode() + "\n" + "Message: " + ExceptionFormatter.N(e) + "\n";
            }
            hasPendingText = true;
        }

        public void OnText(string text) {
            if (!printText || string.IsNullOrEmpty(text)) {
                return;
            }
            textBuffer.Append(text);
            PrintText(textBuffer.ToString());
            hasPendingText = true;
            textBuffer.Length = 0;
        }

        public void OnElement(string namespaceUri, string name, string qualifiedName, bool empty) {
            if (hasPendingText && printText) {
                FlushText();
            }
            // once the info element starts, no text prints until an element ends
            if (InfoCommand.Descriptor.K(name)) {
                printText = false;
            }
            textBuffer.Length = 0;
            hasPendingText = false;
        }

        public void ReadElement(string namespaceUri, string name, string qualifiedName, bool empty) {
            if (hasPendingText && printText) {
                FlushText();
            }
            printText = true;
            textBuffer.Length = 0;
            hasPendingText = false;
            try {
                ContextValidator.S(parser.domRoot);
                currentPrint = null;
            }
            catch (ConnectorException e) {
                errors = errors + e.GetSourceCode() + " -- " + e.GetDetails() + " -- " + ExceptionFormatter.N(e) + "\n";
            }
        }

        public void OnSectionBegin(string text) {
            if (!string.IsNullOrEmpty(text)) {
                PrintMarkup("<?" + text + "?>");
            }
        }

        public void OnComment(string text) {
            if (!string.IsNullOrEmpty(text)) {
                PrintMarkup("<!" + text + ">");
            }
        }

        public void OnSectionEnd(string text) { textBuffer.Append(text); }

        public void OnNamespace(string prefix, string uri) { }

        public void OnEndTag(string name) { }

        public void OnWhitespace(string text) { }

        public void OnStartTag(string name, string[] value) { }

        public void OnAttribute(string name, string value) { }

        public void OnPosition(int code, string text) { }
    }

    internal sealed partial class RequestContext {
        /// <summary>The folders of the scripts being run, the innermost last (087's hostCallbacks r/O/H).</summary>
        private readonly System.Collections.Generic.List<string> folders = new System.Collections.Generic.List<string>();

        public void PushFolder(string folder) { folders.Add(folder); }

        public void PopFolder() { folders.RemoveAt(folders.Count - 1); }

        /// <summary>The folder of the script being run, or none.</summary>
        public string GetFolder() { return folders.Count == 0 ? null : folders[folders.Count - 1]; }

        /// <summary>The line of the keyword being run (087's SetStage), which an error of the run names.</summary>
        public int Stage;

        public void yK(int line) { Stage = line; }

        /// <summary>A keyword's start, error and end (087's NotifyEnter, NotifyError, NotifyExit): 087 tells them to the
        /// listener a debugging host sets; a driver's run has none, so they tell no one.</summary>
        public void N(IScriptElement keyword) { }

        public void H(IScriptElement keyword, ConnectorException error) { }

        public void m(IScriptElement keyword) { }

        /// <summary>Runs the given step with an item as the current input (087 makes a script's validated input a parent
        /// of "_input"; the driver's items have no parents, so the run reads it as its input).</summary>
        public void RunWithInput(ODataEntryDocument input, Action<RequestContext> step) {
            inputs.Add(input);
            try {
                step(this);
            }
            finally {
                inputs.RemoveAt(inputs.Count - 1);
            }
        }
    }
}
