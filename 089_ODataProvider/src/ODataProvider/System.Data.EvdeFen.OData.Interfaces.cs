/*
 * Declares the namespace's internal contracts, which fall into three groups: notifier and sink
 * interfaces made of void callbacks, the row, query and connection abstractions, and
 * sequential-layout structs for native interop. The row side builds through inheritance: IRowNode
 * brings in IValueSink, IJoinNode adds IRowValue, IRowSource2 extends IJoinNode, and ITableNode
 * adds one setter on top. ItemList2<IRowCollection> is the shared row-list type that IRowSource,
 * IRowSetProvider and IResultReader pass between each other. IQueryContext is handed into
 * comparisons, binding and row merging. The native structs point at one another, so trust and
 * certificate data can be walked from one struct to the next.
 */
namespace ODataProvider
{
  /// <summary>
  /// Every member except NotifyProgressText takes an int id first, and any implementer must also
  /// provide all of IAsyncNotifier's members.
  /// </summary>
  internal interface IFileTransferEvents : ODataProvider.IAsyncNotifier
  {
    /// <summary>
    /// IProgressEvents declares a NotifyProgressText(int, string), so a class implementing both
    /// interfaces gets two overloads under this name rather than one shared method.
    /// </summary>
    void NotifyProgressText(string text, bool flag, long size, string detail);
    void NotifyStarted(int id);
    void NotifyNamed(int id, string name);
    void NotifyPair(int id, string first, string second);
    void NotifyRange(int id, long start, long end, int count);
    void NotifyFinished(int id);
    /// <summary>
    /// The offset is long and the length is int, so one call carries at most int.MaxValue bytes
    /// while offsets can go past 2 GB. The same (int, long, int, byte[]) shape appears in
    /// IChunkEvents, IMessageEvents, IDataReceiveEvents, IStateEvents and IRetryEvents.
    /// </summary>
    void NotifyChunk(int id, long offset, int length, byte[] data);
  }
  /// <summary>
  /// NotifyFlags(int, int, bool[]) has an identical signature here and in IQueryResultEvents,
  /// IRowChangeEvents, IBatchEvents and ITableEvents. One public method on a class that implements
  /// several of them satisfies them all, unless they are implemented explicitly.
  /// </summary>
  internal interface IRecordSyncEvents : ODataProvider.IBatchNotifier, ODataProvider.IAsyncNotifier
  {
    void NotifyFlags(int index, int count, bool[] flags);
    /// <summary>
    /// Its three leading strings and the strings after code are all positional. Swapping two string
    /// arguments still builds and runs, so the order has to be kept by hand.
    /// </summary>
    void NotifyRecord(string first, string second, string third, int code, string text, long size, string detail);
    void NotifyEntry(string first, string second, string third, int code);
  }
  internal interface IQueryResultEvents : ODataProvider.IBatchNotifier, ODataProvider.IAsyncNotifier
  {
    /// <summary>
    /// Twelve positional parameters, eight of them strings and two of them bools. Call sites must
    /// match the order exactly, because no type check catches two swapped arguments of the same
    /// type.
    /// </summary>
    void NotifyQueryDetails(string first, string second, int code, string text, long size, string third, string fourth, string fifth, string sixth, bool flag, bool option, int count);
    void NotifyFlags(int index, int count, bool[] flags);
    void NotifyCounts(string name, int first, int second);
    void NotifyFlagged(string first, string second, string third, bool flag, int code);
    void NotifyStrings(string first, string second, string third, string fourth, string fifth);
    void NotifyText(string text);
  }
  /// <summary>
  /// This interface has a single member. Each of its three long counters can go past int.MaxValue,
  /// while port stays an int.
  /// </summary>
  internal interface ISessionStatusEvents : ODataProvider.IBatchNotifier, ODataProvider.IAsyncNotifier
  {
    /// <summary>
    /// The three long parameters sit next to each other, so a caller that mixes up sent, received
    /// and total produces no type error.
    /// </summary>
    void NotifySession(string name, string host, int port, long sent, long received, long total, string first, string second, string third, int status);
  }
  /// <summary>
  /// Besides the shared NotifyFlags, it offers a short form (NotifyRowPart, six values) and a long
  /// form (NotifyRowFull, twelve values). Implementers must provide both.
  /// </summary>
  internal interface IRowChangeEvents : ODataProvider.IBatchNotifier, ODataProvider.IAsyncNotifier
  {
    void NotifyFlags(int index, int count, bool[] flags);
    void NotifyRowPart(string first, string second, int code, string third, string fourth, string fifth);
    void NotifyRowFull(string first, string second, string third, int code, string fourth, string fifth, long size, string sixth, string seventh, string eighth, bool flag, string ninth);
  }
  /// <summary>
  /// Same layout as IRowChangeEvents: a part form, the shared NotifyFlags and a full form. Here
  /// both forms carry one int code among the strings.
  /// </summary>
  internal interface IBatchEvents : ODataProvider.IBatchNotifier, ODataProvider.IAsyncNotifier
  {
    void NotifyBatchPart(string first, string second, string third, int code, string fourth, string fifth);
    void NotifyFlags(int index, int count, bool[] flags);
    void NotifyBatchFull(string first, string second, string third, string fourth, int code, string fifth, string sixth, long size, string seventh, bool flag);
  }
  /// <summary>
  /// ITableEvents has four table callbacks besides NotifyFlags. NotifyTableCore, NotifyTableFull
  /// and NotifyTableCounts each carry a bool flag, but in a different position in each.
  /// </summary>
  internal interface ITableEvents : ODataProvider.IBatchNotifier, ODataProvider.IAsyncNotifier
  {
    void NotifyTableCore(string first, string second, bool flag, string third, int code);
    void NotifyFlags(int index, int count, bool[] flags);
    void NotifyTableMeta(string name, int first, int second, string third, string fourth, bool flag);
    void NotifyTableFull(string first, string second, string third, string fourth, int code, string fifth, string sixth, string seventh, long size, bool flag);
    /// <summary>
    /// count and total are both int and adjacent, so their order is only held by position.
    /// </summary>
    void NotifyTableCounts(string first, string second, string third, bool flag, int count, int total);
  }
  /// <summary>
  /// Unlike the batch interfaces above, this one extends only IAsyncNotifier, not IBatchNotifier.
  /// </summary>
  internal interface IChunkEvents : ODataProvider.IAsyncNotifier
  {
    /// <summary>
    /// NotifyChunkHeader is the only member with no int id. The int id is the only parameter shared
    /// by the other five, so it is the only value in the signatures that can relate a start, data,
    /// text, name and end call to each other.
    /// </summary>
    void NotifyChunkHeader(string name, int code, string text);
    void NotifyChunkName(int id, string name);
    void NotifyChunkText(int id, string text);
    void NotifyChunkStart(int id);
    /// <summary>
    /// The data array has no separate start index in its parameters; offset is long and length is
    /// int, as in IFileTransferEvents.NotifyChunk.
    /// </summary>
    void NotifyChunkData(int id, long offset, int length, byte[] data);
    void NotifyChunkEnd(int id);
  }
  /// <summary>
  /// Fourteen distinct members. Several share a parameter list under different names, so an
  /// implementer has to write each one separately.
  /// </summary>
  internal interface IMessageEvents : ODataProvider.IAsyncNotifier
  {
    /// <summary>
    /// names and values arrive as two separate arrays, and nothing in the signature requires them
    /// to have the same length.
    /// </summary>
    void NotifyListPair(string first, string second, string[] names, string[] values);
    void NotifyListPairOnly(string[] names, string[] values);
    /// <summary>
    /// NotifyTextId, NotifyIdText and NotifyIdTextAlt all take (int, string), and NotifyCode and
    /// NotifyMessageCode both take (int). Because their names differ, each is its own member.
    /// </summary>
    void NotifyTextId(int id, string text);
    void NotifyNamedCount(string name, int count, string text);
    void NotifyIdText(int id, string text);
    void NotifyCode(int code);
    void NotifyIdTextAlt(int id, string text);
    void NotifyPairText(string first, string second);
    void NotifyFlagList(string name, bool[] flags);
    void NotifyMessageFull(string first, string second, string third, string fourth, string fifth, bool flag);
    /// <summary>
    /// Same (string, int, string) shape as NotifyNamedCount above, yet it is a separate member.
    /// </summary>
    void NotifyMessageCount(string name, int count, string text);
    void NotifyMessageTriple(int id, string first, string second);
    void NotifyMessageCode(int code);
    void NotifyMessageData(int id, long offset, int length, byte[] data);
  }
  /// <summary>
  /// Has no base interface, so it can be implemented without IAsyncNotifier. NotifyNamed has the
  /// same signature as IFileTransferEvents.NotifyNamed, so one public method serves both.
  /// </summary>
  internal interface IConnectionEvents
  {
    void NotifyConnecting(string host);
    void NotifyConnected(string host);
    void NotifyNamed(int id, string name);
    void NotifyDisconnecting(string host);
    void NotifyReconnecting(string host);
    /// <summary>
    /// NotifyIdle and NotifyClosed take no parameters, so they carry no host, unlike the other
    /// connection callbacks.
    /// </summary>
    void NotifyIdle();
    void NotifyClosed();
  }
  /// <summary>
  /// Six progress callbacks on top of IAsyncNotifier. NotifyProgressDone is the only one that takes
  /// no arguments.
  /// </summary>
  internal interface IProgressEvents : ODataProvider.IAsyncNotifier
  {
    void NotifyProgressStep(int id, string text);
    void NotifyProgressNamed(string name, int code, string text);
    /// <summary>
    /// Passes a whole byte array with no offset or length, so the callee receives every element of
    /// data.
    /// </summary>
    void NotifyProgressBytes(byte[] data, bool flag);
    void NotifyProgressText(int id, string text);
    void NotifyProgressDetail(int id, string text);
    void NotifyProgressDone();
  }
  /// <summary>
  /// Each of its twelve members has a counterpart with the same parameter list in IRetryEvents. For
  /// example, OnReceiveDetail(int, string) matches OnRetryNamedAlt(int, string), and OnReceiveData
  /// matches OnRetryData.
  /// </summary>
  internal interface IDataReceiveEvents : ODataProvider.IAsyncNotifier
  {
    void OnReceiveText(int id, string text);
    void OnReceiveNamed(string name, int code, string text);
    void OnReceiveAlt(int id, string text);
    void OnReceiveCode(int code);
    void OnReceiveDetail(int id, string text);
    void OnReceivePair(string first, string second);
    void OnReceiveTriple(int id, string first, string second);
    void OnReceiveFlags(string name, bool[] flags);
    /// <summary>
    /// Five positional strings followed by one bool; the same shape recurs in IMessageEvents,
    /// IRetryEvents and IStatementWriter.WriteFull.
    /// </summary>
    void OnReceiveFull(string first, string second, string third, string fourth, string fifth, bool flag);
    void OnReceiveEnd(int id);
    void OnReceiveCounted(string name, int count, string text);
    void OnReceiveData(int id, long offset, int length, byte[] data);
  }
  /// <summary>
  /// This is the only chunk-style interface here whose chunk member passes text instead of a byte
  /// array.
  /// </summary>
  internal interface IDataSendEvents : ODataProvider.IAsyncNotifier
  {
    void OnSendNamed(string name, int code, string text);
    void OnSendPair(string first, string second);
    void OnSendTriple(string first, string second, string third);
    void OnSendTripleAlt(string first, string second, string third);
    /// <summary>
    /// The long size comes last in OnSendLong but second in OnSendDetails. Code that builds calls
    /// to both must not assume one position for it.
    /// </summary>
    void OnSendLong(string first, string second, string third, string fourth, string fifth, long size);
    void OnSendDetails(string first, long size, string second, string third, string fourth, string fifth, string sixth, string seventh, string eighth);
    void OnSendText(int id, string text);
    void OnSendCode(int code);
    /// <summary>
    /// The offset and length parameters come with a string, not a byte[], unlike the data members
    /// of the receive and state interfaces.
    /// </summary>
    void OnSendChunk(int id, long offset, int length, string text);
    void OnSendEnd(int id);
    void OnSendDetail(int id, string text);
    void OnSendFlags(string name, bool[] flags);
  }
  /// <summary>
  /// Has no base interface. GetLength returns long, while WriteBytes takes an int offset and count,
  /// so one write is capped at int.MaxValue bytes.
  /// </summary>
  internal interface IByteStream
  {
    /// <summary>
    /// The (buffer, offset, count) shape matches System.IO.Stream.Write.
    /// </summary>
    void WriteBytes(byte[] buffer, int offset, int count);
    byte[] ReadBytes();
    long GetLength();
  }
  /// <summary>
  /// Extends only IBulkNotifier, not IAsyncNotifier. Many members pass several parallel arrays
  /// whose lengths are not tied together by the signature.
  /// </summary>
  internal interface IBulkEvents : ODataProvider.IBulkNotifier
  {
    void NotifyBulkNamed(string name, int code, string text);
    void NotifyBulkQuad(string name, int code, string first, string second);
    void NotifyBulkNamedAlt(string name, int code, string text);
    void NotifyBulkList(string first, string second, string third, string[] values);
    void NotifyBulkIndexed(string first, string second, string third, bool flag, int[] indexes, string[] values);
    void NotifyBulkFlagged(string first, string second, bool flag, int[] indexes, string[] values);
    /// <summary>
    /// Four parallel arrays: names, types, sizes and values. A caller that builds them separately
    /// must keep their indexes lined up, because the signature carries no length.
    /// </summary>
    void NotifyBulkFull(string first, string second, string third, bool flag, string[] names, string[] types, int[] sizes, string[] values);
    /// <summary>
    /// NotifyBulkFlagged, NotifyBulkFlaggedAlt and NotifyBulkFlaggedOther have identical parameter
    /// lists. Each is still a separate member to implement.
    /// </summary>
    void NotifyBulkFlaggedAlt(string first, string second, bool flag, int[] indexes, string[] values);
    void NotifyBulkFlaggedOther(string first, string second, bool flag, int[] indexes, string[] values);
    void NotifyBulkSized(string first, string second, long size, bool flag, string[] names, int[] sizes, string[] values);
    void NotifyBulkOrdered(string first, string second, bool flag, string[] names, int[] sizes, string[] values);
    /// <summary>
    /// Same parameter list as NotifyBulkOrdered; the two differ only by name.
    /// </summary>
    void NotifyBulkOrderedAlt(string first, string second, bool flag, string[] names, int[] sizes, string[] values);
    void NotifyBulkTyped(string first, string second, string third, bool flag, int[] indexes, string[] values);
    /// <summary>
    /// Three adjacent bools, then three arrays. A call such as (a, b, 10L, true, false, false, ...)
    /// depends only on position to tell flag, option and extra apart.
    /// </summary>
    void NotifyBulkExtended(string first, string second, long size, bool flag, bool option, bool extra, string[] names, int[] sizes, string[] values);
    void NotifyBulkFlagsFull(string first, string second, int code, string third, string fourth, string[] names, string[] values, bool[] flags);
    void NotifyBulkLabel(string label);
    void NotifyBulkLabelAlt(string label);
    void NotifyBulkToggles(string name, int count, bool[] flags);
    void NotifyBulkPair(string first, string second, int code);
    /// <summary>
    /// Passes a long offset with a whole byte array and no length, so the callee receives every
    /// element of data.
    /// </summary>
    void NotifyBulkBlob(string first, string second, int code, long offset, byte[] data);
    void NotifyBulkCounts(string first, string second, int count, int total, string text);
  }
  /// <summary>
  /// Seven state callbacks on top of IAsyncNotifier. OnStateData keeps the (int, long, int, byte[])
  /// shape used across the data members.
  /// </summary>
  internal interface IStateEvents : ODataProvider.IAsyncNotifier
  {
    void OnStateNamed(string name, int code, string text);
    void OnStateDetails(string first, string second, bool flag, long size, string third);
    void OnStateText(int id, string text);
    void OnStateCode(int code);
    void OnStateData(int id, long offset, int length, byte[] data);
    void OnStateEnd(int id);
    void OnStateNamedAlt(int id, string name);
  }
  /// <summary>
  /// Has no base interface. Three of the five members, LogText, LogDetailed and LogPair, take an
  /// int level first; LogBinary and LogNamed have none.
  /// </summary>
  internal interface ILogEvents
  {
    void LogText(int level, string text);
    void LogDetailed(int level, string first, int code, string second, bool flag);
    void LogPair(int level, string first, string second);
    /// <summary>
    /// Carries a byte array, three strings and a bool array in one call; the bool array has no
    /// paired count parameter.
    /// </summary>
    void LogBinary(string name, int code, byte[] data, string first, string second, string third, bool[] flags);
    void LogNamed(string name, int code, string text);
  }
  /// <summary>
  /// ErrorText and ErrorDetail have the same (int, string) signature under different names.
  /// </summary>
  internal interface IErrorEvents
  {
    void ErrorText(int code, string text);
    void ErrorDetail(int code, string text);
    void ErrorPair(int code, string first, string second);
  }
  /// <summary>
  /// Has no base interface. WarningBinary is its only member that carries a byte array.
  /// </summary>
  internal interface IWarningEvents
  {
    void WarningCode(int code);
    void WarningText(int code, string text);
    void WarningBinary(int code, string text, byte[] data);
  }
  /// <summary>
  /// Extends IBulkNotifier like IBulkEvents. NotifyFieldNamed, NotifyFieldDetail and
  /// NotifyFieldOther all take (string, int, string), as does IBulkEvents.NotifyBulkNamed, yet each
  /// is a separate member.
  /// </summary>
  internal interface IFieldEvents : ODataProvider.IBulkNotifier
  {
    void NotifyFieldNamed(string name, int code, string text);
    void NotifyFieldFlags(string name, int count, bool[] flags);
    /// <summary>
    /// Passes a whole byte array with no offset or length.
    /// </summary>
    void NotifyFieldBinary(string name, byte[] data, bool flag);
    void NotifyFieldDetail(string name, int code, string text);
    void NotifyFieldOther(string name, int code, string text);
    void NotifyFieldLabel(string label);
  }
  /// <summary>
  /// The same (byte[], int, int) shape appears as IBlockWriter.WriteBlockRange and
  /// IByteWriter.WriteRange. Because the names differ, a type implementing all three needs three
  /// methods, even if two of them only forward to the third.
  /// </summary>
  internal interface IBufferWriter
  {
    void WriteSegment(byte[] buffer, int offset, int count);
  }
  /// <summary>
  /// Fourteen queue callbacks. OnQueueQuad and OnQueueQuadAlt have identical parameter lists, as do
  /// OnQueueMark and OnQueueUnmark.
  /// </summary>
  internal interface IQueueEvents : ODataProvider.IAsyncNotifier
  {
    void OnQueueText(int id, string text);
    void OnQueueNamed(string name, int code, string text);
    void OnQueueAlt(int id, string text);
    void OnQueueDetail(int id, string text);
    void OnQueueQuad(int id, string first, int code, string second);
    void OnQueueQuadAlt(int id, string first, int code, string second);
    void OnQueueTriple(int id, string first, string second);
    /// <summary>
    /// This is the only queue member that carries a bool array, and it passes no count alongside
    /// it.
    /// </summary>
    void OnQueueFlags(int id, string first, int code, string second, bool[] flags);
    void OnQueueMark(int id, string text);
    void OnQueueUnmark(int id, string text);
    /// <summary>
    /// Passes a whole byte array with no offset or length.
    /// </summary>
    void OnQueueBinary(int id, string first, int code, string second, string third, byte[] data);
    void OnQueueTriplePair(string first, string second, string third);
    void OnQueueQuint(string first, string second, string third, string fourth, string fifth);
    void OnQueueCounted(string first, string second, string third, int count, string fourth);
  }
  /// <summary>
  /// Mirrors IDataReceiveEvents: each of its twelve members has a counterpart there with the same
  /// parameter list.
  /// </summary>
  internal interface IRetryEvents : ODataProvider.IAsyncNotifier
  {
    void OnRetryText(int id, string text);
    void OnRetryNamed(string name, int code, string text);
    void OnRetryAlt(int id, string text);
    void OnRetryEnd(int id);
    void OnRetryNamedAlt(int id, string name);
    void OnRetryPair(string first, string second);
    void OnRetryTriple(int id, string first, string second);
    void OnRetryFlags(string name, bool[] flags);
    void OnRetryFull(string first, string second, string third, string fourth, string fifth, bool flag);
    void OnRetryCounted(string name, int count, string text);
    void OnRetryCode(int code);
    void OnRetryData(int id, long offset, int length, byte[] data);
  }
  /// <summary>
  /// Has no base interface. DiagnosticFull packs four ints (code, line, column, length) among its
  /// strings, and only their position separates them.
  /// </summary>
  internal interface IDiagnosticEvents
  {
    void DiagnosticText(int code, string text);
    void DiagnosticFull(int code, string first, string second, int line, int column, int length, string third, bool flag);
  }
  /// <summary>
  /// Two cancellation callbacks with no base interface; CancelCode is CancelText without the text.
  /// </summary>
  internal interface ICancelEvents
  {
    void CancelText(int code, string text);
    void CancelCode(int code);
  }
  /// <summary>
  /// PacketWriteFull puts offset and length after three strings, not directly after the data array
  /// as in the (buffer, offset, count) members elsewhere.
  /// </summary>
  internal interface IPacketEvents
  {
    void PacketWriteFull(byte[] data, string first, string second, string third, int offset, int length);
    void PacketWriteFlags(byte[] data, string first, string second, string third, bool flag);
    void PacketHeader(string name, int code, string text, int length);
    void PacketText(int code, string text);
    void PacketLabel(string label);
    void PacketPair(int code, string first, string second);
  }
  /// <summary>
  /// SignalLabelA through SignalLabelE all take one string. SignalStart and SignalStop take
  /// nothing.
  /// </summary>
  internal interface ISignalEvents
  {
    void SignalText(int code, string text);
    void SignalLabelA(string label);
    void SignalLabelB(string label);
    void SignalLabelC(string label);
    void SignalLabelD(string label);
    void SignalLabelE(string label);
    void SignalStart();
    void SignalStop();
  }
  internal interface IHandshakeEvents
  {
    void HandshakePair(string first, string second);
    /// <summary>
    /// One int and nine positional strings. Swapping any two of the strings at a call site goes
    /// unnoticed by the type system.
    /// </summary>
    void HandshakeFull(int code, string first, string second, string third, string fourth, string fifth, string sixth, string seventh, string eighth, string ninth);
  }
  /// <summary>
  /// Sequential layout keeps the fields in declaration order, with platform alignment padding. Each
  /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so this struct is 8 bytes or 16
  /// bytes.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal struct NativeHandlePair
  {
    public System.IntPtr HandleValue;
    public System.IntPtr HandleExtra;
  }
  /// <summary>
  /// Embeds a NativeStringList by value. On 64-bit that gives RefCount (4) + 4 padding +
  /// NativeStringList (16) = 24 bytes; on 32-bit it is 4 + 8 = 12.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal struct NativeRefEntry
  {
    public uint RefCount;
    public NativeStringList Entry;
  }
  /// <summary>
  /// Its pointer fields can only be used inside unsafe code. Worked size: on 32-bit all fourteen
  /// fields are 4 bytes, giving 56. On 64-bit, padding after Size and after PointerCount puts
  /// Buffer at offset 48, and the struct ends at 80.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeCertChain
  {
    public uint Flags;
    public uint Count;
    /// <summary>
    /// A pointer to an array of CERT_CONTEXT pointers, so CertContexts[i] yields a CERT_CONTEXT*
    /// that needs a second dereference to reach the data.
    /// </summary>
    public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT** CertContexts;
    public void* Reserved;
    public uint Size;
    /// <summary>
    /// The pointees are untyped, so each element must be cast to a concrete pointer type before
    /// use.
    /// </summary>
    public void** Pointers;
    public uint PointerCount;
    public uint* Buffer;
    public int Status;
    public int Version;
    public int Mode;
    public uint Length;
    public uint Tag;
    public uint Checksum;
  }
  /// <summary>
  /// NativeTrustEntry points through Items to NativeTrustList pointers. Each NativeTrustList points
  /// through Stores to NativeCertStore pointers, and each store holds a CERT_CONTEXT*, so the data
  /// is walked as a pointer chain.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeTrustEntry
  {
    public int Code;
    /// <summary>
    /// Embedded by value, so the offsets of Count and Items depend on the layout of
    /// CERT_TRUST_STATUS.
    /// </summary>
    public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
    public int Count;
    public NativeTrustList** Items;
  }
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeCertStore
  {
    public int Code;
    public nsoftware.Sys.Internal.Public.CERT_CONTEXT* CertContext;
    public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
    /// <summary>
    /// In C# nint is the same type as System.IntPtr, so this field has the same width as the other
    /// handle fields in this namespace.
    /// </summary>
    public nint Handle;
    public NativeStringList* Entries;
    public NativeStringList* Count;
    /// <summary>
    /// A char* points at UTF-16 data, 2 bytes per char. new string(char*) reads up to the first
    /// null char, so it only fits data that ends in one.
    /// </summary>
    public char* Label;
  }
  /// <summary>
  /// Each char* is directly followed by an int, and one more int closes the struct. On 64-bit that
  /// comes to 8+4 (+4 padding) three times, plus the final 4, giving 48 bytes; on 32-bit it is
  /// seven 4-byte fields, 28 bytes.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeCharBuffers
  {
    public char* Name;
    public int NameLength;
    public char* Value;
    public int ValueLength;
    public char* Extra;
    public int ExtraLength;
    public int Total;
  }
  /// <summary>
  /// Wraps one IntPtr, so the struct is exactly pointer-sized: 4 or 8 bytes.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal struct NativeHandle
  {
    public System.IntPtr Handle;
  }
  /// <summary>
  /// On 64-bit, Contexts starts at 16 after 4 bytes of padding, Pointers at 40 and Node at 64,
  /// giving 72 bytes in all. On 32-bit it is eleven 4-byte fields, 44 bytes.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeCertList
  {
    public uint Flags;
    public uint Count;
    public uint Size;
    public nsoftware.Sys.Internal.Public.CERT_CONTEXT** Contexts;
    public void* Data;
    public uint DataLength;
    public void** Pointers;
    public uint Index;
    public uint Tag;
    public uint Checksum;
    /// <summary>
    /// Links to a NativeCertNode, whose own Next field is typed as NativeCertElement*.
    /// </summary>
    public NativeCertNode* Node;
  }
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeTrustList
  {
    public int Code;
    public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
    public int Count;
    public NativeCertStore** Stores;
    public void* Data;
  }
  /// <summary>
  /// On 64-bit, padding after Flags and after Index gives 40 bytes; on 32-bit the six fields take
  /// 24.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeCertNode
  {
    public uint Flags;
    public NativeCertElement* Next;
    public uint Count;
    public uint Size;
    public System.IntPtr Handle;
    public uint Index;
  }
  /// <summary>
  /// Size=512 fixes the struct at 512 bytes for both sizeof and Marshal.SizeOf. The named fields
  /// end at byte 44 on 64-bit (28 on 32-bit), and the rest is unnamed space that is zero in a
  /// default instance.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=512)]
  internal unsafe struct NativeBuffer512
  {
    public char* Title;
    public char* Subject;
    public uint Flags;
    public uint Count;
    public uint Size;
    public void* Data;
    public uint Index;
  }
  /// <summary>
  /// Two ints then a pointer: 12 bytes on 32-bit and 16 on 64-bit, with no padding needed in either
  /// case.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeSizePair
  {
    public int Width;
    public int Height;
    public void* Data;
  }
  /// <summary>
  /// On 64-bit, 4 bytes of padding follow Id so that Handle aligns to 8, giving 16 bytes; on 32-bit
  /// it is 8.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal struct NativeIdHandle
  {
    public uint Id;
    public System.IntPtr Handle;
  }
  /// <summary>
  /// sbyte** points to an array of pointers to single-byte character data, unlike the UTF-16 char*
  /// fields elsewhere. The size is 8 bytes on 32-bit and 16 on 64-bit.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeStringList
  {
    public uint Count;
    public sbyte** Items;
  }
  /// <summary>
  /// Mixes a single-byte sbyte* Data with a UTF-16 char* Label, so the two have to be read with
  /// different string conversions.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal unsafe struct NativeCryptInfo
  {
    public int Code;
    public sbyte* Data;
    public char* Label;
    public int Count;
    public int Size;
    public nsoftware.Sys.Internal.Public.CRYPT_BLOB Blob;
  }
  /// <summary>
  /// Its string fields make it a non-blittable struct. It cannot be cast to or from a pointer, and
  /// must go through Marshal.PtrToStructure or StructureToPtr. Marshal.SizeOf gives 48 on 32-bit
  /// and 80 on 64-bit.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal struct NativeCryptProviderInfo
  {
    /// <summary>
    /// LPWStr marshals each string as a pointer to null-terminated UTF-16 text, and a null string
    /// becomes a null pointer.
    /// </summary>
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
    public string Name;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
    public string Description;
    public uint Flags;
    /// <summary>
    /// A Guid is 16 bytes inline with 4-byte alignment. On 64-bit it ends at offset 36, so Provider
    /// is padded to offset 40.
    /// </summary>
    public System.Guid ProviderId;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
    public string Provider;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
    public string Container;
    public uint Type;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
    public string Path;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
    public string Subject;
  }
  /// <summary>
  /// On 64-bit: Status (4) + 4 padding + NativeRefEntry (24) = 32 bytes. On 32-bit: 4 + 12 = 16.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal struct NativeRefHolder
  {
    public int Status;
    public NativeRefEntry Entry;
  }
  /// <summary>
  /// Extends IResultSet with column and row setters. SetRows takes the same
  /// ItemList2&lt;IRowCollection&gt; type that IRowSource.GetRowList and IRowSetProvider.GetRowSet
  /// return, so their output can be passed straight in.
  /// </summary>
  internal interface IResultReader : EvdeFen.Sql.IResultSet
  {
    void SetColumns(EvdeFen.Sql.ColumnInfo[] columns);
    void SetRows(ODataProvider.ItemList2<ODataProvider.IRowCollection> rows);
    /// <summary>
    /// Checking for a row and moving to it are two separate calls.
    /// </summary>
    bool HasNextRow();
    void AdvanceRow();
  }
  internal interface IRowValue
  {
    object GetValue();
    void SetValue(object value);
    /// <summary>
    /// SetValue and SetRawValue share the same object parameter, so only the method called tells
    /// them apart.
    /// </summary>
    void SetRawValue(object value);
    bool IsNull();
    /// <summary>
    /// Takes a second IQueryContext argument, so IRowValue fits neither IComparable nor IComparer
    /// directly; sorting code has to wrap it and supply the context.
    /// </summary>
    int CompareTo(ODataProvider.IRowValue other, ODataProvider.IQueryContext context);
    int GetKeyIndex();
    int GetSortIndex();
  }
  /// <summary>
  /// AddRow takes IRowSource2 items and GetRows returns them in ItemList2. SetRowCount is a
  /// separate setter from AddRow.
  /// </summary>
  internal interface IRowBuffer
  {
    int GetRowCount();
    void SetRowCount(int count);
    void AddRow(ODataProvider.IRowSource2 row);
    ODataProvider.ItemList2<ODataProvider.IRowSource2> GetRows();
  }
  internal interface IOrdinalProvider
  {
    int GetOrdinal();
  }
  /// <summary>
  /// MoveNextColumn returns bool while GetCurrentColumn reads the current column, which is the
  /// enumerator shape. The read methods take the IResultSet on each call instead of holding it.
  /// </summary>
  internal interface IColumnReader
  {
    bool MoveNextColumn();
    object ReadColumnValue(EvdeFen.Sql.IResultSet resultSet, int index);
    string ReadColumnName(EvdeFen.Sql.IResultSet resultSet);
    EvdeFen.Sql.ColumnInfo GetCurrentColumn();
  }
  /// <summary>
  /// Mixes a setter, two bool queries, name resolution and two SQL-node operations in one contract.
  /// </summary>
  internal interface ISqlColumnBuilder
  {
    void SetNullable(bool nullable);
    bool IsPrimaryKey();
    bool IsIdentity();
    string ResolveColumnName(string name);
    EvdeFen.Sql.SqlColumnDefinition BuildColumnDefinition(EvdeFen.Sql.SqlColumn column);
    bool IsCrossApplyDefinition(EvdeFen.Sql.SqlCrossApply crossApply);
  }
  /// <summary>
  /// Four lookups keyed by name; only GetLongOffset returns long. IRowSourceProvider.GetRowSource
  /// hands out this type.
  /// </summary>
  internal interface IOffsetProvider
  {
    int GetIntOffset(string name);
    long GetLongOffset(string name);
    int GetSizeOffset(string name);
    int GetIndexOffset(string name);
  }
  internal interface IChunkWriter
  {
    void Flush();
    /// <summary>
    /// The bool last is passed with each chunk. WriteError carries an exception under the same int
    /// id.
    /// </summary>
    void WriteChunk(int id, byte[] data, bool last);
    void WriteError(int id, System.Exception error);
  }
  internal interface IParameterBinder
  {
    /// <summary>
    /// The bool array is passed by reference, so the callee can change its elements and the caller
    /// will see the changes.
    /// </summary>
    void BindParameter(EvdeFen.Sql.ILogger logger, byte[] data, object value, bool[] flags);
    bool HasParameters();
  }
  /// <summary>
  /// Fourteen write members. WriteCode, WriteText and WriteDetail all take (int, string), and
  /// WriteBlock uses the (id, buffer, offset, count) order.
  /// </summary>
  internal interface IStatementWriter
  {
    void WriteCode(int code, string text);
    /// <summary>
    /// IStreamSink has a WriteNamedCount(string, int) without the text, so a class implementing
    /// both gets two overloads.
    /// </summary>
    void WriteNamedCount(string name, int count, string text);
    void WriteText(int code, string text);
    void WriteDetail(int code, string text);
    void WritePair(string first, string second);
    void WriteTriple(int code, string first, string second);
    void WriteFlags(string name, bool[] flags);
    void WriteFull(string first, string second, string third, string fourth, string fifth, bool flag);
    void WriteBinary(byte[] data, string first, string second, string third, bool[] flags);
    void WriteLabel(string label);
    void WriteStart(int id);
    void WriteEnd(int id);
    void WriteNamed(string name, int code, string text);
    void WriteBlock(int id, byte[] buffer, int offset, int count);
  }
  /// <summary>
  /// IRowSource inherits this, and so does IQueryPlanner through IRowSource, so each of them must
  /// return an IOffsetProvider here.
  /// </summary>
  internal interface IRowSourceProvider
  {
    IOffsetProvider GetRowSource();
  }
  internal interface IConstraintVisitor
  {
    void VisitConstraint(ODataProvider.SqlStringBuilder builder);
    void VisitConstraintNamed(ODataProvider.SqlStringBuilder builder, string name);
  }
  /// <summary>
  /// IOrderVisitor declares the same two members and IFilterVisitor declares the first one alone. A
  /// class implementing all three can meet every VisitExpression with one public method.
  /// </summary>
  internal interface IExpressionVisitor
  {
    void VisitExpression(ODataProvider.IStreamContext context);
    void VisitExpressionList(ODataProvider.ItemList2<ODataProvider.DataRow2> rows);
  }
  internal interface IAliasWriter
  {
    void WriteAliasA(string alias);
    void ResetAlias();
    void WriteAliasB(string alias);
    void WriteAliasC(string alias);
  }
  internal interface IJoinVisitor
  {
    /// <summary>
    /// Left and right take the same IStreamContext type, so only the method chosen says which side
    /// is visited.
    /// </summary>
    void VisitJoinLeft(ODataProvider.IStreamContext context);
    void VisitJoinRight(ODataProvider.IStreamContext context);
  }
  internal interface IFilterVisitor
  {
    void VisitExpression(ODataProvider.IStreamContext context);
  }
  internal interface IOrderVisitor
  {
    void VisitExpression(ODataProvider.IStreamContext context);
    void VisitExpressionList(ODataProvider.ItemList2<ODataProvider.DataRow2> rows);
  }
  internal interface IRowSetProvider
  {
    ODataProvider.ItemList2<ODataProvider.IRowCollection> GetRowSet();
  }
  internal interface INameProvider
  {
    void GetName(string name);
  }
  /// <summary>
  /// IRowSource2 already inherits every other listed base, so SetTable2 is the only member this
  /// interface adds.
  /// </summary>
  internal interface ITableNode : ODataProvider.IRowSource2, ODataProvider.IJoinNode, ODataProvider.IRowNode, ODataProvider.IValueSink, ODataProvider.IRowValue
  {
    void SetTable2(EvdeFen.Sql.SqlTable table);
  }
  /// <summary>
  /// Inherits IRowNode, which already includes IValueSink, and adds IRowValue with two bool
  /// queries.
  /// </summary>
  internal interface IJoinNode : ODataProvider.IRowNode, ODataProvider.IValueSink, ODataProvider.IRowValue
  {
    bool IsExternal();
    bool IsDerived();
  }
  /// <summary>
  /// IRowSource already inherits IRowSourceProvider, so besides IRowSource's members PlanResult is
  /// the only addition.
  /// </summary>
  internal interface IQueryPlanner : ODataProvider.IRowSource, ODataProvider.IRowSourceProvider
  {
    void PlanResult(ODataProvider.IResultReader reader);
  }
  /// <summary>
  /// Apart from SetDistinct and AddSubQuery, every member returns a value without taking anything
  /// to store.
  /// </summary>
  internal interface IQueryContext
  {
    ODataProvider.ExecutionRequest GetSelectList();
    ODataProvider.IDataConnection2 GetFromClause();
    EvdeFen.Sql.QueryParameterCollection GetParameters();
    int GetDepth();
    ODataProvider.PushdownAnalyzer GetWhere();
    ODataProvider.ConditionVisitor GetScope();
    EvdeFen.Sql.QueryParameter FindParameter(string name);
    EvdeFen.Sql.SqlTable GetTable();
    ODataProvider.PlanContext GetJoin();
    ODataProvider.QueryOptions GetOrderBy();
    /// <summary>
    /// GetSubQuery and GetValueConverter take a bool create, so callers choose per call what to
    /// pass.
    /// </summary>
    ODataProvider.ConverterEngine GetSubQuery(bool create);
    EvdeFen.Sql.IValueConverter GetValueConverter(bool create);
    bool HasAggregates();
    ODataProvider.GroupingClause GetGroupBy();
    ODataProvider.IRowComparer GetHaving();
    bool IsCorrelated();
    bool IsDistinct();
    void SetDistinct(bool distinct);
    void AddSubQuery(EvdeFen.Sql.SqlSubQueryExpression expression, ODataProvider.SubQueryValueSet values);
    bool HasLimit();
    bool HasOffset();
  }
  internal interface IAliasResolver
  {
    void ResolveAlias(string alias);
    void ClearAliases();
  }
  internal interface INameResolver
  {
    string ResolveName(string name);
  }
  /// <summary>
  /// Row-source contract shared by IQueryPlanner. It exposes the bounds, the row list, the columns,
  /// the cached and read-only settings, and the attached sources.
  /// </summary>
  internal interface IRowSource : ODataProvider.IRowSourceProvider
  {
    /// <summary>
    /// Four adjacent ints; a call such as SetBounds(0, 10, 0, 10) relies only on position to keep
    /// offset, limit, start and end apart.
    /// </summary>
    void SetBounds(int offset, int limit, int start, int end);
    ODataProvider.IRowSetProvider GetRowSetProvider();
    int GetRowCount();
    void Initialize(ODataProvider.JoinContext2 context, int index, EvdeFen.Sql.ColumnInfo[] columns);
    void SetReadOnly(bool readOnly);
    void AttachSource(ODataProvider.IRowSource source);
    bool SetFlag(bool flag);
    /// <summary>
    /// Takes and returns the same list type, so the caller receives a list back from the setter.
    /// </summary>
    ODataProvider.ItemList2<ODataProvider.IRowCollection> SetRowList(ODataProvider.ItemList2<ODataProvider.IRowCollection> rows);
    ODataProvider.ItemList2<ODataProvider.IRowCollection> GetRowList();
    int GetColumnCount2();
    EvdeFen.Sql.ColumnInfo[] GetColumns2();
    bool SetCached(bool cached);
    bool IsCached();
    bool HasMore();
    void SetPageWatcher(EvdeFen.Sql.INextPageWatcher watcher);
    /// <summary>
    /// Takes one IRowCollection and returns one.
    /// </summary>
    ODataProvider.IRowCollection Lookup(ODataProvider.IRowCollection row);
    void SetSourceTable(EvdeFen.Sql.SqlTable table);
    EvdeFen.Sql.JoinType GetJoinType();
  }
  internal interface IRowCursor : ODataProvider.IRowValue
  {
    /// <summary>
    /// Returns IRowCursor, so calls can be chained, for example cursor.Skip(2).Skip(3).
    /// </summary>
    ODataProvider.IRowCursor Skip(int count);
    int GetPosition();
    bool IsAtEnd();
  }
  internal interface IColumnProvider
  {
    EvdeFen.Sql.ColumnInfo[] GetColumnInfos();
  }
  /// <summary>
  /// GetGroupAt returns IRowLookup. Because IGroupBuilder extends IRowLookup, a builder set with
  /// SetCurrentGroup can also be handed out there.
  /// </summary>
  internal interface IGroupState
  {
    void BeginGroup(int index, string[] names);
    ODataProvider.IGroupBuilder GetCurrentGroup();
    void SetCurrentGroup(ODataProvider.IGroupBuilder group);
    ODataProvider.IRowLookup GetGroupAt(int index);
    bool HasGroups();
    void RemoveGroup(ODataProvider.IGroupBuilder group);
    void ClearGroups();
  }
  internal interface IStatementFactory
  {
    /// <summary>
    /// Eight parameters, including an untyped object state and an int options, build one
    /// IResultSet2.
    /// </summary>
    ODataProvider.IResultSet2 CreateStatement(ODataProvider.DataConnectionBase connection, ODataProvider.ODataConnection2 owner, ODataProvider.IStreamContext context, ODataProvider.ArgumentList arguments, EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery query, object state, int options);
  }
  /// <summary>
  /// Adds building members to IRowLookup. AddGroupItem adds one index and AddGroupRange adds a
  /// start and end, each with a string value.
  /// </summary>
  internal interface IGroupBuilder : ODataProvider.IRowLookup
  {
    void Begin();
    void AddGroupItem(int index, string value);
    void AddGroupRange(int start, int end, string value);
    bool IsComplete();
    void Finish();
  }
  internal interface ITableResolver
  {
    ODataProvider.TempTableStore ResolveTable(EvdeFen.Sql.SqlTable table);
  }
  /// <summary>
  /// VisitStart and VisitEnd take no arguments, and the other three visit members receive table
  /// data.
  /// </summary>
  internal interface ITableVisitor
  {
    void VisitTableInfo(EvdeFen.Sql.TableInfo info);
    void VisitTableColumns(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns);
    void VisitStart();
    void VisitEnd();
    void VisitTable(EvdeFen.Sql.SqlTable table);
  }
  internal interface IResultCursor : ODataProvider.IResultSet2
  {
    ODataProvider.IRowLookup GetCursorHeader();
  }
  /// <summary>
  /// Used by IEventDispatcher, whose OnProgress, OnComplete and OnFailure take one of these
  /// alongside the state holder.
  /// </summary>
  internal interface IEventArgsWriter
  {
    string GetEventName();
    void SetEventState(ODataProvider.IStateHolder state);
  }
  internal interface IRelationVisitor
  {
    void VisitRelation(ODataProvider.ColumnMetaReader reader, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.ColumnInfo info);
    void VisitRelationDetail(ODataProvider.ColumnMetaReader reader, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, ODataProvider.ConnectorException error, bool[] flags);
  }
  /// <summary>
  /// GetKeyValue takes two int indexes and returns a string. Reset takes no arguments.
  /// </summary>
  internal interface IRowLookup
  {
    string[] GetKeys();
    int GetRowCount();
    int GetColumnCount();
    string GetKeyValue(int row, int column);
    void Reset();
  }
  /// <summary>
  /// Each of the eleven Get members has a Set member with the same key parameters plus the result
  /// array. For example, GetTables(catalog, schema, table, types) pairs with SetTables(catalog,
  /// schema, table, types, tables), and GetProcedureColumns pairs with SetProcedureList.
  /// </summary>
  internal interface ISchemaProvider
  {
    EvdeFen.Sql.CatalogInfo[] GetCatalogs();
    EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog);
    EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] types);
    EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure);
    EvdeFen.Sql.SpInfo[] GetProcedureColumns(string catalog, string schema, string procedure);
    EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table);
    EvdeFen.Sql.SpParameterInfo[] GetParameters(string catalog, string schema, string procedure);
    EvdeFen.Sql.SpParameterInfo[] GetParameterInfos(string catalog, string schema, string procedure);
    EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table);
    EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);
    /// <summary>
    /// kind is one of the key parameters on both GetForeignKeys and SetForeignKeys, alongside
    /// catalog, schema and table.
    /// </summary>
    EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind);
    void SetCatalogs(EvdeFen.Sql.CatalogInfo[] catalogs);
    void SetSchemas(string catalog, EvdeFen.Sql.SchemaInfo[] schemas);
    void SetTables(string catalog, string schema, string table, string[] types, EvdeFen.Sql.TableInfo[] tables);
    void SetProcedures(string catalog, string schema, string procedure, EvdeFen.Sql.SpInfo[] procedures);
    void SetProcedureList(string catalog, string schema, string procedure, EvdeFen.Sql.SpInfo[] procedures);
    void SetColumns(string catalog, string schema, string table, EvdeFen.Sql.ColumnInfo[] columns);
    void SetParameters(string catalog, string schema, string procedure, EvdeFen.Sql.SpParameterInfo[] parameters);
    void SetParameterInfos(string catalog, string schema, string procedure, EvdeFen.Sql.SpParameterInfo[] parameters);
    void SetIndexes(string catalog, string schema, string table, EvdeFen.Sql.IndexInfo[] indexes);
    void SetPrimaryKeys(string catalog, string schema, string table, EvdeFen.Sql.PrimaryKeyInfo[] keys);
    void SetForeignKeys(string catalog, string schema, string table, int kind, EvdeFen.Sql.ForeignKeyInfo[] keys);
  }
  internal interface IConnectionInfo
  {
    ODataProvider.KeyValueMap<string, string> GetPairs();
    ODataProvider.ItemList2<string> GetNames();
    string GetConnectionText(bool full);
    string GetConnectionValue(string key, bool flag);
    bool HasConnectionKey(string key);
    /// <summary>
    /// Returns a string rather than void, so the caller gets a value back from each set.
    /// </summary>
    string SetConnectionValue(string key, string value);
    void ClearConnection();
  }
  internal interface IProfileResolver
  {
    /// <summary>
    /// Takes a non-generic IDictionary, so keys and values arrive as object and must be cast.
    /// </summary>
    ODataProvider.OAuthManager.IValueSource ResolveProfile(System.Collections.IDictionary settings);
  }
  internal interface ITableInfoProvider : EvdeFen.Sql.ISupportConnection
  {
    EvdeFen.Sql.TableInfo GetTableInfo(string catalog, string schema, string table);
    EvdeFen.Sql.ColumnInfo[] GetColumnInfos(string catalog, string schema, string table);
  }
  /// <summary>
  /// Six callbacks, all taking the IStateHolder. Progress, complete and failure also take an
  /// IEventArgsWriter, and OnFailure adds the exception.
  /// </summary>
  internal interface IEventDispatcher
  {
    void OnStart(ODataProvider.IStateHolder state);
    void OnFinish(ODataProvider.IStateHolder state);
    void OnCancel(ODataProvider.IStateHolder state);
    void OnProgress(ODataProvider.IStateHolder state, ODataProvider.IEventArgsWriter args);
    void OnComplete(ODataProvider.IStateHolder state, ODataProvider.IEventArgsWriter args);
    void OnFailure(ODataProvider.IStateHolder state, ODataProvider.IEventArgsWriter args, System.Exception error);
  }
  internal interface IMessageHandler
  {
    void HandleMessages(int code, ODataProvider.ItemList2<ODataProvider.DataRow2> messages);
  }
  /// <summary>
  /// GetError returns an exception as a value. GetRowsCurrent and GetRowsNext return the same
  /// ItemList2&lt;DataRow2&gt; type.
  /// </summary>
  internal interface IResultSet2
  {
    void Advance();
    bool HasRows();
    string GetCurrentText();
    ODataProvider.ItemList2<ODataProvider.DataRow2> GetRowsCurrent();
    ODataProvider.ItemList2<ODataProvider.DataRow2> GetRowsNext();
    ODataProvider.ColumnSet GetResultRow();
    System.Exception GetError();
  }
  /// <summary>
  /// Declares Dispose but does not extend System.IDisposable, so a using statement accepts the
  /// object only if its type also implements IDisposable.
  /// </summary>
  internal interface IDisposeNotifier
  {
    void Dispose();
  }
  internal interface IQueryRewriter
  {
    /// <summary>
    /// Returns an array for one input query, so a rewrite can yield any number of queries,
    /// including none.
    /// </summary>
    EvdeFen.Sql.SQLQuery[] RewriteQuery(ODataProvider.ODataConnection2 connection, EvdeFen.Sql.SQLQuery query);
  }
  /// <summary>
  /// IRowCollection already brings in the IList&lt;IRowValue&gt; chain. Here Clone returns
  /// IRowList, while IRowChain.Clone returns IRowCollection, so a type implementing both must
  /// implement at least one Clone explicitly.
  /// </summary>
  internal interface IRowList : ODataProvider.IRowCollection, System.Collections.Generic.IList<ODataProvider.IRowValue>, System.Collections.Generic.ICollection<ODataProvider.IRowValue>, System.Collections.Generic.IEnumerable<ODataProvider.IRowValue>, System.Collections.IEnumerable
  {
    /// <summary>
    /// Returns an int and takes the query context, like IRowValue.CompareTo.
    /// </summary>
    int MergeWith(ODataProvider.IRowList other, ODataProvider.IQueryContext context);
    ODataProvider.IRowList Clone();
    void CopyFrom(ODataProvider.IRowList source);
  }
  internal interface IKeyProvider
  {
    string[] GetKeyNames();
  }
  internal interface IValueSink
  {
    void WriteValue(object value);
    /// <summary>
    /// WriteValue returns nothing, while the Try forms return bool for each single value or for a
    /// whole list.
    /// </summary>
    bool TryWriteValue(object value);
    bool TryWriteValues(ODataProvider.ItemList2<object> values);
  }
  internal interface IStringWriter
  {
    void WriteNamedInt(string name, int value);
  }
  internal interface IByteWriter
  {
    void WriteAll(byte[] data);
    void WriteRange(byte[] data, int offset, int count);
    /// <summary>
    /// WriteEmpty takes no data; Commit is a separate call from any of the writes.
    /// </summary>
    void WriteEmpty();
    void Commit();
  }
  internal interface IStringResolver
  {
    string ResolveString(string name, string defaultValue);
  }
  internal interface IBlockWriter
  {
    void WriteBlockRange(byte[] buffer, int offset, int count);
  }
  internal interface ICharWriter
  {
    void WriteChars(char[] buffer, int offset, int count);
  }
  internal interface ITextWriter
  {
    void WriteTextLine(string line);
  }
  /// <summary>
  /// Flush and Close are separate members from the two char writes.
  /// </summary>
  internal interface ICharBufferWriter
  {
    void WriteCharsAll(char[] buffer);
    void WriteCharRange(char[] buffer, int offset, int count);
    void Flush();
    void Close();
  }
  /// <summary>
  /// GetMessages has the same name and signature as IResultSink.GetMessages, so one public method
  /// can serve both interfaces.
  /// </summary>
  internal interface IMessageSource
  {
    void Start();
    ODataProvider.ItemList2<ODataProvider.DataRow2> GetMessages();
  }
  internal interface IAliasProvider
  {
    ODataProvider.NativeConnectionSession GetAlias(string alias);
  }
  internal interface IJoinFactory
  {
    IRequestBody CreateJoin(ODataProvider.ODataConnection2 connection, EvdeFen.Sql.ColumnInfo column, ODataProvider.DataRow2 row);
  }
  internal interface IConnectionOpener
  {
    /// <summary>
    /// Open returns bool. The two getters return CommandBase without taking arguments.
    /// </summary>
    bool Open(EvdeFen.Sql.IDataConnection connection);
    ODataProvider.CommandBase GetDefaultConnection();
    ODataProvider.CommandBase GetActiveConnection();
  }
  internal interface IKeyLookup
  {
    string[] LookupKeys(string catalog, string schema, string table);
  }
  internal interface ICriteriaVisitor
  {
    void VisitCriteria(ODataProvider.ColumnMetaReader reader, EvdeFen.Sql.SqlCriteria criteria);
  }
  /// <summary>
  /// Four getter and setter pairs, one each for the mapped name, the mapping, the mapped column and
  /// the list of names.
  /// </summary>
  internal interface IColumnMapper
  {
    string GetMappedName();
    ODataProvider.HashUtil.HashLink GetMapping();
    EvdeFen.Sql.ColumnInfo GetMappedColumn();
    ODataProvider.ItemList2<string> GetMappedNames();
    void SetMappedName(string name);
    void SetMapping(ODataProvider.HashUtil.HashLink mapping);
    void SetMappedColumn(EvdeFen.Sql.ColumnInfo column);
    void SetMappedNames(ODataProvider.ItemList2<string> names);
  }
  /// <summary>
  /// Release is its only member; it is unrelated to System.IDisposable.
  /// </summary>
  internal interface IDisposable2
  {
    void Release();
  }
  /// <summary>
  /// T has no in or out modifier, so IFactory&lt;Derived&gt; cannot be used where
  /// IFactory&lt;Base&gt; is expected.
  /// </summary>
  internal interface IFactory<T>
  {
    T Create(ODataProvider.IDataConnection2 connection);
  }
  /// <summary>
  /// Extends IDataConnection and IStreamSink. The typed property and option getters each take a
  /// default value that the caller supplies.
  /// </summary>
  internal interface IDataConnection2 : EvdeFen.Sql.IDataConnection, ODataProvider.IStreamSink
  {
    EvdeFen.Sql.IDataAccess GetDataAccess();
    EvdeFen.Sql.IDataAccess GetReadAccess();
    ODataProvider.CacheSettings GetMetadata();
    CacheConnection GetTransaction(bool create);
    ODataProvider.IParserFactory GetSession();
    string GetConnectionProperty(string name);
    bool GetBoolProperty(string name, bool defaultValue);
    int GetIntProperty(string name, int defaultValue);
    object GetOption(EvdeFen.Sql.DbOptions option);
    string GetStringOption(EvdeFen.Sql.DbOptions option, string defaultValue);
    string[] GetStringOptions(EvdeFen.Sql.DbOptions option, string[] defaultValue);
    bool GetBoolOption(EvdeFen.Sql.DbOptions option, bool defaultValue);
    int GetIntOption(EvdeFen.Sql.DbOptions option, int defaultValue);
    bool HasFeature(string feature);
    string GetServerName();
    EvdeFen.Sql.SourceDataTimeFormats GetDateTimeFormats();
    ODataProvider.ConverterEngine GetPrimaryAccess();
    ODataProvider.ConverterEngine GetSecondaryAccess();
    EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement statement);
    EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation();
    ODataProvider.QueryState GetSchemaProvider();
    EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext();
    EvdeFen.Sql.NormalizationOption GetNormalizationOption();
    EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder();
    /// <summary>
    /// Returns object for a given System.Type, so callers must cast the result.
    /// </summary>
    object GetTypeValue(System.Type type);
    /// <summary>
    /// The Obsolete attribute flags every call to this member as obsolete at build time.
    /// </summary>
    [System.Obsolete]
    void ObsoleteExecute(string name, int code, string first, string second);
    /// <summary>
    /// The trailing params array lets callers pass any number of values after the format string;
    /// passing none yields an empty array.
    /// </summary>
    void ExecuteWithArgs(int level, ODataProvider.LogModules module, string format, params object[] args);
    void BeginTransaction();
    void SetContext(string catalog, string schema, string table);
    ODataProvider.KeyValueMap<string, ODataProvider.ColumnSet> PrepareStatement(EvdeFen.Sql.SqlStatement statement);
    FeatureSet GetCommandState();
    uint GetTimeout();
    ODataProvider.ODataConnection2 GetSourceFactory();
    void CloseSession();
    ODataProvider.BulkRowsManager GetConnectionSettings();
    ODataProvider.ItemList2<string> GetNameList(string name);
  }
  internal interface IMetadataProvider
  {
    /// <summary>
    /// Same parameter list and return type as IColumnCollector.CollectColumns, under a different
    /// name.
    /// </summary>
    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetColumnCollection(EvdeFen.Sql.IDataMetadata metadata, ODataProvider.StatementBase statement);
  }
  /// <summary>
  /// RemoveAt(int) here has the same signature as IList&lt;IRowValue&gt;.RemoveAt, so one public
  /// method satisfies both. GetRowCount is a separate member from ICollection's Count.
  /// </summary>
  internal interface IRowCollection : System.Collections.Generic.IList<ODataProvider.IRowValue>, System.Collections.Generic.ICollection<ODataProvider.IRowValue>, System.Collections.Generic.IEnumerable<ODataProvider.IRowValue>, System.Collections.IEnumerable
  {
    int GetRowCount();
    int GetCapacity();
    ODataProvider.IRowValue GetRowAt(int index);
    void AddValue(ODataProvider.IRowValue value);
    void InsertValue(ODataProvider.IRowValue value);
    ODataProvider.IRowCollection Copy();
    void AppendRows(ODataProvider.IRowCollection rows);
    int GetVersion();
    void RemoveAt(int index);
  }
  /// <summary>
  /// Implementing it means supplying Compare(WeightedJoinTerm, WeightedJoinTerm), so it can be
  /// passed to List&lt;WeightedJoinTerm&gt;.Sort. GetExpression adds access to an IQueryContext.
  /// </summary>
  internal interface IRowComparer : System.Collections.Generic.IComparer<ODataProvider.WeightedJoinTerm>
  {
    ODataProvider.IQueryContext GetExpression();
  }
  internal interface IOrdinalCounter
  {
    int NextOrdinal();
  }
  internal interface IColumnCollector
  {
    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> CollectColumns(EvdeFen.Sql.IDataMetadata metadata, ODataProvider.StatementBase statement);
  }
  /// <summary>
  /// Two ways to produce a StatementBase: from an options int with SQL text, or from an existing
  /// SqlParser.
  /// </summary>
  internal interface IParserFactory
  {
    ODataProvider.StatementBase CreateParser(ODataProvider.ODataConnection2 connection, int options, string sql);
    ODataProvider.StatementBase CreateParserWith(ODataProvider.ODataConnection2 connection, EvdeFen.Sql.SqlParser parser);
  }
  /// <summary>
  /// State is stored as object, so readers must cast it back.
  /// </summary>
  internal interface IStateHolder
  {
    object GetState();
    void SetState(object state);
  }
  internal interface ITableVisitor2
  {
    void VisitTableRef(ODataProvider.ColumnMetaReader reader, EvdeFen.Sql.SqlTable table);
  }
  internal interface IErrorHandler
  {
    bool CanHandle(System.Exception error);
    void Handle(System.Exception error);
  }
  /// <summary>
  /// Seek takes no parameters, and GetPosition returns long.
  /// </summary>
  internal interface IStreamPosition
  {
    void Reset();
    void Seek();
    long GetPosition();
  }
  /// <summary>
  /// SetIntProperty takes an int, while GetProperty returns string for every name.
  /// </summary>
  internal interface IPropertyStore
  {
    string GetProperty(string name);
    void SetProperty(string name, string value);
    void SetIntProperty(string name, int value);
    void RemoveProperty(string name);
    bool HasProperty(string name);
  }
  internal interface IFlagReader
  {
    bool IsSet();
  }
  internal interface INameList
  {
    ODataProvider.ItemList2<string> GetNames();
    string GetNameAt(string name);
  }
  internal interface ILifecycleRegistry
  {
    void Register(string name, ODataProvider.ILifecycle item);
    ODataProvider.ILifecycle Resolve(string name);
    void Unregister(string name);
    void Clear();
  }
  /// <summary>
  /// Every out parameter of TryDecode must be assigned before the method returns, even when it
  /// returns false.
  /// </summary>
  internal interface IDecoder
  {
    bool CanDecode(int codePage, int flags);
    bool TryDecode(int codePage, out byte[] preamble, out int offset, out int length, out System.Text.Encoding encoding);
  }
  /// <summary>
  /// GetParent returns IRowNode while GetChildren returns IJoinNode items. SetJoin takes a left and
  /// a right IJoinNode.
  /// </summary>
  internal interface IRowNode : ODataProvider.IValueSink
  {
    string GetText();
    ODataProvider.IRowNode GetParent();
    void SetJoin(ODataProvider.IJoinNode left, ODataProvider.IJoinNode right);
    ODataProvider.ItemList2<ODataProvider.IJoinNode> GetChildren();
    bool IsLeaf();
    bool IsRoot();
    bool IsEmpty();
    bool IsVisible();
    bool IsEnabled();
    bool IsSelected();
    bool IsExpanded();
    bool HasChildren();
    bool HasParent();
    void SetState(ODataProvider.RowSet rows);
    string GetName2();
    string GetAlias2();
    int GetIndex();
    void SetIndex(int index);
    int GetLevel();
    void SetLevel(int level);
    EvdeFen.Sql.ColumnInfo GetColumnInfo(int index, int column);
    void Bind(ODataProvider.IQueryContext context);
    ODataProvider.IRowValue FindRow(ODataProvider.IRowCollection row);
    ODataProvider.IRowValue GetRow(ODataProvider.IRowCollection row);
    ODataProvider.IRowNode[] GetArray();
    /// <summary>
    /// Like IRowValue.CompareTo, matching takes the query context as an argument.
    /// </summary>
    bool Matches(ODataProvider.IRowNode other, ODataProvider.IQueryContext context);
    void AddItem(ODataProvider.IRowValue item);
    ODataProvider.IRowValue GetItem();
    void Detach();
  }
  internal interface IParserStep
  {
    void ParseStep(EvdeFen.Sql.SqlParser parser);
    void FinishStep();
  }
  internal interface IResultSink
  {
    void SetFlag(bool flag);
    void Flush();
    ODataProvider.ItemList2<ODataProvider.DataRow2> GetMessages();
  }
  /// <summary>
  /// TResult and TInput carry no variance modifiers, so converters are not assignable across
  /// related type arguments.
  /// </summary>
  internal interface IConverter<TResult, TInput>
  {
    TResult Convert222(IChainNode<TInput> node, TInput input);
  }
  internal interface IIndexer
  {
    void SetIndex(int index, int value);
  }
  /// <summary>
  /// Adds table, expression, parent and child members to IJoinNode. GetOption takes an index with
  /// the same NodeCollection type that GetMode returns.
  /// </summary>
  internal interface IRowSource2 : ODataProvider.IJoinNode, ODataProvider.IRowNode, ODataProvider.IValueSink, ODataProvider.IRowValue
  {
    EvdeFen.Sql.SqlTable GetTable();
    void SetTable(EvdeFen.Sql.SqlTable table);
    string GetTableName();
    EvdeFen.Sql.SqlExpression GetExpression();
    EvdeFen.Sql.SqlExpression GetCondition();
    bool IsNullable();
    void SetCount(int count);
    int GetCount();
    void SetColumn(int index, EvdeFen.Sql.ColumnInfo column);
    void AddChild(ODataProvider.IRowNode child);
    void SetParent(ODataProvider.IRowSource2 parent);
    void SetEnabled(bool enabled);
    ODataProvider.IRowSource2 GetParentRow();
    ODataProvider.IRowSource2 GetOption(int index, ODataProvider.NodeCollection nodes);
    int GetSize();
    ODataProvider.NodeCollection GetMode();
    /// <summary>
    /// Takes and returns a SqlStringBuilder.
    /// </summary>
    ODataProvider.SqlStringBuilder Resolve(ODataProvider.SqlStringBuilder builder);
  }
  /// <summary>
  /// IRowNode already includes IValueSink. MergeRows takes two row collections and an index.
  /// </summary>
  internal interface IRowMerger : ODataProvider.IRowNode, ODataProvider.IValueSink
  {
    ODataProvider.IRowValue MergeRows(ODataProvider.IRowCollection left, ODataProvider.IRowCollection right, int index);
    void SetRowIndex(ODataProvider.IRowCollection row, int index);
    ODataProvider.ItemList2<ODataProvider.IRowCollection> GetMergedRows(ODataProvider.IQueryContext context);
    void SetNodes(ODataProvider.ItemList2<ODataProvider.IRowNode> nodes);
    bool IsMerged();
  }
  internal interface IValueFactory
  {
    /// <summary>
    /// CreateValue and CreateValueAlt have identical parameter lists and differ only by name.
    /// </summary>
    object CreateValue(string catalog, string schema, string table, string column);
    object CreateValueAlt(string catalog, string schema, string table, string column);
  }
  /// <summary>
  /// GetHashCode is declared here, but a class's public GetHashCode inherited from object already
  /// satisfies it. Clone returns IRowCollection here, unlike IRowList.Clone.
  /// </summary>
  internal interface IRowChain : ODataProvider.IRowCollection, System.Collections.Generic.IList<ODataProvider.IRowValue>, System.Collections.Generic.ICollection<ODataProvider.IRowValue>, System.Collections.Generic.IEnumerable<ODataProvider.IRowValue>, System.Collections.IEnumerable
  {
    void Reverse();
    ODataProvider.IRowCollection Clone();
    void AppendChain(ODataProvider.IRowCollection rows);
    int GetHashCode();
    int GetChainLength();
  }
  internal interface IResultMapper
  {
    ODataProvider.ValueBuffer MapResult(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, ODataProvider.CacheOptions options);
  }
  internal interface IStreamSink
  {
    /// <summary>
    /// Takes no text, unlike IStatementWriter.WriteNamedCount, so the two are overloads on a class
    /// implementing both.
    /// </summary>
    void WriteNamedCount(string name, int count);
    void WriteErrorCode(System.Exception error, int code);
  }
  /// <summary>
  /// The plain and per-name members do not always return the same type: GetValues returns string[]
  /// but GetValuesFor returns string, and GetVersion returns string but GetVersionFor returns
  /// string[]. The IsEmpty overloads differ only by the name argument.
  /// </summary>
  internal interface IFieldReader
  {
    bool IsEmpty();
    bool IsEmpty(string name);
    string GetText();
    string[] GetValues();
    string GetTextFor(string name);
    string GetSummary();
    string[] GetCodes();
    string GetValuesFor(string name);
    string GetMeta();
    string GetVersion();
    string GetFlags();
    string GetSummaryFor(string name);
    string[] GetQualifiers();
    int GetTotal();
    string GetBytes();
    string GetPath();
    string GetGroup();
    string[] GetCodesFor(string name);
    string GetExtra();
    IRequestBody GetOwner();
    string GetMetaFor(string name);
    string[] GetNames();
    string[] GetVersionFor(string name);
    string GetFlagsFor(string name);
    string GetQualifiersFor(string name);
    string[] GetHeaders();
    string[] GetKeys();
    string GetAlias();
    string GetLabel();
    string GetTypeName();
  }
}
