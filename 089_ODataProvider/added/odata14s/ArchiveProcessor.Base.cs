// What ArchiveProcessor (the shared state of the archive components) calls on its base and its helpers, written from its
// calls and the other callers named on each member. ConnectionBase is the component base that ArchiveProcessor,
// EdiProcessor and MllpConnectionReceiver derive from and OAuthClient casts to; it is held by no part, and only what
// ArchiveProcessor calls is written here, after 087's JsonReaderBase (the base of 087's components: made with its owner,
// its settings handed to the kind's handler, which the base ends with "").
using System;
using System.IO;

namespace ODataProvider {
    internal abstract partial class ConnectionBase {
        /// <summary>hdz: whether the component is disposed (ArchiveProcessor.Dispose releases its resources only while it is
        /// not, then calls the base's Dispose, which sets it).</summary>
        internal bool hdz;

        private int initialSetting;

        /// <summary>The component made for its owner (ArchiveProcessor(owner), EdiProcessor(sink, config)), as 087's JsonReaderBase(owner),
        /// which keeps nothing of it.</summary>
        protected ConnectionBase(object owner) {
        }

        /// <summary>Jc: an int setting that a component gives in its constructor (ArchiveProcessor 0, XmppAgent 20); kept: no caller
        /// reads it or tells its meaning.</summary>
        internal void Jc(int value) {
            initialSetting = value;
        }

        /// <summary>JL: the notice of a step of work (ArchiveProcessor after each chunk it copies); OAuthClient's override serves its
        /// pending response after the base's: the base has nothing to do.</summary>
        internal virtual void JL(int code) {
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

        /// <summary>v: deletes the file (an existing read-only target before an overwrite, a cancelled output file).</summary>
        public void v() { File.Delete(path); }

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

    /// <summary>A byte stream bound to a .NET stream (ArchiveProcessor.CopyEntryData's output file), 088's StreamWrapper, which reads
    /// and writes through the stream it wraps.</summary>
    internal sealed class StreamWrapper : ByteSink {
        public StreamWrapper(Stream stream) : base(stream) {
        }
    }

    /// <summary>The passthrough input of a compressed file (CompressedFileExtractor) and the reader of an archive's entries
    /// (ArchiveExtractor): CopyEntryData leaves them open for the next entry. Their work is in those files, which stay out; no
    /// member is written, as ArchiveProcessor calls none.</summary>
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
}
