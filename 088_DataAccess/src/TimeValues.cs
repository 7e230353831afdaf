/*
 * Provides time-of-day, offset-time and duration values parsed from text, along with helpers for
 * localized error messages, a reader/writer lock that works within one process or across
 * processes, filter error details and regex options. TimeValue.ParseTime tries culture time
 * patterns, then formats this thread has already matched for inputs of the same length, then a
 * fixed list of known formats. ParseWithOptions instead walks the text with a cursor state machine
 * and returns a LocalTimeValue, OffsetTimeValue or DurationValue. Each subclass stores whole
 * seconds plus a fraction in nanoseconds, so one tick of a TimeSpan equals 100 fraction units.
 * Messages keeps a single process-wide culture string that every Localize call reads.
 */
using System;
using System.Data;

namespace DataAccess {
    /// <summary>
    /// Turns message text into a final string: it is resolved through an IStringResolver only when
    /// the shared culture is not the default, and it is then filled with arguments.
    /// </summary>
    internal class Messages {
        public static void SetCulture(string a) {
            // Replaces the culture that every later Localize call reads, for all threads.
            lock (culture) { culture = a;
            }
        }
        /// <summary>
        /// Returns an empty string for a null or empty pattern; otherwise it applies string.Format,
        /// so "Row {0}" with arguments [5] gives "Row 5".
        /// </summary>
        private static string FormatMessage(string a, object[] b) {
            string d = "";
            if (!StringUtil.IsNullOrEmpty(a))
                d = string.Format(a, b);
            return d;
        }
        public static string Localize(IStringResolver a, string b, object[] d) {
            string e = b;
            // The resolver is skipped when it is null or the culture is "en". With the culture set
            // to "jp", the text is looked up through the resolver first.
            if (a != null && !culture.Equals(DefaultCulture)) e = a.ResolveString(culture, e);
            // With an empty argument array the text is not passed through string.Format, so braces
            // in it are kept as written. The array itself must not be null.
            if (d.Length != 0) e = FormatMessage(e, d);
            return e;
        }
        /// <summary>
        /// Passes a null inner exception, so no details are attached to the error.
        /// </summary>
        public static ProviderException CreateError(IStringResolver resolver, string a, string b, object[] d) { return CreateErrorWithInner(resolver, a, b, null, d); }
        /// <summary>
        /// Builds the error from code b and the localized text d. Details are copied from the inner
        /// exception only when one is given.
        /// </summary>
        public static ProviderException CreateErrorWithInner(IStringResolver a, string b, string d, Exception e, object[] g) {
            string h = Localize(a, d, g);
            ProviderException j = new ProviderException(b, h, e);
            if (e != null) j.SetDetails(StringUtil.GetExceptionDetails(e));
            return j;
        }
        public static string DefaultCulture = "en";
        public static string JapaneseCulture = "jp";
        /// <summary>
        /// Starts at DefaultCulture, so Localize does no resolution until SetCulture picks another
        /// value.
        /// </summary>
        private static string culture = DefaultCulture;
    }
    /// <summary>
    /// Both constructors pass an empty code to ProviderException. The second one keeps the wrapped
    /// exception's message as its own and keeps the exception as its inner cause.
    /// </summary>
    internal class TimeParseException : ProviderException {
        public TimeParseException(string a) : base("", a) {
        }
        public TimeParseException(Exception a) : base("", a.Message, a) {
        }
    }
    internal partial class HybridReaderWriterLock {
        /// <summary>
        /// A value of 1 selects the file-backed lock; any other value uses an in-process lock.
        /// </summary>
        private int lockMode;
        private System.Threading.ReaderWriterLock legacyLock;
        private System.Threading.ReaderWriterLockSlim slimLock;
        private FileReaderWriterLock fileLock;
        public HybridReaderWriterLock() : this(0, (string)null) { }
        /// <summary>
        /// In mode 1 only fileLock is set, from path e. Otherwise a recursive ReaderWriterLockSlim
        /// is tried, and the legacy ReaderWriterLock is used if creating it throws. After
        /// construction exactly one of the three lock fields is non-null, so each method below
        /// always takes the same branch.
        /// </summary>
        public HybridReaderWriterLock(int d, string e) { this.lockMode = d; if (this.lockMode == 1) { this.fileLock = new FileReaderWriterLock(e); return; } try { CreateSlimLock(); } catch { this.legacyLock = new System.Threading.ReaderWriterLock(); } }
        /// <summary>
        /// The default timeout is 1000 ms.
        /// </summary>
        public void AcquireReadLock() { this.AcquireReadLockWithTimeout(1000); }
        /// <summary>
        /// Timeout d is passed only to the file lock and the legacy lock; the slim lock's
        /// EnterReadLock waits without a limit.
        /// </summary>
        public void AcquireReadLockWithTimeout(int d) { if (this.lockMode == 1) { this.fileLock.AcquireReadLock(d); return; } if (slimLock != null) { slimLock.EnterReadLock(); return; } this.legacyLock.AcquireReaderLock(d); }
        /// <summary>
        /// Release must pair with an earlier acquire on the same branch; the lock fields never
        /// change after construction.
        /// </summary>
        public void ReleaseReadLock() { if (this.lockMode == 1) { this.fileLock.ReleaseReadLock(); return; } if (slimLock != null) { slimLock.ExitReadLock(); return; } this.legacyLock.ReleaseReaderLock(); }
        public void AcquireWriteLock() { AcquireWriteLockWithTimeout(1000); }
        public void AcquireWriteLockWithTimeout(int d) { if (this.lockMode == 1) { this.fileLock.AcquireWriteLock(d); return; } if (slimLock != null) { slimLock.EnterWriteLock(); return; } this.legacyLock.AcquireWriterLock(d); }
        public void ReleaseWriteLock() { if (this.lockMode == 1) { this.fileLock.ReleaseWriteLock(); return; } if (slimLock != null) { slimLock.ExitWriteLock(); return; } this.legacyLock.ReleaseWriterLock(); }
        /// <summary>
        /// Always returns null.
        /// </summary>
        public ProviderException GetError() { return null; }
        /// <summary>
        /// SupportsRecursion lets a thread re-enter a read or write lock it already holds.
        /// </summary>
        private void CreateSlimLock() { slimLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion); }
    }
    /// <summary>
    /// Combines an in-process ReaderWriterLock with an open handle on a file. Readers open the file
    /// for Read with FileShare.Read, so readers in other processes can also open it. A writer opens
    /// it with FileShare.None, which fails while any other handle is open. Within one process,
    /// readers share a single stream and count themselves in readerCount.
    /// </summary>
    internal sealed class FileReaderWriterLock {
        private int readerCount;
        private object syncRoot;
        private string filePath;
        private System.IO.FileStream stream;
        private System.Threading.ReaderWriterLock processLock;
        /// <summary>
        /// A relative path is placed under the temp directory; for example, "db.lock" becomes the
        /// temp path plus "db.lock". A missing file is created empty so that the later
        /// FileMode.Open calls can succeed.
        /// </summary>
        public FileReaderWriterLock(string d) { syncRoot = new object(); readerCount = 0; if (System.IO.Path.IsPathRooted(d)) { this.filePath = d; } else { this.filePath = StringUtil.CombinePath(System.IO.Path.GetTempPath(), d); }
            this.processLock = new System.Threading.ReaderWriterLock(); if (!StringUtil.FileExists(this.filePath)) { System.IO.File.Create(this.filePath).Close(); }
        }
        /// <summary>
        /// Takes the process reader lock (timeout d) first. If another reader in this process
        /// already holds the shared stream, it only raises the count.
        /// </summary>
        public void AcquireReadLock(int d) {
            this.processLock.AcquireReaderLock(d);
            lock (syncRoot) { if (readerCount > 0) { readerCount++; return; }
                // Retries opening the file until the deadline (now plus d milliseconds). After
                // each IOException it pauses with LockHelper.Wait(syncRoot, 20) and rechecks
                // readerCount before trying again.
                long f = Clock.CurrentTimeMillis() + d; while (f > Clock.CurrentTimeMillis()) { if (readerCount > 0) { readerCount++; return; } try { stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read); if (stream != null) break; } catch (System.IO.IOException) { LockHelper.Wait(syncRoot, 20); } }
                // A non-null stream means this thread opened the file and becomes the first
                // counted reader.
                if (stream != null) { readerCount++; return; }
            }
            // Reached only when the deadline passed. The process lock is released so that the
            // failing caller holds nothing.
            this.processLock.ReleaseReaderLock(); throw new ProviderException("ProcessReaderWriterLock", "This operation returned because the timeout period expired.");
        }
        /// <summary>
        /// Each reader above the last one only lowers the count. The last reader closes the shared
        /// stream, which frees the file for writers in other processes.
        /// </summary>
        public void ReleaseReadLock() { processLock.ReleaseReaderLock(); lock (syncRoot) { if (readerCount > 1) { readerCount--; return; } if (stream != null) { stream.Close(); stream = null; } readerCount = 0; }
        }
        /// <summary>
        /// The process writer lock shuts out local readers and writers. The loop then waits for
        /// every other process to close its handle so that FileShare.None can succeed.
        /// </summary>
        public void AcquireWriteLock(int d) {
            this.processLock.AcquireWriterLock(d); long f = Clock.CurrentTimeMillis() + d;
            while (f > Clock.CurrentTimeMillis()) { try { stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Write, System.IO.FileShare.None); if (stream != null) break; } catch (System.IO.IOException) { lock (syncRoot) { LockHelper.Wait(syncRoot, 20); } } }
            // On timeout the process writer lock is released before throwing, as in the read path.
            if (stream == null) { this.processLock.ReleaseWriterLock(); throw new ProviderException("ProcessReaderWriterLock", "This operation returned because the timeout period expired."); }
        }
        /// <summary>
        /// Closes the write stream so other processes can open the file; throws when no stream is
        /// open.
        /// </summary>
        public void ReleaseWriteLock() { processLock.ReleaseWriterLock(); if (stream != null) { stream.Close(); stream = null; } else { throw new ProviderException("ProcessReaderWriterLock", "This operation was invalid since there's no write lock."); }
        }
    }
    /// <summary>
    /// Maps bit flags to RegexOptions: bit 1 sets Singleline, bit 2 sets Multiline only when bit 1
    /// is clear, bit 4 sets IgnoreCase, and CultureInvariant is always added. For example, b=5
    /// gives Singleline|IgnoreCase|CultureInvariant, and b=3 gives Singleline|CultureInvariant.
    /// </summary>
    internal class PatternOptions {
        private string pattern = "";
        private System.Text.RegularExpressions.RegexOptions regexOptions;
        public PatternOptions(string a, int b) {
            this.regexOptions = System.Text.RegularExpressions.RegexOptions.None;
            if ((b & 1) == 1) this.regexOptions |= System.Text.RegularExpressions.RegexOptions.Singleline;
            else if ((b & 2) == 2) this.regexOptions |= System.Text.RegularExpressions.RegexOptions.Multiline;
            if ((b & 4) == 4) this.regexOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            this.regexOptions |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            pattern = a;
        }
    }
    internal partial class FilterException : ProviderException {
        /// <summary>
        /// Code and position stay at -1 and the operator stays "EQUALS" until their setters are
        /// called.
        /// </summary>
        private string columnName = "";
        private string value = "";
        private string operatorName = "EQUALS";
        private string detail = "";
        private int code = -1;
        private int position = -1;
        public FilterException (string b) : base("", b) { }
        public FilterException (string b,string d) : base(b, d) { }
        public void SetCode(int b) { code = b; }
        public int GetCode() { return (code); }
        public void SetPosition(int b) { this.position = b; }
        public int GetPosition() { return (this.position); }
        public void SetColumnName (string b) { columnName = b; }
        public string GetColumnName() { return (columnName); }
        public void SetValue(string b) { value = b; }
        public string GetValue() { return (value); }
        public void SetOperator(string b) { operatorName = b; }
        /// <summary>
        /// Returns the value stored by SetOperator, which defaults to "EQUALS".
        /// </summary>
        public string GetMessageText() { return (operatorName); }
        public string GetDetail() { return (detail); }
        /// <summary>
        /// Copies all six fields. Because detail has no setter, this is the only way a detail value
        /// reaches another instance.
        /// </summary>
        public void CopyFrom(FilterException b) { code = b.GetCode(); this.position = b.GetPosition(); columnName = b.GetColumnName(); value = b.GetValue(); operatorName = b.GetMessageText(); detail = b.GetDetail(); }
    }
    /// <summary>
    /// Base type for the three time kinds. Its virtual accessors return 0, TimeSpan.MinValue or
    /// null, so only subclass overrides give real values. Its static members hold the parsers and
    /// the per-thread format cache.
    /// </summary>
    internal class TimeValue {
        /// <summary>
        /// Filled by the static constructor. ParseTime tries the formats in array order and returns
        /// on the first success.
        /// </summary>
        protected internal static string[] knownFormats;
        private static ColumnIndex sharedCache;
        /// <summary>
        /// Per thread: maps an input length to the formats that have already parsed an input of
        /// that length on this thread, so no locking is needed.
        /// </summary>
        [ThreadStatic]
        protected static ColumnIndex threadCache;
        /// <summary>
        /// GetInstance creates one instance per thread on first use.
        /// </summary>
        [ThreadStatic]
        private static TimeValue instance;
        /// <summary>
        /// Shared defaults used by Parse and ToString.
        /// </summary>
        private static TimeValue.ParseOptions defaultParseOptions = new TimeValue.ParseOptions();
        private static TimeValue.FormatOptions defaultFormatOptions = new TimeValue.FormatOptions();
        public sealed class ParseOptions {
            /// <summary>
            /// When true and Mode is 0 or 2, parsing starts at the digits just before the first ':'
            /// and skips any leading text.
            /// </summary>
            public bool AllowSeparatorRewind = true;
            /// <summary>
            /// Chosen in ParseWithOptions: 0 gives a duration only when a day part ("d.") was read,
            /// 1 always gives a duration, and other values give a local or offset time.
            /// </summary>
            public int Mode;
            public bool IgnoreOffset;
            public ParseOptions() { }
        }
        public sealed class FormatOptions {
            public string Pattern;
            /// <summary>
            /// Bit 1 makes DurationValue.Format write the day count and Separator before the hours.
            /// </summary>
            public int Flags;
            /// <summary>
            /// Bit 2 makes OffsetTimeValue.Format write "Z" for a zero offset; with the default
            /// value 1 it writes "+00:00".
            /// </summary>
            public int Options = 1;
            public char Separator = ' ';
            public FormatOptions() { }
        }
        /// <summary>
        /// Position is the next index to read. State is the parser's current step, and 65536 ends
        /// the loop. TokenLength is the digit count from the last ReadNumber, or 1 after
        /// ReadSeparator consumes a character.
        /// </summary>
        private sealed class ParseCursor {
            public int Position;
            public int State;
            public int TokenLength;
            public ParseCursor(int b, int d) { this.Position = b; this.State = d; this.TokenLength = 0; }
        } protected internal TimeValue() { }
        public static TimeValue GetInstance() { if (instance == null) instance = new TimeValue(); return instance; }
        private static ColumnIndex GetThreadCache() { if (threadCache == null) threadCache = new ColumnIndex(); return threadCache; }
        public static TimeValue.ParseOptions CreateParseOptions() { return new TimeValue.ParseOptions(); }
        public static TimeValue.FormatOptions CreateFormatOptions() { return new TimeValue.FormatOptions(); }
        /// <summary>
        /// Day 0. Milliseconds are scaled by 1,000,000 into nanoseconds, so 250 ms becomes a
        /// fraction of 250,000,000.
        /// </summary>
        public static TimeValue FromHmsSeconds(int b, int d, int e, int j) { return new LocalTimeValue(0, b, d, e, j * 1000000); }
        /// <summary>
        /// The last argument is already in nanosecond units.
        /// </summary>
        public static TimeValue FromHmsUnits(int b, int d, int e, int j) { return new LocalTimeValue(0, b, d, e, j); }
        /// <summary>
        /// Splits ticks into whole seconds and a remainder times 100. For example, 15,000,000 ticks
        /// gives 1 second and a fraction of 500,000,000.
        /// </summary>
        public static TimeValue FromTimeSpan(System.TimeSpan b) { int e = (int)(b.Ticks / 10000000L); int d = (int)(b.Ticks % 10000000L * 100L); return new DurationValue (e, d); }
        /// <summary>
        /// Tries each format exactly with culture k, and on the first match builds a local time
        /// from its clock fields and records the format for this input length. A null format array,
        /// no match, or a throw on every format falls back to ParseTime.
        /// </summary>
        public TimeValue ParseWithFormats(string b, string[] d, bool e, bool j, System.Globalization.CultureInfo k) { int m = b.Length;
            TimeValue n = null; if (d != null) {
                for (int p = 0; p < d.Length; p++) {
                    try { string q = d[p]; System.DateTime r; if (!System.DateTime.TryParseExact(b, q, (IFormatProvider)k,System.Globalization.DateTimeStyles.AssumeLocal, out r)) continue; DateTimeValue s = new DateTimeValue(r); n = FromHmsSeconds(s.GetHour(),s.GetMinute(),s.GetSecond(),s.GetMillisecond ());
                        RememberFormat(m, q);
                    }
                    catch (Exception) { n = null; continue; }
                    // Reached only after a successful match, because failures continue the loop.
                    break;
                }
            }
            if (n == null) return this.ParseTime(b, k); return n;
        }
        /// <summary>
        /// The order is culture patterns on the raw text, then cached formats, then culture
        /// patterns on the text with any parenthesized part removed, then knownFormats. Cached and
        /// known formats return at once through ParseExact. A culture match is kept in m and
        /// returned only if none of them succeed.
        /// </summary>
        public TimeValue ParseTime(string b, System.Globalization.CultureInfo d) {
            // Null or empty input is rejected before any pattern is tried.
            if (StringUtil.IsNullOrEmpty(b)) throw new TimeParseException("The time value is null or empty");
            string j = b;
            int e = j.Length; ColumnIndex        k = null; TimeValue    m = null;
            // With a null culture only the cached and known formats apply, parsed with the
            // invariant culture.
            if (d != null) {
                // Short time patterns ('t') are tried before long ones ('T').
                foreach (string n in d.DateTimeFormat.GetAllDateTimePatterns('t'))
                { System.DateTime p;
                    if (System.DateTime.TryParseExact(b, n,  (IFormatProvider)d, System.Globalization.DateTimeStyles.AssumeLocal, out p)) 
                    { DateTimeValue  r = new DateTimeValue(p);   m = FromHmsSeconds(r.GetHour (),r.GetMinute (), r.GetSecond (),r.GetMillisecond());   break; }
                }
                if (m == null) {
                    foreach (string q in d.DateTimeFormat.GetAllDateTimePatterns('T'))
                    { System.DateTime s; if (System.DateTime.TryParseExact(b, q, (IFormatProvider)d, System.Globalization.DateTimeStyles.AssumeLocal, out s))
                        { DateTimeValue  t = new DateTimeValue(s); m = FromHmsSeconds(t.GetHour (),t.GetMinute (), t.GetSecond (),t.GetMillisecond()
);  break; }
                    }
                }
            } k = GetThreadCache();
            {
                // Formats that already parsed an input of the same length on this thread are tried
                // first.
                ItemList<string> formats = (k.ContainsKey(e)) ? (ItemList<string>)k.Get(e) : null;
                if (formats != null) {
                    for (int u = 0; u < formats.GetCount(); u++) { string y = formats.GetItem(u);
                        // ParseExact throws on a mismatch; the exception is swallowed so that the
                        // next format is tried.
                        try { return this.ParseExact(j, y, false, d); } catch (Exception) { }
                    }
                }
                // For example, "10:30 (UTC)" becomes "10:30" before the second culture pass.
                System.String      aa = b; if (d != null) aa = StripParenthesized(b);
                if (d != null)
                {
                    // This pass runs even if the first one matched, and any match here replaces m.
                    foreach (string ab in d.DateTimeFormat.GetAllDateTimePatterns('t'))
                    { System.DateTime ad; if (System.DateTime.TryParseExact(aa, ab, (IFormatProvider)d, System.Globalization.DateTimeStyles.AssumeLocal, out ad))
                    { DateTimeValue ac = new DateTimeValue(ad); m = FromHmsSeconds(ac.GetHour(),ac.GetMinute(),ac.GetSecond(),ac.GetMillisecond());  break; }
                    }
                    if (m == null)  {
                        foreach (string ae in d.DateTimeFormat.GetAllDateTimePatterns('T'))
                        { System.DateTime af; if (System.DateTime.TryParseExact (aa, ae, (IFormatProvider)d, System.Globalization.DateTimeStyles.AssumeLocal, out af))
                        { DateTimeValue ag = new DateTimeValue(af); m = FromHmsSeconds(ag.GetHour (),ag.GetMinute (), ag.GetSecond (),ag.GetMillisecond ());  break; }
                        }
                    }
                } for (int ah = 0; ah < knownFormats.Length; ah++) { try { return this.ParseExact(j, knownFormats[ah], false, d); } catch (Exception) { } }
                // m is returned only when no known format parsed the raw text.
                if (m == null) throw new TimeParseException("Error parsing Time value [" + b + "]."); return m;
            }
        }
        /// <summary>
        /// Always parses with the invariant culture, whatever culture j is. Only the clock part of
        /// the DateTimeOffset's DateTime is kept, so "10:30 +02:00" gives 10:30 with the offset
        /// dropped. A successful format is recorded in the thread cache for this input length.
        /// </summary>
        public TimeValue ParseExact(string b, string d, bool e, System.Globalization.CultureInfo j) {
            int k = b.Length; DateTimeValue parsed = new DateTimeValue(System.DateTimeOffset.ParseExact(b, d, (IFormatProvider)System.Globalization.CultureInfo.InvariantCulture).DateTime); TimeValue m = FromHmsSeconds(parsed.GetHour(), parsed.GetMinute(), parsed.GetSecond(), parsed.GetMillisecond()); RememberFormat(k, d); return m;
        }
        public static TimeValue Parse(string b) { return ParseWithOptions(b, defaultParseOptions); }
        /// <summary>
        /// A state machine over cursor e. Bits in u record which parts were read: 1 days, 2 hours,
        /// 4 minutes, 8 seconds, 16 fraction, 32 offset. For example, "10:30:15.5+02" in mode 0
        /// reads 10 then ':' (hours), 30 then ':', 15 then '.', 5 then '+', and offset 02. It
        /// returns OffsetTimeValue(10, 30, 15, 500000000, 200).
        /// </summary>
        public static TimeValue ParseWithOptions(string b, TimeValue.ParseOptions d) {
            TimeValue.ParseCursor e = new TimeValue.ParseCursor(0, 0); bool j = false; int k = 0, m = 0, n = 0, p = 0, q = 0, r = 0, s = 0;
            // t holds the offset as hhmm: "+05:30" and "+0530" give 530, "+05" gives 500 (one or
            // two digits are treated as hours), '-' negates the value, and 'Z' gives 0.
            short t = 0, u = 0; if (d.AllowSeparatorRewind)
                if (d.Mode == 0 || d.Mode == 2) RewindToHourStart(b, e);
            // A leading digit returns '\0' without being consumed. j records a leading '-'.
            char y = ReadSeparator(b, e);
            // Any leading character other than a sign or a digit is an error.
            if (!(j = y == '-') && y != '+' && y != 0) throw CreateParseError(b);
            // The separator after the first number decides its meaning: "1.02:03:04" makes 1 the
            // day count, and "10:30" makes 10 the hour.
            int z = ReadNumber(b, e); y = ReadSeparator(b, e);
            if (y == '.') { k = z; u |= 1; e.State = 2; }
            else if (y == ':') { m = z; u |= 2; e.State = 4; }
            else throw CreateParseError(b); for (; e.State != 65536; ) { int aa = e.State;
                // After days, reads hours; a following '.' jumps to the fraction state.
                switch (aa) { case 2: m = ReadNumber(b, e); u |= 2; y = ReadSeparator(b, e); if (y == '.') e.State = 16; else if (y == ':') e.State = 4; else if (y != 0) throw CreateParseError(b); break;
                    // Reads minutes. The next character selects seconds (':'), fraction ('.'),
                    // offset (sign or 'z') or an am/pm marker ('a' or 'p').
                    case 4: n = ReadNumber(b, e); u |= 4; y = ReadSeparator(b, e); if (y == '.') e.State = 16; else if (y == ':') e.State = 8; else if (y == '+' || y == '-' || y == 'z' || y == 'Z') e.State = 32; else if (y == 'a' || y == 'A' || y == 'p' || y == 'P') e.State = 64; else if (y != 0) throw CreateParseError(b); break;
                    // Reads seconds, then goes to the fraction, offset or am/pm state.
                    case 8: p = ReadNumber(b, e); u |= 8; y = ReadSeparator(b, e); if (y == '.') e.State = 16; else { switch (y) { case '+':
                                case '-': case 'z': case 'Z': e.State = 32; break; default: if (y == 'a' || y == 'A' || y == 'p' || y == 'P') { e.State = 64; }
                                    else if (y != 0) throw CreateParseError(b); break; } } break;
                    // r keeps the digit count so that ScaleFraction can bring the fraction to nine
                    // digits: "5" becomes 500000000 and "123" becomes 123000000.
                    case 16: q = ReadNumber(b, e); r = e.TokenLength; u |= 16; y = ReadSeparator(b, e); if (y == '.') e.State = 32; else { switch (y) { case '+':
                                case '-': case 'z': case 'Z': e.State = 32; break; default: if (y == 'a' || y == 'A' || y == 'p' || y == 'P') { e.State = 64; }
                                    else if (y != 0) throw CreateParseError(b); break; } } break; case 32:

bool ac = false; if ((ac = y == '-') || y == '+') { z = ReadNumber(b, e); int zl = e.TokenLength; y = ReadSeparator(b, e); if (y == ':') t = (short)(z * 100 + ReadNumber(b, e)); else t = (short)(zl > 0 && zl <= 2 ? z * 100 : z); if (ac) t = (short)-t; u |= 32; e.State = 65536; } else if (y == 'z' || y == 'Z') { t = 0; u |= 32; e.State = 65536; } else throw CreateParseError(b); break;
                    // An 'a' or 'p' followed by 'm' sets s; only "pm" sets it to 12. For example,
                    // "3:15 pm" gives hour 15.
                    case 64: char ad = y; y = ReadSeparator(b, e); if (y == 'm' || y == 'M') { if (ad == 'p' || ad == 'P') s = 12; }
// After the marker, a sign leads on to the offset state, the end of input ends the loop, and
// anything else is an error.
y = ReadSeparator(b, e); if (y == '+' || y == '-') e.State = 32; else   if (y != 0) throw CreateParseError(b); break; } }
            // Only spaces may follow the last token. A duration is returned in mode 1, or in mode
            // 0 when a day part was read; an offset time when an offset was read and not ignored;
            // otherwise a local time that keeps the day count k.
            ExpectEnd(b, e); var ae = d.Mode; if (ae == 0 && (u & 1) != 0 || ae == 1) { var af = (int)ScaleFraction(q, r, 9); return (new DurationValue(j, k, m, n, p, af)); } else if ((u & 32) != 0 && (!d.IgnoreOffset)) { var ag = (int)ScaleFraction(q, r, 9); return (new OffsetTimeValue(AdjustHour(m, s), n, p, ag, t)); }
            else { var ah = (int)ScaleFraction(q, r, 9); return (new LocalTimeValue(k, AdjustHour(m, s), n, p, ah)); }
        }
        /// <summary>
        /// Cuts at the first '(' and removes one trailing space.
        /// </summary>
        private static string StripParenthesized(string b) {
            string j = b;
            if (b.IndexOf('(') > -1) {
                j = StringSlicer.Substring(b, 0, b.IndexOf("(")); if (j.EndsWith(" ")) {
                    j = StringSlicer.Substring(j, 0, j.Length - 1);
                }
            } return j;
        }
        /// <summary>
        /// Adds the format to the list for input length b, creating the list on first use and
        /// skipping duplicates.
        /// </summary>
        private static void RememberFormat(int b, string d) { ColumnIndex e = GetThreadCache(); if (!e.ContainsKey(b)) { ItemList<string> j = new ItemList<string>(); j.Add(d); e.Put(b, j); return; } ItemList<string> k = (ItemList<string>)e.Get(b);
            if (!k.Contains(d)) { k.Add(d); }
        }
        public virtual bool HasOffset() { return false; }
        public virtual int GetDays() { return (0); }
        public virtual int GetHours() { return (0); }
        public virtual int GetMinutes() { return (0); }
        public virtual int GetSeconds() { return (0); }
        public virtual int GetMilliseconds() { return (0); }
        public virtual long GetFractionalUnits() { return (0L); }
        /// <summary>
        /// The base value is TimeSpan.MinValue; subclasses override it.
        /// </summary>
        public virtual System.TimeSpan ToTimeSpan() { return System.TimeSpan.MinValue; }
        /// <summary>
        /// Uses the shared default options, whose Pattern is null.
        /// </summary>
        public override string ToString() { return (this.Format(defaultFormatOptions)); }
        public override int GetHashCode() { return (base.GetHashCode()); }
        /// <summary>
        /// Compares through ToTimeSpan; each subclass handles its own type directly and falls back
        /// to this for other types.
        /// </summary>
        public virtual int CompareTo2(TimeValue b) { return (this.ToTimeSpan().CompareTo(b.ToTimeSpan())); }
        public virtual int CompareToDateTime(DateTimeValue b) { return (0); }
        public virtual string Format(TimeValue.FormatOptions b) { return (null); }
        /// <summary>
        /// d is a nanosecond count. Leading zeros are written so that the digits sit in nine
        /// decimal places, and three or six trailing zeros are dropped. For example, 5,000,000
        /// gives ".005" and 500,000,000 gives ".500".
        /// </summary>
        protected internal static void AppendFraction(TextBuffer b, int d) {
            if (d > 0) { b.Append("."); int e = 0; for (int j = 1; d >= j && e <= 9; e++, j *= 10) { }
                for (int k = e; k < 9; k++) b.Append('0');
                if (d % 1000000 == 0) b.Append((object)(d / 1000000));
                else if (d % 1000 == 0) b.Append((object)(d / 1000));
                else b.Append((object)d);
            }
        }
        /// <summary>
        /// Trailing spaces are allowed; any other remaining character is an error.
        /// </summary>
        private static void ExpectEnd(string b, TimeValue.ParseCursor d) {
            int e = b.Length; while (d.Position < e) { if (b[d.Position] != ' ') { throw (CreateParseError(b)); }
                d.Position++; }
        }
        /// <summary>
        /// Skips only the ' ' character, not other whitespace.
        /// </summary>
        private static void SkipSpaces(string b, TimeValue.ParseCursor d) { int e = b.Length; while (d.Position < e) { if (b[d.Position] != ' ') { break; } d.Position++; } }
        /// <summary>
        /// Finds the first ':' at or after the cursor, then steps back over spaces and then over
        /// digits. For example, "at 10:30" moves the cursor to index 3. Without a ':' the cursor
        /// stays where it is.
        /// </summary>
        private static void RewindToHourStart(string b, TimeValue.ParseCursor d) { int e = b.IndexOf(':', d.Position);
            if (e > -1) { for (; e > 0; e--) { if (b[e - 1] != ' ') { break; } }
                while (e > 0) { char j = b[e - 1]; if (j < '0' || j > '9') { break; } e--; } d.Position = e; }

        }
        /// <summary>
        /// Builds the value negatively and negates it at the end. At end of input it sets State to
        /// 65536 and returns -1. A non-digit with no digits before it is an error. TokenLength
        /// counts the digits, so "007" gives 7 with a length of 3.
        /// </summary>
        private static int ReadNumber(string b, TimeValue.ParseCursor d) {
            d.TokenLength = 0; SkipSpaces(b, d); int e = 0; int j = b.Length; if (d.Position >= j) { d.State = 65536; return -1; } int k = 0; int m = d.Position; while (d.Position < j) { char n = b[d.Position]; if (n < '0' || n > '9') { if (m != d.Position) { break; } throw CreateParseError(b); }
                k++; e *= 10; e -= (int)char.GetNumericValue(n); d.Position++; }
            d.TokenLength = k; return -e;
        }
        /// <summary>
        /// Returns and consumes the next non-space, non-digit character. A digit yields '\0'
        /// without being consumed, and end of input yields '\0' and sets State to 65536.
        /// </summary>
        private static char ReadSeparator(string b, TimeValue.ParseCursor d) {
            d.TokenLength = 0; SkipSpaces(b, d);
            if (d.Position < b.Length) { char e = b[d.Position]; if (e < '0' || e > '9') { d.Position++; d.TokenLength = 1; return e; } }
            else d.State = 65536; return '\0';
        }
        /// <summary>
        /// Hours 0 through 11 get d added; 12 and above are left unchanged.
        /// </summary>
        private static int AdjustHour(int b, int d) { if (b >= 0 && b < 12) { return b + d; } return b; }
        /// <summary>
        /// Rescales a value with d digits to e digits: (5, 1, 9) gives 500000000, and (1234567891,
        /// 10, 9) gives 123456789. Zero stays zero.
        /// </summary>
        private static long ScaleFraction(long b, int d, int e) {
            if (b == 0L || e == d) { return b; }
            if (e > d) { for (int j = 0; j < e - d; j++) { b *= 10L; } }
            if (e < d) { for (int k = 0; k < d - e; k++) { b /= 10L; } }
            return b;
        }
        private static ProviderException CreateParseError(string b) { return new TimeParseException("Error parsing Time value [" + b + "]."); }
        /// <summary>
        /// Because the first success wins, formats earlier in the array take precedence over later
        /// ones for the same text.
        /// </summary>
        static TimeValue() { sharedCache = new ColumnIndex(); knownFormats = new string[]{ "HH:mm:ss zzzz", "HH:mm:ss zzz", "HH:mm:ss zz", "HH:mm:ss z", "HH:mm:sszzzz", "HH:mm:sszzz", "HH:mm:sszz", "HH:mm:ssz", "HH:mm:ss.fffzzzz", "HH:mm:ss.fffzzz", "HH:mm:ss.fffzz", "HH:mm:ss.fffz", "HH:mm:ss.fff", "HH:mm:ss", "HH:mmzzzz", "HH:mmzzz", "HH:mmzz", "HH:mmz", "HH:mm", 
            "H:mm:ss zzzz", "H:mm:ss zzz", "H:mm:ss zz", "H:mm:ss z", "H:mm:sszzzz", "H:mm:sszzz", "H:mm:sszz", "H:mm:ssz", "H:mm:ss.fffzzzz", "H:mm:ss.fffzzz", "H:mm:ss.fffzz", "H:mm:ss.fffz", "H:mm:ss.fff", "H:mm:ss", "H:mmzzzz", "H:mmzzz", "H:mmzz", "H:mmz", "H:mm", "hh:mm:ss a", "HH:mm:ss t", "hh:mm:ss tt", "HH:mma", "HH:mm a", "HH:mm:sszzz", "hh:mmtt", "h:mm:ss a", "H:mm:ss t", "h:mm:ss tt", "H:mma", "H:mm a", "H:mm:sszzz", "h:mmtt", 
            "HH:mm:ss.fffffff zzzz", "HH:mm:ss.ffffff zzzz", "HH:mm:ss.fffff zzzz", "HH:mm:ss.ffff zzzz", "HH:mm:ss.fff zzzz", "HH:mm:ss.ff zzzz", "HH:mm:ss.f zzzz", "HH:mm:ss.f zzz", "HH:mm:ss.f zz", "H:mm:ss.fffffff zzzz", "H:mm:ss.ffffff zzzz", "H:mm:ss.fffff zzzz", "H:mm:ss.ffff zzzz", "H:mm:ss.fff zzzz", "H:mm:ss.ff zzzz", "H:mm:ss.f zzzz", "H:mm:ss.f zzz", "H:mm:ss.f zz", 
            "HH:mm:ss.fff zzz", "HH:mm:ss.fff zz", "H:mm:ss.fff zzz", "H:mm:ss.fff zz", "HH:mm zzzz", "HH:mm zzz", "HH:mm zz", "HH:mm z", "H:mm zzzz", "H:mm zzz", "H:mm zz", "H:mm z"}; } }
    /// <summary>
    /// A clock time with an optional day count, kept as total seconds plus a nanosecond fraction.
    /// </summary>
    internal sealed class LocalTimeValue : TimeValue {
        protected internal int TotalSeconds;   // base time in seconds
        private int fraction; // time fractionals
        /// <summary>
        /// For example, (0, 10, 30, 15, 0) gives 37815 seconds.
        /// </summary>
        protected internal LocalTimeValue(int b, int d, int e, int j, int k) { this.TotalSeconds = b * 24 * 3600 + d * 3600 + e * 60 + j; fraction = k; }
        public override int GetDays() { return (this.TotalSeconds / 24 / 3600); }
        /// <summary>
        /// Hours wrap at 24; GetDays gives the whole days.
        /// </summary>
        public override int GetHours() { return ((this.TotalSeconds / 3600 ) % 24); }
        public override int GetMinutes() { return ((this.TotalSeconds / 60) % 60); }
        public override int GetSeconds() { return ((this.TotalSeconds) % 60); }
        public override int GetMilliseconds() { return (fraction / 1000000); }
        public override long GetFractionalUnits() { return (fraction); }
        /// <summary>
        /// Ticks are seconds × 10,000,000 plus fraction / 100.
        /// </summary>
        public override System.TimeSpan ToTimeSpan() { return System.TimeSpan.FromTicks (this.TotalSeconds * 10000000L + fraction / 100); }
        /// <summary>
        /// A null Pattern picks "HH:mm:ss", or "HH:mm:ss.fff" when milliseconds are non-zero. The
        /// text comes from a DateTime built from the same ticks as ToTimeSpan.
        /// </summary>
        public override string Format(TimeValue.FormatOptions b) { string d = b.Pattern; if (d == null) { if (this.GetMilliseconds() == 0) d = "HH:mm:ss"; else d = "HH:mm:ss.fff"; }
            return (new System.DateTime(this.TotalSeconds * 10000000L + fraction / 100).ToString(d)); }
        public override int GetHashCode() { int d = this.TotalSeconds; int b = fraction; return (d ^ b); }
        /// <summary>
        /// Between two local times, compares seconds first and then the fraction.
        /// </summary>
        public override int CompareTo2(TimeValue b) {
            if (b is LocalTimeValue) {
                LocalTimeValue o = (LocalTimeValue)b; int d = this.TotalSeconds - o.TotalSeconds;
                if (d > 0) return 1; else if (d < 0) return -1;
                d = fraction - o.fraction;
                if (d > 0) return 1; else if (d < 0) return -1; return 0;
            }
            return (base.CompareTo2(b));
        }
        /// <summary>
        /// Converts the other value's hour, minute, second and millisecond to nanoseconds, adds
        /// (ticks % 1000) × 100, and compares the result with this value's seconds × 10^9 +
        /// fraction.
        /// </summary>
        public override int CompareToDateTime(DateTimeValue b) {
            int q = 0; int d = b.GetHour (), e = b.GetMinute (), j = b.GetSecond (),
            k = b.GetMillisecond (); long m = b.GetTicks() % 1000L;
            long n = (((((q * 24 * 3600) + (d * 3600) + (e * 60) + j) * 1000) + k) * 1000000L) + (m * 100);
            long p = (this.TotalSeconds * (long)1000000000) + fraction;
            if (p == n) {
                return (0);
            } else if (p > n) {
                return (1);
            }
            return (-1);
        }
    }
    /// <summary>
    /// Stores the time as UTC seconds, which is the local clock minus the offset. For example,
    /// 10:30 with offset 200 (+02:00) gives 37800 − 7200 = 30600.
    /// </summary>
    internal sealed class OffsetTimeValue : TimeValue {
        private int fraction;
        private int utcSeconds; // base time in seconds
        private short offset;
        private static long SecondsPerDay = 86400L;
        private static System.DateTime Epoch = new System.DateTime(621355968000000000L, System.DateTimeKind.Utc); // utc time 1/1/1970
        /// <summary>
        /// Shared by every instance, so each offset maps to one cached zone.
        /// </summary>
        private static TimeZoneCache zoneCache = new TimeZoneCache();
        static OffsetTimeValue() { OffsetTimeValue.Epoch = new System.DateTime(621355968000000000L, System.DateTimeKind.Utc); }

        /// <summary>
        /// The offset is in hhmm form; for -530 both parts are negative, so 19800 seconds are added
        /// back.
        /// </summary>
        protected internal OffsetTimeValue(int b, int d, int e, int j, short k) { utcSeconds = b * 3600 + d * 60 + e; utcSeconds -= (k / 100) * 3600 + (k % 100) * 60; fraction = j; offset = k; }
        /// <summary>
        /// Adding the offset back recovers the local clock: 30600 + 7200 = 37800, which is 10
        /// hours.
        /// </summary>
        public override int GetDays() { return ((this.utcSeconds + this.GetOffsetSeconds()) / 24 / 3600); }
        public override int GetHours() { return (((this.utcSeconds + this.GetOffsetSeconds()) / 3600) % 24); }
        public override int GetMinutes() { return (((this.utcSeconds + this.GetOffsetSeconds()) / 60 ) % 60); }
        public override int GetSeconds() { return (((this.utcSeconds + this.GetOffsetSeconds()) % 60)); }
        public override int GetMilliseconds() { return ((int)(fraction / 1000000)); }
        public override long GetFractionalUnits() { return (fraction); }
        public override bool HasOffset() { return (true); }
        /// <summary>
        /// Adds the machine's current UTC offset to the stored UTC time, so the result depends on
        /// where and when it runs.
        /// </summary>
        public override System.TimeSpan ToTimeSpan() { System.TimeSpan b = System.TimeZone.CurrentTimeZone.GetUtcOffset (System.DateTime.Now); return System.TimeSpan.FromTicks (utcSeconds * 10000000L + fraction / 100).Add (b); }
        /// <summary>
        /// Converts Epoch plus the UTC seconds into a custom zone for the stored offset, then
        /// writes HH:mm:ss, any fraction, and the offset. For example, 30600 seconds with offset
        /// 200 gives "10:30:00+02:00".
        /// </summary>
        public override string Format (TimeValue.FormatOptions b) {
            TextBuffer d = new TextBuffer (22);
            System.TimeZoneInfo m = zoneCache.GetZone(offset);
            System.DateTime n = OffsetTimeValue.Epoch.AddSeconds(this.utcSeconds);
            n = System.TimeZoneInfo.ConvertTime(n, m);
            int e = n.Hour, j = n.Minute, k = n.Second;
            d.Append(e < 10 ? "0" : "").Append ((object)e).Append (j < 10 ? ":0" : ":").Append ((object)j).Append (k < 10 ? ":0" : ":").Append ((object)k);                                            if (this.fraction > 0) TimeValue.AppendFraction (d,this.fraction);
            // Splits the absolute hhmm value: -530 gives "-05:30".
            if (offset != 0) { d.Append (offset < 0 ? "-" : "+"); short ad = offset;                              short o = System.Math.Abs (ad), p = (short)(o / 100), q = (short)(o % 100); d.Append (p < 10 ? "0" : "").Append ((object)p).Append (":").Append (q < 10 ? "0" : "").Append ((object)q); }
            else {  if ((b.Options & 2) != 0) d.Append ("Z");
                else { d.Append ("+00:00"); } } return (d.ToString ()); }
        public override int GetHashCode() { int d = utcSeconds; int b = fraction; return (d ^ b); }
        /// <summary>
        /// Compares by local clock seconds (UTC plus offset), so 10:00+02:00 and 10:00+05:00
        /// compare equal when their fractions match.
        /// </summary>
        public override int CompareTo2(TimeValue b) {
            if (b is OffsetTimeValue) {
                int d = (this.utcSeconds + this.GetOffsetSeconds()), e = ((OffsetTimeValue)b).utcSeconds + ((OffsetTimeValue)b).GetOffsetSeconds();
                if (d > e) return 1; else if (d < e) return -1;
                d = fraction - ((OffsetTimeValue)b).fraction;
                if (d > 0) return 1; else if (d < 0) return -1; return 0;
            }
            return (base.CompareTo2(b));
        }
        /// <summary>
        /// Compares UTC seconds with the other value's clock seconds minus its zone offset, each
        /// wrapped into one day. Milliseconds break ties.
        /// </summary>
        public override int CompareToDateTime(DateTimeValue b) {
            long d = WrapDay(this.utcSeconds), e = b.GetHour() * 3600 + b.GetMinute() * 60 + b.GetSecond(); int j = b.GetZoneOffsetSeconds();
            if (j != 0)  e = WrapDay(e - j);
            if (d == e) {
                int k = (int)(this.fraction / 1000000), m = b.GetMillisecond();
                if (k == m) return 0; else if (k > m) return 1; else return -1;
            } else if (d > e) return 1; else return -1;
        }
        /// <summary>
        /// For example, 530 gives 5 × 3600 + 30 × 60 = 19800.
        /// </summary>
        private int GetOffsetSeconds() { short d = this.offset; return (d / 100) * 3600 + (d % 100) * 60; }
        /// <summary>
        /// Shifts by one day at most once; for example, -3600 becomes 82800.
        /// </summary>
        private static long WrapDay(long b) { if (b < 0) b += OffsetTimeValue.SecondsPerDay; else if (b > OffsetTimeValue.SecondsPerDay) b -= OffsetTimeValue.SecondsPerDay; return b; }
    }
    /// <summary>
    /// A signed span; for a negative duration both the seconds and the fraction are negative.
    /// </summary>
    internal sealed class DurationValue : TimeValue {
        private int totalSeconds; // base time in seconds
        private int fraction; // time fractionals (negative = negative sign)
        protected internal DurationValue(bool b, int d, int e, int j, int k, int m) {
            // For example, negative 1 day 02:03:04 gives -(86400 + 7200 + 180 + 4) = -93784.
            totalSeconds = d * 24 * 3600 + e * 3600 + j * 60 + k; fraction = m; if (b) { totalSeconds = -totalSeconds; fraction = -fraction; }
        }
        /// <summary>
        /// Used by FromTimeSpan with values that are already split.
        /// </summary>
        protected internal DurationValue(int b, int d) { totalSeconds = b; fraction = d; }
        public override int GetDays() { return (int)(this.totalSeconds / 24 / 3600); }
        public override int GetHours() { return (int)((this.totalSeconds / 3600) % 24); }
        public override int GetMinutes() { return (int)((this.totalSeconds / 60) % 60); }
        public override int GetSeconds() { return (int)((this.totalSeconds) % 60); }
        public override int GetMilliseconds() { return (int)(this.fraction / 1000000); }
        public override long GetFractionalUnits() { return (long)(this.fraction); }
        public override System.TimeSpan ToTimeSpan() { return System.TimeSpan.FromTicks (this.totalSeconds * 10000000L + this.fraction / 100); }
        /// <summary>
        /// Formats the absolute value with a leading '-' when negative. For 93784 seconds the
        /// output is "26:03:04", or "1 02:03:04" when Flags bit 1 is set and the separator is a
        /// space.
        /// </summary>
        public override string Format (TimeValue.FormatOptions b) {
            TextBuffer d = new TextBuffer(23);
            int e = System.Math.Abs(this.totalSeconds);
            if (this.totalSeconds < 0) d.Append("-");
            int j, k, m, n;
            if ((b.Flags & 1) != 0) { j = e / 24 / 3600; k = e / 3600 % 24; d.Append ((object)j).Append (b.Separator); }
            else {  j = 0; k = e / 3600; } m = e / 60 % 60;                          n = e % 60;
            d.Append (k < 10 ? "0" : "").Append ((object)k).Append (m < 10 ? ":0" : ":").Append ((object)m).Append (n < 10 ? ":0" : ":").Append ((object)n);
            int p = System.Math.Abs(this.fraction); if (p > 0) TimeValue.AppendFraction(d, p);
            return (d.ToString()); }
        public override int GetHashCode() { int d = this.totalSeconds; int b = fraction; return (d ^ b); }
        /// <summary>
        /// Between two durations, compares the signed seconds first and then the fraction.
        /// </summary>
        public override int CompareTo2(TimeValue b) {
            if (b is DurationValue) {
                int d = this.totalSeconds; int e = ((DurationValue)b).totalSeconds;
                if (d > e) return 1; else if (d < e) return -1; 
                d = fraction - ((DurationValue)b).fraction;
                if (d > 0) return 1; else if (d < 0) return -1; return 0;
            }
            return (base.CompareTo2(b));
        }
    }
    /// <summary>
    /// Maps an hhmm offset to a custom TimeZoneInfo. A miss is rechecked under the lock before
    /// creating a zone, so a zone another caller added in the meantime is reused.
    /// </summary>
    internal sealed class TimeZoneCache {
        private KeyValueMap<int, System.TimeZoneInfo> zones;
        public TimeZoneCache() { zones = new KeyValueMap<int, System.TimeZoneInfo>(); }
        public System.TimeZoneInfo GetZone(int a) {
        System.TimeZoneInfo b = zones.Get(a);
        if (b != null) return b;
        lock (zones) { b = zones.Get(a); if (b != null) return b;
                int f = a;
                // 200 gives 7200 seconds and -530 gives -19800.
                int g = (f / 100) * 3600 + (f % 100) * 60;
                // The id is "UTC " followed by the hhmm number, for example "UTC 200".
                string h = "UTC " + f;
                b = System.TimeZoneInfo.CreateCustomTimeZone(h, System.TimeSpan.FromSeconds(g), h, h);
                 zones.Put(a, b);
            }
            return b;
        }
    } }
