/*
 * Incremental JSON scanner. Text arrives in chunks through SetThreadCulture and is fed to
 * ProcessChar, a state machine that tracks nesting in containerKinds and reports tokens, container
 * names and closes to an optional IJsonSink. With buildTree set, it also builds a QueryNode tree
 * for ResolvePath to query: each value is a node named by its key, array elements are unnamed, and
 * everything sits under a "json" root. Otherwise it keeps a ContainerStack of names. Malformed
 * input throws ExceptionMessages 10232, and the constructor's ResetState leaves the scanner
 * waiting for the first chunk.
 */
namespace DataAccess
{
    using System;
    using System.Globalization;

    internal sealed class JsonTokenizer:RuntimeSettings
    {
        /// <summary>
        /// Name stack used only when buildTree is off; the first opened container creates it, with
        /// "json" at the bottom.
        /// </summary>
        private ContainerStack containers=null;

        /// <summary>
        /// While parsing, this is the node of the value being read; once a top-level object or
        /// array has closed, it is the root, and absolute queries start from it.
        /// </summary>
        protected internal QueryNode CurrentNode=null;

        /// <summary>
        /// Start node for relative paths; when it is null, every path is resolved from CurrentNode.
        /// </summary>
        protected internal QueryNode ContextNode=null;

        /// <summary>
        /// Index of the next character to scan in text.
        /// </summary>
        private int offset=0;

        /// <summary>
        /// Parser state: 0 before input, 1 after the first character, 4 expecting a key or '}', 5
        /// expecting a value or ']', 6 in a key string, 7 in a string value, 8 in a number, 9 in
        /// true/false/null, 10 expecting ':', 11 expecting ',', '}' or ']', and 13 after the
        /// complete top-level value.
        /// </summary>
        private int state=0;

        private string text=null;

        /// <summary>
        /// Start of the pending token. CurrentToken spans tokenStart up to offset - 1, so setting
        /// tokenStart to offset after a character is consumed leaves that character out.
        /// </summary>
        private int tokenStart=1;

        private int escapeCount=0;

        /// <summary>
        /// At 0, tokens pass through raw; any other value routes keys and scalar tokens through
        /// Unescape.
        /// </summary>
        private int unescapeMode=0;

        /// <summary>
        /// Makes Unescape strip one quote at each end.
        /// </summary>
        private bool trimQuotes=false;

        /// <summary>
        /// Makes Unescape decode backslash escapes; without it, the text is returned as is.
        /// </summary>
        private bool unescape=false;

        private bool buildTree=false;

        /// <summary>
        /// Character handled by the previous ProcessChar call; it lets a closing bracket tell an
        /// empty container or a ',' before '}' apart from a normal close.
        /// </summary>
        private char previousChar='\x0';

        /// <summary>
        /// Set when the input opens with '('; state 13 then accepts one ')'.
        /// </summary>
        private bool inParentheses=false;

        /// <summary>
        /// Set when the whole input is a single scalar; a closing quote then ends parsing instead
        /// of closing a member.
        /// </summary>
        private bool topLevelValue=false;

        /// <summary>
        /// When set, state 13 ignores anything after the top-level value.
        /// </summary>
        private bool allowTrailing=false;

        /// <summary>
        /// In name-stack mode, pushes "{" and "[" markers, and element counting then applies.
        /// </summary>
        private bool emitBrackets=false;

        /// <summary>
        /// Makes numeric predicates in slash paths 0-based.
        /// </summary>
        private bool indexInclusive=false;

        /// <summary>
        /// In bracket mode, keeps per-array element counts on the name stack; "[" entries start at
        /// -1.
        /// </summary>
        private bool countItems=false;

        /// <summary>
        /// Makes PopContainer call EmitText before popping rather than after.
        /// </summary>
        private bool emitBeforePop=false;

        /// <summary>
        /// True appends each chunk to text; false rebuilds text from NodeNameMatcher.U and the
        /// chunk.
        /// </summary>
        private bool concatenate=true;

        public bool IsConcatenateInPlace()
        {
            return this.concatenate;
        }

        private IJsonSink sink=null;

        /// <summary>
        /// Class codes for ASCII characters, indexed by character code; characters at 128 and above
        /// get class 8. The parser skips class 1 between tokens, collects class 2 runs as numbers,
        /// and treats kind &amp; 5 as the end of a number or literal.
        /// </summary>
        static private readonly int[] charClasses={8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8};

        /// <summary>
        /// Kinds of the open containers, 2 for objects and 3 for arrays; a closing bracket must
        /// match the popped kind.
        /// </summary>
        private IntStack containerKinds=new IntStack();

        /// <summary>
        /// A sink that does not implement IJsonSink is ignored, which leaves every emit call a
        /// no-op.
        /// </summary>
        public JsonTokenizer(object sink, object context):base(context)
        {
            if (sink is IJsonSink) this.sink=(IJsonSink)sink;
            this.ResetState();
        }

        /// <summary>
        /// Leaves the nesting stack empty and both node references null; the call to b with "utf-8"
        /// comes last.
        /// </summary>
        private void ResetState()
        {
            this.previousChar='\x0';
            this.escapeCount=0;
            this.offset=0;
            this.state=0;
            this.inParentheses=false;
            this.topLevelValue=false;
            this.containerKinds.Clear();
            this.containers=null;
            this.tokenStart=1;
            this.text=null;
            this.CurrentNode=null;
            this.ContextNode=null;
            this.b("utf-8");
        }

        /// <summary>
        /// If request.D("CacheContent") is true, request.o() chooses between reporting the
        /// concatenate flag and setting it from request.h(); any other request goes to
        /// RuntimeSettings.XtI. SetUseMasterThread here resolves to this class's method, which
        /// writes concatenate rather than the base setting.
        /// </summary>
        protected internal override string XtI(ConfigurationReader request)
        {
            if (request.D("CacheContent"))
            {
                if (request.o())
                    return this.IsConcatenateInPlace().ToString();
                else
                    this.SetUseMasterThread(request.h());
            }
            else return base.XtI(request);
            return "";
        }

        /// <summary>
        /// Hides the base method of the same name. Called on a JsonTokenizer it switches tree
        /// building; called through a RuntimeSettings reference it reaches the base flag.
        /// </summary>
        public void SetUseCustomEventQueue(bool value)
        {
            this.buildTree=value;
        }

        /// <summary>
        /// Likewise hides the base setter and controls chunk concatenation instead.
        /// </summary>
        public void SetUseMasterThread(bool value)
        {
            this.concatenate=value;
        }

        public void SetIndexInclusive(bool value)
        {
            this.indexInclusive=value;
        }

        /// <summary>
        /// Always uses slash syntax.
        /// </summary>
        public QueryNode SelectNode(string path)
        {
            return this.ResolvePath(path, false);
        }

        /// <summary>
        /// The start node is ContextNode for relative paths, and CurrentNode when the path is
        /// absolute ('$' prefix in cursor syntax, '/' in slash syntax) or no context is set. If
        /// cursor.i() or splitter.h() is false, the start node is returned unchanged; a failed step
        /// yields null.
        /// </summary>
        public QueryNode ResolvePath(string path, bool cursorSyntax)
        {
            bool absolute;
            QueryNode node=this.ContextNode;
            if (cursorSyntax)
            {
                PathCursor cursor=new PathCursor();
                cursor.Y(path);
                absolute=path.StartsWith("$")||this.ContextNode==null;
                if (absolute)
                    node=this.CurrentNode;
                if (cursor.i() && node!=null)
                    node=node.SelectByCursor(cursor);
            }
            else
            {
                absolute=path.StartsWith("/")||this.ContextNode==null;
                PathSplitter splitter=new PathSplitter(path, "/");
                if (absolute)
                    node=this.CurrentNode;
                if (splitter.h() && node!=null)
                    node=node.SelectByPath(splitter, absolute, this.indexInclusive);
            }
            return node;
        }

        /// <summary>
        /// Hides the base culture setter; here the argument is a chunk of JSON text. Chunks may
        /// split tokens anywhere: scanning stops at the end of the text with its state kept, and
        /// the next chunk resumes it.
        /// </summary>
        public void SetThreadCulture(string chunk)
        {
            int end;
            if (this.text==null)
                this.text=chunk;
            else if (this.concatenate)
                this.text+=chunk;
            else
            {
                // Rebuilds text as NodeNameMatcher.U(text, tokenStart - 1) followed by the chunk.
                // tokenStart is reset to 1 and offset is placed at the length of the first part,
                // so scanning resumes at the new chunk.
                TextBuffer buffer=new TextBuffer();
                buffer.Append(NodeNameMatcher.U(this.text, this.tokenStart - 1));
                this.tokenStart=1;
                this.offset=buffer.GetLength();
                buffer.Append(chunk);
                this.text=buffer.ToString();
            }
            // end marks the end of the new chunk; each ProcessChar call advances offset at least
            // once, so the loop finishes.
            end=this.offset + chunk.Length;
            while (end > this.offset)
                this.ProcessChar();
        }

        /// <summary>
        /// Consumes one character, and in most states a whole run, then dispatches on state. Inner
        /// loops that reach the end of the text return at once and keep state and tokenStart for
        /// the next chunk. Several branches step offset back and recurse or return, so a
        /// terminating character is handled again in state 11.
        /// </summary>
        private void ProcessChar()
        {
            char ch=this.text[this.offset];
            int kind=8;
            if (ch < 128)
                kind=JsonTokenizer.charClasses[(int)ch];
            this.offset++;
            int current=this.state;
            switch (current)
            {
            case 0:
            case 1:
                if (current==0)
                {
                    // A byte order mark before any content is dropped without leaving state 0.
                    if (ch==(char)0xFEFF) break;
                    this.state=1;
                    if (ch=='(')
                    {
                        // The wrapping parenthesis is consumed and a value is expected next.
                        this.inParentheses=true;
                        this.tokenStart=this.offset;
                        break;
                    }
                }
                while (kind==1)
                {
                    if (this.offset >= this.text.Length)
                        return;
                    ch=this.text[this.offset++];
                    kind=ch < 128?JsonTokenizer.charClasses[ch]: 8;
                }
                // FlushToken(1) reports any skipped text; the first real character then picks the
                // value type.
                this.FlushToken(1);
                switch (ch)
                {
                case '[':
                    this.OpenContainer(true, 3);
                    break;
                case '{':
                    this.OpenContainer(true, 2);
                    break;
                default:
                    // A scalar forms the whole document; tokenStart points at its first character.
                    this.topLevelValue=true;
                    this.tokenStart=this.offset - 1;
                    if (ch=='"')
                        this.state=7;
                    else if (kind==2)
                    {
                        // Scans a top-level number. At the end of the text, offset is pushed one
                        // past the end so the last digit falls inside the token, then clamped
                        // back: for "42" the token bounds are 0 and 2.
                        while (kind==2)
                        {
                            if (this.offset >= this.text.Length)
                            {
                                this.offset++;
                                break;
                            }
                            ch=this.text[this.offset++];
                            kind=ch < 128?JsonTokenizer.charClasses[ch]: 8;
                        }
                        this.FlushToken(0);
                        if (this.offset > this.text.Length)
                            this.offset=this.text.Length;
                        this.state=13;
                        return;
                    }
                    else
                    {
                        // Any other start is read up to the next class 1 character and must be
                        // exactly true, false or null.
                        while (kind !=1)
                        {
                            if (this.offset >= this.text.Length)
                            {
                                this.offset++;
                                break;
                            }
                            ch=this.text[this.offset++];
                            kind=ch < 128?JsonTokenizer.charClasses[ch]: 8;
                        }
                        string word=this.CurrentToken();
                        if (word.Equals("true") || word.Equals("false") || word.Equals("null"))
                        {
                            this.FlushToken(0);
                            if (this.offset > this.text.Length)
                                this.offset=this.text.Length;
                            this.state=13;
                        }
                        else
                            throw new ExceptionMessages(10232, "Invalid JSON markup.");
                    }
                    break;
                }
                break;
            case 4:
                while (kind==1)
                {
                    if (this.offset >= this.text.Length)
                        return;
                    ch=this.text[this.offset++];
                    kind=ch < 128?JsonTokenizer.charClasses[ch]: 8;
                }
                // The first key of an object, or the next one after a comma.
                this.escapeCount=0;
                this.FlushToken(1);
                if (ch=='"')
                    this.state=6;
                else if (ch=='}')
                {
                    // An empty object: the '}' is stepped back and handled again in state 11.
                    this.state=11;
                    this.offset--;
                    this.ProcessChar();
                }
                else
                    throw new ExceptionMessages(10232, "Invalid JSON markup.");
                break;
            case 5:
                while (kind==1)
                {
                    if (this.offset >= this.text.Length)
                        return;
                    ch=this.text[this.offset++];
                    kind=ch < 128?JsonTokenizer.charClasses[ch]: 8;
                }
                this.escapeCount=0;
                this.FlushToken(1);
                // Moves tokenStart back onto the value's first character, which has already been
                // consumed; in tree mode this is also the node's EndPosition.
                this.tokenStart--;
                if (this.buildTree)
                    this.CurrentNode.EndPosition=this.tokenStart;
                // A number is detected by the class of its first character before the character
                // itself is examined.
                if (kind==2)
                    this.state=8;
                else
                    switch (ch)
                    {
                    case '"':
                        this.state=7;
                        break;
                    case '{':
                        this.OpenContainer(true, 2);
                        break;
                    case '[':
                        this.OpenContainer(true, 3);
                        break;
                    // A ']' right after '[' or ',' closes the array through state 11.
                    case ']':
                        this.state=11;
                        this.offset--;
                        this.ProcessChar();
                        break;
                    // Any other character starts true, false or null, which state 9 validates.
                    default:
                        this.state=9;
                        break;
                    }
                break;
            case 6:
                while (true)
                {
                    if (this.escapeCount==0)
                    {
                        if (ch=='\\')
                            this.escapeCount=1;
                        else if (ch=='"')
                        {
                            // The key names the current node; FlushToken(2) then pushes it as a
                            // container name, and a ':' must follow.
                            if (this.CurrentNode!=null)
                                this.CurrentNode.SetName(this.unescapeMode==0?this.CurrentToken():this.Unescape(this.text, this.tokenStart, this.offset - 1));
                            this.FlushToken(2);
                            this.state=10;
                            break;
                        }
                    }
                    else
                    {
                        this.escapeCount--;
                        if (ch=='u')
                            this.escapeCount=4;
                    }
                    if (this.offset >= this.text.Length)
                        return;
                    ch=this.text[this.offset++];
                }
                break;
            case 7:
                while (true)
                {
                    if (this.escapeCount==0)
                    {
                        if (ch=='\\')
                            this.escapeCount=1;
                        else if (ch=='"')
                        {
                            // Moves offset one further so the closing quote lies within the token
                            // bounds; the offset-- below undoes this.
                            this.offset++;
                            this.FlushToken(0);
                            // A top-level string completes the document.
                            if (this.topLevelValue)
                            {
                                this.offset--;
                                this.state=13;
                                return;
                            }
                            // Inside a bracket-mode array, the element is closed by popping with
                            // an empty name; otherwise CloseValue records the value as kind 2.
                            if (this.emitBrackets && !this.buildTree && this.containers.PeekName().Equals("["))
                            {
                                if (this.countItems)
                                    this.containers.IncrementCount();
                                this.PopContainer("");
                            }
                            else
                                this.CloseValue(2);
                            // tokenStart is reset after the step back, so the separator that
                            // follows is not taken as token text.
                            this.state=11;
                            this.offset--;
                            this.tokenStart=this.offset;
                            break;
                        }
                    }
                    else
                    {
                        this.escapeCount--;
                        if (ch=='u')
                            this.escapeCount=4;
                    }
                    if (this.offset >= this.text.Length)
                        return;
                    ch=this.text[this.offset++];
                }
                break;
            case 8:
                // A class 1 or class 4 character ends the number. The number is emitted and closed
                // as kind 3, and the terminator is stepped back over so state 11 sees it.
                if ((kind & 5)>0)
                {
                    this.FlushToken(0);
                    if (this.emitBrackets && !this.buildTree && this.containers.PeekName().Equals("["))
                    {
                        if (this.countItems)
                            this.containers.IncrementCount();
                        this.PopContainer("");
                    }
                    else
                        this.CloseValue(3);
                    this.state=11;
                    this.offset--;
                    this.tokenStart=this.offset;
                }
                else if (kind==2)
                {
                    // Consumes the rest of a digit run in one call; at the end of the text it
                    // returns with state 8 kept.
                    do
                    {
                        if (this.offset >= this.text.Length)
                            return;
                        ch=this.text[this.offset++];
                        kind=ch < 128?JsonTokenizer.charClasses[ch]: 8;
                    } while (kind==2);
                    // Leaves the non-digit character for the next call, which then ends the number
                    // or throws.
                    this.offset--;
                }
                else
                    throw new ExceptionMessages(10232, "Invalid JSON markup.");
                break;
            case 9:
                // The literal is checked with StringSlicer.o against true, false and null. Kind 4
                // covers the first two and kind 5 covers null; anything else throws.
                if ((kind & 5)>0)
                {
                    int valueKind=0;
                    string literal=this.CurrentToken();
                    if (StringSlicer.o(literal, "true")||StringSlicer.o(literal, "false"))
                        valueKind=4;
                    else if (StringSlicer.o(literal, "null"))
                        valueKind=5;
                    else
                        throw new ExceptionMessages(10232, "Invalid JSON markup.");
                    this.FlushToken(0);
                    if (this.emitBrackets && !this.buildTree && this.containers.PeekName().Equals("["))
                    {
                        if (this.countItems)
                            this.containers.IncrementCount();
                        this.PopContainer("");
                    }
                    else
                        this.CloseValue(valueKind);
                    this.state=11;
                    this.offset--;
                    this.tokenStart=this.offset;
                }
                else if (this.offset - this.tokenStart - 1 < 5) break;
                else
                    throw new ExceptionMessages(10232, "Invalid JSON markup.");
                break;
            case 10:
                while (kind==1)
                {
                    if (this.offset >= this.text.Length)
                        return;
                    ch=this.text[this.offset++];
                    kind=ch < 128?JsonTokenizer.charClasses[ch]: 8;
                }
                this.FlushToken(1);
                // Between a key and its value, only ':' is accepted.
                if (ch==':')
                    this.state=5;
                else
                    throw new ExceptionMessages(10232, "Invalid JSON markup.");
                break;
            case 11:
                while (kind==1)
                {
                    if (this.offset >= this.text.Length)
                        return;
                    ch=this.text[this.offset++];
                    kind=ch < 128?JsonTokenizer.charClasses[ch]: 8;
                }
                this.FlushToken(1);
                switch (ch)
                {
                case '}':
                    // The popped kind must be 2, so "[}" is rejected.
                    if (this.containerKinds.Pop()!=2)
                        throw new ExceptionMessages(10232, "Invalid JSON markup.");
                    if (this.buildTree)
                    {
                        // After '{' or ',', the tree already holds an opened member node with no
                        // content; moving to its parent leaves that node out.
                        if (this.previousChar=='{' || this.previousChar==',')
                            this.CurrentNode=this.CurrentNode.GetParent();
                    }
                    // In bracket mode the "}" marker is popped; outside tree mode the object's own
                    // key entry is popped too, unless the object sits directly in an array.
                    if (this.emitBrackets)
                    {
                        this.PopContainer("}");
                        if (this.buildTree)
                            this.CloseValue(0);
                        else
                        {
                            string objectName=this.containers.PeekName();
                            if (!objectName.Equals("["))
                            {
                                this.containers.SetPendingKind(0);
                                this.PopContainer(objectName);
                            }
                        }
                    }
                    else
                        this.CloseValue(0);
                    // Closing the outermost container completes the document.
                    if (this.containerKinds.Depth()==0)
                        this.state=13;
                    break;
                case ']':
                    if (this.containerKinds.Pop()!=3)
                        throw new ExceptionMessages(10232, "Invalid JSON markup.");
                    // An empty array: the element entry pushed by '[' is removed, and in tree mode
                    // the unused element node is left behind.
                    if (this.previousChar=='[')
                    {
                        if (!this.emitBrackets)
                            this.PopContainer("");
                        if (this.buildTree)
                            this.CurrentNode=this.CurrentNode.GetParent();
                    }
                    if (this.emitBrackets)
                    {
                        this.PopContainer("]");
                        if (this.buildTree)
                            this.CloseValue(1);
                        else
                        {
                            string arrayName=this.containers.PeekName();
                            if (!arrayName.Equals("["))
                            {
                                // When ']' directly follows a closing quote, the counter on the
                                // entry holding the array's key is also increased.
                                if (this.countItems && this.previousChar=='"')
                                    this.containers.IncrementCount();
                                this.containers.SetPendingKind(1);
                                this.PopContainer(arrayName);
                            }
                        }
                    }
                    else
                        this.CloseValue(1);
                    if (this.containerKinds.Depth()==0)
                        this.state=13;
                    break;
                case ',':
                    // A comma opens the next member or element of the same container without
                    // pushing a new kind.
                    this.OpenContainer(false, this.containerKinds.Peek());
                    break;
                default:
                    throw new ExceptionMessages(10232, "Invalid JSON markup.");
                }
                break;
            case 13:
                // After the document only class 1 characters are allowed, plus one ')' when the
                // input opened with '('.
                if (this.inParentheses && ch==')')
                    this.inParentheses=false;
                else if (this.allowTrailing || kind==1)
                    break;
                else
                    throw new ExceptionMessages(10232, "Invalid JSON markup.");
                break;
            }
            // Set after any nested call, so during reprocessing state 11 sees the character
            // handled before the current one.
            this.previousChar=ch;
        }

        /// <summary>
        /// Returns the first index of value in [start, end), or -1.
        /// </summary>
        private int IndexOfChar(char value, string source, int start, int end)
        {
            for (int index=start; index < end; index++)
                if (value==source[index]) return index;
            return - 1;
        }

        /// <summary>
        /// Decodes the slice [start, end): optional quote trimming first, then the JSON backslash
        /// escapes when unescape is set. A lone trailing backslash and unknown escapes are copied
        /// together with their backslash.
        /// </summary>
        private string Unescape(string source, int start, int end)
        {
            if (this.trimQuotes)
            {
                if (start < end && source[start]=='"')
                    start++;
                if (start < end && source[end - 1]=='"')
                    end--;
            }
            if (end - start < 1)
                return "";
            if (this.unescape)
            {
                int slash=this.IndexOfChar('\\', source, start, end);
                if (slash < 0)
                    return NodeNameMatcher.f(source, start, end);
                TextBuffer buffer=new TextBuffer();
                for (; slash >= 0; slash=this.IndexOfChar('\\', source, start, end))
                {
                    if (start < slash)
                        buffer.Append(NodeNameMatcher.f(source, start, slash));
                    // slash now points at the escape letter, and start points just past it.
                    slash++;
                    start=slash + 1;
                    if (slash >= end)
                    {
                        buffer.Append('\\');
                        break;
                    }
                    char escaped=source[slash];
                    switch (escaped)
                    {
                    case '"':
                    case '/':
                    case '\\':
                        buffer.Append(escaped);
                        continue;
                    case 'b':
                        buffer.Append('\b');
                        continue;
                    case 'f':
                        buffer.Append('\f');
                        continue;
                    case 'n':
                        buffer.Append('\n');
                        continue;
                    case 'r':
                        buffer.Append('\r');
                        continue;
                    case 't':
                        buffer.Append('\t');
                        continue;
                    case 'u':
                        if (slash + 4 < end)
                        {
                            byte[] bytes=new byte[2];
                            bytes[0]=(byte)(Int32.Parse(NodeNameMatcher.f(source, slash + 1, slash + 3), NumberStyles.HexNumber) & 0xFF);
                            bytes[1]=(byte)(Int32.Parse(NodeNameMatcher.f(source, slash + 3, slash + 5), NumberStyles.HexNumber) & 0xFF);
                            buffer.Append((char)((bytes[0] & 0xFF) << 8 | bytes[1] & 0xFF));
                            // Skips the hex digits just decoded.
                            start+=4;
                            continue;
                        }
                        else break;
                    }
                    buffer.Append('\\');
                    buffer.Append(escaped);
                }
                if (start < end)
                    buffer.Append(NodeNameMatcher.f(source, start, end));
                return buffer.ToString();
            }
            else return NodeNameMatcher.f(source, start, end);
        }

        /// <summary>
        /// push is true for '{' and '[' and false for a comma, which reuses the enclosing kind. The
        /// first container also creates the root: a "json" node in tree mode, or the name stack
        /// with "json" at its bottom.
        /// </summary>
        private void OpenContainer(bool push, int kind)
        {
            if (push)
                this.containerKinds.Push(kind);
            if (this.buildTree)
            {
                if (this.CurrentNode==null)
                {
                    this.CurrentNode=new QueryNode(this.CurrentNode, "json", this.offset - 1);
                    this.PushContainer("json");
                }
            }
            else if (this.containers==null)
            {
                this.containers=new ContainerStack();
                this.PushContainer("json");
            }
            if (kind==2)
            {
                // Each object member gets a fresh node whose name is filled in when its key
                // closes; array elements get nodes with empty names.
                if (this.buildTree)
                    this.CurrentNode=new QueryNode(this.CurrentNode, this.offset);
                if (this.emitBrackets & push)
                {
                    if (!this.buildTree && this.countItems && this.containers.PeekName().Equals("["))
                        this.containers.IncrementCount();
                    this.PushContainer("{");
                }
                this.state=4;
            }
            else
            {
                if (this.buildTree)
                    this.CurrentNode=new QueryNode(this.CurrentNode, "", this.offset);
                if (this.emitBrackets)
                {
                    if (push)
                    {
                        if (!this.buildTree && this.countItems && this.containers.PeekName().Equals("["))
                            this.containers.IncrementCount();
                        this.PushContainer("[");
                    }
                }
                else
                    this.PushContainer("");
                this.state=5;
            }
            // The opening character is consumed, so the next token starts after it.
            this.tokenStart=this.offset;
        }

        /// <summary>
        /// kind is the value type: 0 object, 1 array, 2 string, 3 number, 4 true/false, 5 null. In
        /// tree mode the node is finished, its name is emitted, and it is linked into its parent,
        /// which becomes current; the root has no parent and stays current. Otherwise the kind is
        /// recorded and the top name is popped.
        /// </summary>
        private void CloseValue(int kind)
        {
            if (this.buildTree)
            {
                this.CurrentNode.ValueEnd=this.offset;
                this.CurrentNode.SetKind(kind);
                this.EmitText(this.CurrentNode.GetName());
                if (this.CurrentNode.GetParent()!=null)
                {
                    this.CurrentNode.GetParent().AddChild(this.CurrentNode);
                    this.CurrentNode=this.CurrentNode.GetParent();
                }
            }
            else
            {
                this.containers.SetPendingKind(kind);
                this.PopContainer(this.containers.PeekName());
            }
        }

        private string CurrentToken()
        {
            return NodeNameMatcher.f(this.text, this.tokenStart, this.offset - 1);
        }

        /// <summary>
        /// Mode 0 emits a value token and appends it to the current node's text. Mode 1 reports
        /// characters skipped between tokens: after '{' and two spaces, reaching '"' emits the two
        /// spaces. Mode 2 pushes the token as a container name. Modes 0 and 1 act only on a
        /// non-empty span, and every mode moves tokenStart to offset.
        /// </summary>
        private void FlushToken(int mode)
        {
            switch (mode)
            {
            case 0:
                if (this.offset - this.tokenStart>1)
                {
                    string token=(this.unescapeMode == 0)?this.CurrentToken():this.Unescape(this.text, this.tokenStart, this.offset - 1);
                    this.EmitName(token);
                    if (this.CurrentNode != null)
                        this.CurrentNode.Text.Append(token);
                }
                break;
            case 1:
                if (this.offset - this.tokenStart>1)
                    this.EmitLiteral(this.CurrentToken());
                break;
            case 2:
                this.PushContainer(this.CurrentToken());
                break;
            }
            this.tokenStart=this.offset;
        }

        /// <summary>
        /// In tree mode only the marker is emitted. New "[" entries start their count at -1, so the
        /// first IncrementCount gives 0.
        /// </summary>
        private void PushContainer(string name)
        {
            if (!this.buildTree)
            {
                this.containers.Push(name);
                if (this.countItems)
                    this.containers.SetCount(name.Equals("[")?-1: 0);
            }
            this.EmitMarker(name);
        }

        /// <summary>
        /// Bracket mode pops only when the top equals name, when name is "]" over "[", or when name
        /// is "}" over anything but "["; the other mode always pops. Without emitBeforePop,
        /// EmitText runs after any pop, even in tree mode or on an empty stack.
        /// </summary>
        private void PopContainer(string name)
        {
            if (!this.buildTree && this.containers.Depth()>0)
            {
                if (this.emitBrackets)
                {
                    if (this.emitBeforePop)
                        this.EmitText(name);
                    string top=this.containers.PeekName();
                    if (top.Equals(name) || (name.Equals("]") && top.Equals("[") || name.Equals("}") && (top.Equals("{") || !top.Equals("["))))
                        this.containers.Pop();
                }
                else
                {
                    if (this.emitBeforePop)
                        this.EmitText(name);
                    this.containers.Pop();
                }
            }
            if (!this.emitBeforePop)
                this.EmitText(name);
        }

        /// <summary>
        /// These emit methods do nothing when no sink was given.
        /// </summary>
        public void EmitName(string value)
        {
            if (this.sink!=null)
                this.sink.f(value);
        }

        public void EmitText(string value)
        {
            if (this.sink!=null)
                this.sink.X(value);
        }

        public override void jW(int kind, string value)
        {
            if (this.sink!=null)
                this.sink.o(kind, value);
        }

        public void EmitLiteral(string value)
        {
            if (this.sink!=null)
                this.sink.H(value);
        }

        public void EmitMarker(string value)
        {
            if (this.sink!=null)
                this.sink.M(value);
        }
    }
}
