/*
 * Provides three pieces: a read-only stream that plays several inner streams back to back; a
 * settings layer that reads and writes named configuration entries and keeps timeout bookkeeping
 * and interruptible waits on syncRoot; and an incremental JSON parser built on that settings
 * layer. The parser takes text through Write and advances a character-level state machine in
 * ParseNext. At each token boundary it reports text to an optional JsonHandler. With buildTree set
 * it also builds JsonNode2 objects, linked into their parent when each value closes, which Select
 * and Navigate then walk with slash-separated or pattern paths. IntStack2 records the type of each
 * open container, and ContainerStack holds marker strings when no tree is built.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace SqlFunctions
{
    /// <summary>
    /// Presents the inner streams in list order as one forward-only byte sequence. Reading pulls
    /// single bytes from each inner stream until its ReadByte returns -1, then moves on to the next
    /// stream.
    /// </summary>
    internal sealed class ConcatenatedStream : Stream
    {
        /// <summary>
        /// Inner streams in playback order; null entries are skipped by reading and disposing.
        /// </summary>
        private List<Stream> streams = null;
        /// <summary>
        /// Count of bytes produced so far across all inner streams; the Position getter reports it.
        /// </summary>
        private long position = 0;
        /// <summary>
        /// Created on the first Read and kept, so each later Read resumes where the previous one
        /// stopped.
        /// </summary>
        private IEnumerator<int> enumerator;

        public ConcatenatedStream() : base()
        {
            this.streams = new List<Stream>();
        }

        public override bool CanRead => true;

        /// <summary>
        /// Because seeking is unsupported, Seek and the Position setter below leave the read
        /// position unchanged.
        /// </summary>
        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override void Flush()
        {
            // Not supported; nothing to do.
        }

        /// <summary>
        /// Sum of each inner stream's Length. For example, inner streams of 3 and 2 bytes give 5.
        /// The result is the total size, not the bytes remaining, and it relies on each inner
        /// stream supporting Length.
        /// </summary>
        public override long Length
        {
            get
            {
                long length = 0;
                if (this.streams != null)
                {
                    for (int i = 0; i < this.streams.Count; i++)
                    {
                        Stream s = this.streams[i];
                        length += s.Length;
                    }
                }
                return length;
            }
        }

        /// <summary>
        /// Assigning Position has no effect; the getter returns the running count kept by
        /// EnumerateBytes.
        /// </summary>
        public override long Position { get => this.position; set { } }

        /// <summary>
        /// Iterator yielding every byte of every non-null inner stream in order. The counter is
        /// raised before each yield, so by the time Read copies a byte the count already includes
        /// it.
        /// </summary>
        private IEnumerator<int> EnumerateBytes()
        {
            if (this.streams != null)
            {
                for (int i = 0; i < this.streams.Count; i++)
                {
                    Stream s = this.streams[i];
                    if (s != null)
                    {
                        int value;
                        while ((value = s.ReadByte()) != -1)
                        {
                            this.position++;
                            yield return value;
                        }
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Copies up to count bytes from the shared enumerator into buffer from offset on and
        /// returns how many were copied. For example, with inner streams of 3 and 2 bytes,
        /// Read(buf, 0, 4) returns 4, the next call returns 1, and later calls return 0. A null
        /// buffer returns 0.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (this.enumerator == null)
            {
                this.enumerator = this.EnumerateBytes();
            }
            int read = 0;
            if (buffer != null)
            {
                for (int i = 0; i < count; i++)
                {
                    int index = (offset) + i;
                    // The index check runs before MoveNext, so slots outside the buffer are passed
                    // over without consuming a byte. Once MoveNext fails, the remaining iterations
                    // copy nothing.
                    if (index >= 0 && index < buffer.Length && this.enumerator.MoveNext())
                    {
                        read++;
                        buffer[index] = (byte) this.enumerator.Current;
                    }
                }
            }
            return read;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            // Not supported; do nothing.
            return 0;
        }

        public override void SetLength(long value)
        {
            // Not supported; do nothing.
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Not supported; do nothing.
        }

        /// <summary>
        /// Every non-null inner stream is disposed after the base call, whatever the disposing flag
        /// is, so this stream owns its inner streams.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (this.streams != null)
            {
                for (int i = 0; i < this.streams.Count; i++)
                {
                    Stream s = this.streams[i];
                    if (s != null)
                    {
                        s.Dispose();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds per-session flags, culture strings and recording options that ApplyConfig reads and
    /// writes by name, plus the timing fields used by the wait and interrupt methods. Changes that
    /// waiters must notice are made under syncRoot and followed by SyncHelper.PulseAllWaiters.
    /// </summary>
    internal class SessionSettings : ProviderBase
    {
        /// <summary>
        /// Fallback for the GUI flag when probing the synchronization context throws.
        /// </summary>
        private static bool defaultGuiAvailable = true;

        internal static string[] LogCategories = { "CLIENT", "SERVER", "INFO" };

        /// <summary>
        /// Zero means no timeout; GetCharset then leaves absoluteStartTicks at 0 instead of
        /// stamping the current time.
        /// </summary>
        protected internal int timeout = 0;

        /// <summary>
        /// Either 1 or 1000, as set through the TimeoutInMilliseconds entry. ApplyConfig reports
        /// that entry as true only when this is 1.
        /// </summary>
        protected internal int timeoutMilliseconds = 1000;

        protected internal bool absoluteTimeoutEnabled = false;

        /// <summary>
        /// Millisecond timestamp from SystemHelpers.NowUnixMillis, set by GetCharset, or 0 when no
        /// timeout is set. RefreshTimeouts treats 0 as never started.
        /// </summary>
        protected internal long absoluteStartTicks = 0;

        /// <summary>
        /// When zero, DetectCharsetMode stores 0 in levelStartTicks rather than a timestamp.
        /// </summary>
        protected internal int nestingLevel = 0;

        protected internal long levelStartTicks = 0;

        protected internal bool synchronizeEvents = false;

        /// <summary>
        /// Written under syncRoot by SetTraceEnabled and returned by HasPendingWork; ApplyConfig
        /// exposes it as GuiAvailable.
        /// </summary>
        private bool guiAvailable = false;

        private bool useMasterThread = true;

        private bool useCustomAwtEventQueue = true;

        /// <summary>
        /// Value stored and returned for the RecordToFile entry; empty by default.
        /// </summary>
        private string recordFile = "";

        /// <summary>
        /// Sets the GUI flag from whether the constructing thread has a SynchronizationContext, and
        /// uses the static default if that probe throws. A ProviderException2 from either call is
        /// swallowed, leaving the flag at its field default.
        /// </summary>
        internal SessionSettings(object owner) : base(owner)
        {
            try
            {
                try
                {
                    this.SetTraceEnabled(SynchronizationContext.Current != null);
                }
                catch (Exception)
                {
                    this.SetTraceEnabled(defaultGuiAvailable);
                }
            }
            catch (ProviderException2)
            {
            }
        }

        protected internal void SetPlatformSecurityApi(bool value)
        {
            this.useMasterThread = value;
        }

        protected internal bool UseMasterThread()
        {
            return this.useMasterThread;
        }

        /// <summary>
        /// Created fresh when RecordToString is set to "on" and dropped by any other value. While
        /// it is null, reading RecordToString returns an empty string.
        /// </summary>
        protected internal ByteBuffer2 recorder = null;

        protected internal void SetSynchronizeEvents(bool value)
        {
            this.synchronizeEvents = value;
        }

        protected internal bool SynchronizeEvents()
        {
            return this.synchronizeEvents;
        }

        /// <summary>
        /// Handles one named entry. An entry without a value returns the current setting as text;
        /// an entry with a value updates the setting and returns an empty string. Boolean settings
        /// use bool's ToString, so reads give "True" or "False". Names not listed here go to
        /// base.ApplyConfig, whose result is returned unchanged.
        /// </summary>
        protected internal override string ApplyConfig(ConfigEntry entry)
        {
            if (entry.NameEquals("AbsoluteTimeout"))
            {
                if (entry.HasNoValue())
                {
                    return this.AbsoluteTimeout() + "";
                }
                else
                {
                    this.SetAbsoluteTimeout(entry.GetBoolValue());
                }
            }
            else if (entry.NameEquals("UseMasterThread"))
            {
                if (entry.HasNoValue())
                {
                    return this.UseMasterThread() + "";
                }
                else
                {
                    this.SetPlatformSecurityApi(entry.GetBoolValue());
                }
            }
            else if (entry.NameEquals("SynchronizeEvents"))
            {
                if (entry.HasNoValue())
                {
                    return this.SynchronizeEvents() + "";
                }
                else
                {
                    this.SetSynchronizeEvents(entry.GetBoolValue());
                }
            }
            else if (entry.NameEquals("TimeoutInMilliseconds"))
            {
                if (entry.HasNoValue())
                {
                    // Reported as true only when the unit multiplier is 1.
                    return (this.timeoutMilliseconds == 1) + "";
                }
                else
                {
                    // true selects 1 and false selects 1000; for example, setting true and then
                    // reading back gives "True".
                    this.timeoutMilliseconds = entry.GetBoolValue() ? 1 : 1000;
                }
            }
            else if (entry.NameEquals("GuiAvailable"))
            {
                if (entry.HasNoValue())
                {
                    // GuiAvailable reads through HasPendingWork and writes through
                    // SetTraceEnabled, and both use the guiAvailable field.
                    return this.HasPendingWork() + "";
                }
                else
                {
                    this.SetTraceEnabled(entry.GetBoolValue());
                }
            }
            else if (entry.NameEquals("RecordToFile"))
            {
                if (entry.HasNoValue())
                {
                    return this.RecordFile();
                }
                else
                {
                    this.SetRecordFile(entry.GetRawValue());
                }
            }
            else if (entry.NameEquals("RecordToString"))
            {
                if (entry.HasNoValue())
                {
                    // Reading returns the recorded bytes decoded through TextUtil.DecodeBytes, or
                    // an empty string when recording is off.
                    if (this.recorder != null)
                    {
                        return TextUtil.DecodeBytes(this.recorder.ToByteArray());
                    }
                    else
                    {
                        return "";
                    }
                }
                // The value is compared without regard to case. "on" starts a new empty buffer,
                // discarding anything recorded before; any other value turns recording off.
                if (TextUtil.EqualsIgnoreCase(entry.GetValue(), "on"))
                {
                    this.recorder = new ByteBuffer2();
                }
                else
                {
                    this.recorder = null;
                }
            }
            else if (entry.NameEquals("UseCustomAWTEventQueue"))
            {
                if (entry.HasNoValue())
                {
                    return this.UseCustomAwtEventQueue() + "";
                }
                this.SetUseCustomAwtEventQueue(entry.GetBoolValue());
            }
            else if (entry.NameEquals("ThreadCulture"))
            {
                if (entry.HasNoValue())
                {
                    return this.ThreadCulture();
                }
                this.SetThreadCulture(entry.GetRawValue());
            }
            else if (entry.NameEquals("ThreadUICulture"))
            {
                if (entry.HasNoValue())
                {
                    // ThreadUICulture is kept in threadUICulture and goes through GetCharsetMode
                    // and SetCharset.
                    return this.GetCharsetMode();
                }
                this.SetCharset(entry.GetRawValue());
            }
            else
            {
                return base.ApplyConfig(entry);
            }
            return "";
        }

        public virtual void SetAbsoluteTimeout(bool value)
        {
            this.absoluteTimeoutEnabled = value;
        }

        public virtual bool AbsoluteTimeout()
        {
            return this.absoluteTimeoutEnabled;
        }

        public void SetRecordFile(string value)
        {
            this.recordFile = value;
        }

        public string RecordFile()
        {
            return this.recordFile;
        }

        /// <summary>
        /// Updates the timeout under syncRoot and pulses the waiters on that object, so they are
        /// signalled about the new value.
        /// </summary>
        public virtual void SetTimeout(int value)
        {
            lock (syncRoot)
            {
                this.timeout = value;
                SyncHelper.PulseAllWaiters(syncRoot);
            }
        }

        public bool UseCustomAwtEventQueue()
        {
            return this.useCustomAwtEventQueue;
        }

        public void SetUseCustomAwtEventQueue(bool value)
        {
            this.useCustomAwtEventQueue = value;
        }

        /// <summary>
        /// Restarts both timers: levelStartTicks through DetectCharsetMode, then
        /// absoluteStartTicks. Each gets the current time only when its controlling value
        /// (nestingLevel or timeout) is nonzero, and 0 otherwise.
        /// </summary>
        internal virtual void GetCharset()
        {
            this.DetectCharsetMode();
            this.absoluteStartTicks = ((this.timeout == 0) ? 0 : SystemHelpers.NowUnixMillis());
        }

        /// <summary>
        /// For example, nestingLevel 0 gives levelStartTicks 0, and any other level stamps the time
        /// from SystemHelpers.NowUnixMillis.
        /// </summary>
        internal virtual void DetectCharsetMode()
        {
            this.levelStartTicks = ((this.nestingLevel == 0) ? 0 : SystemHelpers.NowUnixMillis());
        }

        public virtual void Interrupt()
        {
            this.InterruptWithError();
        }

        /// <summary>
        /// Records error code 301 through SetError and, like SetTimeout, pulses syncRoot so that
        /// waiters on that object are signalled.
        /// </summary>
        internal virtual void InterruptWithError()
        {
            lock (syncRoot)
            {
                this.SetError(new ProviderException2(301, "Interrupted."));
                SyncHelper.PulseAllWaiters(syncRoot);
            }
        }

        /// <summary>
        /// The interrupt runs only for a true argument on an object not yet marked disposed;
        /// otherwise nothing happens here.
        /// </summary>
        public override void ReleaseResources(bool value)
        {
            if (value && !disposed)
            {
                this.InterruptWithError();
            }
        }

        /// <summary>
        /// Writes under syncRoot; HasPendingWork reads the same field.
        /// </summary>
        public override void SetTraceEnabled(bool value)
        {
            lock (syncRoot)
            {
                this.guiAvailable = value;
            }
        }

        public override bool HasPendingWork()
        {
            return this.guiAvailable;
        }

        private string threadCulture = "";

        public string ThreadCulture() 
        {
            return this.threadCulture;
        }

        public void SetThreadCulture(string value)
        {
            this.threadCulture = value;
        }
        
        private string threadUICulture = "";

        public string GetCharsetMode()
        {
            return this.threadUICulture;
        }

        public void SetCharset(string value)
        {
            this.threadUICulture = value;
        }

        /// <summary>
        /// Restarts the level timer on every call. The absolute timer is restarted only when
        /// absolute timeout is off and a start time was already recorded, so with absolute timeout
        /// on, the first start time is kept.
        /// </summary>
        public virtual void RefreshTimeouts(int value)
        {
            this.DetectCharsetMode();
            if (!this.absoluteTimeoutEnabled && this.absoluteStartTicks != 0)
            {
                this.GetCharset();
            }
        }

        /// <summary>
        /// Runs one bounded wait step under syncRoot. A negative value throws ProviderException2
        /// 201, pending errors are checked before and after, and a positive value waits on syncRoot
        /// for at most 20 ms. For example, 50 waits up to 20, 5 waits up to 5, and 0 only checks
        /// errors.
        /// </summary>
        internal virtual void WaitWithTimeout(int value)
        {
            lock (syncRoot)
            {
                if (value < 0)
                {
                    throw new ProviderException2(201, "Timeout.");
                }
                this.ThrowPendingErrors();
                if (value > 0)
                {
                    SyncHelper.WaitOn(syncRoot, (value > 20) ? 20 : value);
                }
                this.ThrowPendingErrors();
            }
        }
    }

    /// <summary>
    /// Node of a parsed JSON tree. It holds a parent link, a doubly linked child list with first,
    /// last and count, offsets into the parser's buffer, a name, a kind code and accumulated scalar
    /// text. Children are added only through AppendChild. Both Select methods resolve a path one
    /// segment at a time by recursing into the matched child.
    /// </summary>
    internal sealed class JsonNode2 : CloneableBase
    {
        private JsonNode2 parent;

        /// <summary>
        /// Buffer offset taken by the constructor. contentStart starts equal to it, and the parser
        /// may later move contentStart to where the value text begins.
        /// </summary>
        internal int startPosition = 0;

        /// <summary>
        /// Buffer offset at which the parser closed this node's value.
        /// </summary>
        internal int endPosition = 0;

        internal int contentStart = 0;

        private JsonNode2 previous;

        private JsonNode2 next;

        private JsonNode2 firstChild;

        private JsonNode2 lastChild;

        /// <summary>
        /// Total number of children of any name. The numeric and last() predicates measure against
        /// this total, not against the number of matching names.
        /// </summary>
        private int childCount = 0;

        public JsonNode2()
        {
        }

        public JsonNode2(JsonNode2 parentNode, int position) : this(parentNode, "", position)
        {
        }

        /// <summary>
        /// Does not link the node into parentNode's children; that happens later through
        /// AppendChild.
        /// </summary>
        public JsonNode2(JsonNode2 parentNode, string nodeName, int position) : base()
        {
            this.name = nodeName;
            this.parent = parentNode;
            this.startPosition = position;
            this.contentStart = position;
        }

        /// <summary>
        /// Set by the selection methods to the number written in the predicate, or, for last()
        /// predicates, to childCount minus the offset.
        /// </summary>
        private int index = 0;

        /// <summary>
        /// Code set when the value closes: 0 when '}' closes it, 1 for ']', 2 after a quoted
        /// string, 3 after a class 2 run, 4 for true or false, 5 for null.
        /// </summary>
        private int kind = 0;

        public void SetKind(int value) 
        {
            this.kind = value;
        }

        /// <summary>
        /// Receives each scalar token the parser flushes while this node is current, so GetValue
        /// returns their concatenation.
        /// </summary>
        internal TextBuilder valueBuilder = new TextBuilder();

        private string name = "";

        public string Name() 
        {
            return this.name;
        }

        public void SetName(string value) 
        {
            this.name = value;
        }

        public JsonNode2 Parent() 
        {
            return this.parent;
        }

        public int ChildCount()
        {
            return this.childCount;
        }

        /// <summary>
        /// Resolves a slash-separated path taken segment by segment from tokenizer. It recurses
        /// into the matched node with fromRoot false until no tokens remain, and returns null as
        /// soon as a segment matches nothing. "." stays on this node and ".." moves to the parent.
        /// Other segments may carry a bracketed predicate: a number, or last() with an optional
        /// minus offset.
        /// </summary>
        public JsonNode2 SelectNode(DelimitedTokenizer tokenizer, bool fromRoot, bool oneBased)
        {
            JsonNode2 node = null;
            string segment = tokenizer.NextToken();
            if (segment.Equals("."))
            {
                node = this;
            }
            else if (segment.Equals(".."))
            {
                node = this.parent;
            }
            else
            {
                int cursor = 0;
                int closing = 0;
                string predicate = "";
                // The positions just inside the brackets go to StringHelper.e to form the
                // predicate, and the text before '[' becomes the name to match.
                if ((cursor = segment.IndexOf('[')) > -1)
                {
                    closing = segment.IndexOf(']', cursor);
                    predicate = StringHelper.e(segment, cursor + 1, closing).Trim();
                    segment = StringHelper.e(segment, 0, cursor).Trim();
                }
                // An empty predicate such as "a[]", or a node without children, falls through to
                // the plain name search below.
                if (predicate.Length > 0 && this.firstChild != null)
                {
                    if (IsNumeric(predicate))
                    {
                        cursor = ParseNumber(predicate);
                        // With oneBased set, the number is raised by one, so "a[0]" picks the
                        // first match. Without it, "a[1]" picks the first match and "a[0]" fails
                        // the range check.
                        if (oneBased)
                        {
                            cursor++;
                        }
                        // The range is checked against all children. So "a[3]" with three children
                        // passes even when only one is named "a"; the walk below then runs off the
                        // end and yields null.
                        if (cursor < 1 || cursor > (this.childCount))
                        {
                            return null;
                        }
                        // On the first segment of an absolute path, this node itself is the
                        // candidate. Only position 1 is accepted, and the name check after these
                        // branches then selects this node.
                        if (!fromRoot)
                        {
                            node = this.firstChild;
                            // Each child whose name matches counts the position down, and the walk
                            // stops on the child that brings it to zero. For example, with
                            // children a, b, a, the path "a[2]" stops on the third child.
                            for (; node != null; node = node.next)
                            {
                                if (node.MatchesName(segment))
                                {
                                    cursor--;
                                }
                                if (cursor == 0)
                                {
                                    break;
                                }
                            }
                            if (node != null)
                            {
                                // index records the number as written, not the shifted value.
                                node.index = ParseNumber(predicate);
                            }
                        }
                        else if (cursor != 1)
                        {
                            return null;
                        }
                    }
                    else if (predicate.StartsWith("last()"))
                    {
                        closing = 0;
                        // The text after '-' must be all digits, so "last()-x" returns null. Plain
                        // "last()" uses offset 0.
                        if ((cursor = predicate.IndexOf('-')) > -1)
                        {
                            string countText = StringHelper.Y(predicate, cursor + 1).Trim();
                            if (IsNumeric(countText))
                            {
                                closing = ParseNumber(countText);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        // Walks back from the last child, skipping offset matching children. For
                        // example, with five children named "a", "a[last()-1]" yields the fourth,
                        // with index 5 - 1 = 4.
                        node = this.lastChild;
                        int lastIndex = ((node.parent.childCount) - closing);
                        for (; node != null; node = node.previous)
                        {
                            if (node.MatchesName(segment))
                            {
                                if (closing == 0)
                                {
                                    break;
                                }
                                closing--;
                            }
                        }
                        if (node != null)
                        {
                            node.index = lastIndex;
                        }
                    }
                    else
                    {
                        // Any other predicate form selects nothing.
                        return null;
                    }
                }
                else if (!fromRoot)
                {
                    // Without a predicate, the first child whose name matches is taken.
                    node = this.firstChild;
                    for (; node != null; node = node.next)
                    {
                        if (node.MatchesName(segment))
                        {
                            break;
                        }
                    }
                }
            }
            // For an absolute path this runs after every branch, so a first segment that matches
            // this node's name selects it even when the search above found nothing.
            if (fromRoot && this.MatchesName(segment))
            {
                node = this;
            }
            // The remaining segments are always resolved relative to the found node, never as an
            // absolute path.
            if (tokenizer.HasNextToken() && node != null)
            {
                return node.SelectNode(tokenizer, false, oneBased);
            }

            return node;
        }

        /// <summary>
        /// Pattern counterpart of SelectNode, driven by a PathCursor. "@" and "$" select this node,
        /// and ".." selects nothing. Numeric predicates are zero-based, and there is no
        /// absolute-path handling. Recursion continues into the matched node while the cursor has
        /// segments left.
        /// </summary>
        public JsonNode2 SelectByPattern(PathCursor path)
        {
            JsonNode2 node = null;
            string segment = path.NextSegment();
            if (segment.Equals("@") || segment.Equals("$"))
            {
                node = this;
            }
            else if (segment.Equals(".."))
            {
                return null;
            }
            else
            {
                int cursor = 0;
                int closing = 0;
                string predicate = "";
                if ((cursor = segment.IndexOf("[")) > -1)
                {
                    closing = segment.IndexOf("]", cursor);
                    predicate = StringHelper.e(segment, cursor + 1, closing).Trim();
                    segment = StringHelper.e(segment, 0, cursor).Trim();
                }
                if (predicate.Length > 0 && this.firstChild != null)
                {
                    if (IsNumeric(predicate))
                    {
                        cursor = ParseNumber(predicate);
                        // The number must be below childCount; for example, "a[0]" passes whenever
                        // there are children.
                        if (cursor < 0 || cursor >= (this.childCount))
                        {
                            return null;
                        }
                        node = this.firstChild;
                        // Each matching child counts down, and the walk stops when the count drops
                        // below zero. So "a[0]" stops on the first match and "a[1]" on the second.
                        for (; node != null; node = node.next)
                        {
                            if (node.MatchesName(segment))
                            {
                                cursor--;
                            }
                            if (cursor < 0)
                            {
                                break;
                            }
                        }
                        if (node != null)
                        {
                            node.index = ParseNumber(predicate);
                        }
                    }
                    else if (predicate.StartsWith("last()"))
                    {
                        closing = 0;
                        if ((cursor = predicate.IndexOf("-")) > -1)
                        {
                            string countText = StringHelper.Y(predicate, cursor + 1).Trim();
                            if (IsNumeric(countText))
                            {
                                closing = ParseNumber(countText);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        node = this.lastChild;
                        int lastIndex = ((node.parent.childCount) - closing);
                        for (; node != null; node = node.previous)
                        {
                            if (node.MatchesName(segment))
                            {
                                if (closing == 0)
                                {
                                    break;
                                }
                                closing--;
                            }
                        }
                        if (node != null)
                        {
                            node.index = lastIndex;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Without a predicate, the first child whose name matches is taken.
                    node = this.firstChild;
                    for (; node != null; node = node.next)
                    {
                        if (node.MatchesName(segment))
                        {
                            break;
                        }
                    }
                }
            }
            if (path.HasNext() && node != null)
            {
                return node.SelectByPattern(path);
            }
            return node;
        }

        /// <summary>
        /// An empty pattern or "*" matches any name; otherwise the result of StringHelper.n on this
        /// node's name and the pattern decides.
        /// </summary>
        public bool MatchesName(string pattern)
        {
            if (pattern.Length == 0 || pattern.Equals("*"))
            {
                return true;
            }
            return StringHelper.n(this.name, pattern);
        }

        /// <summary>
        /// An empty string counts as numeric, so "last()-" behaves like "last()" with offset 0.
        /// </summary>
        private static bool IsNumeric(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (!char.IsDigit(text[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accumulates digits from left to right: "42" gives 0*10+4 = 4, then 4*10+2 = 42. An empty
        /// string gives 0.
        /// </summary>
        private static int ParseNumber(string text)
        {
            int result = 0;
            for (int i = 0; i < text.Length; i++)
            {
                result = ((result * 10) + (text[i] - 48));
            }
            return result;
        }

        /// <summary>
        /// Reparents child and links it after the current last child, so children keep the order in
        /// which they were appended.
        /// </summary>
        public void AppendChild(JsonNode2 child)
        {
            child.parent = this;
            this.InsertAfter(this.lastChild, child);
        }

        /// <summary>
        /// Counts the child first. When the list is empty or anchor is null, it hands off to
        /// InsertFirst; otherwise it splices child right after anchor and updates lastChild when
        /// anchor was the tail.
        /// </summary>
        private void InsertAfter(JsonNode2 anchor, JsonNode2 child)
        {
            this.childCount++;
            if (this.firstChild == null || this.lastChild == null || anchor == null)
            {
                this.InsertFirst(child);
                return;
            }
            JsonNode2 following = anchor.next;
            anchor.next = child;
            child.previous = anchor;
            child.next = following;
            if (following == null)
            {
                this.lastChild = child;
            }
        }

        /// <summary>
        /// In an empty list, child becomes both first and last with cleared links. Otherwise it
        /// goes before the current first child and lastChild is left as is.
        /// </summary>
        private void InsertFirst(JsonNode2 child)
        {
            if (this.firstChild == null)
            {
                this.firstChild = child;
                this.lastChild = child;
                child.next = null;
                child.previous = null;
                return;
            }
            child.next = this.firstChild;
            this.firstChild.previous = child;
            this.firstChild = child;
        }

        public string GetValue()
        {
            return this.valueBuilder.ToString();
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone shares the parent, sibling and child
        /// references and the same valueBuilder instance.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Incremental JSON parser. Write appends text to buffer and calls ParseNext until the new
    /// characters are consumed; the state number records where parsing stands between calls, so
    /// input can arrive in pieces. Token boundaries are reported through the Emit methods to the
    /// handler. With buildTree set, OpenContainer and CloseElement also create and link JsonNode2
    /// objects; otherwise ContainerStack tracks open containers by marker string. Malformed input
    /// throws ProviderException2 10232.
    /// </summary>
    internal sealed class JsonParser : SessionSettings
    {
        /// <summary>
        /// Marker stack used only when no tree is built; created by the first OpenContainer after
        /// Reset.
        /// </summary>
        private ContainerStack containers;

        /// <summary>
        /// Node being filled while a tree is built. Once the outermost value closes, it is the
        /// "json" node, which Navigate starts from when rootNode is null.
        /// </summary>
        protected internal JsonNode2 currentNode;

        protected internal JsonNode2 rootNode;

        /// <summary>
        /// Index in buffer of the next character ParseNext reads.
        /// </summary>
        private int position = 0;

        /// <summary>
        /// States: 0 start, 1 before the root value, 4 expecting a key or '}', 5 expecting a value
        /// or ']', 6 inside a key, 7 inside a string value, 8 inside a class 2 value, 9 inside a
        /// literal, 10 expecting ':', 11 after a value, 13 after the root value.
        /// </summary>
        private int state = 0;

        private string buffer = null;

        /// <summary>
        /// Start of the pending token; CurrentToken runs from here up to the character just read.
        /// </summary>
        private int tokenStart = 1;

        /// <summary>
        /// Characters still to pass over after a backslash inside a string: 1 after the backslash,
        /// reset to 4 when that character is 'u'.
        /// </summary>
        private int escapeCount = 0;

        /// <summary>
        /// When 0, key names and scalar text are taken raw; otherwise DecodeToken applies the
        /// stripQuotes and unescape options.
        /// </summary>
        private int decodeMode = 0;

        private bool stripQuotes = false;

        private bool unescape = false;

        private bool buildTree = false;

        /// <summary>
        /// Character handled by the previous ParseNext call. ']' and '}' use it to detect empty
        /// containers and a close that follows ','.
        /// </summary>
        private char lastChar = '\0';

        /// <summary>
        /// Set when the input opens with '('; while it is set, state 13 accepts one ')'.
        /// </summary>
        private bool inParentheses = false;

        /// <summary>
        /// Set when the root value is a scalar, so the string state ends parsing at the closing
        /// quote instead of closing an element.
        /// </summary>
        private bool scalarRoot = false;

        /// <summary>
        /// When false, anything other than class 1 characters after the root value is rejected.
        /// </summary>
        private bool allowTrailing = false;

        /// <summary>
        /// Selects the marker-tracking mode, in which "{" and "[" are pushed and scalars inside
        /// arrays are popped as they end.
        /// </summary>
        private bool trackContainers = false;

        private bool oneBased = false;

        private JsonHandler handler;

        /// <summary>
        /// When set, ContainerStack counts the elements of each open array.
        /// </summary>
        private bool countElements = false;

        /// <summary>
        /// Decides whether PopContainer reports the marker before or after popping.
        /// </summary>
        private bool emitBeforePop = false;

        /// <summary>
        /// Returns the parser to state 0 with an empty buffer and no nodes or containers.
        /// </summary>
        private void Reset()
        {
            this.lastChar = '\0';
            this.escapeCount = 0;
            this.position = 0;
            this.state = 0;
            this.inParentheses = false;
            this.scalarRoot = false;
            // containerTypes comes from its field initialiser, which runs before any constructor
            // body, so it exists when the constructor calls Reset.
            this.containerTypes.Reset();
            this.containers = null;
            this.tokenStart = 1;
            this.buffer = null;
            this.currentNode = null;
            this.rootNode = null;
            ((ProviderBase) this).SetCharset("utf-8");
        }

        /// <summary>
        /// When true, Write keeps all text in buffer; when false, each new chunk drops the text
        /// before the pending token. Read and written through the CacheContent entry.
        /// </summary>
        private bool cacheContent = true;

        /// <summary>
        /// The handler is kept only when handlerObject is a JsonHandler; otherwise events go
        /// nowhere.
        /// </summary>
        public JsonParser(object handlerObject, object owner) : base(owner)
        {
            if (handlerObject is JsonHandler)
            {
                this.handler = (JsonHandler) handlerObject;
            }
            this.Reset();
        }

        /// <summary>
        /// Type of each open container, 2 for '{' and 3 for '['. A type is pushed only when a
        /// container opens and popped by the matching close.
        /// </summary>
        private IntStack2 containerTypes = new IntStack2();

        /// <summary>
        /// Adds the CacheContent entry on top of the base entries; a read returns cacheContent as
        /// "True" or "False".
        /// </summary>
        protected internal override string ApplyConfig(ConfigEntry entry)
        {
            if (entry.NameEquals("CacheContent"))
            {
                if (entry.HasNoValue())
                {
                    return this.ThrowPendingErrors() + "";
                }
                else
                {
                    // This resolves to the JsonParser method that sets cacheContent. The base
                    // ApplyConfig's UseCustomAWTEventQueue entry binds to the non-virtual
                    // SessionSettings method and its own field.
                    this.SetUseCustomAwtEventQueue(entry.GetBoolValue());
                }
            }
            else
            {
                return base.ApplyConfig(entry);
            }
            return "";
        }

        public void SetBuildTree(bool value)
        {
            this.buildTree = value;
        }

        public void SetUseCustomAwtEventQueue(bool value)
        {
            this.cacheContent = value;
        }

        public void SetOneBased(bool value)
        {
            this.oneBased = value;
        }

        public bool ThrowPendingErrors()
        {
            return this.cacheContent;
        }

        /// <summary>
        /// Slash-path lookup; the same as Navigate with usePattern false.
        /// </summary>
        public JsonNode2 Select(string path)
        {
            return this.Navigate(path, false);
        }

        /// <summary>
        /// Uses a PathCursor with SelectByPattern when usePattern is set, and otherwise splits on
        /// '/' for SelectNode. A leading "$" or "/", or a null rootNode, starts the search at
        /// currentNode. Returns null when nothing matches or there is no starting node.
        /// </summary>
        public JsonNode2 Navigate(string path, bool usePattern)
        {
            JsonNode2 node = this.rootNode;
            if (usePattern)
            {
                PathCursor cursor = new PathCursor();
                cursor.Load(path);
                bool fromRoot = (path.StartsWith("$") || this.rootNode == null);
                if (fromRoot)
                {
                    node = this.currentNode;
                }
                if (cursor.HasNext() && node != null)
                {
                    node = node.SelectByPattern(cursor);
                }
            }
            else
            {
                bool fromRoot = (path.StartsWith("/") || this.rootNode == null);
                DelimitedTokenizer tokenizer = new DelimitedTokenizer(path, "/");
                if (fromRoot)
                {
                    node = this.currentNode;
                }
                if (tokenizer.HasNextToken() && node != null)
                {
                    node = node.SelectNode(tokenizer, fromRoot, this.oneBased);
                }
            }
            return node;
        }

        /// <summary>
        /// Appends a chunk and parses it at once, so malformed text throws from here.
        /// </summary>
        public void Write(string text)
        {
            if (this.buffer == null)
            {
                this.buffer = text;
            }
            else
            {
                if (this.cacheContent)
                {
                    this.buffer = this.buffer + text;
                }
                else
                {
                    // Keeps the text from tokenStart-1 on, sets tokenStart back to 1, and takes
                    // position from builder.P() before appending the new chunk. The pending token
                    // survives while earlier text is released.
                    TextBuilder builder = new TextBuilder();
                    builder.oS(TextUtil.SubstringFrom(this.buffer, this.tokenStart - 1));
                    this.tokenStart = 1;
                    this.position = builder.P();
                    builder.oS(text);
                    this.buffer = builder.ToString();
                }
            }
            // Each ParseNext moves position forward by at least one, so the loop ends. A state
            // that runs out of characters returns and waits for the next Write.
            int end = ((this.position) + (text.Length));
            while (end > this.position)
            {
                this.ParseNext();
            }
        }

        /// <summary>
        /// Consumes the character at position and acts on it according to state. Several states
        /// read further characters in inner loops, and some step position back so the current
        /// character is handled again in the next state.
        /// </summary>
        private void ParseNext()
        {
            char current = this.buffer[this.position];
            int charClass = 8;
            // Characters at or above 128 take class 8; lower ones are classified through
            // charClasses.
            if (current < 128)
            {
                charClass = JsonParser.charClasses[(current)];
            }
            this.position++;
            int next;
            switch (this.state)
            {
                case 0:
                case 1:
                {
                    if (this.state == 0)
                    {
                        if (current == '\uFEFF')
                        {
                            break;
                        }
                        this.state = 1;
                        if (current == '(')
                        {
                            this.inParentheses = true;
                            this.tokenStart = this.position;
                            break;
                        }
                    }
                    // Class 1 characters before the root value are skipped. If the buffer ends
                    // first, state 1 is kept for the next chunk.
                    while (charClass == 1)
                    {
                        if (this.position >= this.buffer.Length)
                        {
                            return;
                        }
                        current = this.buffer[this.position++];
                        charClass = current < 128 ? JsonParser.charClasses[current] : 8;
                    }
                    // FlushToken mode 1 hands any skipped run to EmitValue before the current
                    // character is handled.
                    this.FlushToken(1);
                    if (current == '[')
                    {
                        this.OpenContainer(true, 3);
                    }
                    else if (current == '{')
                    {
                        this.OpenContainer(true, 2);
                    }
                    else
                    {
                        this.scalarRoot = true;
                        // The token starts at the current character, so the scalar's first
                        // character is included.
                        this.tokenStart = this.position - 1;
                        if (current == '"')
                        {
                            this.state = 7;
                        }
                        else if (charClass == 2)
                        {
                            // A root class 2 value is read until another class arrives. At the
                            // buffer's end, position is pushed one past the length so that
                            // CurrentToken includes the last character.
                            while (charClass == 2)
                            {
                                if (this.position >= this.buffer.Length)
                                {
                                    this.position++;
                                    break;
                                }
                                current = this.buffer[this.position++];
                                charClass = current < 128 ? JsonParser.charClasses[current] : 8;
                            }
                            this.FlushToken(0);
                            this.state = 13;
                            return;
                        }
                        else
                        {
                            // A root literal is read up to the next class 1 character or the
                            // buffer's end, using the same one-past step. The word must then equal
                            // true, false or null.
                            while (charClass != 1)
                            {
                                if (this.position >= this.buffer.Length)
                                {
                                    this.position++;
                                    break;
                                }
                                current = this.buffer[this.position++];
                                charClass = current < 128 ? JsonParser.charClasses[current] : 8;
                            }
                            string token = this.CurrentToken();
                            if (token.Equals("true") || token.Equals("false") || token.Equals("null"))
                            {
                                this.FlushToken(0);
                                this.state = 13;
                            }
                            else
                            {
                                throw new ProviderException2(10232, "Invalid JSON markup.");
                            }
                        }
                    }
                    break;
                }
                // State 4 follows '{' or ',' in an object. A '"' starts a key in state 6; a '}' is
                // handed to state 11 by stepping position back and calling ParseNext again.
                case 4:
                {
                    while (charClass == 1)
                    {
                        if (this.position >= this.buffer.Length)
                        {
                            return;
                        }
                        current = this.buffer[this.position++];
                        charClass = current < 128 ? JsonParser.charClasses[current] : 8;
                    }
                    // escapeCount is cleared so the key scan starts with no pending escape.
                    this.escapeCount = 0;
                    this.FlushToken(1);
                    if (current == '"')
                    {
                        this.state = 6;
                    }
                    else if (current == '}')
                    {
                        this.state = 11;
                        this.position--;
                        this.ParseNext();
                    }
                    else
                    {
                        throw new ProviderException2(10232, "Invalid JSON markup.");
                    }
                    break;
                }
                // State 5 expects a value, either after ':' or as an array element. A ']' here
                // closes an array that is empty or whose last element was followed by ','.
                case 5:
                {
                    while (charClass == 1)
                    {
                        if (this.position >= this.buffer.Length)
                        {
                            return;
                        }
                        current = this.buffer[this.position++];
                        charClass = current < 128 ? JsonParser.charClasses[current] : 8;
                    }
                    this.escapeCount = 0;
                    this.FlushToken(1);
                    // FlushToken set tokenStart past the current character. Stepping it back makes
                    // the value token begin at its first character, such as a string's opening
                    // quote.
                    this.tokenStart--;
                    if (this.buildTree)
                    {
                        this.currentNode.contentStart = this.tokenStart;
                    }
                    // A class 2 character starts state 8, and any character not matched by the
                    // cases below starts a literal that state 9 checks.
                    if (charClass == 2)
                    {
                        this.state = 8;
                    }
                    else if (current == '"')
                    {
                        this.state = 7;
                    }
                    else if (current == '{')
                    {
                        this.OpenContainer(true, 2);
                    }
                    else if (current == '[')
                    {
                        this.OpenContainer(true, 3);
                    }
                    else if (current == ']')
                    {
                        this.state = 11;
                        this.position--;
                        this.ParseNext();
                    }
                    else
                    {
                        this.state = 9;
                    }
                    break;
                }
                // State 6 scans a key up to its unescaped closing quote. tokenStart already sits
                // after the opening quote, so the name excludes both quotes. For example, a key
                // opening at index 5 with its closing quote at 8 gives a name from indices 6 and
                // 7.
                case 6:
                {
                    while (true)
                    {
                        if (this.escapeCount == 0)
                        {
                            if (current == '\\')
                            {
                                this.escapeCount = 1;
                            }
                            else if (current == '"')
                            {
                                if (this.currentNode != null)
                                {
                                    this.currentNode.SetName(decodeMode == 0 ? this.CurrentToken() : this.DecodeToken(this.buffer, this.tokenStart, this.position - 1));
                                }
                                // Mode 2 pushes the key text as a container marker and moves
                                // tokenStart past the quote.
                                this.FlushToken(2);
                                this.state = 10;
                                break;
                            }
                        }
                        else
                        {
                            this.escapeCount--;
                            if (current == 'u')
                            {
                                this.escapeCount = 4;
                            }
                        }
                        // A key cut off by the end of the buffer keeps state 6 and escapeCount,
                        // and scanning resumes with the next chunk.
                        if (this.position >= this.buffer.Length)
                        {
                            return;
                        }
                        next = this.position;
                        this.position = next + 1;
                        current = this.buffer[next];
                    }
                    break;
                }
                // State 7 scans a string value the same way. Its token starts at the opening
                // quote, so the flushed text keeps both quotes unless DecodeToken strips them.
                case 7:
                {
                    while (true)
                    {
                        if (this.escapeCount == 0)
                        {
                            if (current == '\\')
                            {
                                this.escapeCount = 1;
                            }
                            else if (current == '"')
                            {
                                // Moving position one further makes CurrentToken include the
                                // closing quote, and the step is undone afterwards. For example, a
                                // string opening at 10 and closing at 13 moves position from 14 to
                                // 15, covers indices 10 to 13, and returns position to 14.
                                this.position++;
                                this.FlushToken(0);
                                if (this.scalarRoot)
                                {
                                    this.position--;
                                    this.state = 13;
                                    return;
                                }
                                // In marker-tracking mode without a tree, a string inside an array
                                // is counted and popped directly instead of through CloseElement.
                                if (this.trackContainers && !this.buildTree && this.containers.Peek().Equals("["))
                                {
                                    if (this.countElements)
                                    {
                                        this.containers.IncrementCount();
                                    }
                                    this.PopContainer("");
                                }
                                else
                                {
                                    this.CloseElement(2);
                                }
                                this.state = 11;
                                // State 11 resumes at the character after the closing quote.
                                this.position--;
                                this.tokenStart = this.position;
                                break;
                            }
                        }
                        else
                        {
                            this.escapeCount--;
                            if (current == 'u')
                            {
                                this.escapeCount = 4;
                            }
                        }
                        if (this.position >= this.buffer.Length)
                        {
                            return;
                        }
                        next = this.position;
                        this.position = next + 1;
                        current = this.buffer[next];
                    }
                    break;
                }
                // State 8 continues a class 2 value. A character whose class shares a bit with 5
                // ends it and is then handled again by state 11.
                case 8:
                {
                    if ((charClass & 5) > 0)
                    {
                        this.FlushToken(0);
                        if (this.trackContainers && !this.buildTree && this.containers.Peek().Equals("["))
                        {
                            if (this.countElements)
                            {
                                this.containers.IncrementCount();
                            }
                            this.PopContainer("");
                        }
                        else
                        {
                            this.CloseElement(3);
                        }
                        this.state = 11;
                        this.position--;
                        this.tokenStart = this.position;
                    }
                    else if (charClass == 2)
                    {
                        // Further class 2 characters are consumed in one pass. position then steps
                        // back so the first other character is examined on the next call. If the
                        // buffer runs out, state 8 is kept for the next chunk.
                        do
                        {
                            if (this.position >= this.buffer.Length)
                            {
                                return;
                            }
                            current = this.buffer[this.position++];
                            charClass = current < 128 ? JsonParser.charClasses[current] : 8;
                        } while (charClass == 2);
                        this.position--;
                    }
                    else
                    {
                        // Any other character inside the value throws.
                        throw new ProviderException2(10232, "Invalid JSON markup.");
                    }
                    break;
                }
                // State 9 builds a literal that began in state 5. When a character whose class
                // shares a bit with 5 ends it, StringHelper.n must match the token against true,
                // false or null, giving kind 4 or 5.
                case 9:
                {
                    if ((charClass & 5) > 0)
                    {
                        string token = this.CurrentToken();
                        int kind = 0;
                        if (StringHelper.n(token, "true") || StringHelper.n(token, "false"))
                        {
                            kind = 4;
                        }
                        else if (StringHelper.n(token, "null"))
                        {
                            kind = 5;
                        }
                        else
                        {
                            throw new ProviderException2(10232, "Invalid JSON markup.");
                        }
                        this.FlushToken(0);
                        if (this.trackContainers && !this.buildTree && this.containers.Peek().Equals("["))
                        {
                            if (this.countElements)
                            {
                                this.containers.IncrementCount();
                            }
                            this.PopContainer("");
                        }
                        else
                        {
                            this.CloseElement(kind);
                        }
                        this.state = 11;
                        this.position--;
                        this.tokenStart = this.position;
                    }
                    else if ((this.position - this.tokenStart) - 1 >= 5)
                    {
                        // Rejects the literal once five characters come before the current one;
                        // for example, "falsey" fails at 'y'.
                        throw new ProviderException2(10232, "Invalid JSON markup.");
                    }
                    break;
                }
                // State 10 follows a key, and only ':' is accepted after any skipped run.
                case 10:
                {
                    while (charClass == 1)
                    {
                        if (this.position >= this.buffer.Length)
                        {
                            return;
                        }
                        current = this.buffer[this.position++];
                        charClass = current < 128 ? JsonParser.charClasses[current] : 8;
                    }
                    this.FlushToken(1);
                    if (current == ':')
                    {
                        this.state = 5;
                    }
                    else
                    {
                        throw new ProviderException2(10232, "Invalid JSON markup.");
                    }
                    break;
                }
                // State 11 follows a complete value and accepts ',', '}' or ']'.
                case 11:
                {
                    while (charClass == 1)
                    {
                        if (this.position >= this.buffer.Length)
                        {
                            return;
                        }
                        current = this.buffer[this.position++];
                        charClass = current < 128 ? JsonParser.charClasses[current] : 8;
                    }
                    this.FlushToken(1);
                    switch (current)
                    {
                        case ',':
                            // A comma starts the next member or element of the container on top of
                            // containerTypes without pushing a new type.
                            this.OpenContainer(false, this.containerTypes.Peek());
                            break;
                        case '}':
                        {
                            // The popped type must come from '{', so "[}" throws.
                            if (this.containerTypes.Pop() != 2)
                            {
                                throw new ProviderException2(10232, "Invalid JSON markup.");
                            }
                            if (this.buildTree)
                            {
                                // After '{' or ',', OpenContainer already created a node for the
                                // next member. Since no member followed, the current node moves up
                                // to the parent and that node is never linked.
                                if (this.lastChar == '{' || this.lastChar == ',')
                                {
                                    this.currentNode = this.currentNode.Parent();
                                }
                            }
                            if (this.trackContainers)
                            {
                                this.PopContainer("}");
                                if (this.buildTree)
                                {
                                    this.CloseElement(0);
                                }
                                else
                                {
                                    string top = this.containers.Peek();
                                    if (!top.Equals("["))
                                    {
                                        this.containers.SetMarker(0);
                                        this.PopContainer(top);
                                    }
                                }
                            }
                            else
                            {
                                this.CloseElement(0);
                            }
                            // Once no containers remain, the root value is complete and state 13
                            // handles what follows.
                            if (this.containerTypes.Count() == 0)
                            {
                                this.state = 13;
                            }
                            break;
                        }
                        case ']':
                        {
                            if (this.containerTypes.Pop() != 3)
                            {
                                throw new ProviderException2(10232, "Invalid JSON markup.");
                            }
                            // In an empty array, the marker and node opened for the first element
                            // are backed out before the array itself closes.
                            if (this.lastChar == '[')
                            {
                                if (!this.trackContainers)
                                {
                                    this.PopContainer("");
                                }
                                if (this.buildTree)
                                {
                                    this.currentNode = this.currentNode.Parent();
                                }
                            }
                            if (this.trackContainers)
                            {
                                this.PopContainer("]");
                                if (this.buildTree)
                                {
                                    this.CloseElement(1);
                                }
                                else
                                {
                                    string top = this.containers.Peek();
                                    if (!top.Equals("["))
                                    {
                                        if (this.countElements && this.lastChar == '"')
                                        {
                                            this.containers.IncrementCount();
                                        }
                                        this.containers.SetMarker(1);
                                        this.PopContainer(top);
                                    }
                                }
                            }
                            else
                            {
                                this.CloseElement(1);
                            }
                            if (this.containerTypes.Count() == 0)
                            {
                                this.state = 13;
                            }
                            break;
                        }
                        default:
                        {
                            throw new ProviderException2(10232, "Invalid JSON markup.");
                        }
                    }
                    break;
                }
                // State 13 comes after the root value. A single ')' closes the '(' wrapper, and
                // only class 1 characters may follow unless allowTrailing is set.
                case 13:
                {
                    if (this.inParentheses && current == ')')
                    {
                        this.inParentheses = false;
                    }
                    else if (!this.allowTrailing && charClass != 1)
                    {
                        throw new ProviderException2(10232, "Invalid JSON markup.");
                    }
                    break;
                }
            }
            // Kept for the next call's empty-container checks; the early returns above leave the
            // previous value in place.
            this.lastChar = current;
        }

        /// <summary>
        /// Linear search from start up to end, excluding end; returns -1 when the character is
        /// absent.
        /// </summary>
        private int IndexOfChar(char target, string text, int start, int end)
        {
            for (int i = start; i < end; i++)
            {
                if (target == text[i])
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Turns the range from start to end into text. With stripQuotes, one quote is trimmed from
        /// each end; with unescape, JSON backslash escapes are replaced. A range shorter than one
        /// character gives an empty string.
        /// </summary>
        private string DecodeToken(string text, int start, int end)
        {
            if (this.stripQuotes)
            {
                if (start < end && text[start] == '"')
                {
                    start++;
                }
                if (start < end && text[end - 1] == '"')
                {
                    end--;
                }
            }
            if ((end - start) < 1)
            {
                return "";
            }
            if (this.unescape)
            {
                // With no backslash in the range, the range is returned unchanged.
                int slash = this.IndexOfChar('\\', text, start, end);
                if (slash < 0)
                {
                    return TextUtil.SubstringRange(text, start, end);
                }
                TextBuilder builder = new TextBuilder();
                for (; slash >= 0; slash = this.IndexOfChar('\\', text, start, end))
                {
                    if (start < slash)
                    {
                        builder.oS(TextUtil.SubstringRange(text, start, slash));
                    }
                    // slash now points at the escape letter and start at the character after it. A
                    // backslash at the very end of the range is copied as is.
                    slash++;
                    start = (slash + 1);
                    if (slash >= end)
                    {
                        builder.oS('\\');
                        break;
                    }
                    char escaped = text[slash];
                    switch (escaped)
                    {
                        case '"':
                        case '/':
                        case '\\':
                        {
                            builder.oS(escaped);
                            continue;
                        }
                        case 'b':
                        {
                            builder.oS('\b');
                            continue;
                        }
                        case 'f':
                        {
                            builder.oS('\f');
                            continue;
                        }
                        case 'n':
                        {
                            builder.oS('\n');
                            continue;
                        }
                        case 'r':
                        {
                            builder.oS('\r');
                            continue;
                        }
                        case 't':
                        {
                            builder.oS('\t');
                            continue;
                        }
                        case 'u':
                        {
                            if ((slash + 4) < end)
                            {
                                var bytes = new byte[2];
                                bytes[0] = (byte) (int.Parse(TextUtil.SubstringRange(text, slash + 1, slash + 3), NumberStyles.HexNumber) & 255);
                                bytes[1] = (byte) (int.Parse(TextUtil.SubstringRange(text, slash + 3, slash + 5), NumberStyles.HexNumber) & 255);
                                builder.oS((char) (((bytes[0] & 255) << 8) | (bytes[1] & 255)));
                                // start already sits after 'u', so adding 4 skips the hex digits.
                                start += 4;
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    builder.oS('\\');
                    builder.oS(escaped);
                }
                // Appends whatever follows the last escape.
                if (start < end)
                {
                    builder.oS(TextUtil.SubstringRange(text, start, end));
                }
                return builder.ToString();
            }
            return TextUtil.SubstringRange(text, start, end);
        }

        /// <summary>
        /// Starts a new container when isNew is set, or the next member after a comma. It pushes
        /// the type when new, creates the "json" root or the marker stack on first use, and creates
        /// the node for the coming member or element when a tree is built. It then sets state 4 for
        /// '{' or 5 for '['.
        /// </summary>
        private void OpenContainer(bool isNew, int kind)
        {
            if (isNew)
            {
                this.containerTypes.Push(kind);
            }
            if (this.buildTree)
            {
                if (this.currentNode == null)
                {
                    // The root is named "json" with a null parent, so it never joins a child list
                    // and stays as currentNode when parsing ends.
                    this.currentNode = new JsonNode2(this.currentNode, "json", (this.position - 1));
                    this.PushContainer("json");
                }
            }
            else if (this.containers == null)
            {
                this.containers = new ContainerStack();
                this.PushContainer("json");
            }
            if (kind == 2)
            {
                if (this.buildTree)
                {
                    // The member's node starts without a name; state 6 assigns the key later.
                    this.currentNode = new JsonNode2(this.currentNode, this.position);
                }
                if (this.trackContainers && isNew)
                {
                    // In tracking mode, a nested container counts as an element of an enclosing
                    // array.
                    if (!this.buildTree && this.countElements && this.containers.Peek().Equals("["))
                    {
                        this.containers.IncrementCount();
                    }
                    this.PushContainer("{");
                }
                this.state = 4;
            }
            else
            {
                if (this.buildTree)
                {
                    this.currentNode = new JsonNode2(this.currentNode, "", this.position);
                }
                if (this.trackContainers)
                {
                    if (isNew)
                    {
                        if (!this.buildTree && this.countElements && this.containers.Peek().Equals("["))
                        {
                            this.containers.IncrementCount();
                        }
                        this.PushContainer("[");
                    }
                }
                else
                {
                    // Without tracking, a blank marker is pushed for each element, including each
                    // one after a comma, and CloseElement later pops it.
                    this.PushContainer("");
                }
                this.state = 5;
            }
            // The next token begins after the character just handled.
            this.tokenStart = this.position;
        }

        /// <summary>
        /// Ends the current value. With a tree, it stamps endPosition and kind, reports the name,
        /// links the node into its parent's children and makes the parent current. Without a tree,
        /// it stores kind as the marker and pops the top marker.
        /// </summary>
        private void CloseElement(int kind)
        {
            if (this.buildTree)
            {
                this.currentNode.endPosition = this.position;
                this.currentNode.SetKind(kind);
                this.EmitName(this.currentNode.Name());
                if (this.currentNode.Parent() != null)
                {
                    // The node joins its parent only now, so children appear in the order in which
                    // their values finish.
                    this.currentNode.Parent().AppendChild(this.currentNode);
                    this.currentNode = this.currentNode.Parent();
                }
            }
            else
            {
                this.containers.SetMarker(kind);
                this.PopContainer(this.containers.Peek());
            }
        }

        private string CurrentToken()
        {
            return TextUtil.SubstringRange(this.buffer, this.tokenStart, this.position - 1);
        }

        /// <summary>
        /// Ends the pending token. Mode 0 emits a value and appends it to the current node, mode 1
        /// reports the run between tokens, and mode 2 pushes a key. Every mode then moves
        /// tokenStart to position.
        /// </summary>
        private void FlushToken(int mode)
        {
            switch (mode)
            {
                case 0:
                {
                    // A difference above one means the token has at least one character, since
                    // position already counts the character just read.
                    if ((this.position - this.tokenStart) > 1)
                    {
                        string value = this.decodeMode == 0 ? this.CurrentToken() : this.DecodeToken(this.buffer, this.tokenStart, this.position - 1);
                        this.EmitText(value);
                        if (this.currentNode != null)
                        {
                            this.currentNode.valueBuilder.oS(value);
                        }
                    }
                    break;
                }
                case 1:
                {
                    if ((this.position - this.tokenStart) > 1)
                    {
                        this.EmitValue(this.CurrentToken());
                    }
                    break;
                }
                case 2:
                {
                    this.PushContainer(this.CurrentToken());
                    break;
                }
            }
            this.tokenStart = this.position;
        }

        /// <summary>
        /// Without a tree, the marker goes on ContainerStack; when counting, the array count is
        /// seeded at -1 for "[" and 0 otherwise. In both modes the marker is then reported to the
        /// handler.
        /// </summary>
        private void PushContainer(string marker)
        {
            if (!this.buildTree)
            {
                this.containers.Push(marker);
                if (this.countElements)
                {
                    this.containers.SetCount(marker.Equals("[") ? -1 : 0);
                }
            }
            // Resolves to JsonParser's own SetThreadCulture, which forwards to the handler, not to
            // the SessionSettings method of that name.
            this.SetThreadCulture(marker);
        }

        /// <summary>
        /// Without a tree, removes the top marker when allowed and reports marker to the handler
        /// before or after the removal, depending on emitBeforePop. With a tree, only the report
        /// happens.
        /// </summary>
        private void PopContainer(string marker)
        {
            if (!this.buildTree && this.containers.Count() > 0)
            {
                if (this.trackContainers)
                {
                    if (this.emitBeforePop)
                    {
                        this.EmitName(marker);
                    }
                    string top = this.containers.Peek();
                    // In tracking mode the pop happens only when marker equals the top, when "]"
                    // meets "[", or when "}" meets anything other than "[".
                    if (top.Equals(marker) || (marker.Equals("]") && top.Equals("[")) || (marker.Equals("}") && (top.Equals("{") || !top.Equals("["))))
                    {
                        this.containers.Pop();
                    }
                }
                else
                {
                    if (this.emitBeforePop)
                    {
                        this.EmitName(marker);
                    }
                    // Without tracking, the top is removed whatever it holds.
                    this.containers.Pop();
                }
            }
            if (!this.emitBeforePop)
            {
                this.EmitName(marker);
            }
        }

        /// <summary>
        /// Reports flushed value text; does nothing without a handler.
        /// </summary>
        public void EmitText(string text)
        {
            if (this.handler != null)
            {
                this.handler.V(text);
            }
        }

        /// <summary>
        /// Reports names and container markers; does nothing without a handler.
        /// </summary>
        public void EmitName(string text)
        {
            if (this.handler != null)
            {
                this.handler.f(text);
            }
        }

        /// <summary>
        /// Forwards the error code and message to the handler when one is present.
        /// </summary>
        public override void OnError(int code, string message)
        {
            if (this.handler != null)
            {
                this.handler.V(code, message);
            }
        }

        /// <summary>
        /// Reports the runs passed over between tokens; does nothing without a handler.
        /// </summary>
        public void EmitValue(string text)
        {
            if (this.handler != null)
            {
                this.handler.Q(text);
            }
        }

        public void SetThreadCulture(string text)
        {
            if (this.handler != null)
            {
                this.handler.k(text);
            }
        }

        /// <summary>
        /// Class for each character code below 128. The parser skips runs of class 1, continues
        /// values with class 2, and ends class 2 values and literals on classes that share a bit
        /// with 5.
        /// </summary>
        private static readonly int[] charClasses = new int[]{ 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8 };
    }

    /// <summary>
    /// Growable int stack. Pop and Peek on an empty stack index -1 and throw
    /// IndexOutOfRangeException.
    /// </summary>
    internal sealed class IntStack2
    {
        private int count;

        private int[] items = new int[16];

        private int capacity = 16;

        /// <summary>
        /// Only the count is cleared; the array keeps its grown size.
        /// </summary>
        public void Reset()
        {
            this.count = 0;
        }

        public void Push(int value)
        {
            this.items[this.count++] = value;
            // The array doubles as soon as a push fills it, so the next push has room; for
            // example, the 16th push grows capacity to 32.
            if (this.count == this.capacity)
            {
                this.capacity *= 2;
                var grown = new int[this.capacity];
                SystemHelpers.CopyArray(this.items, 0, grown, 0, this.count);
                this.items = grown;
            }
        }

        /// <summary>
        /// Lowers the count first, then returns the old top.
        /// </summary>
        public int Pop()
        {
            return this.items[(this.count -= 1)];
        }

        public int Peek()
        {
            return this.items[(this.count - 1)];
        }

        public int Count()
        {
            return this.count;
        }
    }

    /// <summary>
    /// Stack of marker strings with a parallel counter per entry, grown before a push when full.
    /// Pop only lowers the count, and marker holds the last value passed to SetMarker.
    /// </summary>
    internal sealed class ContainerStack
    {
        private int count;

        private int marker;

        private string[] names = new string[16];

        private int[] counts = new int[16];

        private int capacity = 16;

        public void Push(string name)
        {
            if (this.count == this.capacity)
            {
                this.capacity *= 2;
                var grownNames = new string[this.capacity];
                SystemHelpers.CopyArray(this.names, 0, grownNames, 0, this.count);
                this.names = grownNames;
                var grownCounts = new int[this.capacity];
                SystemHelpers.CopyArray(this.counts, 0, grownCounts, 0, this.count);
                this.counts = grownCounts;
            }
            this.names[this.count] = name;
            // Each pushed entry starts with count 0; PushContainer may replace it.
            this.counts[this.count] = 0;
            this.count++;
        }

        public void Pop()
        {
            this.count -= 1;
        }

        public void SetMarker(int value)
        {
            this.marker = value;
        }

        public string Peek()
        {
            return this.names[this.count - 1];
        }

        /// <summary>
        /// SetCount and IncrementCount act on the top entry and throw on an empty stack.
        /// </summary>
        public void SetCount(int value)
        {
            this.counts[this.count - 1] = value;
        }

        public void IncrementCount()
        {
            this.counts[this.count - 1]++;
        }

        public int Count()
        {
            return this.count;
        }
    }
}
