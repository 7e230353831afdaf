/*
 * Declares internal interfaces for the engine's lower layers. Writers and sinks emit byte blocks,
 * text, integer codes and name-value pairs, and channel and stream types read and write byte
 * ranges. The rest are a result stream, settings and state holders, and a crypto transform with
 * key access. Most byte methods take a buffer with an offset and count, the usual .NET convention
 * of using count bytes starting at offset. IExtendedWriter and IBatchWriter share IBaseWriter, and
 * StreamFilter takes an IChannel through SetHandler.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
namespace SqlFunctions
{
    internal partial interface IAuthTagTransform : ICryptoTransform, IDisposable {
        /// <summary>
        /// Reads and replaces the key bytes. Because the type extends ICryptoTransform and
        /// IDisposable, implementers also supply TransformBlock, TransformFinalBlock, the
        /// block-size properties and Dispose.
        /// </summary>
        byte[] GetKeyBytes();
        void SetKeyBytes(byte[] key);
    }

    /// <summary>
    /// Turns a value held in ValueHolder2 into TResult. One context type parameterizes both the
    /// holder and the extra context argument.
    /// </summary>
    internal interface IContextualConverter<TResult, TContext> {
        TResult Convert(ValueHolder2<TContext> holder, TContext context);
    }

    /// <summary>
    /// Takes data in sections (header, body, trailer or a generic chunk). Each write passes a
    /// buffer range with an isFinal flag, and WriteText takes plain text instead.
    /// </summary>
    internal interface IDataBlockSink {
        void WriteHeader(byte[] buffer, int offset, int count, bool isFinal);
        void WriteBody(byte[] buffer, int offset, int count, bool isFinal);
        void WriteTrailer(byte[] buffer, int offset, int count, bool isFinal);
        void WriteChunk(byte[] buffer, int offset, int count, bool isFinal);
        void WriteText(string text);
    }

    /// <summary>
    /// Receives a report in one of three forms: a numeric code with a message, source-name-value
    /// text with details, or the same names with attached binary data.
    /// </summary>
    internal interface IMessageSink {
        void ReportCode(int code, string message);
        void ReportDetails(string source, string name, string value, string details);
        void ReportBinary(string source, string name, string value, byte[] data);
    }

    /// <summary>
    /// Sends byte ranges and status codes. SendBytes and SendNamedBytes take identical
    /// name-and-range arguments, and IsReady and GetPendingCount report state.
    /// </summary>
    internal interface IStreamChannel {
        void SendBytes(string name, byte[] buffer, int offset, int count);
        bool IsReady();
        void SendNamedBytes(string name, byte[] buffer, int offset, int count);
        int GetPendingCount();
        void SendStatus(int code, string name, string value);
    }

    /// <summary>
    /// Combines lifecycle calls (Begin, Finish, Reset), byte input through ProcessBytes, a
    /// connected check and simple setters for a flag, limit and name.
    /// </summary>
    internal interface IConnectionState {
        void SetFlag(bool flag);
        void ProcessBytes(byte[] buffer, int offset, int count);
        void SetLimit(int limit);
        void Begin();
        void Finish();
        void SetName(string name);
        bool HasOption(string option);
        void Reset();
        bool IsConnected();
    }

    /// <summary>
    /// Mixes configuration setters with lifetime and output calls. Apply takes a DataRecordSource,
    /// WriteData takes a byte range, SetCount takes a long, and Initialize, Flush and Close cover
    /// setup and teardown.
    /// </summary>
    internal interface ISessionSettings {
        void SetTimeout(int timeout);
        void SetEnabled(bool enabled);
        void Apply(DataRecordSource source);
        void Initialize();
        void SetVerbose(bool verbose);
        void WriteData(byte[] buffer, int offset, int count);
        void SetPriority(int priority);
        void Close();
        void Flush();
        void SetLabel(string label);
        void SetCount(long count);
    }

    /// <summary>
    /// Adds statement pieces one call at a time: keywords, operators, identifiers, literals,
    /// aliases and separators. Qualified names and references are given as catalog, schema and name
    /// with a quoted flag.
    /// </summary>
    internal interface IStatementWriter {
        void AddKeyword(string keyword);
        void AddOperator(string op);
        void AddQualifiedName(string catalog, string schema, string name, bool quoted);
        void AddIdentifier(string identifier);
        void AddNumbered(int number, string text);
        void AddList(string name, string[] items);
        void AddAlias(string alias);
        void AddLiteral(string literal);
        void AddSeparator(string separator);
        void AddPair(string name, string value);
        void AddQualifiedRef(string catalog, string schema, string name, bool quoted);
        void AddBinding(string name, string value);
    }

    /// <summary>
    /// Sets an integer kind and writes entries tagged with an integer code and a name, optionally
    /// with binary data.
    /// </summary>
    internal interface IPacketWriter {
        void SetKind(int kind);
        void WriteNamed(int code, string name);
        void WriteBinary(int code, string name, byte[] data);
    }

    /// <summary>
    /// Pairs byte reads and writes, including a block write with integer flags, with setters for
    /// path, title, column, error, mode and options. GetProperties returns a non-generic Hashtable.
    /// </summary>
    internal interface StreamFilter {
        bool IsOpen();
        int ReadBytes(byte[] buffer, int offset, int count);
        void WriteBytes(byte[] buffer, int offset, int count);
        void WriteBlock(byte[] buffer, int offset, int count, int flags);
        object GetValue();
        object GetState();
        Hashtable GetProperties();
        void SetHandler(IChannel handler);
        void SetPath(string path);
        void SetTitle(string title);
        void SetEnabled(bool enabled);
        void SetColumn(ColumnDefinition2 column);
        void SetValue(object value);
        void SetMode(int mode);
        void SetError(ErrorInfo error);
        void SetReadOnly(bool readOnly);
        void SetStrict(bool strict);
        void SetDescription(string description);
        void SetOption(object option);
        void Clear();
        void SetTracing(bool tracing);
    }

    /// <summary>
    /// The two ExecuteWithOptions overloads differ only by the trailing options string. The three
    /// Open methods each return CertificateAttributes, GetHandle and SetHandle exchange a raw
    /// IntPtr, and Dispose comes from IDisposable.
    /// </summary>
    internal interface IResultStream : IDisposable {
        void ExecuteWithOptions(string command, int mode, int flags, int timeout, ColumnDefinition2 column, CertificateAttributes attributes, PathSegmentList segments, string name, int index, string format, string options);
        void AddBatch(StatementBatch2 batch);
        void Prepare(string command);
        CertificateAttributes OpenReader(string name);
        CertificateAttributes OpenBlob(string name, byte[] data);
        CertificateAttributes OpenText(string name, string text);
        byte[] ReadBlob(string name);
        ColumnDefinition2[] GetColumns(string name);
        IntPtr GetHandle();
        int GetCount();
        string ReadString(string name);
        bool HasKey(string key);
        string ResolveName(string name);
        ObjectHandle GetObject(string name);
        string ComputeHash(string name, byte[] data);
        StreamHandle GetStream(string name, byte[] data);
        void WriteRecord(byte[] data, string name, string format, int flags);
        void ExecuteWithOptions(string command, int mode, int flags, int timeout, ColumnDefinition2 column, CertificateAttributes attributes, PathSegmentList segments, string name, int index, string format);
        void WriteEntry(int index, byte[] data, string name);
        void Rewind();
        void SetHandle(IntPtr handle);
        string EncodeBytes(byte[] data, int offset, int count, int flags, string format);
        Hashtable GetAttributes();
    }

    /// <summary>
    /// Records tagged text pieces (sections, notes, markers, entries, remarks) and has Start and
    /// End calls.
    /// </summary>
    internal interface ICommandRecorder {
        void SetTag(int code, string tag);
        void AddSection(string section);
        void AddNote(string note);
        void AddMarker(string marker);
        void AddEntry(string entry);
        void AddRemark(string remark);
        void Start();
        void End();
    }

    /// <summary>
    /// Get and set pairs for prefix, size, offset, length, the nullable flag and a
    /// ColumnDefinition2. IsKey and IsUnique have no setters here.
    /// </summary>
    internal interface IColumnCursor {
        void SetPrefix(string prefix);
        string GetPrefix();
        void SetSize(int size);
        int GetSize();
        void SetOffset(int offset);
        int GetOffset();
        void SetLength(int length);
        int GetLength();
        void SetNullable(bool nullable);
        bool IsNullable();
        bool IsKey();
        bool IsUnique();
        void SetDefinition(ColumnDefinition2 definition);
        ColumnDefinition2 GetDefinition();
    }

    /// <summary>
    /// Reads a chunk into a buffer range and returns an int, writes typed frames with flags or
    /// whole arrays, and has Flush, SetFinal and Complete calls.
    /// </summary>
    internal interface IChannel {
        int ReadChunk(byte[] buffer, int offset, int count);
        void WriteFrame(byte[] buffer, int offset, int count, int type, int flags);
        void WriteAll(byte[] data);
        void SetParameter(CngException error);
        void Flush();
        void SetFinal(bool isFinal);
        void Complete();
    }

    /// <summary>
    /// Receives a header block with name and flags, coded fields, and an end call.
    /// </summary>
    internal interface IFrameSink {
        void WriteHeaderBlock(byte[] data, string name, int flags);
        void WriteField(int code, string value);
        void WriteEnd();
    }

    /// <summary>
    /// Adds coded and named status writes, a flagged byte write and FlushAll to IBaseWriter's
    /// comment and field writes.
    /// </summary>
    internal interface IExtendedWriter : IBaseWriter {
        void WriteCode(int code, string text);
        void WriteNamedStatus(string name, int code, string text);
        void WriteFlagged(byte[] data, bool flag);
        void WriteMessage(int code, string message);
        void WriteInfo(int code, string info);
        void FlushAll();
    }

    /// <summary>
    /// Takes a status code, with or without text.
    /// </summary>
    internal interface IStatusSink {
        void SetStatus(int code, string status);
        void SetCode(int code);
    }

    /// <summary>
    /// EmitQualified and EmitPath share the catalog, schema, name and quoted-flag signature also
    /// used by IStatementWriter's qualified-name methods.
    /// </summary>
    internal interface IMessageEmitter {
        void EmitName(string name);
        void EmitValue(string value);
        void EmitQualified(string catalog, string schema, string name, bool quoted);
        void EmitBlock(string block);
        void EmitCode(int code, string text);
        void EmitList(string name, string[] items);
        void EmitTag(string tag);
        void EmitLabel(string label);
        void EmitKeyword(string keyword);
        void EmitPair(string name, string value);
        void EmitPath(string catalog, string schema, string name, bool quoted);
        void EmitAssignment(string name, string value);
        void EmitText(string text);
    }

    /// <summary>
    /// Receives one code-and-message notification.
    /// </summary>
    internal interface IWarningSink {
        void NotifyCode(int code, string message);
    }

    /// <summary>
    /// Three notifications, each a code and a message, one with extra detail text.
    /// </summary>
    internal interface IEventSink {
        void NotifyEvent(int code, string message);
        void NotifyMessage(int code, string message);
        void NotifyDetail(int code, string message, string detail);
    }

    /// <summary>
    /// Extends IBaseWriter with setters for column names and types, name-value pairs, indexed
    /// entries, flags, and a blob slice given by position, length and data.
    /// </summary>
    internal interface IBatchWriter : IBaseWriter {
        void SetColumnNames(string catalog, string table, string[] names, string[] types);
        void SetPairs(string[] names, string[] values);
        void SetEntry(int index, string value);
        void SetNamedEntry(string name, int index, string value);
        void SetDetail(int index, string detail);
        void SetIndex(int index);
        void SetValueText(int index, string text);
        void SetKeyValue(string key, string value);
        void SetFlags(string name, bool[] flags);
        void SetOptions(string first, string second, string third, string fourth, string fifth, bool flag);
        void SetNamedInt(string name, int value, string text);
        void SetTriple(int index, string name, string value);
        void SetCount(int count);
        void SetBlob(int index, long position, int length, byte[] data);
    }

    /// <summary>
    /// Writes parameter fields, a name-value assignment, and a table description given as catalog,
    /// schema and table with arrays of types, names, formats and values.
    /// </summary>
    internal interface IParameterWriter {
        void WriteParameters(string name, byte[] data, string type, string format, string value, bool[] flags);
        void WriteAssignment(string name, string value);
        void WriteSchema(string catalog, string schema, string table, int[] types, string[] names, string[] formats, string[] values);
    }

    /// <summary>
    /// Shared base of IExtendedWriter and IBatchWriter: a comment write and a field write with
    /// name, type, value and flags.
    /// </summary>
    internal interface IBaseWriter {
        void WriteComment(string comment);
        void WriteFields(byte[] data, string name, string type, string value, bool[] flags);
    }

    /// <summary>
    /// Takes heading, subheading, numbered text, note and footer pieces, plus Open and Close calls.
    /// </summary>
    internal interface JsonEventSink {
        void SetHeading(string heading);
        void SetSubheading(string subheading);
        void SetNumbered(int number, string text);
        void SetNote(string note);
        void SetFooter(string footer);
        void Open();
        void Close();
    }

    /// <summary>
    /// Shaped like IFrameSink on the reading side: a frame with type, flags, data and length, coded
    /// fields, and an end call.
    /// </summary>
    internal interface IPacketReader {
        void ReadFrame(int type, int flags, byte[] data, int length, string name);
        void ReadField(int code, string value);
        void ReadEnd();
    }

    /// <summary>
    /// Writes a row and column count, per-column headers, indexed field values and a blob range.
    /// </summary>
    internal interface IRecordWriter {
        void WriteRecordField(int index, string value);
        void WriteRecordHeader(int index, string name, string type, bool nullable, string format, string label, string description);
        void WriteRecordCount(int rows, int columns);
        void WriteRecordBlob(byte[] data, string name, byte[] extra, string format, int offset, int length);
    }
}
