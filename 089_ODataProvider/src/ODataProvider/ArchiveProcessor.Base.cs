// What ArchiveProcessor (the shared state of the archive components) and ArchiveExtractor2 call on their base and
// helpers; the other callers are named on each member. ConnectionBase is the component base
// that ArchiveProcessor, EdiProcessor and MllpConnectionReceiver derive from and OAuthClient casts to; it is held by no
// part, and only what the archive components call is here; its readable twin is 088's RuntimeSettings (the
// base of 088's components: its timeout, set by a component at its making, its timer restarted at each step of work
// (Tick), GuiAvailable, and the settings by name that a kind handles before the base), and 087's JsonReaderBase.
using System;
using System.IO;
using System.Threading;

namespace ODataProvider {
    internal abstract partial class ConnectionBase {
        /// <summary>hdz: whether the component is disposed (ArchiveProcessor.Dispose releases its resources only while it is
        /// not, then calls the base's Dispose, which sets it).</summary>
        internal bool hdz;

        private int timeout;

        private bool guiAvailable;

        /// <summary>The component made for its owner (ArchiveProcessor(owner), EdiProcessor(sink, config)); GuiAvailable is whether
        /// the thread has a synchronization context, as 088's RuntimeSettings takes it.</summary>
        protected ConnectionBase(object owner) : base(owner, owner) {
            guiAvailable = SynchronizationContext.Current != null;
        }

        /// <summary>Jc: the component's timeout, given at its making (ArchiveProcessor 0, XmppAgent 20), 088's RuntimeSettings.SetRetryCount
        /// (the value that starts its timer); AuthenticatorBase's waits read it (ex, src/ODataProvider/ConnectionBase.Component.cs).</summary>
        internal void Jc(int value) {
            timeout = value;
        }

        /// <summary>JL: a step of work (ArchiveProcessor after each chunk it copies, ArchiveExtractor2 per file listed; OAuthClient's
        /// override serves its pending response after the base's), 088's RuntimeSettings.Tick, which restarts the timer of the
        /// timeout: no timer runs here (its waits are in the files that stay out), so the base has nothing to do. It hides
        /// ProtocolEngine's JL (a wait cycle) since ConnectionBase derives from ProtocolEngine: a server connection
        /// (MllpConnectionReceiver) waits in no cycle of its own, and the components above keep their step.</summary>
        internal new virtual void JL(int code) {
        }

        /// <summary>eD: the GuiAvailable setting (ArchiveExtractor2's "GuiAvailable" asked), 088's RuntimeSettings.Xyd.</summary>
        public bool eD() {
            return guiAvailable;
        }

        /// <summary>Je: sets GuiAvailable (ArchiveExtractor2's "GuiAvailable" set), 088's RuntimeSettings.XtF.</summary>
        public void Je(bool value) {
            guiAvailable = value;
        }

        /// <summary>The end of the component (ArchiveProcessor's override ends with it): it is marked disposed.</summary>
        public virtual void Dispose(bool disposing) {
            hdz = true;
        }

        /// <summary>A setting of the component, asked or set (ArchiveProcessor's override ends with the base for a name it does not
        /// handle; EdiProcessor's ApplyOption likewise): the base handles none, "" as 087's JsonReaderBase.HandleConfig.</summary>
        protected internal virtual string ProcessProperty(ArgumentReader request) {
            return "";
        }
    }

    internal sealed partial class SchemaPath {
        /// <summary>uw: the platform's directory separator (ArchiveProcessor.directorySeparator: '/' makes paths case-sensitive).</summary>
        public static char uw() { return Path.DirectorySeparatorChar; }

        /// <summary>Z: the full path (ArchiveProcessor: the archive compared with an output path, directories made, attributes read).</summary>
        public string Z() { return Path.GetFullPath(path); }

        /// <summary>uy: whether the path is a directory (ArchiveProcessor.ComputeAttributes sets the directory bit from it).</summary>
        public bool uy() { return Directory.Exists(path); }

        /// <summary>u: the file's attributes (ArchiveProcessor.PrepareOutputFile tests ReadOnly).</summary>
        public FileAttributes u() { return File.GetAttributes(path); }

        /// <summary>f: sets the file's attributes (ArchiveProcessor.SetAttributes, and ReadOnly cleared before an overwrite).</summary>
        public void f(FileAttributes attributes) { File.SetAttributes(path, attributes); }

        /// <summary>uJ: the file as a full path (ArchiveExtractor2 lists a folder's names through it: uJ().uF()).</summary>
        public SchemaPath uJ() { return new SchemaPath(Z()); }

        /// <summary>uF: the names of a folder's entries, none when the path is no folder (ArchiveExtractor2.AddEntry and AddPattern
        /// stop there and join each name to the folder).</summary>
        public string[] uF() {
            if (!Directory.Exists(path)) {
                return null;
            }
            string[] entries = Directory.GetFileSystemEntries(path);
            for (int i = 0; i < entries.Length; i++) {
                entries[i] = Path.GetFileName(entries[i]);
            }
            return entries;
        }

        /// <summary>v: deletes the file (an existing read-only target before an overwrite, a cancelled output file); whether there
        /// was one (OAuthClient's unlock tests it, as 088's TempFile.M).</summary>
        public bool v() {
            bool existed = File.Exists(path);
            File.Delete(path);
            return existed;
        }

        /// <summary>W: sets the file's modified time, in milliseconds since 1970 as a file's time is read by 088's ContentInspector
        /// (UnixTime.ToUnixMilliseconds of LastWriteTime); false where no file is (ArchiveProcessor reports "Unable to set file date.").</summary>
        public bool W(long modifiedTime) {
            if (!File.Exists(path)) {
                return false;
            }
            File.SetLastWriteTimeUtc(path, DateTimeOffset.FromUnixTimeMilliseconds(modifiedTime).UtcDateTime);
            return true;
        }
    }

    internal abstract partial class ByteSink {
        /// <summary>hO: the bytes that the input holds (ArchiveProcessor.CopyEntryData's expected size of an entry), AvailableBytes.</summary>
        public int hO() { return AvailableBytes(); }

        /// <summary>hV: closes the stream (ArchiveProcessor: the input after an entry, the output file), Close.</summary>
        public void hV() { Close(); }

        /// <summary>w: the stream a sink reads through (ArchiveExtractor2 adds the length of a tar entry's data stream to the total).</summary>
        internal Stream w { get { return inner; } }

        /// <summary>The stream a sink reads or writes through (ArchiveProcessor wraps an output file's so), as 088's StreamWrapper
        /// converts to its BaseStream; none for a sink over no stream.</summary>
        public static explicit operator Stream(ByteSink sink) { return sink == null ? null : sink.inner; }
    }

    /// <summary>A file written as a byte stream (ArchiveProcessor.PrepareOutputFile truncates a target with it, CopyEntryData
    /// writes an entry to it, appending when asked).</summary>
    internal sealed class FileOutputStream : ByteSink {
        public FileOutputStream(string path) : this(path, false) {
        }

        public FileOutputStream(string path, bool append) : base(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write)) {
        }
    }

    /// <summary>A file read as a byte stream (ArchiveExtractor2 opens and closes a file to be added, to see that it can be read),
    /// 088's FileReadStream.</summary>
    internal sealed class FileReadStream : ByteSink {
        public FileReadStream(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read)) {
        }
    }

    /// <summary>A byte stream bound to a .NET stream (ArchiveProcessor.CopyEntryData's output file), 088's StreamWrapper, which reads
    /// and writes through the stream it wraps.</summary>
    internal sealed class StreamWrapper : ByteSink {
        public StreamWrapper(Stream stream) : base(stream) {
        }
    }

    /// <summary>The passthrough input of a compressed file (CompressedFileExtractor) and the reader of an archive's entries
    /// (ArchiveExtractor): CopyEntryData leaves them open for the next entry. No member is written for them here, as
    /// ArchiveProcessor calls none (ArchiveInputReader's BZip2 reading for DeflateCompressor is in src/ODataProvider/DeflateCompressor.Bzip2.cs,
    /// its entries for ArchiveExtractor in src/ODataProvider/ArchiveExtractor.Reader.cs; IPassthroughStream's gzip reading for
    /// CompressedFileExtractor is in src/ODataProvider/CompressedFileExtractor.Gzip.cs).</summary>
    internal sealed partial class IPassthroughStream : ByteSink {
    }

    internal sealed partial class ArchiveInputReader : ByteSink {
    }

    internal partial interface ICommandBase {
        /// <summary>en: the names of the files to write, which the listener may change, and whether to overwrite (ArchiveProcessor.
        /// ResolveFileNames); BinaryEventRelay's OnListReceived(items, cancel).</summary>
        void en(string[] names, bool[] overwrite);

        /// <summary>rY: an error that the listener may let pass (ArchiveProcessor.RequestOverwriteDecision); BinaryEventRelay's
        /// OnRecordReceived(name, offset, length, value, cancel).</summary>
        void rY(string message, int code, int index, string fileName, bool[] proceed);

        /// <summary>eT: whether to skip an entry (ArchiveProcessor.RequestEntryDecision); BinaryEventRelay's OnBooleanArray(index, values).</summary>
        void eT(int index, bool[] skip);

        /// <summary>ka: an entry begins (ArchiveProcessor.NotifyEntryStarted); BinaryEventRelay's OnIndex(index).</summary>
        void ka(int index);
    }

    /// <summary>A whole number (ArchiveExtractor2: N(text) reads the ExcludedAttributes setting as a number, failing for letters,
    /// which the caller then reads as H/S/R/A flags; new ResponseParser(attributes).N() a tar entry's user id).</summary>
    internal sealed class ResponseParser {
        private readonly int value;

        public ResponseParser(int value) { this.value = value; }

        public int N() { return value; }

        public static int N(string text) { return int.Parse(text, System.Globalization.CultureInfo.InvariantCulture); }
    }

    /// <summary>The patterns of a list split at a delimiter (ArchiveExtractor2: "|"; C whether one is left, d the next), PathTokenizer.</summary>
    internal sealed class PathQuery {
        private readonly PathTokenizer steps;

        public PathQuery(string text, string delimiter) { steps = new PathTokenizer(text, delimiter); }

        public bool C() { return steps.i(); }

        public string d() { return steps.Next(); }
    }

    /// <summary>A name matched against a wildcard pattern as written (ArchiveExtractor2.WildcardMatch upper-cases both first when
    /// names have no case; SshClient's prompt, lower-cased), GlobMatcher's match with case (088's WildcardMatcher.MatchesCore).</summary>
    internal static class TextMatcher {
        public static bool N(string text, string pattern) { return GlobMatcher.MatchesWithCase(text, pattern); }
    }

    internal static partial class GlobMatcher {
        internal static bool MatchesWithCase(string text, string pattern) { return Matches(text, pattern); }
    }

    internal partial class Buffers {
        /// <summary>N: whether the platform is Windows (NtlmAuthenticator refuses UsePlatformNTLMAPI "on this operating system"
        /// without it; CertificateConfig's native store and PKCS #11 need it).</summary>
        public static bool N() { return OperatingSystem.IsWindows(); }
    }
}
