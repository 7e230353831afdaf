/*
 * Builds localized exception messages, walks regex matches, provides reader/writer locks that can
 * span processes through a shared file, and parses and formats times of day. Messages reads one
 * process-wide culture to decide whether an ITextMatcher translates a message before it is
 * formatted and wrapped in a MelmeTro.MIRORELException. ProcessLock sends every enter and exit
 * call to one of three locks chosen in its constructor, one of which is FileLock. TimeValue parses
 * text either with .NET format patterns, remembering per thread which pattern fitted each input
 * length, or with its own character state machine. Parsing returns a LocalTimeValue for a plain
 * clock time, a ZonedTimeValue when an offset was read, or a TimeOffset for the duration modes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Data;

namespace OAuthClient
{
  /// <summary>
  /// currentCulture is static, so SetCulture changes translation for every later GetMessage call in
  /// the process.
  /// </summary>
  internal class Messages 
  {
    public static  string DefaultCulture = "en";
    public static  string AlternateCulture = "jp";
    /// <summary>
    /// Starts as DefaultCulture, so nothing is translated until SetCulture picks another code.
    /// </summary>
    private static  string currentCulture = DefaultCulture;

    public static void SetCulture(string culture)
    {
      lock (currentCulture)
      {
        currentCulture = culture;
      }
    }

    /// <summary>
    /// Returns an empty string when StringUtil2.IsNullOrEmpty reports the format as empty.
    /// Otherwise the text must be a valid composite format, because String.Format throws
    /// FormatException on unbalanced braces or on an index beyond args.
    /// </summary>
    private static string FormatMessage(string format, Object[] args)
    {
      string result = "";
      if (!StringUtil2.IsNullOrEmpty(format))
      {
        result = String.Format(format, args);
      }
      return result;
    }

    /// <summary>
    /// Translation happens only with a non-null matcher and a culture other than DefaultCulture.
    /// Formatting happens only when args has at least one element, so with no args any braces in
    /// the text are left as written.
    /// </summary>
    public static string GetMessage(ITextMatcher matcher, string message, Object[] args)
    {
      string text = message;
      if (matcher != null && !currentCulture.Equals(DefaultCulture))
      {
        text = matcher.MatchText(currentCulture, text);
      }
      if (args.Length != 0)
      {
        text = Messages.FormatMessage(text, args);
      }
      return text;
    }

    /// <summary>
    /// Same as BuildException with no inner exception, so no details are attached.
    /// </summary>
    public static MelmeTro.MIRORELException CreateException(ITextMatcher matcher, string code, string message, Object[] args)
    {
      return Messages.BuildException(matcher, code, message, null, args);
    }

    /// <summary>
    /// The exception text is the translated and formatted message. When inner is given, it also
    /// becomes the inner exception, and its details from StringUtil2.GetExceptionDetails are
    /// attached.
    /// </summary>
    public static MelmeTro.MIRORELException BuildException(ITextMatcher matcher, string code, string message, Exception inner, Object[] args)
    {
      string text = Messages.GetMessage(matcher, message, args);
      MelmeTro.MIRORELException exception = new MelmeTro.MIRORELException(code, text, inner);
      if (inner != null)
      {
        exception.SetDetails(StringUtil2.GetExceptionDetails(inner));
      }
      return exception;
    }
  }

  /// <summary>
  /// Steps through a MatchCollection one match at a time, keeping the current match and its span.
  /// The constructor already moves onto the first match, so a caller reads that match first and
  /// calls MoveNext only to reach the next one.
  /// </summary>
  internal class MatchEnumerator
  { 
    private MatchCollection matches;
    private int index;
    private Match current;
    private int start;
    private int end;
    /// <summary>
    /// End offset of the match before current, updated on each successful MoveNext. For matches at
    /// 2..5 and 8..10, the second MoveNext leaves start 8, end 10 and previousEnd 5.
    /// </summary>
    private int previousEnd;
    /// <summary>
    /// Set only by Reset: it tells whether the collection had any match at all, not whether current
    /// is still valid.
    /// </summary>
    private bool hasMatch;
    private string input = "";

    public MatchEnumerator(string text, MatchCollection collection)
    {
      input = text;
      matches = collection;
      Reset();
    }

    /// <summary>
    /// Once every match has been used, this returns false and sets current to null. With a null
    /// collection it returns false without touching current.
    /// </summary>
    public bool MoveNext()
    {
      bool found = false;
      if (matches != null)
      {
        found = index < matches.Count;
        if (found)
        {
          current = matches[index++];
          previousEnd = end;
          start = current.Index;
          end = start + current.Length;
        }
        else
        {
          current = null;
        }
      }
      return found;
    }

    public bool HasMatch()
    {
      return hasMatch;
    }

    /// <summary>
    /// Reads from current, so it needs a preceding successful move. After the last match current is
    /// null, and this throws NullReferenceException.
    /// </summary>
    public string GetGroupValue(int group)
    {
      return current.Groups[group].Value;
    }

    /// <summary>
    /// Rewinds every position to zero and then advances onto the first match, which is why HasMatch
    /// reflects that first MoveNext.
    /// </summary>
    public void Reset()
    {
      index = 0;
      current = null;
      start = 0;
      end = 0;
      previousEnd = 0;
      hasMatch = MoveNext();
    }
  }

  /// <summary>
  /// Parse failure type thrown by TimeValue; both constructors pass an empty code to the base
  /// exception.
  /// </summary>
  internal class TimeParseException : MelmeTro.MIRORELException
  {
    public TimeParseException(string message)
      : base("", message)
    {
    }

    public TimeParseException(Exception inner)
      : base("", inner.Message, inner)
    {
    }
  }

  internal partial class ProcessLock
  { 
    /// <summary>
    /// The value 1 selects FileLock for locking across processes; any other value uses an
    /// in-process lock. Every enter and exit method checks mode, then slimLock, then rwLock, so one
    /// instance keeps using the lock its constructor chose.
    /// </summary>
    private int mode;
    private FileLock fileLock;
    private System.Threading.ReaderWriterLock rwLock;
    private System.Threading.ReaderWriterLockSlim slimLock;

    /// <summary>
    /// Mode 0 with no lock file, which gives an in-process lock.
    /// </summary>
    public ProcessLock() : this(0, null)
    {
    }

    /// <summary>
    /// lockFile is read only in mode 1. If creating the recursive ReaderWriterLockSlim throws, a
    /// ReaderWriterLock is used instead.
    /// </summary>
    public ProcessLock(int lockMode, string lockFile)
    {
      mode = lockMode;
      if (mode == 1)
      {
        fileLock = new FileLock(lockFile);
      }
      else
      {
        try
        {
          CreateSlimLock();
        }
        catch (Exception)
        {
          rwLock = new System.Threading.ReaderWriterLock();
        }
      }
    }

    /// <summary>
    /// Uses a timeout of 1000, which only the FileLock and ReaderWriterLock paths honour.
    /// </summary>
    public void EnterReadLock()
    {
      EnterReadLockWithTimeout(1000);
    }

    /// <summary>
    /// The slim lock waits without limit and ignores timeout. ReaderWriterLock throws
    /// ApplicationException when the timeout expires, and FileLock throws
    /// MelmeTro.MIRORELException.
    /// </summary>
    public void EnterReadLockWithTimeout(int timeout)
    {
      if (mode == 1)
      {
        fileLock.AcquireReadLock(timeout);
      }
      else if (slimLock != null)
      {
        slimLock.EnterReadLock();
      }
      else
      {
        rwLock.AcquireReaderLock(timeout);
      }
    }

    /// <summary>
    /// Must follow a matching EnterReadLock by the same holder, because it releases whichever lock
    /// the constructor chose.
    /// </summary>
    public void ExitReadLock()
    {
      if (mode == 1)
      {
        fileLock.ReleaseReadLock();
      }
      else if (slimLock != null)
      {
        slimLock.ExitReadLock();
      }
      else
      {
        rwLock.ReleaseReaderLock();
      }
    }

    public void EnterWriteLock()
    {
      EnterWriteLockWithTimeout(1000);
    }

    /// <summary>
    /// Same branching as the read path. SupportsRecursion lets a thread that holds the slim write
    /// lock enter it again, and each entry needs its own exit.
    /// </summary>
    public void EnterWriteLockWithTimeout(int timeout)
    {
      if (mode == 1)
      {
        fileLock.AcquireWriteLock(timeout);
      }
      else if (slimLock != null)
      {
        slimLock.EnterWriteLock();
      }
      else
      {
        rwLock.AcquireWriterLock(timeout);
      }
    }

    public void ExitWriteLock()
    {
      if (mode == 1)
      {
        fileLock.ReleaseWriteLock();
      }
      else if (slimLock != null)
      {
        slimLock.ExitWriteLock();
      }
      else
      {
        rwLock.ReleaseWriterLock();
      }
    }

    /// <summary>
    /// Returns null in this class.
    /// </summary>
    public MelmeTro.MIRORELException GetError()
    {
      return null;
    }

    private void CreateSlimLock()
    {
      slimLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);
    }
  }

  /// <summary>
  /// Locks across processes through the sharing mode of one file: readers hold it open with
  /// FileShare.Read and a writer opens it with FileShare.None, so the operating system refuses
  /// whichever open conflicts. A ReaderWriterLock inside the process is taken first, so only
  /// threads that pass it compete for the file.
  /// </summary>
  internal sealed class FileLock
  { 
    private string path;
    /// <summary>
    /// Number of in-process readers sharing the single read stream. Only the first reader opens the
    /// file, and only the last one closes it.
    /// </summary>
    private int readCount;
    /// <summary>
    /// Open handle that represents the held file lock; it is null while no lock is held.
    /// </summary>
    private FileStream stream;
    private System.Threading.ReaderWriterLock threadLock;
    /// <summary>
    /// Guards readCount and stream between threads, and is the object passed to ThreadWaiter.Wait
    /// while an open is retried.
    /// </summary>
    private Object syncRoot = new Object();

    /// <summary>
    /// A relative name is placed under the system temp folder, so processes that pass the same name
    /// use the same file. The file is created empty if it is missing, so later opens with
    /// FileMode.Open can succeed.
    /// </summary>
    public FileLock(string file)
    {
      readCount = 0;
      if (System.IO.Path.IsPathRooted(file))
      {
        path = file;
      }
      else
      {
        path = StringUtil2.CombinePath(System.IO.Path.GetTempPath(), file);
      }
      threadLock = new System.Threading.ReaderWriterLock();
      if (!StringUtil2.FileExists(path))
      {
        System.IO.File.Create(path).Close();
      }
    }

    public void AcquireReadLock(int timeout)
    {
      threadLock.AcquireReaderLock(timeout);
      lock (this.syncRoot)
      {
        // A reader that arrives while others in this process already hold the file reuses their
        // stream instead of opening the file again.
        if (readCount > 0)
        {
          readCount++;
          return;
        }
        // Retries the open until BufferCopy.CurrentTimeMillis() passes the current value plus
        // timeout. An IOException means the file is held with a conflicting share mode. A timeout
        // of 0 or less skips the loop and leaves stream null.
        long deadline = BufferCopy.CurrentTimeMillis() + timeout;
        while (deadline > BufferCopy.CurrentTimeMillis())
        {
          try
          {
            stream = new System.IO.FileStream(path, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read);
            if (stream != null)
            {
              break;
            }
          }
          catch (IOException)
          {
            ThreadWaiter.Wait(this.syncRoot, 20);
          }
        }
        // On timeout the in-process reader lock is released before the throw, so the caller must
        // not call ReleaseReadLock.
        if (stream == null)
        {
          threadLock.ReleaseReaderLock();
          throw new MelmeTro.MIRORELException("ProcessReaderWriterLock", "This operation returned because the timeout period expired.");
        }
        readCount++;
      }
    }

    /// <summary>
    /// The in-process lock is released on every call. The file stream is closed only when the last
    /// reader leaves, and readCount is then reset to 0.
    /// </summary>
    public void ReleaseReadLock()
    {
      threadLock.ReleaseReaderLock();
      lock (this.syncRoot)
      {
        if (readCount > 1)
        {
          readCount--;
          return;
        }
        if (stream != null)
        {
          stream.Close();
          stream = null;
        }
        readCount = 0;
      }
    }

    /// <summary>
    /// The writer lock keeps other threads of this process out, so only one thread here tries the
    /// exclusive open. FileShare.None fails while any other handle to the file is open.
    /// </summary>
    public void AcquireWriteLock(int timeout)
    {
      threadLock.AcquireWriterLock(timeout);
      long deadline = BufferCopy.CurrentTimeMillis() + timeout;
      while (deadline > BufferCopy.CurrentTimeMillis())
      {
        try
        {
          stream = new System.IO.FileStream(path, System.IO.FileMode.Open, FileAccess.Write, FileShare.None);
          if (stream != null)
          {
            break;
          }
        }
        catch (IOException)
        {
          lock (this.syncRoot)
          {
            ThreadWaiter.Wait(this.syncRoot, 20);
          }
        }
      }
      // Same timeout rule as the read path: the writer lock is released before the exception.
      if (stream == null)
      {
        threadLock.ReleaseWriterLock();
        throw new MelmeTro.MIRORELException("ProcessReaderWriterLock", "This operation returned because the timeout period expired.");
      }
    }

    /// <summary>
    /// Closing the exclusive stream lets other processes open the file again. Without a held stream
    /// this throws, after the in-process writer lock has already been released.
    /// </summary>
    public void ReleaseWriteLock()
    {
      threadLock.ReleaseWriterLock();
      if (stream != null)
      {
        stream.Close();
        stream = null;
        return;
      }
      throw new MelmeTro.MIRORELException("ProcessReaderWriterLock", "This operation was invalid since there's no write lock.");
    }
  }

  /// <summary>
  /// Stores a pattern and its RegexOptions and runs the static Regex methods on each call.
  /// </summary>
  internal class PatternMatcher
  { 
    private string pattern = "";
    private RegexOptions options;

    public PatternMatcher(string regex) : this(regex, 0)
    {
    }

    /// <summary>
    /// Bit 1 selects Singleline, and bit 2 selects Multiline only when bit 1 is clear, so flags 3
    /// give Singleline alone. Bit 4 adds IgnoreCase, so flags 6 give Multiline with IgnoreCase.
    /// CultureInvariant is always added.
    /// </summary>
    public PatternMatcher(string regex, int flags)
    {
      options = RegexOptions.None;
      if ((flags & 1) == 1)
      {
        options |= RegexOptions.Singleline;
      }
      else if ((flags & 2) == 2)
      {
        options |= RegexOptions.Multiline;
      }
      if ((flags & 4) == 4)
      {
        options |= RegexOptions.IgnoreCase;
      }
      options |= RegexOptions.CultureInvariant;
      pattern = regex;
    }

    public bool IsMatch(string input)
    {
      return Regex.IsMatch(input, pattern, options);
    }

    /// <summary>
    /// The returned enumerator is already on the first match, if there is one.
    /// </summary>
    public MatchEnumerator Matches(string input)
    {
      return new MatchEnumerator(input, Regex.Matches(input, pattern, options));
    }
  }

  /// <summary>
  /// Describes a filter on one field (name, value, operator and a second value) plus a row offset
  /// and limit. Its constructors only pass the code and message on to MelmeTro.MIRORELException.
  /// </summary>
  internal class FilterCondition : MelmeTro.MIRORELException
  { 
    private string fieldName = "";
    private string fieldValue = "";
    /// <summary>
    /// Defaults to "EQUALS" until SetCompareOperator replaces it.
    /// </summary>
    private string compareOperator = "EQUALS";
    private string secondaryValue = "";
    /// <summary>
    /// Both row fields start at -1 until a setter or CopyFrom changes them.
    /// </summary>
    private int rowOffset = -1;
    private int rowLimit = -1;

    public FilterCondition(string message) : base("", message)
    {
    }

    public FilterCondition(string code, string message) : base(code, message)
    {
    }

    public FilterCondition(Exception inner) : base("", inner.Message, inner)
    {
    }

    public void SetRowOffset(int value)
    {
      rowOffset = value;
    }

    public int GetRowOffset()
    {
      return rowOffset;
    }

    public void SetRowLimit(int value)
    {
      rowLimit = value;
    }

    public int GetRowLimit()
    {
      return rowLimit;
    }

    public void SetFieldName(string value)
    {
      fieldName = value;
    }

    public string GetFieldName()
    {
      return fieldName;
    }

    public void SetFieldValue(string value)
    {
      fieldValue = value;
    }

    public string GetFieldValue()
    {
      return fieldValue;
    }

    public void SetCompareOperator(string value)
    {
      compareOperator = value;
    }

    public string GetCompareOperator()
    {
      return compareOperator;
    }

    public string GetSecondaryValue()
    {
      return secondaryValue;
    }

    /// <summary>
    /// Copies all six filter fields from other. The code, message and inner exception of this
    /// object are left as they were.
    /// </summary>
    public void CopyFrom(FilterCondition other)
    {
      rowOffset = other.GetRowOffset();
      rowLimit = other.GetRowLimit();
      fieldName = other.GetFieldName();
      fieldValue = other.GetFieldValue();
      compareOperator = other.GetCompareOperator();
      secondaryValue = other.GetSecondaryValue();
    }
  }

  /// <summary>
  /// Base for time values. Its virtual accessors return zero, null or TimeSpan.MinValue, and
  /// LocalTimeValue and ZonedTimeValue override them. Static methods either parse with .NET
  /// patterns or run ParseWithOptions, a state machine over characters.
  /// </summary>
  internal class TimeValue 
  { 
    public sealed class ParseOptions
    { 
      /// <summary>
      /// With 0, a TimeOffset is returned only when a days part was read; with 1, a TimeOffset is
      /// always returned. Values 0 and 2 let SeekTimeStart skip leading text.
      /// </summary>
      public int Mode;

      /// <summary>
      /// When true, a parsed offset is dropped and a LocalTimeValue is returned.
      /// </summary>
      public bool IgnoreOffset;

      /// <summary>
      /// When false, parsing starts at the first character instead of at the digits just before the
      /// first colon.
      /// </summary>
      public bool AllowRewind = true;
    }

    public sealed class FormatOptions
    { 
      /// <summary>
      /// Read by LocalTimeValue.Format as a DateTime format string. When it is null, Format uses
      /// HH:mm:ss, or HH:mm:ss.fff when milliseconds are non-zero.
      /// </summary>
      public string CustomFormat;

      public int Precision;

      /// <summary>
      /// Bit 2 makes ZonedTimeValue write "Z" for a zero offset; the default 1 gives "+00:00".
      /// </summary>
      public int StyleFlags = 1;

      public char PadCharacter = ' ';
    }

    /// <summary>
    /// Cursor shared by the parse helpers. Position is the next index to read, State is the step
    /// ParseWithOptions runs next, and DigitCount is the number of digits ReadNumber consumed,
    /// which is used to scale fractions and offsets.
    /// </summary>
    private sealed class ParseState
    {
      public int Position;

      public int State;

      public int DigitCount;

      public ParseState(int position, int state)
      {
        Position = position;
        State = state;
        DigitCount = 0;
      }
    }

    /// <summary>
    /// ParseTime tries these patterns in order with ParseExact, after the culture patterns and the
    /// cached ones; the first pattern that parses wins.
    /// </summary>
    protected internal static string[] KnownFormats;
    /// <summary>
    /// Each thread gets its own cache, created lazily by GetThreadCache because a ThreadStatic
    /// field starts null on every thread. It maps an input length to the patterns that once parsed
    /// an input of that length.
    /// </summary>
    [ThreadStatic] protected static HeaderCollection ThreadCache;

    private static ParseOptions defaultParseOptions;

    private static FormatOptions defaultFormatOptions;

    private static HeaderCollection formatCache;

    /// <summary>
    /// Fills KnownFormats and creates the default option objects that Parse and ToString use.
    /// </summary>
    static TimeValue()
    {
      formatCache = new HeaderCollection();
      KnownFormats = new string[] { "HH:mm:ss zzzz", "HH:mm:ss zzz", "HH:mm:ss zz", "HH:mm:ss z", "HH:mm:sszzzz", "HH:mm:sszzz", "HH:mm:sszz", "HH:mm:ssz", "HH:mm:ss.fffzzzz", "HH:mm:ss.fffzzz", "HH:mm:ss.fffzz", "HH:mm:ss.fffz", "HH:mm:ss.fff", "HH:mm:ss", "HH:mmzzzz", "HH:mmzzz", "HH:mmzz", "HH:mmz", "HH:mm", "H:mm:ss zzzz", "H:mm:ss zzz", "H:mm:ss zz", "H:mm:ss z", "H:mm:sszzzz", "H:mm:sszzz", "H:mm:sszz", "H:mm:ssz", "H:mm:ss.fffzzzz", "H:mm:ss.fffzzz", "H:mm:ss.fffzz", "H:mm:ss.fffz", "H:mm:ss.fff", "H:mm:ss", "H:mmzzzz", "H:mmzzz", "H:mmzz", "H:mmz", "H:mm", "hh:mm:ss a", "HH:mm:ss t", "hh:mm:ss tt", "HH:mma", "HH:mm a", "HH:mm:sszzz", "hh:mmtt", "h:mm:ss a", "H:mm:ss t", "h:mm:ss tt", "H:mma", "H:mm a", "H:mm:sszzz", "h:mmtt", "HH:mm:ss.fffffff zzzz", "HH:mm:ss.ffffff zzzz", "HH:mm:ss.fffff zzzz", "HH:mm:ss.ffff zzzz", "HH:mm:ss.fff zzzz", "HH:mm:ss.ff zzzz", "HH:mm:ss.f zzzz", "HH:mm:ss.f zzz", "HH:mm:ss.f zz", "H:mm:ss.fffffff zzzz", "H:mm:ss.ffffff zzzz", "H:mm:ss.fffff zzzz", "H:mm:ss.ffff zzzz", "H:mm:ss.fff zzzz", "H:mm:ss.ff zzzz", "H:mm:ss.f zzzz", "H:mm:ss.f zzz", "H:mm:ss.f zz", "HH:mm:ss.fff zzz", "HH:mm:ss.fff zz", "H:mm:ss.fff zzz", "H:mm:ss.fff zz", "HH:mm zzzz", "HH:mm zzz", "HH:mm zz", "HH:mm z", "H:mm zzzz", "H:mm zzz", "H:mm zz", "H:mm z" };
      ParseOptions parseOptions = new ParseOptions();
      defaultParseOptions = parseOptions;
      FormatOptions formatOptions = new FormatOptions();
      defaultFormatOptions = formatOptions;
    }

    protected internal TimeValue() 
    {
    }


    private static HeaderCollection GetThreadCache()
    {
      if (ThreadCache == null)
      {
        ThreadCache = new HeaderCollection();
      }
      return ThreadCache;
    }

    public static ParseOptions CreateParseOptions()
    {
      return new ParseOptions();
    }

    public static FormatOptions CreateFormatOptions()
    {
      return new FormatOptions();
    }

    /// <summary>
    /// Milliseconds are turned into nanoseconds, so 250 becomes 250000000; days are 0.
    /// </summary>
    public static TimeValue FromHourMinuteSecondMillis(int hours, int minutes, int seconds, int millis)
    {
      return new LocalTimeValue(0, hours, minutes, seconds, millis * 1000000);
    }

    public static TimeValue FromHourMinuteSecondNanos(int hours, int minutes, int seconds, int nanos)
    {
      return new LocalTimeValue(0, hours, minutes, seconds, nanos);
    }

    /// <summary>
    /// Splits the ticks into whole seconds and a nanosecond remainder at 100 ns per tick. For 1.5
    /// s, 15000000 ticks give 1 second and 5000000 × 100 = 500000000 ns.
    /// </summary>
    public static TimeValue FromTimeSpan(TimeSpan span)
    {
      int seconds = (int) (span.Ticks / System.TimeSpan.TicksPerSecond);
      int nanos = (int) (span.Ticks % System.TimeSpan.TicksPerSecond) * 100;
      return new TimeOffset(seconds, nanos);
    }

    /// <summary>
    /// Tries each pattern with DateTime.TryParseExact in the given culture. The first success
    /// builds the value and records the pattern for this input length, and a pattern that throws
    /// while building is skipped. If nothing fits, or formats is null, ParseTime decides.
    /// </summary>
    public static TimeValue ParseWithFormats(string value, string[] formats, bool strict, bool ignoreCase, CultureInfo culture)
    {
      int length = value.Length;
      TimeValue result = null;
      if (formats != null)
      {
        for (int index = 0; index < formats.Length; index++)
        {
          try
          {
            string format = formats[index];
            DateTime parsed;
            if (!DateTime.TryParseExact(value, format, culture, DateTimeStyles.AssumeLocal, out parsed))
            { 
              continue;
            }
            // Only the hour, minute, second and millisecond that DateParser returns are used for
            // the result.
            DateParser parts = new DateParser(parsed);
            result = FromHourMinuteSecondMillis(parts.GetHour(), parts.GetMinute(), parts.GetSecond(), parts.GetMillisecond());
            RememberFormat(length, format);
          }
          catch (Exception)
          {
            result = null;
            continue;
          }
          break;
        }
      }
      if (result == null)
      {
        return ParseTime(value, culture);
      }
      return result;
    }

    /// <summary>
    /// Tries, in order: the culture's short and then long time patterns, kept only as a fallback;
    /// the patterns cached for this length; the culture patterns again on the text before any "(";
    /// and KnownFormats. A cache or KnownFormats hit returns at once, so a culture match is
    /// returned only when both of those fail.
    /// </summary>
    public static TimeValue ParseTime(string value, CultureInfo culture)
    {
      if (StringUtil2.IsNullOrEmpty(value))
      {
        throw new TimeParseException("The time value is null or empty");
      }
      string text = value;
      int length = text.Length;
      TimeValue result = null;
      HeaderCollection cache;
      string stripped;
      if (culture != null)
      {
        foreach (string pattern in culture.DateTimeFormat.GetAllDateTimePatterns('t'))
        {
          DateTime parsed;
          if (DateTime.TryParseExact(value, pattern, culture, DateTimeStyles.AssumeLocal, out parsed))
          {
            DateParser parts = new DateParser(parsed);
            result = FromHourMinuteSecondMillis(parts.GetHour(), parts.GetMinute(), parts.GetSecond(), parts.GetMillisecond());
            break;
          }
        }
        if (result == null)
        {
          foreach (string pattern in culture.DateTimeFormat.GetAllDateTimePatterns('T'))
          {
            DateTime parsed;
            if (DateTime.TryParseExact(value, pattern, culture, DateTimeStyles.AssumeLocal, out parsed))
            {
              DateParser parts = new DateParser(parsed);
              result = FromHourMinuteSecondMillis(parts.GetHour(), parts.GetMinute(), parts.GetSecond(), parts.GetMillisecond());
              break;
            }
          }
        }
      }
      // The cache holds only patterns that already succeeded on this thread, so an input whose
      // length was seen before tries those patterns before the long KnownFormats list.
      cache = GetThreadCache();
      if (cache.ContainsKey(length))
      {
        ItemQueue<string> cachedFormats = (ItemQueue<string>) cache.Get(length);
        if (cachedFormats != null)
        {
          for (int index = 0; index < cachedFormats.GetCount(); index++)
          {
            string format = cachedFormats.Get(index);
            try
            {
              return ParseExact(text, format, false, culture);
            }
            catch (Exception)
            {
              continue;
            }
          }
        }
      }
      // Text such as "10:30 (UTC)" becomes "10:30" for the culture patterns, while KnownFormats
      // below still get the original text.
      stripped = TimeValue.StripParenthetical(value);
      if (culture != null)
      {
        foreach (string pattern in culture.DateTimeFormat.GetAllDateTimePatterns('t'))
        {
          DateTime parsed;
          if (DateTime.TryParseExact(stripped, pattern, culture, DateTimeStyles.AssumeLocal, out parsed)) 
          { 
            DateParser parts = new DateParser(parsed);
            result = FromHourMinuteSecondMillis(parts.GetHour(), parts.GetMinute(), parts.GetSecond(), parts.GetMillisecond());
            break;
          }
        }
        if (result == null)
        {
          foreach (string pattern in culture.DateTimeFormat.GetAllDateTimePatterns('T'))
          {
            DateTime parsed;
            if (DateTime.TryParseExact(stripped, pattern, culture, DateTimeStyles.AssumeLocal, out parsed)) 
            {  
              DateParser parts = new DateParser(parsed);
              result = FromHourMinuteSecondMillis(parts.GetHour(), parts.GetMinute(), parts.GetSecond(), parts.GetMillisecond());
              break;
            }
          }
        }
      }
      // A failing pattern makes ParseExact throw FormatException, which is caught so the next
      // pattern is tried.
      for (int index = 0; index < KnownFormats.Length; index++)
      {
        try
        {
          return ParseExact(text, KnownFormats[index], false, culture);
        }
        catch (Exception)
        {
          continue;
        }
      }
      if (result == null)
      {
        throw new TimeParseException("Error parsing Time value [" + text + "].");
      }
      return result;
    }

    /// <summary>
    /// Parses with DateTimeOffset.ParseExact in the invariant culture, whatever culture is passed.
    /// On success the pattern joins this thread's cache for inputs of this length, and any failure
    /// goes to the caller.
    /// </summary>
    public static TimeValue ParseExact(string value, string format, bool strict, CultureInfo culture)
    {
      int length = value.Length;
      DateParser parts = new DateParser(DateTimeOffset.ParseExact(value, format, System.Globalization.CultureInfo.InvariantCulture).DateTime);
      TimeValue result = FromHourMinuteSecondMillis(parts.GetHour(), parts.GetMinute(), parts.GetSecond(), parts.GetMillisecond());
      RememberFormat(length, format);
      return result;
    }

    /// <summary>
    /// ZonedTimeValue overrides this to return true.
    /// </summary>
    public virtual bool HasZoneOffset()
    {
      return false;
    }

    public virtual int GetDays()
    {
      return 0;
    }

    public virtual int GetHours()
    {
      return 0;
    }

    public virtual int GetMinutes()
    {
      return 0;
    }

    public virtual int GetSeconds()
    {
      return 0;
    }

    public virtual int GetMilliseconds()
    {
      return 0;
    }

    public virtual long GetNanoseconds()
    {
      return 0;
    }

    /// <summary>
    /// Base value; CompareTo2 in this class compares the spans returned by the subclasses.
    /// </summary>
    public virtual TimeSpan ToTimeSpan()
    {
      return System.TimeSpan.MinValue;
    }

    /// <summary>
    /// Uses the shared defaults: Mode 0, offset kept, rewinding allowed.
    /// </summary>
    public static TimeValue Parse(string value)
    {
      return ParseWithOptions(value, defaultParseOptions);
    }

    /// <summary>
    /// Reads an optional sign, then a first number that is days if "." follows it or hours if ":"
    /// follows it. It then loops over State (2 hours, 4 minutes, 8 seconds, 16 fraction, 32 offset,
    /// 64 am/pm) until 65536, and each flags bit records a part seen. "10:30:15.5+05:30" gives
    /// hours 10, minutes 30, seconds 15, fraction 5 with one digit and offset 530, so the default
    /// options return a ZonedTimeValue with 500000000 ns.
    /// </summary>
    public static TimeValue ParseWithOptions(string value, ParseOptions options)
    {
      ParseState state = new ParseState(0, 0);
      bool negative = false;
      int days = 0;
      int hours = 0;
      int minutes = 0;
      int seconds = 0;
      int fraction = 0;
      int fractionDigits = 0;
      int pmOffset = 0;
      short offset = 0;
      short flags = 0;
      // SeekTimeStart also skips a days prefix: in "1.02:03" it moves to "02". Days are therefore
      // read only when AllowRewind is false or Mode is 1.
      if (options.AllowRewind)
      {
        if (options.Mode == 0 || options.Mode == 2)
        {
          SeekTimeStart(value, state);
        }
      }
      // A digit here is not consumed and yields "\0", so an unsigned value passes; any other
      // non-digit except "+" or "-" is an error.
      char ch = ReadSeparator(value, state);
      if (!(negative = ch == '-') && ch != '+' && ch != 0)
      {
        throw CreateParseError(value);
      }
      int number = ReadNumber(value, state);
      // A lone number with nothing after it reaches this point with "\0" and throws, so at least
      // one "." or ":" is required.
      ch = ReadSeparator(value, state);
      if (ch == '.')
      {
        days = number;
        flags |= 1;
        state.State = 2;
      }
      else if (ch == ':')
      {
        hours = number;
        flags |= 2;
        state.State = 4;
      }
      else
      {
        throw CreateParseError(value);
      }
    
      // ReadNumber and ReadSeparator set State to 65536 at the end of the text, which is how the
      // branches that accept "\0" leave the loop.
      while (state.State != 65536)
      {
        switch (state.State)
        {
          case 2:
          hours = ReadNumber(value, state);
          flags |= 2;
          ch = ReadSeparator(value, state);
          if (ch == '.')
          {
            state.State = 16;
          }
          else if (ch == ':')
          {
            state.State = 4;
          }
          else if (ch != 0)
          {
            throw CreateParseError(value);
          }
          break;
          case 4:
          minutes = ReadNumber(value, state);
          flags |= 4;
          ch = ReadSeparator(value, state);
          if (ch == '.')
          {
            state.State = 16;
          }
          else if (ch == ':')
          {
            state.State = 8;
          }
          else if (ch == '+' || ch == '-' || ch == 'z' || ch == 'Z')
          {
            state.State = 32;
          }
          else if (ch == 'a' || ch == 'A' || ch == 'p' || ch == 'P')
          {
            state.State = 64;
          }
          else if (ch != 0)
          {
            throw CreateParseError(value);
          }
          break;
          case 8:
          seconds = ReadNumber(value, state);
          flags |= 8;
          ch = ReadSeparator(value, state);
          if (ch == '.')
          {
            state.State = 16;
          }
          else if (ch == '+' || ch == '-' || ch == 'z' || ch == 'Z')
          {
            state.State = 32;
          }
          else if (ch == 'a' || ch == 'A' || ch == 'p' || ch == 'P')
          {
            state.State = 64;
          }
          else if (ch != 0)
          {
            throw CreateParseError(value);
          }
          break;
          // The fraction keeps its digit count, so leading zeros matter: ".05" reads 5 with two
          // digits and scales to 50000000 ns.
          case 16:
          fraction = ReadNumber(value, state);
          fractionDigits = state.DigitCount;
          flags |= 16;
          ch = ReadSeparator(value, state);
          if (ch == '.')
          {
            state.State = 32;
          }
          else if (ch == '+' || ch == '-' || ch == 'z' || ch == 'Z')
          {
            state.State = 32;
          }
          else if (ch == 'a' || ch == 'A' || ch == 'p' || ch == 'P')
          {
            state.State = 64;
          }
          else if (ch != 0)
          {
            throw CreateParseError(value);
          }
          break;
          // ch still holds the character that led here, so "z" or "Z" means a zero offset, while
          // "+" or "-" means offset digits follow.
          case 32:
          bool negativeOffset = false;
          if ((negativeOffset = ch == '-') || ch == '+')
          {
            number = ReadNumber(value, state);
            int digits = state.DigitCount;
            ch = ReadSeparator(value, state);
            if (ch == ':')
            {
              // The offset is stored as hhmm in a short, so "+05:30" gives 530 and "+0530" read as
              // one number gives the same. A bare "+5" or "+05" is hours and gives 500.
              offset = (short) (number * 100 + ReadNumber(value, state));
            }
            else
            {
              // Up to two digits count as hours, so "-8" gives -800; longer runs are read as hhmm,
              // so "+0530" gives 530.
              offset = (short) (digits > 0 && digits <= 2 ? number * 100 : number);
            }
            if (negativeOffset)
            {
              offset = (short) (-offset);
            }
            flags |= 32;
            state.State = 65536;
          }
          else if (ch == 'z' || ch == 'Z')
          {
            offset = 0;
            flags |= 32;
            state.State = 65536;
          }
          else
          {
            throw CreateParseError(value);
          }
          break;
          // A 12-hour shift is set only when "p" is followed by "m", so "1:30pm" becomes hour 13
          // through AdjustHour; "a", or "p" without "m", leaves it 0. A following "+" or "-" goes
          // on to read an offset.
          case 64:
          char marker = ch;
          ch = ReadSeparator(value, state);
          if (ch == 'm' || ch == 'M')
          {
            if (marker == 'p' || marker == 'P')
            {
              pmOffset = 12;
            }
          }
          ch = ReadSeparator(value, state);
          if (ch == '+' || ch == '-')
          {
            state.State = 32;
          }
          else if (ch != 0)
          {
            throw CreateParseError(value);
          }
          break;
        }
      }
      // Only spaces may follow the parsed parts.
      ExpectEnd(value, state);
      int mode = options.Mode;
      // Mode 1, or mode 0 with a days part, returns a TimeOffset built from the signed parts.
      // Otherwise the result is a clock time, which is zoned only when an offset was read and
      // IgnoreOffset is false.
      if (mode == 0 && (flags & 1) != 0 || mode == 1)
      {
        int nanos = (int) TimeValue.ScaleDigits((long)fraction, fractionDigits, 9);
        return new TimeOffset(negative, days, hours, minutes, seconds, nanos);
      }
      if (((flags & 32) != 0) && !options.IgnoreOffset)
      {
        int nanos = (int) TimeValue.ScaleDigits((long)fraction, fractionDigits, 9);
        return new ZonedTimeValue(AdjustHour(hours, pmOffset), minutes, seconds, nanos, offset);
      }
      else
      {
        return new LocalTimeValue(days, AdjustHour(hours, pmOffset), minutes, seconds, (int)TimeValue.ScaleDigits((long)fraction, fractionDigits, 9));
      }
    }

    /// <summary>
    /// Cuts at the first "(" and drops one space before it, so "noon (local)" gives "noon". Text
    /// without "(" is returned unchanged.
    /// </summary>
    private static string StripParenthetical(string value)
    {
      string result = value;
      if (value.IndexOf('(') > -1)
      {
        result = StringHelper.Substring(value, 0, value.IndexOf("("));
        if (result.EndsWith(" "))
        {
          result = StringHelper.Substring(result, 0, result.Length - 1);
        }
      }
      return result;
    }

    /// <summary>
    /// Adds the pattern to this thread's list for that length unless it is already there, so each
    /// list holds distinct patterns in the order they first succeeded.
    /// </summary>
    private static void RememberFormat(int length, string format)
    {
      HeaderCollection cache = GetThreadCache();
      if (!cache.ContainsKey(length))
      {
        ItemQueue<string> formats = new ItemQueue<string>();
        formats.Add(format);
        cache.Put(length, formats);
        return;
      }
      ItemQueue<string> existing = (ItemQueue<string>) cache.Get(length);
      if (!existing.Contains(format))
      {
        existing.Add(format);
      }
    }

    /// <summary>
    /// Uses the shared default FormatOptions, so zoned values print "+00:00" rather than "Z" for a
    /// zero offset.
    /// </summary>
    public override string ToString()
    {
      return Format(defaultFormatOptions);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Compares by ToTimeSpan; the subclasses fall back to this when the other value is not their
    /// own type.
    /// </summary>
    public virtual int CompareTo2(TimeValue other)
    {
      return ToTimeSpan().CompareTo(other.ToTimeSpan());
    }

    public virtual int CompareToDateTimeParts(DateParser other)
    {
      return 0;
    }

    public virtual string Format(FormatOptions options)
    {
      return null;
    }

    /// <summary>
    /// Writes "." and the nanoseconds as nine digits, padded with zeros on the left and with
    /// trailing zeros dropped in groups of three. 5000000 gives ".005", 500000000 gives ".500" and
    /// 123456 gives ".000123456"; nothing is written for zero or negative values.
    /// </summary>
    protected internal static void AppendFraction(TextBuilder2 builder, int nanos)
    {
      if (nanos > 0)
      {
        builder.Append(".");
        int digits = 0;
        int limit = 1;
        // Counts the decimal digits of nanos (7 for 5000000) to know how many leading zeros the
        // nine-digit field needs.
        while (nanos >= limit && digits <= 9)
        {
          digits = digits + 1;
          limit = limit * 10;
        }
        int index;
        for (index = digits; index < 9; index++)
        {
          builder.Append('0');
        }
        if (nanos % 1000000 == 0)
        {
          builder.Append((object)(nanos / 1000000));
        }
        else if (nanos % 1000 == 0)
        {
          builder.Append((object)(nanos / 1000));
        }
        else
        {
          builder.Append((object)nanos);
        }
      }
    }

    /// <summary>
    /// Throws unless everything from Position to the end is spaces.
    /// </summary>
    private static void ExpectEnd(string value, ParseState state)
    {
      int length = value.Length;
      while (state.Position < length)
      {
        if (value[state.Position] != ' ')
        {
          throw CreateParseError(value);
        }
        state.Position = state.Position + 1;
      }
    }

    private static void SkipSpaces(string value, ParseState state)
    {
      int length = value.Length;
      while (state.Position < length)
      {
        if (value[state.Position] != ' ')
        {
          break;
        }
        state.Position = state.Position + 1;
      }
    }

    /// <summary>
    /// Moves Position to the start of the digit run just before the first colon, stepping back over
    /// any spaces between them, so "at 10:30" gives Position 3. Without a colon the position stays
    /// where it was.
    /// </summary>
    private static void SeekTimeStart(string value, ParseState state)
    {
      int index = value.IndexOf(':', state.Position);
      if (index > -1)
      {
        for (; index > 0; index--)
        {
          if (value[index - 1] != ' ')
          {
            break;
          }
        }
        while (index > 0)
        {
          char digit = value[index - 1];
          if (digit < '0' || digit > '9')
          {
            break;
          }
          index--;
        }
        state.Position = index;
      }
    }

    /// <summary>
    /// Skips spaces and reads a run of ASCII digits, building the value as a negative number and
    /// negating it at the end: "42" goes 0, -4, -42 and returns 42. At the end of the text it
    /// returns -1 and sets State to 65536; a non-digit as the first character throws.
    /// </summary>
    private static int ReadNumber(string value, ParseState state)
    {
      state.DigitCount = 0;
      SkipSpaces(value, state);
      int number = 0;
      int length = value.Length;
      if (state.Position >= length)
      {
        state.State = 65536;
        return -1;
      }
      int count = 0;
      int start = state.Position;
      while (state.Position < length)
      {
        char digit = value[state.Position];
        if (digit < '0' || digit > '9')
        {
          if (start != state.Position)
          {
            break;
          }
          throw CreateParseError(value);
        }
        count = count + 1;
        number = number * 10;
        number = number - (int) System.Char.GetNumericValue(digit);
        state.Position = state.Position + 1;
      }
      state.DigitCount = count;
      return -number;
    }

    /// <summary>
    /// Skips spaces and consumes one non-digit character, returning it with DigitCount 1. A digit
    /// is left in place and "\0" returned; at the end of the text "\0" is returned and State
    /// becomes 65536.
    /// </summary>
    private static char ReadSeparator(string value, ParseState state)
    {
      state.DigitCount = 0;
      SkipSpaces(value, state);
      if (state.Position < value.Length)
      {
        char ch = value[state.Position];
        if (ch < '0' || ch > '9')
        {
          state.Position = state.Position + 1;
          state.DigitCount = 1;
          return ch;
        }
      }
      else
      {
        state.State = 65536;
      }
      return '\0';
    }

    /// <summary>
    /// Adds the pm shift only to hours 0 through 11, so 1 pm becomes 13 while 12 stays 12 with
    /// either marker.
    /// </summary>
    private static int AdjustHour(int hour, int pmOffset)
    {
      if (hour >= 0 && hour < 12)
      {
        return hour + pmOffset;
      }
      return hour;
    }

    /// <summary>
    /// Rescales a digit run to targetDigits places. 5 with 1 digit becomes 500000000 at 9 places,
    /// and 1234567891 with 10 digits becomes 123456789.
    /// </summary>
    private static long ScaleDigits(long value, int digits, int targetDigits)
    {
      if (value == 0 || targetDigits == digits)
      {
        return value;
      }
      if (targetDigits > digits)
      {
        int index;
        for (index = 0; index < targetDigits - digits; index++)
        {
          value = value * 10;
        }
      }
      if (targetDigits < digits)
      {
        int index;
        for (index = 0; index < digits - targetDigits; index++)
        {
          value = value / 10;
        }
      }
      return value;
    }

    private static MelmeTro.MIRORELException CreateParseError(string value)
    {
      return new TimeParseException("Error parsing Time value [" + value + "].");
    }
  }

  /// <summary>
  /// Clock time without an offset, stored as total seconds plus nanoseconds. Days are folded into
  /// the seconds, and the accessors split them back out.
  /// </summary>
  internal sealed class LocalTimeValue : TimeValue
  { 
    protected internal int TotalSeconds;

    private int nanoseconds;

    protected internal LocalTimeValue(int days, int hours, int minutes, int seconds, int nanos)
    {
      // For 1 day 2:03:04 this is 86400 + 7200 + 180 + 4 = 93784.
      TotalSeconds = days * 24 * 3600 + hours * 3600 + minutes * 60 + seconds;
      this.nanoseconds = nanos;
    }

    public override int GetDays()
    {
      return TotalSeconds / 24 / 3600;
    }

    /// <summary>
    /// % 24 removes whole days: 93784 / 3600 = 26, which gives hour 2.
    /// </summary>
    public override int GetHours()
    {
      return TotalSeconds / 3600 % 24;
    }

    public override int GetMinutes()
    {
      return TotalSeconds / 60 % 60;
    }

    public override int GetSeconds()
    {
      return TotalSeconds % 60;
    }

    public override int GetMilliseconds()
    {
      return this.nanoseconds / 1000000;
    }

    public override long GetNanoseconds()
    {
      return (long)this.nanoseconds;
    }

    public override TimeSpan ToTimeSpan()
    {
      return TimeSpan.FromTicks((long)TotalSeconds * System.TimeSpan.TicksPerSecond + this.nanoseconds / 100); //100 nanoSeconds = 1 Tick
    }

    /// <summary>
    /// Builds a DateTime from the elapsed ticks, so the format may use any DateTime specifier.
    /// Nanoseconds below 100 are lost in the tick conversion.
    /// </summary>
    public override string Format(FormatOptions options)
    {
      string format = options.CustomFormat;
      if (format == null)
      {
        if (GetMilliseconds() == 0)
        {
          format = "HH:mm:ss";
        }
        else
        {
          format = "HH:mm:ss.fff";
        }
      }

      var timeSpan = TimeSpan.FromTicks((long)TotalSeconds * System.TimeSpan.TicksPerSecond + this.nanoseconds / 100);
      return new DateTime(timeSpan.Ticks).ToString(format); 
    }

    public override int GetHashCode()
    {
      int seconds = TotalSeconds;
      int nanos = this.nanoseconds;
      return seconds ^ nanos;
    }

    /// <summary>
    /// Two LocalTimeValue instances are compared by seconds, then by nanoseconds; other kinds go
    /// through ToTimeSpan.
    /// </summary>
    public override int CompareTo2(TimeValue other)
    {
      if (other is LocalTimeValue)
      {
        LocalTimeValue local = (LocalTimeValue) other;
        int difference = TotalSeconds - local.TotalSeconds;
        if (difference > 0)
        {
          return 1;
        }
        if (difference < 0)
        {
          return -1;
        }
        difference = this.nanoseconds - local.nanoseconds;
        if (difference > 0)
        {
          return 1;
        }
        if (difference < 0)
        {
          return -1;
        }
        return 0;
      }
      return base.CompareTo2(other);
    }

    /// <summary>
    /// Builds the other value's time of day in nanoseconds from its hour, minute, second and
    /// millisecond plus (GetTicks() % 1000) × 100. It then compares that with this value's seconds
    /// × 1000000000 plus its nanoseconds.
    /// </summary>
    public override int CompareToDateTimeParts(DateParser other)
    {
      int days = 0;
      int hours = other.GetHour();
      int minutes = other.GetMinute();
      int seconds = other.GetSecond();
      int millis = other.GetMillisecond();
      long ticks = other.GetTicks() % 1000;
      long otherNanos = ((days * 24 * 3600 + hours * 3600 + minutes * 60 + seconds) * 1000 + millis) * 1000000L + ticks * 100;
      long ownNanos = ((long)TotalSeconds * 1000000000) + this.nanoseconds;
      if (ownNanos == otherNanos)
      {
        return 0;
      }
      if (ownNanos > otherNanos)
      {
        return 1;
      }
      return -1;
    }
  }

  /// <summary>
  /// Clock time with a fixed offset, stored as UTC seconds, nanoseconds and the offset in hhmm
  /// form. The accessors add the offset back to give the wall time that was parsed.
  /// </summary>
  internal sealed class ZonedTimeValue : TimeValue
  {  
    private static long SecondsPerDay = 86400;

    /// <summary>
    /// Base instant to which Format adds utcSeconds before converting into the zone for the offset.
    /// </summary>
    private static System.DateTime Epoch = new System.DateTime(621355968000000000L, System.DateTimeKind.Utc);

    private int utcSeconds;
    private int nanoseconds;
    private short offset;

    /// <summary>
    /// Shared cache from which Format gets a TimeZoneInfo for a stored offset.
    /// </summary>
    private static TimeZoneCache timeZones; 
 
    static ZonedTimeValue()
    {
      ZonedTimeValue.SecondsPerDay = 86400;
      Epoch = new System.DateTime(621355968000000000L, System.DateTimeKind.Utc);
      TimeZoneCache cache = new TimeZoneCache();
      timeZones = cache;
      Epoch = new System.DateTime(621355968000000000L, System.DateTimeKind.Utc);
    }

    /// <summary>
    /// Subtracts the offset in seconds: 10:30:15 at +05:30 (530) gives 37815 − 19800 = 18015. For
    /// negative offsets both / and % keep the sign, so -530 subtracts −19800. The result can be
    /// negative: 01:00 at +05:00 gives −14400.
    /// </summary>
    protected internal ZonedTimeValue(int hours, int minutes, int seconds, int nanos, short zoneOffset)
    {
      utcSeconds = hours * 3600 + minutes * 60 + seconds;
      utcSeconds = utcSeconds - (zoneOffset / 100 * 3600 + zoneOffset % 100 * 60);
      nanoseconds = nanos;
      offset = zoneOffset;
    }

    public override int GetDays()
    {
      return (this.utcSeconds + GetOffsetSeconds()) / 24 / 3600;
    }

    /// <summary>
    /// Adding the offset restores the parsed wall time: (18015 + 19800) / 3600 % 24 = 10.
    /// </summary>
    public override int GetHours()
    {
      return (this.utcSeconds + GetOffsetSeconds()) / 3600 % 24;
    }

    public override int GetMinutes()
    {
      return (this.utcSeconds + GetOffsetSeconds()) / 60 % 60;
    }

    public override int GetSeconds()
    {
      return (this.utcSeconds + GetOffsetSeconds()) % 60;
    }

    public override int GetMilliseconds()
    {
      return nanoseconds / 1000000;
    }

    public override long GetNanoseconds()
    {
      return (long)nanoseconds;
    }

    public override bool HasZoneOffset()
    {
      return true;
    }

    /// <summary>
    /// Adds the host's current local UTC offset to the UTC seconds, so the span follows the
    /// machine's time zone at the moment of the call, not the stored offset.
    /// </summary>
    public override TimeSpan ToTimeSpan()
    {
      TimeSpan localOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now); 
      return TimeSpan.FromTicks((long)this.utcSeconds * System.TimeSpan.TicksPerSecond + nanoseconds / 100).Add(localOffset);
    }

    /// <summary>
    /// Converts Epoch plus utcSeconds into the zone for the stored offset and writes hh:mm:ss with
    /// leading zeros, then the fraction from AppendFraction, then the offset as ±hh:mm. A zero
    /// offset prints "Z" when StyleFlags has bit 2 and "+00:00" otherwise, and 10:30:15.5 at +05:30
    /// prints "10:30:15.500+05:30" when the zone's offset is +05:30.
    /// </summary>
    public override string Format(FormatOptions options)
    {        
      var sb = new TextBuilder2(22);
      System.TimeZoneInfo sysTimeZone = timeZones.GetTimeZone(offset);
      System.DateTime utcDateTime = Epoch.AddSeconds((double)utcSeconds);
      utcDateTime = TimeZoneInfo.ConvertTime(utcDateTime, sysTimeZone);
      int h = utcDateTime.Hour;
      int m = utcDateTime.Minute;
      int s = utcDateTime.Second;
      sb.Append((h < 10 ? "0" : "")).Append((object)h).Append((m < 10 ? ":0" : ":")).Append((object)m).Append((s < 10 ? ":0" : ":")).Append((object)s);
      if (nanoseconds > 0)
      {
        TimeValue.AppendFraction(sb, nanoseconds);
      }
      if (offset != 0)
      {
        sb.Append(offset < 0 ? "-" : "+");
        // Hours and minutes come from the absolute hhmm value, so -530 prints "-05:30".
        short absolute = System.Math.Abs(offset);
        int offsetHours = absolute / 100;
        int offsetMinutes = absolute % 100;
        sb.Append(offsetHours < 10 ? "0" : "").Append((object)offsetHours).Append(":").Append(offsetMinutes < 10 ? "0" : "").Append((object)offsetMinutes);
      }
      else if ((options.StyleFlags & 2) != 0)
      {
        sb.Append("Z");
      }
      else
      {
        sb.Append("+00:00");
      }
      return sb.ToString();
    }

    public override int GetHashCode()
    {
      int seconds = this.utcSeconds;
      int nanos = nanoseconds;
      return seconds ^ nanos;
    }

    /// <summary>
    /// Compares wall-clock seconds, each value with its own offset added back, and then
    /// nanoseconds. So 10:00+01:00 and 10:00+02:00 compare as equal.
    /// </summary>
    public override int CompareTo2(TimeValue other)
    {
      if (other is ZonedTimeValue)
      {
        int own = utcSeconds + GetOffsetSeconds();
        int theirs = ((ZonedTimeValue)other).utcSeconds + ((ZonedTimeValue)other).GetOffsetSeconds();
        if (own > theirs)
        {
          return 1;
        }
        if (own < theirs)
        {
          return -1;
        }
        int difference = nanoseconds - ((ZonedTimeValue)other).nanoseconds;
        if (difference > 0)
        {
          return 1;
        }
        if (difference < 0)
        {
          return -1;
        }
        return 0;
      }
      return base.CompareTo2(other);
    }

    /// <summary>
    /// Compares in UTC seconds, with each side brought into one day by WrapDay; the other side's
    /// offset is subtracted only when it is non-zero. Equal seconds fall back to milliseconds, so
    /// differences below a millisecond are ignored.
    /// </summary>
    public override int CompareToDateTimeParts(DateParser other)
    {
      long own = WrapDay(utcSeconds);
      long theirs = other.GetHour() * 3600 + other.GetMinute() * 60 + other.GetSecond();
      int otherOffset = other.GetOffsetSeconds();
      if (otherOffset != 0)
      {
        theirs = WrapDay(theirs - otherOffset);
      }
      if (own == theirs)
      {
        int ownMillis = nanoseconds / 1000000;
        int otherMillis = other.GetMillisecond();
        if (ownMillis == otherMillis)
        {
          return 0;
        }
        if (ownMillis > otherMillis)
        {
          return 1;
        }
        return -1;
      }
      if (own > theirs)
      {
        return 1;
      }
      return -1;
    }

    /// <summary>
    /// Turns hhmm into seconds: 530 gives 5 × 3600 + 30 × 60 = 19800.
    /// </summary>
    private int GetOffsetSeconds()
    {
      return offset / 100 * 3600 + offset % 100 * 60;
    }

    /// <summary>
    /// Shifts by at most one day: −14400 becomes 72000 and 90000 becomes 3600, while values from 0
    /// to 86400 inclusive stay as they are.
    /// </summary>
    private static long WrapDay(long seconds)
    {
      if (seconds < 0)
      {
        seconds = seconds + SecondsPerDay;
      }
      else if (seconds > SecondsPerDay)
      {
        seconds = seconds - SecondsPerDay;
      }
      return seconds;
    }
  }
}
