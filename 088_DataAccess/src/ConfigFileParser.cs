/*
 * Parses a sectioned tag = value configuration text one character at a time and reports its
 * structure to an IPathWriter. Stream bytes pass through a TextDecoderSink, which hands the
 * decoded chars back through WriteBlock to ParseChar. ParseChar is a state machine: its position
 * is in state, and the token being read is in buffer. Sections open with [name] or with a '{'
 * after '=', and close at '}', at the next [name] or at the end of input; each tag and value
 * become AppendPath and TrimPath calls. Words met at top level before the first section are
 * commands, and include or includedir parse other files with child parsers that share the writer
 * and the include directories.
 */
using System;

namespace DataAccess {
    internal sealed class ConfigFileParser : ICharBlockSink {
        /// <summary>
        /// 0 top level; 1 inside [ ]; 2 between entries of a section; 3 tag name; 4 blanks after a
        /// tag; 5 value; 6 and 7 comments at top level and in a section; 8 command word; 9 include
        /// argument; 10 includedir argument; 11 rest of an unknown command line.
        /// </summary>
        private int state;
        private IPathWriter writer;
        private TextDecoderSink decoder;
        private TextBuffer buffer;

        public ConfigFileParser(IPathWriter writer) {
            this.writer = writer;
            this.decoder = new TextDecoderSink(1024, this);
            this.state = 0;
            this.sectionCount = -1;
            this.buffer = new TextBuffer(100);
        }

        /// <summary>
        /// Stays -1 until the first [name] closes; it tells ParseChar to end the previous section
        /// before starting the next one, and tells ParseStream to end the last one.
        /// </summary>
        private int sectionCount;
        /// <summary>
        /// Searched in order by IncludeFile for names given without a directory; child parsers
        /// share this same list, so a directory added by any parser is seen by all.
        /// </summary>
        private ItemList2<string> includeDirs;
        public void AddIncludeDir(string dir) {
            if (this.includeDirs == null) {
                this.includeDirs = new ItemList2<string>();
            }
            this.includeDirs.Add(dir);
        }

        public void ParseFile(string path) {
            ContentInspector file = new ContentInspector(path);
            // Throws unless the path passes both the Xtt and Xtc checks.
            if (!file.Xtt() || !file.Xtc()) {
                Fail("Unable to open the file '" + path + "'");
            }
            // Registers the file's own directory before parsing, so its includes can be found
            // beside it.
            string parent = new ContentInspector(path).Xte().XtX();
            if ((parent != null) && (parent.Length > 0)) {
                this.AddIncludeDir(parent);
            }
            this.ParseFileStream(path);
        }

        public void ParseStream(StreamWrapper stream) {
            byte[] data = new byte[1024];
            int count = -1;
            // Reads until Read returns a negative count.
            while ((count = stream.Read(data)) > -1) {
                this.decoder.Decode(data, 0, count);
            }
            // A value whose line has no end-of-line is still buffered in state 5, so it is set
            // here; otherwise the last line of a file would be lost.
            if (this.buffer.GetLength() > 0) {
                int i = this.state;
                if (i == 5) {
                    this.SetTagValue(this.buffer.ToString());
                    this.buffer.Truncate(0);
                    this.state = 2;
                }
            }
            // Ends the final open section.
            if (this.sectionCount > -1) {
                this.EndSection();
            }
        }

        public void ParseFileStream(string path) {
            FileReadStream stream = new FileReadStream(path);
            // The stream is closed even when parsing throws.
            try
            {
                this.ParseStream(stream);
            }
            finally
            {
                stream.CloseStream();
            }
        }

        public void ParseChar(char c) {
            switch (this.state) {
                case 0:
                    // Blanks and line ends are skipped; '[' opens a section name, '#' a comment,
                    // and anything else starts a command word.
                    if (!IsSpace(c)) {
                        if ('[' == c) {
                            this.state = 1;
                        } else if ('#' == c) {
                            this.state = 6;
                        } else {
                            this.buffer.Append(c);
                            this.state = 8;
                        }
                    }
                    break;

                case 1:
                    if (']' == c) {
                        // For "[a]" followed later by "[b]", section a is ended at b's closing
                        // bracket, before b begins.
                        if (this.sectionCount > -1) {
                            this.EndSection();
                        }
                        this.sectionCount++;
                        this.BeginSection(this.buffer.ToString());
                        this.buffer.Truncate(0);
                        this.state = 2;
                    } else {
                        this.buffer.Append(c);
                    }
                    break;

                case 2:
                    if (!IsSpace(c)) {
                        if (('#' == c) && (this.buffer.GetLength() == 0)) {
                            this.state = 7;
                        } else if ('[' == c) {
                            this.state = 1;
                        } else if ('}' == c) {
                            this.EndSection();
                            this.state = 2;
                        } else {
                            this.buffer.Append(c);
                            this.state = 3;
                        }
                    }
                    break;

                case 3:
                    // Fail throws, so a line end inside a tag name stops the parse before '=' is
                    // checked.
                    if (IsEol(c)) {
                        Fail("Invalid format. It expects no EOL in tag name.");
                    }
                    if ('=' == c) {
                        this.BeginTag(this.buffer.ToString());
                        this.buffer.Truncate(0);
                        this.state = 5;
                    } else if (IsBlank(c)) {
                        this.BeginTag(this.buffer.ToString());
                        this.buffer.Truncate(0);
                        this.state = 4;
                    } else {
                        this.buffer.Append(c);
                    }
                    break;

                case 4:
                    if (!IsBlank(c)) {
                        if ('=' == c) {
                            this.state = 5;
                        } else {
                            Fail("Invalid format. It expects a '=' but found '" + c.ToString() + "'. Tag is: " + this.currentTag);
                        }
                    }
                    break;

                case 5:
                    // Leading blanks are skipped, but blanks inside or after the value are kept,
                    // so "k =  a b " yields "a b ".
                    if (!(IsBlank(c) && (this.buffer.GetLength() == 0))) {
                        if ('{' == c) {
                            // A '{' after '%' is kept literally and makes the next '}' literal
                            // too, so "x=%{y}" yields the value "%{y}".
                            if (this.buffer.GetLength() > 0) {
                                char last = this.buffer.Y((this.buffer.GetLength() - 1));
                                if ('%' == last) {
                                    this.escapedBrace = true;
                                    this.buffer.Append(c);
                                    return;
                                }
                            }
                            // Any other '{' opens an unnamed nested section whose entries follow.
                            this.BeginSection(null);
                            this.state = 2;
                        } else if ('}' == c) {
                            if (this.escapedBrace)
                            {
                                buffer.Append(c);
                                escapedBrace = false;
                            }
                            else
                            {
                                this.EndSection();
                                this.state = 2;
                            }
                        } else if (IsEol(c)) {
                            this.SetTagValue(this.buffer.ToString());
                            this.buffer.Truncate(0);
                            this.state = 2;
                        } else {
                            this.buffer.Append(c);
                        }
                    }
                    break;

                case 6:
                    if (IsEol(c)) {
                        this.state = 0;
                    }
                    break;

                case 7:
                    if (IsEol(c)) {
                        this.state = 2;
                    }
                    break;

                case 8:
                    if (IsBlank(c)) {
                        string command = this.buffer.ToString();
                        this.buffer.Truncate(0);
                        // includedir is compared first, then include; any other word makes state
                        // 11 skip the rest of the line.
                        if (StringSlicer.o(command, "includedir")) {
                            this.state = 10;
                        } else if (StringSlicer.o(command, "include")) {
                            this.state = 9;
                        } else {
                            this.state = 11;
                        }
                    } else if (IsEol(c)) {
                        // A command word followed directly by a line end throws.
                        Fail("Invalid 'include' command. It expects a filename.");
                    } else {
                        this.buffer.Append(c);
                    }
                    break;

                case 9:
                    if (IsEol(c)) {
                        // Every character after the first blank is kept, so "include  a.conf"
                        // names " a.conf".
                        string fileName = this.buffer.ToString();
                        this.buffer.Truncate(0);
                        this.IncludeFile(fileName);
                        this.state = 0;
                    } else {
                        this.buffer.Append(c);
                    }
                    break;

                case 10:
                    if (IsEol(c)) {
                        string dirName = this.buffer.ToString();
                        this.buffer.Truncate(0);
                        this.IncludeDirectory(dirName);
                        this.state = 0;
                    } else {
                        this.buffer.Append(c);
                    }
                    break;

                case 11:
                    if (IsEol(c)) {
                        this.state = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// end is exclusive; a null array is ignored.
        /// </summary>
        public void WriteBlock(char[] chars, int start, int end) {
            if (chars != null) {
                for (int i = start; i < end; i++) {
                    this.ParseChar(chars[i]);
                }
            }
        }

        #region helpers
        /// <summary>
        /// All four writer helpers do nothing when writer is null, and currentTag is then left
        /// unchanged too.
        /// </summary>
        private void BeginSection(string name) {
            if (this.writer != null) {
                this.writer.WritePath(name);
            }
        }

        private void EndSection() {
            if (this.writer != null) {
                this.writer.ClearPath();
            }
        }

        private void BeginTag(string name) {
            if (this.writer != null) {
                this.writer.AppendPath(name);
                this.currentTag = name;
            }
        }

        private void SetTagValue(string value) {
            if (this.writer != null) {
                this.writer.TrimPath(value);
            }
        }

        /// <summary>
        /// A name without an XtX part is looked up in each include directory in order through
        /// StringUtil.o, and the first candidate that passes Xtt wins. A target that fails Xtt or
        /// passes XtW is skipped without an error.
        /// </summary>
        private void IncludeFile(string path) {
            ContentInspector target = new ContentInspector(path);
            string file = target.XtN();
            if (StringUtil.IsNullOrEmpty(target.XtX()) && (this.includeDirs != null)) {
                for (int i = 0; i < this.includeDirs.tG(); i++) {
                    ContentInspector candidate = new ContentInspector(StringUtil.o(this.includeDirs.yG(i), file));
                    if (candidate.Xtt()) {
                        target = candidate;
                        break;
                    }
                }
            }
            if (target.Xtt() && !target.XtW()) {
                try {
                    this.CreateChild().ParseFileStream(target.Xty());
                } finally {
                    // This parser goes back to top level whether or not the child's parse throws.
                    this.state = 0;
                }
            }
        }

        private void IncludeDirectory(string path) {
            ContentInspector directory = new ContentInspector(path);
            // Each entry that Xts lists goes through IncludeFile, which applies its own checks.
            if (directory.Xtt() && directory.XtW()) {
                string[] files = directory.Xts();
                if (files != null) {
                    for (int i = 0; i < files.Length; i++) {
                        this.IncludeFile(files[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The child starts with its own state, buffer and sectionCount of -1, so its sections are
        /// closed by its own ParseStream; only the writer and the includeDirs list are shared.
        /// </summary>
        private ConfigFileParser CreateChild() {
            return new ConfigFileParser(this.writer)
            {
                includeDirs = this.includeDirs
            };
        }

        private static void Fail(string message) {
            // Nothing in this parser catches this, so the error reaches the caller of ParseFile or
            // ParseStream.
            throw new Exception(message);
        }

        private static bool IsSpace(char c) {
            return (IsBlank(c) || IsEol(c));
        }

        private static bool IsBlank(char c) {
            return ' ' == c || '\t' == c;
        }

        private static bool IsEol(char c) {
            return '\r' == c || '\n' == c;
        }
        #endregion

        private string currentTag = "";
        private bool escapedBrace = false;
    }
}
