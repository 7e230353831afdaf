/*
 * Declares internal contracts for remote file sessions, directories, channels, session commands,
 * caches, byte streams, codecs and record lists, plus two row-update delegates and several plain
 * structs that carry native pointers. Nothing here runs: each interface fixes only signatures, so
 * any implementing class must supply every overload listed. Several contracts are tied together by
 * their types, such as IStreamCopier taking an IProgressReporter, IUintCodec extending
 * IStreamCodec, and IChainedHandler linking IBlockWriter2 instances.
 */
namespace ODataProvider {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.IO;
    using System.Runtime.Versioning;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Timers;
    using nsoftware.Sys.Internal.Public;

    /// <summary>
    /// Download, Upload and Append are overloaded by parameter order and types alone, so
    /// Download(int, string) and Download(string, int, string) are separate members and a call site
    /// selects one purely by its argument types.
    /// </summary>
    internal interface IRemoteFileSession {
        void Download(int id, string name);

        void Download(string name, int id, string value);

        void Upload(int id, string name);

        void Append(int id, string name);

        void Upload(int id, string name, string value);

        void Download(string name, int first, int second, int third, int fourth, int fifth, int sixth, int seventh, bool[] flags);

        void Download(string name);

        void Store(string name, byte[] data);

        void Upload(string name);

        void Append(string name);

        void Download(string name, string value, string target, int mode, string options, int count, bool[] flags);

        void Prepare(string name);

        void Download(string name, string value, byte[] data, bool[] flags);

        void Append(string name, string value, byte[] data);

        void Refresh(string[] names);

        void Download(string name, string value, string target, string[] items, bool overwrite);

        void Upload(byte[] data, string name, string value, string target, string options, string extra, bool[] flags);

        void Delete(string name);
    }

    /// <summary>
    /// Open, Seek and Truncate each have overloads that differ only in argument count and types, so
    /// changing one signature requires matching changes in every implementer.
    /// </summary>
    internal interface IRemoteDirectory {
        void Open(int id, string name);

        void Open(string name, int id, string value);

        void Seek(int id, string name);

        void Open(int id);

        void Truncate(int id, string name);

        void Copy(string source, string target);

        void Seek(int id, string name, string value);

        void SetFlags(string name, bool[] flags);

        void Open(string name, string value, string target, string options, string extra, bool create);

        void Open(byte[] data, string name, string value, string target, bool[] flags);

        void Seek(string name);

        void Truncate(int id);

        void Truncate(string name, int id, string value);

        /// <summary>
        /// Unlike the int ids used elsewhere here, the offset is a 64-bit long, so positions beyond
        /// the int range can be expressed.
        /// </summary>
        void SeekTo(int id, long offset, int origin);
    }

    internal interface IPositionedSource {
        void Open(int id, string name);

        void Reserve(long offset, int count);
    }

    internal interface IFileChannel {
        void Import(string name, int id, string value);

        void Initialize(int id);

        void Import(int id, string name);

        void Validate(string name);

        void Write(int id, string name);

        void Send(byte[] data, string name, string value, string target, bool[] flags);

        void Update(string name);

        void Trim(int count);

        void Send(int id, long offset, int count, byte[] data);
    }

    internal interface ISessionCommands {
        void Query(string name, string value, int id, string target);

        void Delete(string name, string value, string target);

        void Reset();

        void Run(string name, string value, int id, string target);

        void Assign(int id, string name);

        void Set(string name, string value);

        void Insert(string name, string value, string target, string options);

        void Hold(string name, string value, string target);

        void Wrap(string name, string value, string target);

        void Select(string name);

        void Bind(string name, string value, string target, string options);

        void Delete(int id, string name, int mode, string value, string target, string options, string extra, int count);
    }

    /// <summary>
    /// Generic over key and value types, with Keys and Values returned as ICollection, so callers
    /// get counts and enumeration; the contract itself fixes no ordering and no handling of
    /// duplicate keys.
    /// </summary>
    internal interface IKeyedCache<TKey, TValue> {
        void Add2(TKey key, TValue value);

        TValue Get(TKey key);

        ICollection<TValue> Values();

        ICollection<TKey> Keys();

        void Clear();
    }

    /// <summary>
    /// Lengths and positions are long while Write's offset and count and GetCapacity are int, so a
    /// single write is limited to the int range but the stream length is not.
    /// </summary>
    internal interface IWritableStream {
        void Write(byte[] buffer, int offset, int count);

        void Close();

        long GetLength();

        void SetLength(long length);

        ByteSink GetLocator();

        int GetCapacity();

        long GetPosition();

        void Flush();
    }

    /// <summary>
    /// By signature, Snapshot yields a byte array and Restore accepts one, so state taken from one
    /// call can be passed back to the other.
    /// </summary>
    internal interface IBufferStore {
        void Reset();

        int Fill(byte[] buffer, int count, bool final);

        byte[] Snapshot();

        void Restore(byte[] state);
    }

    internal interface IInputStream {
        int Read(byte[] buffer, int offset, int count);

        long GetPosition();

        void Close();

        long GetLength();

        ByteSink GetLocator();
    }

    internal interface IOffsetLookup {
        long GetOffset(int index);
    }

    internal interface IStreamController {
        void SetMode(int mode);

        void SetEnabled(bool enabled);

        void SetFilter(IStreamFilter filter);

        void Begin();

        void SetBuffered(bool buffered);

        void WriteBuffer(byte[] buffer, int offset, int count);

        void SetTimeout(int timeout);

        void Finish();

        void Commit();

        void SetName(string name);

        void SetLength(long length);
    }

    internal interface IStreamSink2 {
        void WriteTo(Stream stream);
    }

    /// <summary>
    /// Inherits every IStreamCodec member, so an implementer must also provide Attach, Start,
    /// Finish, ReadByte, Apply and GetValue.
    /// </summary>
    internal interface IUintCodec : IStreamCodec {
        void SetRange(uint first, uint second, uint third, uint fourth);

        uint ReadValues(uint[] values);

        void WriteValue(uint value);
    }

    internal interface IRecordWriter {
        void WriteRecords(ColumnSpec2[] columns, object[] values);
    }

    internal interface IStreamCopier {
        /// <summary>
        /// The reporter is passed per call rather than held by the copier, so each copy can report
        /// to a different IProgressReporter.
        /// </summary>
        void CopyStream(Stream source, Stream target, long offset, long length, IProgressReporter progress);
    }

    internal interface IProgressReporter {
        void Report(long done, long total);
    }

    internal interface IBlockSink {
        void WriteBlock(byte[] block);
    }

    internal interface IStreamCodec {
        void Attach(Stream stream);

        void Start();

        void Finish();

        byte ReadByte(int index);

        uint Apply(int bits, uint low, uint high);

        uint GetValue();
    }

    internal interface ICommand : ICommandBase {
        void Execute(int id, string[] args);
    }

    internal interface ISeekable {
        void Seek(long offset, int origin);
    }

    internal interface IPushBuffer {
        void Push(byte[] data);

        void Pop(byte[] data);

        void Notify(int code, string message);
    }

    /// <summary>
    /// Chain accepts the same base type that the handler implements, so handlers can be linked one
    /// after another as IBlockWriter2 instances.
    /// </summary>
    internal interface IChainedHandler : IBlockWriter2 {
        void Chain(IBlockWriter2 next);
    }

    /// <summary>
    /// Extends IRowValue as well as IList&lt;IRowValue&gt;, so one record list can be stored as an
    /// element of another.
    /// </summary>
    internal interface IRecordList : IList<IRowValue>, ICollection<IRowValue>, IEnumerable<IRowValue>, IEnumerable, IRowValue {
        int GetRowCount();

        IRowValue GetRowAt(int index);

        void AddValue(IRowValue value);

        int Sort(IRecordList other, IQueryContext context);

        void SetReadOnly(bool readOnly);
    }

    /// <summary>
    /// Follows the standard sender-plus-event-args shape, using the RowUpdatingEventArgs and
    /// RowUpdatedEventArgs types from System.Data.Common.
    /// </summary>
    internal delegate void RowUpdatingHandler(object sender, RowUpdatingEventArgs e);

    internal delegate void RowUpdatedHandler(object sender, RowUpdatedEventArgs e);

    internal interface IKeyBuffer {
        void Enqueue(IRowCollection rows);

        void Dequeue(IRowCollection rows);

        IRowCollection Peek();

        int Size();

        void Reset();
    }

    #pragma warning disable 1591

    /// <summary>
    /// Compiler warning 1591 is suppressed around these structs, so their public members need no
    /// XML documentation comments. C# structs lay out fields in declared order by default, so
    /// reordering fields changes the memory layout, and any code that reads the pointer fields
    /// needs an unsafe context.
    /// </summary>
    internal struct CryptAlgorithmState {
        internal int Flags;

        internal int Reserved;

        internal nint Handle;

        /// <summary>
        /// Held by value, so the full size of CRYPT_ALGORITHM_IDENTIFIER counts toward this
        /// struct's layout.
        /// </summary>
        internal CRYPT_ALGORITHM_IDENTIFIER Algorithm;

        internal unsafe void* Data;

        internal int Length;

        internal int Offset;
    }

    internal struct PointerTable {
        internal int Count;

        internal int Capacity;

        internal int Index;

        /// <summary>
        /// A pointer to pointers; nothing in the struct itself ties Count or Capacity to the memory
        /// it points at.
        /// </summary>
        internal unsafe void** Entries;
    }

    internal struct Dimensions {
        internal int Width;

        internal int Height;
    }

    internal struct CryptBlobRef {
        internal unsafe byte* Buffer;

        internal int BufferLength;

        internal unsafe CRYPT_BLOB* Blob;
    }

    internal struct NativeStringInfo {
        public int Id;

        public uint Options;

        public uint Length;

        /// <summary>
        /// In C#, char is a 16-bit UTF-16 unit, and the struct does not link Length to the memory
        /// behind Text.
        /// </summary>
        public unsafe char* Text;
    }

    #pragma warning restore 1591
}
