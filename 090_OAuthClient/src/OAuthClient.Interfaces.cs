/*
 * Defines internal interfaces with no method bodies. By their signatures they fall into three
 * groups. The first is void callback-style members built from strings, ints, bool arrays and byte
 * payloads. The second is byte and char buffer, stream and typed binary read/write members. The
 * third is a query model of items, value lists, row and join nodes, plans and a query context. The
 * query types connect through inheritance, with IItem and IValueNode at the root and the node
 * interfaces layered on them, and through parameters, since IQueryContext is passed to comparison,
 * filtering and binding members. Many callback interfaces repeat the same ordered parameter lists,
 * so one class can serve several by forwarding to shared handlers.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.Runtime.CompilerServices;
using System.Text;
namespace OAuthClient
{
    /// <summary>
    /// Has twelve void members in a fixed order of parameter lists: (string, string, int, string),
    /// three strings, none, (int, string), two strings, four strings, three strings, three strings,
    /// one string, four strings, and an eight-argument details list. IFileReader, IFileCache,
    /// IFileBatch, IQueryCommands, IQueryBuilder and IQueryPlanner repeat this exact sequence
    /// member for member. A single class can implement several of them by forwarding each position
    /// to one shared handler.
    /// </summary>
    internal interface IFileWriter
    {
        /// <summary>
        /// name, path and value are all strings, so arguments passed in the wrong string slot still
        /// build; only the int code is checked by position.
        /// </summary>
        void WriteRecord(string name, string path, int code, string value);

        void DeleteRecord(string name, string path, string value);

        void Flush();

        void ReadRecord(string name, string path, int code, string value);

        void UpdateStatus(int code, string description);

        void RenameFile(string name, string value);

        /// <summary>
        /// Two value strings follow name and path, so four same-typed arguments sit in a row and
        /// their order must be kept by the caller.
        /// </summary>
        void MoveRecord(string name, string path, string oldValue, string newValue);

        void CopyRecord(string name, string path, string value);

        void SetProperty(string name, string path, string value);

        void RemoveFile(string name);

        void CreateRecord(string name, string path, string oldValue, string newValue);

        /// <summary>
        /// size is an int, so it tops out at 2,147,483,647, while members such as
        /// IServiceCommands.CommandFull carry size as a long. This eight-parameter list (code,
        /// name, size, type, path, owner, time, flags) closes every interface that follows this
        /// template.
        /// </summary>
        void UpdateRecord(int code, string name, int size, string type, string path, string owner, string time, int flags);
    }

    /// <summary>
    /// Matches the IFileWriter template position for position. OpenRecord and ScanRecord line up
    /// with WriteRecord and ReadRecord, Reset with Flush, and ReadRecordDetails with UpdateRecord.
    /// </summary>
    internal interface IFileReader
    {
        void OpenRecord(string name, string path, int code, string value);

        void OpenFile(string name, string path, string value);

        void Reset();

        void ScanRecord(string name, string path, int code, string value);

        void ReadStatus(int code, string description);

        void LookupFile(string name, string value);

        void FetchRecord(string name, string path, string oldValue, string newValue);

        void ScanFile(string name, string path, string value);

        void FetchFile(string name, string path, string value);

        void ReadFileName(string name);

        void LookupRecord(string name, string path, string oldValue, string newValue);

        void ReadRecordDetails(int code, string name, int size, string type, string path, string owner, string time, int flags);
    }

    /// <summary>
    /// Follows the IFileWriter template. ClearCache is its only parameterless member, and
    /// DropCacheEntry is the only one taking a name alone.
    /// </summary>
    internal interface IFileCache
    {
        void CacheRecord(string name, string path, int code, string value);

        void CacheFile(string name, string path, string value);

        void ClearCache();

        void MarkRecord(string name, string path, int code, string value);

        void CacheStatus(int code, string description);

        void FindCachedFile(string name, string value);

        void LinkRecord(string name, string path, string oldValue, string newValue);

        void FindCachedRecord(string name, string path, string value);

        void ResolveCache(string name, string path, string value);

        void DropCacheEntry(string name);

        void WriteCacheRecord(string name, string path, string oldValue, string newValue);

        void CacheRecordDetails(int code, string name, int size, string type, string path, string owner, string time, int flags);
    }

    /// <summary>
    /// Combines (int, string) status calls, name-and-value calls, flag arrays and raw byte payloads
    /// in one contract. Its block and chunk members use parameter lists that recur across many
    /// interfaces here.
    /// </summary>
    internal interface IFileTransferSession
    {
        void SendStatus(int code, string description);

        void SendFile(string name, int code, string value);

        void SendRecord(string name, string path, string type, string owner, string time, string value);

        void ReceiveStatus(int code, string description);

        void SetCode(int code);

        void ReportProgress(int code, string description);

        void SendMessage(string name, string value);

        void SendRange(int code, string name, string value);

        /// <summary>
        /// The flags travel as an array, so the implementation receives a reference to the caller's
        /// array, not a fixed snapshot of the values.
        /// </summary>
        void SendFlags(string name, bool[] flags);

        void SendHeader(string name, string value);

        void ReceiveRecord(string name, string path, string type, string owner, string time, bool flag);

        /// <summary>
        /// This list (a byte array, three strings, then a bool array) recurs in JournalBlock,
        /// StateBlock, ReportBlockFlags, CommandBlock, LogBytes, ScheduleBlock, PoolFlagBlock,
        /// SyncBlock, RetryBlock and DataBlock. It also recurs, after a leading name, in
        /// StoreMetaBlock, FilterBlock and FilterByBlock. Because accept is an array, any element
        /// the implementation sets is visible to the caller after the call returns.
        /// </summary>
        void SendBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void AcknowledgeSend(string name);

        void ReceiveCode(int code);

        void SendItem(string name, int code, string value);

        /// <summary>
        /// The list (int direction, long bytesTransferred, int percentDone, byte[] data) is shared
        /// with CommandChunk, ScheduleChunk, PoolChunk, SyncChunk and RetryChunk. The byte count is
        /// a long, so totals past 2 GiB fit. percentDone is a plain int whose range the type does
        /// not limit.
        /// </summary>
        void SendChunk(int direction, long bytesTransferred, int percentDone, byte[] data);
    }

    /// <summary>
    /// Its three members match IFileChunkSource and IQueryResult parameter for parameter: an (int,
    /// string) status, a byte array, and the eight-argument details list minus the time string. A
    /// class implementing two of them can pass each call straight to its counterpart.
    /// </summary>
    internal interface IFileChunkSink
    {
        void AcceptStatus(int code, string description);

        /// <summary>
        /// There is no offset or count, so the implementation sees the entire array. A caller
        /// holding a partly filled buffer must pass an array of the exact length.
        /// </summary>
        void AcceptBlock(byte[] data);

        void AcceptRecord(int code, string name, int size, string type, string path, string owner, int flags);
    }

    internal interface IFileChunkSource
    {
        void ProvideStatus(int code, string description);

        void ProvideBlock(byte[] data);

        void ProvideRecord(int code, string name, int size, string type, string path, string owner, int flags);
    }

    /// <summary>
    /// Follows the IFileWriter template. BatchClear is the parameterless slot and BatchRemove takes
    /// a name alone.
    /// </summary>
    internal interface IFileBatch
    {
        void BatchAddRecord(string name, string path, int code, string value);

        void BatchAddFile(string name, string path, string value);

        void BatchClear();

        void BatchUpdateRecord(string name, string path, int code, string value);

        void BatchStatus(int code, string description);

        void BatchRename(string name, string value);

        void BatchMove(string name, string path, string oldValue, string newValue);

        void BatchCopy(string name, string path, string value);

        void BatchLink(string name, string path, string value);

        void BatchRemove(string name);

        void BatchReplace(string name, string path, string oldValue, string newValue);

        void BatchRecordDetails(int code, string name, int size, string type, string path, string owner, string time, int flags);
    }

    /// <summary>
    /// Members are keyed by a path string. MoveFolder and CopyFolder share the list (path, target,
    /// value, overwrite), and LinkFolder and UnlinkFolder form a pair.
    /// </summary>
    internal interface IFolderOps
    {
        void OpenFolder(string path);

        void CloseFolder(string path);

        void MoveFolder(string path, string target, string value, bool overwrite);

        void ListFolder(string path);

        void FolderStatus(int code, string description);

        /// <summary>
        /// Adds a string array of filters to ListFolder's path. A null array and an empty array are
        /// different inputs that an implementation has to tell apart.
        /// </summary>
        void ListFolderFilter(string path, string[] filters);

        void DeleteFolder(string path);

        void CreateFolder(string path);

        void FolderExists(string path);

        void RenameFolder(string path, string name);

        void CopyFolder(string path, string target, string value, bool overwrite);

        void LinkFolder(string path, string target);

        void UnlinkFolder(string path);
    }

    /// <summary>
    /// ReportStep and ReportBytes have the same parameter lists as IQueryCounter's two members and
    /// as ITimer's TimerStatus and TimerSet. ICounterSink exposes only the (long, int) half.
    /// </summary>
    internal interface IProgressSink
    {
        void ReportStep(int code, string description);

        void ReportBytes(long bytes, int percent);
    }

    /// <summary>
    /// Flags are passed as bool arrays, which are references. An implementation that keeps an array
    /// instead of copying it sees later changes the caller makes to that array.
    /// </summary>
    internal interface IFlagStore
    {
        void SetFlags(int code, bool[] flags);

        void GetFlag(int code);

        void SetNamedFlags(string name, int code, int size, string value, bool[] flags);

        /// <summary>
        /// names and flags are separate arrays with no length link in the types. Callers pairing
        /// them by index must pass arrays of equal length.
        /// </summary>
        void SetFlagList(string[] names, bool[] flags);

        /// <summary>
        /// offset is a long but length an int, so a single block can start past 2 GiB but cannot
        /// itself exceed 2,147,483,647 bytes.
        /// </summary>
        void StoreFlagBlock(byte[] data, string name, long offset, int length);
    }

    /// <summary>
    /// Extends both IList&lt;IItem&gt; and IItem, so a record list is itself an item and can be
    /// stored inside another item list, allowing nesting. The generic and non-generic collection
    /// bases after IList&lt;IItem&gt; are already implied by it, and listing them again has no
    /// effect.
    /// </summary>
    internal interface IRecordList : DZ, System.Collections.Generic.IList<IItem>, System.Collections.Generic.ICollection<IItem>, System.Collections.Generic.IEnumerable<IItem>, System.Collections.IEnumerable, IItem
    {
        /// <summary>
        /// Returns an IRecordList instead of void, so further calls can be chained on the result.
        /// </summary>
        IRecordList WithFlag(bool flag);
    }

    /// <summary>
    /// Exposes the parser set three ways: as an array, as a presence flag and as a count. Callers
    /// needing only presence or size can avoid fetching the array.
    /// </summary>
    internal interface IParserProvider
    {
        SqlParser[] GetParsers();

        bool HasParsers();

        int ParserCount();
    }

    /// <summary>
    /// Slots are addressed by an int index. ResetIndex needs only that index, not the stored
    /// string.
    /// </summary>
    internal interface IIndexWriter
    {
        void WriteIndex(int index, string value);

        void ResetIndex(int index);
    }

    /// <summary>
    /// Most members pair an int code with text. JournalWrite and JournalAppend take byte payloads
    /// with explicit lengths and first/last flags. JournalBlock uses the shared certificate-style
    /// list.
    /// </summary>
    internal interface IJournal
    {
        void JournalEntry(int code, string description);

        void JournalChange(string name, int code, string value);

        void JournalStatus(int code, string description);

        void JournalRead(int code, string description);

        void JournalRename(int code, string name, string value);

        /// <summary>
        /// Four int parameters in a row, the same list as IQueryPlan.PlanRange. Since all share one
        /// type, an argument in the wrong position still builds.
        /// </summary>
        void JournalRange(int first, int second, int third, int fourth);

        /// <summary>
        /// JournalWrite and JournalAppend have identical parameter lists, so only the member name
        /// picks the operation and a swapped call still builds. length is passed beside data
        /// instead of being taken from data.Length, so the two can differ.
        /// </summary>
        void JournalWrite(int code, string name, int length, byte[] data, bool first, bool last);

        void JournalAppend(int code, string name, int length, byte[] data, bool first, bool last);

        void JournalCommit();

        void JournalBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void JournalRemove(string name);

        /// <summary>
        /// A name-based range taking a start and an end int, next to JournalRange's four unnamed
        /// ints.
        /// </summary>
        void JournalRangeByName(string name, int start, int end);

        void JournalLookup(string name, int code);
    }

    /// <summary>
    /// Every one of its members takes name as the first parameter, so each call is tied to a named
    /// entry.
    /// </summary>
    internal interface IMetadataStore
    {
        void SetMetaFlag(string name, bool flag);

        void SetMetaFlags(string name, bool[] flags);

        void SetMetaText(string name, int code, string value);

        void SetMetaBits(string name, int code, bool[] flags);

        void GetMetaText(string name, int code, string value);

        void GetMeta(string name);

        void FindMeta(string name, int code, string value);

        void ReplaceMeta(string name, int code, string oldValue, string newValue);

        void StoreMetaBlock(string name, byte[] certificate, string subject, string issuer, string status, bool[] accept);

        /// <summary>
        /// Same seven-parameter list as IQueryStore.FilterList and IFilterSet.FilterByList: three
        /// strings, an int array and three string arrays. The signature does not tie the four array
        /// lengths together.
        /// </summary>
        void FindMetaList(string name, string path, string value, int[] codes, string[] names, string[] values, string[] types);

        void LinkMeta(string name, string value);

        void RemoveMeta(string name);

        /// <summary>
        /// The (long offset, byte[] data) tail matches IStateStore.StateChunk, which has no name
        /// parameter.
        /// </summary>
        void StoreMetaChunk(string name, long offset, byte[] data);
    }

    /// <summary>
    /// Mixes query members with filter members. Several take parallel-looking arrays of codes,
    /// flags, sizes and values that the types do not keep aligned.
    /// </summary>
    internal interface IQueryStore
    {
        void QueryRecords(string name, string path, string value, int code, int[] codes, bool[] flags, int[] sizes, string[] values);

        void QueryRecordsDetailed(string name, string path, string type, string owner, string value, bool[] flags, string[] names, bool[] states, int[] codes, string[] values);

        void QueryCount(string name, string path, int count);

        void QueryByName(string name, int code, string value);

        void QueryByFlags(string name, int code, bool[] flags);

        void QueryByKey(string name, int code, string value);

        void QueryRange(string name, string path, string type, string owner, string time, string value, int code, string detail, string[] values, string text, int count);

        void QueryFiltered(string name, int code, string path, string type, string owner, string time, string value, int size, string detail, long offset, string text, bool[] flags);

        /// <summary>
        /// Same name and parameter list as IFilterSet.FilterByName. A class implementing both
        /// interfaces satisfies both with one public method unless it implements one of them
        /// explicitly.
        /// </summary>
        void FilterByName(string name, int code, string value);

        void FilterRecords(string name, int code, string path, string value);

        void FilterBlocks(string name, int code, byte[] data, int length, string value);

        void FilterReset(string name);

        void FilterBlock(string name, byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void FilterList(string name, string path, string value, int[] codes, string[] names, string[] values, string[] types);

        void FilterPair(string name, string value);

        void SortRecords(string name, int code, string[] values, string path, string type, string owner, string text);

        void FilterChunk(string name, int code, string path, string type, string owner, string time, string value, long offset, byte[] data);
    }

    /// <summary>
    /// Only three members: an (int, string) status, a write that pairs a code and a name with a
    /// byte array, and a reset keyed by code alone.
    /// </summary>
    internal interface IChunkStore
    {
        void ChunkStatus(int code, string description);

        void ChunkWrite(int code, string name, byte[] data);

        void ChunkReset(int code);
    }

    /// <summary>
    /// Holds a single state flag and an array of them through separate setters, alongside (int,
    /// string) label, note and value calls and offset-based chunks.
    /// </summary>
    internal interface IStateStore
    {
        void SetState(bool state);

        void SetStates(bool[] states);

        void StateLabel(int code, string description);

        void StateQuery(string name, int code, string value);

        void StateNote(int code, string description);

        void StateSave();

        void StateValue(int code, string description);

        void StateEntry(int code, string name, string value);

        void StateBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void StateRemove(string name);

        void StateClear();

        void StateChunk(long offset, byte[] data);
    }

    /// <summary>
    /// Report members mirror the query-store shapes closely but not exactly, so parameter lists
    /// must be checked member by member rather than copied across.
    /// </summary>
    internal interface IReportStore
    {
        void ReportRecords(string name, string path, string type, string value, bool[] flags, string[] names, bool[] states, int[] codes, string[] values);

        void ReportCount(string name, int count);

        void ReportRange(string name, string path, string type, string owner, string value, int code, string detail, string[] values, string text, int count);

        void ReportFiltered(int code, string name, string path, string type, string owner, string value, int size, string detail, long offset, string text, bool[] flags);

        void ReportStatus(int code, string description);

        void ReportSummary(int code, string name, string value);

        void ReportBlock(int code, byte[] data, int length, string value);

        void ReportBlockFlags(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void ReportName(string name);

        void ReportList(int code, string[] values, string name, string path, string type, string text);

        void ReportChunk(int code, string name, string path, string type, string owner, string value, long offset, byte[] data);
    }

    /// <summary>
    /// Audit members carry names, pairs, triples, counts and a flag array positioned by a long
    /// offset and two ints.
    /// </summary>
    internal interface IAuditLog
    {
        void AuditEntry(int code, string description);

        void AuditList(string name, string value, string[] values);

        void AuditFlags(long offset, int first, int second, bool[] flags);

        void AuditPair(string name, string value);

        void AuditTriple(string name, string path, string value);

        void AuditName(string name);

        void AuditCount(string name, int count);
    }

    /// <summary>
    /// One (int, string) member, the same shape as ICommandSink.SinkCommand and
    /// IPoolTicket.TicketStatus, so a single class can implement all three by routing each to one
    /// method.
    /// </summary>
    internal interface IAuditEntry
    {
        void AuditRecord(int code, string description);
    }

    internal interface IServiceCommands
    {
        void ExecuteCommand(string name, string path, string value, int code, string type, string text);

        void CommandStatus(int code);

        void CommandArgument(int code, string value);

        void CommandFlags(int first, int second, bool[] flags);

        void CommandPair(string name, string value);

        void CommandTriple(int code, string name, string value);

        /// <summary>
        /// The list (int direction, long offset, long total, int percent) is shared with SyncRange
        /// and RetryRange. offset and total are long, so positions beyond 2 GiB can be expressed.
        /// </summary>
        void CommandRange(int direction, long offset, long total, int percent);

        /// <summary>
        /// Ten parameters with size (long) before text (string). ISyncSession.SyncFull has the same
        /// ten with text before size, and IRetryPolicy.RetryFull uses yet another order that adds
        /// count and drops time. Because long and string do not convert, mixing up size and text
        /// fails to build. The run of name, path, type and owner strings must still be matched by
        /// position.
        /// </summary>
        void CommandFull(string name, string path, string type, string owner, int code, string time, string value, long size, string text, bool flag);

        void CommandBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void CommandName(string name);

        void CommandCode(int code);

        void CommandChunk(int direction, long bytesTransferred, int percentDone, byte[] data);
    }

    /// <summary>
    /// Single (int, string) member, interchangeable in shape with IAuditEntry and IPoolTicket.
    /// </summary>
    internal interface ICommandSink
    {
        void SinkCommand(int code, string description);
    }

    /// <summary>
    /// LogStatus, LogPrefix, LogNote, LogTag and LogUnit all take (int code, string description),
    /// so only the member name tells them apart. LogKey and LogCode share (int, string, int,
    /// string), and LogFlags extends that list with a bool array.
    /// </summary>
    internal interface IEventLog
    {
        void LogEvent(string name, string path, string value, int code, string text);

        void LogStatus(int code, string description);

        void LogEntry(string name, int code, string value);

        void LogPrefix(int code, string description);

        void LogNote(int code, string description);

        /// <summary>
        /// length is an int passed separately from data, so it is not bound to data.Length by the
        /// signature.
        /// </summary>
        void LogBlock(int code, string name, int length, string type, string value, byte[] data);

        void LogTriple(string name, string path, string value);

        void LogPair(int code, string name, string value);

        void LogKey(int code, string name, int size, string value);

        void LogCode(int code, string name, int size, string value);

        void LogFlags(int code, string name, int size, string value, bool[] flags);

        void LogTag(int code, string description);

        void LogUnit(int code, string description);

        void LogBytes(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void LogText(string text);

        void LogFields(string name, string path, string type, string owner, string value);
    }

    /// <summary>
    /// Queue members carry message fields as loose strings and ints instead of a single message
    /// type.
    /// </summary>
    internal interface IMailQueue
    {
        void QueueStatus(int code, string description);

        void QueueMessage(string name, string path, string value, bool flag, string type, int code, string text);

        void QueueList(string name, string value, string[] values);

        /// <summary>
        /// Nine parameters, seven of them strings in a row from from through value, so reordered
        /// string arguments still build. date arrives as text rather than as a DateTime.
        /// </summary>
        void QueueEnvelope(string from, string to, string subject, string date, string type, string path, string value, int size, int code);

        void QueueName(string name);

        void QueueDetails(string name, string path, string value, int code, string type, int size, string owner, string time, string text, bool flag);
    }

    /// <summary>
    /// Extends IValueList, which already brings the generic and non-generic collection bases listed
    /// again after it. GetRecordList returns an IRecordList, which is itself an IItem and so can be
    /// added back into a value list.
    /// </summary>
    internal interface IRecordSet : IValueList, System.Collections.Generic.IList<IItem>, System.Collections.Generic.ICollection<IItem>, System.Collections.Generic.IEnumerable<IItem>, System.Collections.IEnumerable
    {
        bool HasRecords();

        void ResetRecords();

        IRecordList GetRecordList();
    }

    /// <summary>
    /// Uses two addressing schemes: ReadString looks up by int index, while WriteBytes and
    /// ReadBytes use a string name. IBlockStore and IStreamStore both extend it, so either can be
    /// passed where an IByteStore is expected.
    /// </summary>
    internal interface IByteStore
    {
        string ReadString(int index);

        void WriteBytes(string name, byte[] data);

        byte[] ReadBytes(string name);
    }

    /// <summary>
    /// Block members are addressed by an int index. WriteBlock follows the (buffer, offset, count)
    /// order of Stream.Write after that index, and TrimBlock takes a target length.
    /// </summary>
    internal interface IBlockStore : IByteStore
    {
        /// <summary>
        /// create is a flag beside the index. HasBlock lets a caller test an index before deciding
        /// whether to open it with create set.
        /// </summary>
        DataStream OpenBlock(int index, bool create);

        void WriteBlock(int index, byte[] data, int offset, int count);

        void TrimBlock(int index, int length);

        void SetBlockFlag(int index, bool flag);

        bool HasBlock(int index);
    }

    /// <summary>
    /// StreamIsOpen, StreamCanRead and StreamCanWrite take no index, while StreamLength,
    /// StreamOpenAt, StreamSeek and StreamPosition do. The state checks therefore cannot name a
    /// particular indexed stream.
    /// </summary>
    internal interface IStreamStore : IByteStore
    {
        int StreamLength(int index);

        bool StreamIsOpen();

        bool StreamCanRead();

        bool StreamCanWrite();

        void StreamWrite(byte[] buffer, int offset, int count);

        /// <summary>
        /// Returns void, unlike Stream.Read, which returns the number of bytes read. The caller
        /// gets no count of bytes actually delivered from the return value.
        /// </summary>
        void StreamRead(byte[] buffer, int offset, int count);

        DataStream StreamOpenAt(int index);

        /// <summary>
        /// Returns a bool instead of the new position. StreamPosition is the member that reports a
        /// position for an index.
        /// </summary>
        bool StreamSeek(int index);

        int StreamPosition(int index);
    }

    /// <summary>
    /// IJoinedNode already brings IRowNode, IValueNode and IItem, so the later names in the base
    /// list add nothing further.
    /// </summary>
    internal interface IQueryNode : IJoinedNode, IRowNode, IValueNode, IItem
    {
        /// <summary>
        /// Takes a value list plus an index into it and a flag. The int is a plain position with no
        /// bounds set by the type.
        /// </summary>
        void AttachNode(IValueList values, int index, bool flag);

        bool IsNodeOpen();

        bool IsNodeDone();

        IValueList GetNodeRows();
    }

    /// <summary>
    /// Follows the IFileWriter template position for position. CommandReset is the parameterless
    /// slot and CommandDetails takes the eight-argument details list.
    /// </summary>
    internal interface IQueryCommands
    {
        void CommandQuery(string name, string path, int code, string value);

        void CommandRun(string name, string path, string value);

        void CommandReset();

        void CommandExecute(string name, string path, int code, string value);

        void CommandSetting(int code, string description);

        void CommandOption(string name, string value);

        void CommandPrepare(string name, string path, string oldValue, string newValue);

        void CommandBind(string name, string path, string value);

        void CommandTarget(string name, string path, string value);

        void CommandClose(string name);

        void CommandBatch(string name, string path, string oldValue, string newValue);

        void CommandDetails(int code, string name, int size, string type, string path, string owner, string time, int flags);
    }

    /// <summary>
    /// Same three shapes as IFileChunkSink and IFileChunkSource: status, raw bytes, and a
    /// seven-argument record without a time string.
    /// </summary>
    internal interface IQueryResult
    {
        void ResultStatus(int code, string description);

        void ResultBlock(byte[] data);

        void ResultRecord(int code, string name, int size, string type, string path, string owner, int flags);
    }

    /// <summary>
    /// Follows the IFileWriter template. BuildText takes a single text string in the slot where
    /// that template has RemoveFile's name.
    /// </summary>
    internal interface IQueryBuilder
    {
        void BuildSelect(string name, string path, int code, string value);

        void BuildFrom(string name, string path, string value);

        void BuildReset();

        void BuildWhere(string name, string path, int code, string value);

        void BuildLimit(int code, string description);

        void BuildOrder(string name, string value);

        void BuildJoin(string name, string path, string oldValue, string newValue);

        void BuildGroup(string name, string path, string value);

        void BuildHaving(string name, string path, string value);

        void BuildText(string text);

        void BuildUnion(string name, string path, string oldValue, string newValue);

        void BuildDetails(int code, string name, int size, string type, string path, string owner, string time, int flags);
    }

    /// <summary>
    /// Several members share lists. FilterByIndex, FilterByKey and FilterByOwner take (string,
    /// string, bool, int[], string[]); FilterBySet and FilterByTag take (string, string, bool,
    /// string[], int[], string[]); FilterByRange and FilterByScope take (string, string, string,
    /// bool, int[], string[]). In each case the array lengths are not tied together by the types.
    /// </summary>
    internal interface IFilterSet
    {
        void FilterByValues(string name, string path, string value, string[] values);

        void FilterClear(string name);

        void FilterByFlags(string name, int code, bool[] flags);

        void FilterByRange(string name, string path, string value, bool flag, int[] codes, string[] values);

        void FilterByIndex(string name, string path, bool flag, int[] codes, string[] values);

        void FilterByGroup(string name, string path, string value, bool flag, string[] names, string[] types, int[] codes, string[] values);

        void FilterByKey(string name, string path, bool flag, int[] codes, string[] values);

        void FilterRemove(string name);

        /// <summary>
        /// page and size are separate ints passed between two strings. The signature puts no range
        /// on either.
        /// </summary>
        void FilterByPage(string name, string path, int page, int size, string value);

        void FilterByCode(string name, int code, string value);

        void FilterByOwner(string name, string path, bool flag, int[] codes, string[] values);

        /// <summary>
        /// stamp is a long, unlike the int codes elsewhere in this interface.
        /// </summary>
        void FilterByStamp(string name, string path, long stamp, bool flag, string[] names, int[] codes, string[] values);

        void FilterBySet(string name, string path, bool flag, string[] names, int[] codes, string[] values);

        void FilterByTag(string name, string path, bool flag, string[] names, int[] codes, string[] values);

        void FilterByScope(string name, string path, string value, bool flag, int[] codes, string[] values);

        /// <summary>
        /// Three bools in a row after the long stamp. Swapping them still builds, so callers must
        /// keep their order.
        /// </summary>
        void FilterByFlagsSet(string name, string path, long stamp, bool first, bool second, bool third, string[] names, int[] codes, string[] values);

        void FilterByLabel(string name, int code, string path, string value);

        void FilterByName(string name, int code, string value);

        void FilterByBlock(string name, byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void FilterByList(string name, string path, string value, int[] codes, string[] names, string[] values, string[] types);

        void FilterPairs(string name, string value);

        void FilterByCount(string name, string path, int count);

        void FilterByChunk(string name, string path, int code, long offset, byte[] data);

        void FilterByDetails(string name, string path, int code, string type, string value, string[] names, string[] values, bool[] flags);
    }

    /// <summary>
    /// Same (int, string) and (long, int) lists as IProgressSink, so one progress implementation
    /// can satisfy both.
    /// </summary>
    internal interface IQueryCounter
    {
        void CounterStatus(int code, string description);

        void CounterAdd(long bytes, int percent);
    }

    /// <summary>
    /// Follows the IFileWriter template. PlanReset is the parameterless slot and PlanName takes a
    /// single name.
    /// </summary>
    internal interface IQueryPlanner
    {
        void PlanQuery(string name, string path, int code, string value);

        void PlanTable(string name, string path, string value);

        void PlanReset();

        void PlanStep(string name, string path, int code, string value);

        void PlanStatus(int code, string description);

        void PlanAlias(string name, string value);

        void PlanOrder(string name, string path, string oldValue, string newValue);

        void PlanSelect(string name, string path, string value);

        void PlanOutput(string name, string path, string value);

        void PlanName(string name);

        void PlanNode(string name, string path, string oldValue, string newValue);

        void PlanDetails(int code, string name, int size, string type, string path, string owner, string time, int flags);
    }

    /// <summary>
    /// ScheduleRepeat takes its interval as a long, while ScheduleCancel and ScheduleRetry identify
    /// an entry by an int code only.
    /// </summary>
    internal interface IScheduler
    {
        void ScheduleAt(string name, int code, string value);

        void ScheduleRepeat(string name, string path, bool flag, long interval, string value);

        void ScheduleCancel(int code);

        void ScheduleStatus(int code, string description);

        void ScheduleNote(int code, string description);

        void ScheduleBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void ScheduleRemove(string name);

        void ScheduleRetry(int code);

        void ScheduleChunk(int direction, long bytesTransferred, int percentDone, byte[] data);
    }

    /// <summary>
    /// PoolStatus and PoolBlock have the same parameter lists as IPoolDispatch's two members.
    /// PoolChunk and PoolFlagBlock use the shared chunk and certificate-style lists.
    /// </summary>
    internal interface IConnectionPool2
    {
        void PoolStatus(int code, string description);

        void PoolAcquire(int code, string description);

        void PoolRelease(int code);

        void PoolLabel(int code, string description);

        void PoolPair(string name, string value);

        void PoolBlock(string name, byte[] data);

        void PoolConnect(string name, string path, string type, string owner, string value, bool flag);

        void PoolFlagBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void PoolName(string name);

        void PoolClose(int code);

        void PoolChunk(int direction, long bytesTransferred, int percentDone, byte[] data);
    }

    internal interface IPoolTicket
    {
        void TicketStatus(int code, string description);
    }

    /// <summary>
    /// Both members match IConnectionPool2.PoolStatus and PoolBlock exactly, so a pool
    /// implementation can satisfy this interface by forwarding.
    /// </summary>
    internal interface IPoolDispatch
    {
        void DispatchStatus(int code, string description);

        void DispatchBlock(string name, byte[] data);
    }

    /// <summary>
    /// Sync members reuse the shared range, chunk and certificate-style lists. SyncFull puts text
    /// before size, the reverse of IServiceCommands.CommandFull.
    /// </summary>
    internal interface ISyncSession
    {
        void SyncFile(string name, string path, bool flag, string value, int code);

        void SyncStatus(int code);

        void SyncLabel(int code, string description);

        void SyncFlags(int first, int second, bool[] flags);

        void SyncPair(string name, string value);

        void SyncTriple(int code, string name, string value);

        void SyncRecord(string name, int code, int size, string type, string value, bool flag);

        void SyncRange(int direction, long offset, long total, int percent);

        void SyncFull(string name, string path, string type, string owner, int code, string time, string value, string text, long size, bool flag);

        /// <summary>
        /// Mixes a bool and two ints at the end; code and size are both ints and can be swapped
        /// without a build error.
        /// </summary>
        void SyncCheck(string name, string path, string value, bool flag, int code, int size);

        void SyncBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void SyncName(string name);

        void SyncCode(int code);

        void SyncChunk(int direction, long bytesTransferred, int percentDone, byte[] data);
    }

    /// <summary>
    /// TimerSet takes the interval as a long and a code as an int, the same (long, int) shape as
    /// IProgressSink.ReportBytes.
    /// </summary>
    internal interface ITimer
    {
        void TimerStatus(int code, string description);

        void TimerSet(long interval, int code);
    }

    /// <summary>
    /// RetryCount takes a plain int. The range, chunk and certificate-style members reuse the
    /// shared lists.
    /// </summary>
    internal interface IRetryPolicy
    {
        void RetryCount(int count);

        void RetryLabel(int code, string description);

        void RetryFlags(int first, int second, bool[] flags);

        void RetryPair(string name, string value);

        void RetryTriple(int code, string name, string value);

        void RetryRange(int direction, long offset, long total, int percent);

        /// <summary>
        /// Orders its ten parameters as name, path, type, code, owner, size, count, value, text,
        /// flag. This differs from both CommandFull and SyncFull, so argument lists cannot be
        /// copied between them.
        /// </summary>
        void RetryFull(string name, string path, string type, int code, string owner, long size, int count, string value, string text, bool flag);

        void RetryDetails(string name, string path, string type, string owner, int code, int size, string value);

        void RetryBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void RetryName(string name);

        void RetryCode(int code);

        void RetryChunk(int direction, long bytesTransferred, int percentDone, byte[] data);
    }

    /// <summary>
    /// A single-method visitor over ODataEntry; an implementation receives each entry through
    /// Visit.
    /// </summary>
    internal interface IVisitor
    {
        void Visit(ODataEntry entry);
    }

    /// <summary>
    /// FlushBuffer takes a buffer argument, unlike the parameterless flush members on other
    /// interfaces here.
    /// </summary>
    internal interface IBufferSink
    {
        void WriteBuffer(byte[] buffer);

        void FlushBuffer(byte[] buffer);

        void BufferStatus(int code, string description);
    }

    internal interface ICounterSink
    {
        void CountBytes(long bytes, int percent);
    }

    /// <summary>
    /// Follows the (buffer, offset, count) order of Stream.Read but returns void. The caller
    /// receives no count of bytes filled.
    /// </summary>
    internal interface IReadableBuffer
    {
        void ReadBuffer(byte[] buffer, int offset, int count);
    }

    internal interface IBufferedStream : IDataReceiver
    {
        void BufferList(int code, string[] values);
    }

    /// <summary>
    /// ChainBuffer accepts any IReadableBuffer, including another IChainedBuffer, so buffers can be
    /// linked into chains of any length. Nothing in the signature stops a buffer being chained to
    /// itself.
    /// </summary>
    internal interface IChainedBuffer : IReadableBuffer
    {
        void ChainBuffer(IReadableBuffer next);
    }

    /// <summary>
    /// Returns ticks as a long; the unit is whatever the implementation uses.
    /// </summary>
    internal interface ITickSource
    {
        long GetTicks();
    }

    /// <summary>
    /// Each member has a same-typed counterpart in IReader, for example WriteInt with ReadInt,
    /// WriteHalf with ReadHalf over float, and WriteDecimal with ReadDecimal over double. IReader
    /// adds ReadBool, which has no writer here.
    /// </summary>
    internal interface IWriter
    {
        void WriteInt(int value);

        void WriteSmallInt(int value);

        /// <summary>
        /// Takes an int, so any narrowing to a single byte happens inside the implementation, not
        /// in the signature.
        /// </summary>
        void WriteByteValue(int value);

        void WriteShort(int value);

        void WriteLong(long value);

        void WriteFloat(float value);

        void WriteDouble(double value);

        /// <summary>
        /// The parameter is a signed int, so an unsigned value above 2,147,483,647 can only be
        /// passed after an unchecked cast. For example, (int)3000000000u gives -1,294,967,296.
        /// </summary>
        void WriteUInt(int value);

        void WriteUShort(int value);

        void WriteSByte(int value);

        /// <summary>
        /// Likewise takes a signed long, so an unsigned 64-bit value above long.MaxValue must be
        /// passed after an unchecked cast.
        /// </summary>
        void WriteULong(long value);

        void WriteHalf(float value);

        /// <summary>
        /// Takes a double, so a C# decimal must be converted first. Digits beyond double's roughly
        /// 15 to 17 significant digits are lost in that conversion.
        /// </summary>
        void WriteDecimal(double value);

        void WriteBytes(byte[] value);

        /// <summary>
        /// The only write member with a result. The encoding is chosen per call, so text
        /// round-trips only if ReadText is given the same Encoding and the right length.
        /// </summary>
        int WriteText(string text, Encoding encoding);
    }

    /// <summary>
    /// Reports a single int length with no arguments.
    /// </summary>
    internal interface ILengthProvider
    {
        int GetLength();
    }

    internal interface IReader
    {
        bool ReadBool();

        int ReadSmallInt();

        int ReadByteValue();

        int ReadShort();

        int ReadInt();

        long ReadLong();

        float ReadFloat();

        double ReadDouble();

        int ReadUInt();

        int ReadUShort();

        int ReadSByte();

        long ReadULong();

        float ReadHalf();

        double ReadDecimal();

        /// <summary>
        /// Needs the count from the caller, because WriteBytes takes only the array. A format
        /// written with WriteBytes must let the reader learn that length in some other way, such as
        /// from a value read earlier.
        /// </summary>
        byte[] ReadBytes(int count);

        /// <summary>
        /// Takes the length up front together with the Encoding. A mismatch with how the text was
        /// written yields different text.
        /// </summary>
        string ReadText(int length, Encoding encoding);
    }

    /// <summary>
    /// Extends the EvdeFen.Sql IResultSet with members that take column descriptions, take batches
    /// of rows as ItemList&lt;IValueList&gt;, report whether more rows remain, and mark completion.
    /// </summary>
    internal interface IResultSetHandler : EvdeFen.Sql.IResultSet
    {
        void HandleColumns(ColumnInfo[] columns);

        /// <summary>
        /// Rows arrive as the same ItemList&lt;IValueList&gt; type that IQueryPlan.GetPlanRows,
        /// IRowFilter.GetFilteredRows and IValueSource return.
        /// </summary>
        void HandleRows(ItemList<IValueList> rows);

        bool HasMoreRows();

        void CompleteRows();
    }

    /// <summary>
    /// A single key-to-int setter.
    /// </summary>
    internal interface IKeyValueSink
    {
        void SetKeyValue(string key, int value);
    }

    /// <summary>
    /// Extends IValueNode but not IItem. The node types that also need item behaviour (IJoinedNode,
    /// IJoinNode, IQueryNode, IJoinedRow) add IItem themselves.
    /// </summary>
    internal interface IRowNode : IValueNode
    {
        string GetRowName();

        IRowNode GetRowParent();

        /// <summary>
        /// Takes two IJoinedNode values, and IJoinedNode extends IRowNode. The interfaces therefore
        /// refer to each other, and a node can hold other nodes of the same family, as
        /// GetRowChildren also shows.
        /// </summary>
        void LinkRows(IJoinedNode left, IJoinedNode right);

        ItemList<IJoinedNode> GetRowChildren();

        /// <summary>
        /// Nine parameterless bool queries run from IsRowNull through IsRowOpen. The contract does
        /// not make any of them exclusive of the others.
        /// </summary>
        bool IsRowNull();

        bool IsRowEmpty();

        bool IsRowValid();

        bool IsRowLocked();

        bool IsRowVisible();

        bool IsRowDirty();

        bool IsRowNew();

        bool IsRowDeleted();

        bool IsRowOpen();

        void SetRowSource(DN source);

        string GetRowAlias();

        string GetRowText();

        int GetRowCount();

        /// <summary>
        /// SetRowIndex has a matching GetRowIndex, but SetRowPosition has no getter, so a position
        /// once set cannot be read back through this interface.
        /// </summary>
        void SetRowIndex(int index);

        int GetRowIndex();

        void SetRowPosition(int position);

        /// <summary>
        /// Takes a row and a column position as two ints, so swapping them still builds.
        /// </summary>
        ColumnInfo GetRowColumn(int row, int column);

        void BindRowContext(IQueryContext context);

        IItem GetRowValue(IValueList values);

        IItem FindRowValue(IValueList values);

        IRowNode[] GetRowNodes();

        /// <summary>
        /// Returns a bool, whereas IItem.CompareItem returns an int. Both take the query context,
        /// so results can depend on it.
        /// </summary>
        bool CompareRow(IRowNode other, IQueryContext context);

        void AddRowItem(IItem item);

        IItem GetRowItem();

        void ClearRowItems();
    }

    /// <summary>
    /// Adds only SetJoinTable, which takes the same SqlTable type as IJoinNode.SetJoinSource.
    /// </summary>
    internal interface IJoinedRow : IJoinNode, IJoinedNode, IRowNode, IValueNode, IItem
    {
        void SetJoinTable(SqlTable table);
    }

    /// <summary>
    /// Passed to CompareItem, CompareRow, CompareRowList, GetFilteredRows and BindRowContext and
    /// returned by IRowComparer.GetComparerContext. Comparison, filtering and binding results can
    /// therefore depend on which context is supplied.
    /// </summary>
    internal interface IQueryContext
    {
        Dj GetContextSource();

        IDataSession GetContextStore();

        QueryParameterCollection GetContextParameters();

        int GetContextDepth();

        bb GetContextScope();

        hr GetContextResult();

        QueryParameter GetContextParameter(string name);

        SqlTable GetContextTable();

        XL GetContextColumns();

        sC GetContextState();

        /// <summary>
        /// The bool picks between two SessionSettings results, in the same way GetContextConverter
        /// picks between two IValueConverter results.
        /// </summary>
        SessionSettings GetContextFormat(bool alternate);

        IValueConverter GetContextConverter(bool alternate);

        bool IsContextOpen();

        DT GetContextEvaluator();

        IRowComparer GetContextFilter();

        bool IsContextStrict();

        /// <summary>
        /// A settable busy flag exposed as two separate calls. Checking it and then setting it are
        /// two steps, not one atomic operation.
        /// </summary>
        bool IsContextBusy();

        void SetContextBusy(bool busy);

        /// <summary>
        /// Takes a subquery expression and a scope object; results go wherever the implementation
        /// places them, since it returns void.
        /// </summary>
        void ResolveSubQuery(SqlSubQueryExpression subQuery, Gs scope);

        bool IsContextClosed();

        bool IsContextReady();
    }

    /// <summary>
    /// HasValue checks one object and HasValues a whole ItemList&lt;object&gt;. Items are passed as
    /// object, so value types are boxed on the way in.
    /// </summary>
    internal interface IValueNode
    {
        void SetValue(object value);

        bool HasValue(object value);

        bool HasValues(ItemList<object> values);
    }

    /// <summary>
    /// The base of the item hierarchy: record lists, cursors and the join and query node types
    /// extend it, and value lists hold it. GetItemHash is its own member, separate from
    /// object.GetHashCode.
    /// </summary>
    internal interface IItem
    {
        object GetItemValue();

        void SetItemValue(object value);

        void SetItemKey(object key);

        bool IsItemEmpty();

        /// <summary>
        /// Returns an int and takes a query context, so ordering between two items can depend on
        /// that context.
        /// </summary>
        int CompareItem(IItem other, IQueryContext context);

        int GetItemHash();

        int GetItemLength();
    }

    /// <summary>
    /// Each member turns a name into a number: three return int and ResolveLongName returns long.
    /// </summary>
    internal interface INameResolver
    {
        int ResolveIntName(string name);

        long ResolveLongName(string name);

        int ResolveCodeName(string name);

        int ResolvePathName(string name);
    }

    /// <summary>
    /// CompareRowList follows the context-passing pattern of IItem.CompareItem. CloneRowList and
    /// AppendRowList parallel IValueList's CloneValues and AppendValues but are typed to IRowList.
    /// </summary>
    internal interface IRowList : IValueList, System.Collections.Generic.IList<IItem>, System.Collections.Generic.ICollection<IItem>, System.Collections.Generic.IEnumerable<IItem>, System.Collections.IEnumerable
    {
        int CompareRowList(IRowList other, IQueryContext context);

        IRowList CloneRowList();

        void AppendRowList(IRowList other);
    }

    /// <summary>
    /// Adds its own members on top of IList&lt;IItem&gt;: GetValueCount and GetValueAt sit beside
    /// the inherited Count and indexer, AddValue beside Add, and RemoveValueAt beside RemoveAt. An
    /// implementer supplies both sets.
    /// </summary>
    internal interface IValueList : System.Collections.Generic.IList<IItem>, System.Collections.Generic.ICollection<IItem>, System.Collections.Generic.IEnumerable<IItem>, System.Collections.IEnumerable
    {
        int GetValueCount();

        int GetValueCapacity();

        IItem GetValueAt(int index);

        void AddValue(IItem item);

        /// <summary>
        /// Takes only the item, unlike IList&lt;IItem&gt;.Insert, which also needs a position.
        /// </summary>
        void InsertValue(IItem item);

        IValueList CloneValues();

        void AppendValues(IValueList values);

        /// <summary>
        /// A separate size query next to count and capacity; the signature does not tie it to
        /// either.
        /// </summary>
        int GetValueSize();

        void RemoveValueAt(int index);
    }

    /// <summary>
    /// Single accessor for the name resolver. IQueryPlan extends this interface, and IQueryRunner
    /// gets it through that route.
    /// </summary>
    internal interface IQueryProvider
    {
        INameResolver GetNameResolver();
    }

    /// <summary>
    /// Keeps the join kind as a plain int through GetJoinKind and SetJoinKind, whereas
    /// IQueryPlan.GetPlanJoinType returns a JoinType. GetJoinParent and SetJoinParent link join
    /// nodes into parent chains.
    /// </summary>
    internal interface IJoinNode : IJoinedNode, IRowNode, IValueNode, IItem
    {
        SqlTable GetJoinTable();

        void SetJoinSource(SqlTable table);

        string GetJoinAlias();

        SqlExpression GetJoinLeft();

        SqlExpression GetJoinRight();

        bool IsJoinOuter();

        void SetJoinKind(int kind);

        int GetJoinKind();

        void SetJoinColumn(int index, ColumnInfo column);

        void SetJoinRow(IRowNode row);

        void SetJoinParent(IJoinNode parent);

        void SetJoinOuter(bool outer);

        IJoinNode GetJoinParent();

        /// <summary>
        /// Takes an index and a GA value and returns another IJoinNode, so conditions are reached
        /// as nodes of the same type.
        /// </summary>
        IJoinNode GetJoinCondition(int index, GA condition);

        int GetJoinCount();

        GA GetJoinScope();

        /// <summary>
        /// Returns a TextBuilder2, so further calls can be chained on the result.
        /// </summary>
        TextBuilder2 ApplyJoin(TextBuilder2 builder);
    }

    /// <summary>
    /// The total is stored and read through its own getter and setter. Nothing in the contract ties
    /// it to the number of entries GetJoins returns.
    /// </summary>
    internal interface IJoinCollection
    {
        int GetJoinTotal();

        void SetJoinTotal(int total);

        void AddJoin(IJoinNode join);

        ItemList<IJoinNode> GetJoins();
    }

    /// <summary>
    /// As an IComparer&lt;XN&gt;, an implementation can be handed to any .NET API that takes that
    /// comparer, such as List&lt;XN&gt;.Sort or Array.Sort. GetComparerContext exposes an
    /// IQueryContext alongside it.
    /// </summary>
    internal interface IRowComparer : System.Collections.Generic.IComparer<XN>
    {
        IQueryContext GetComparerContext();
    }

    /// <summary>
    /// Collects messages one string at a time and can be cleared.
    /// </summary>
    internal interface IMessageSink
    {
        void SinkMessage(string message);

        void ClearMessages();
    }

    /// <summary>
    /// String in, string out.
    /// </summary>
    internal interface ITextTransform
    {
        string TransformText(string text);
    }

    /// <summary>
    /// ReportError pairs a code and a byte array with an MIRORELException, while IErrorLog.LogError
    /// pairs them with a fatal flag instead.
    /// </summary>
    internal interface IErrorSink
    {
        void ReportError(int code, byte[] data, MIRORELException exception);

        void ReportErrorText(string text);
    }

    /// <summary>
    /// Returns rows as ItemList&lt;IValueList&gt;, the type IResultSetHandler.HandleRows consumes.
    /// </summary>
    internal interface IValueSource
    {
        ItemList<IValueList> GetValueSource();
    }

    /// <summary>
    /// SeekItem returns an IItemCursor, so a seek can be followed directly by GetCursorIndex or
    /// IsCursorAtEnd on the result.
    /// </summary>
    internal interface IItemCursor : IItem
    {
        IItemCursor SeekItem(int index);

        int GetCursorIndex();

        bool IsCursorAtEnd();
    }

    /// <summary>
    /// IQueryPlan already extends IQueryProvider, so listing it again adds nothing. RunQuery
    /// delivers results through the handler argument instead of a return value.
    /// </summary>
    internal interface IQueryRunner : IQueryPlan, IQueryProvider
    {
        void RunQuery(IResultSetHandler handler);
    }

    /// <summary>
    /// GetFilteredRows takes a query context, and SetFilteredRows takes row nodes instead of value
    /// lists, so the setter and getter work on different element types.
    /// </summary>
    internal interface IRowFilter : IRowNode, IValueNode
    {
        IItem FilterRowPair(IValueList left, IValueList right, int index);

        void FilterRowAt(IValueList values, int index);

        ItemList<IValueList> GetFilteredRows(IQueryContext context);

        void SetFilteredRows(ItemList<IRowNode> rows);

        bool IsFilterEmpty();
    }

    /// <summary>
    /// Its two members have the same names and parameter lists as IItemReceiver's, and SinkContext
    /// also matches IContextReceiver. A class implementing all three can satisfy them with one pair
    /// of public methods.
    /// </summary>
    internal interface IContextSink
    {
        void SinkContext(MIRORELContext context);

        void SinkItems(ItemList<MIRORELItem> items);
    }

    /// <summary>
    /// LogError takes a bool fatal flag, while LogException takes a System.Exception. Both are
    /// keyed by an int code.
    /// </summary>
    internal interface IErrorLog
    {
        void ClearErrors();

        void LogError(int code, byte[] data, bool fatal);

        void LogException(int code, Exception exception);
    }

    /// <summary>
    /// Reuses many of the shared shapes: (int, string) status calls, name pairs, certificate-style
    /// blocks and a chunk taking (code, data, offset, count).
    /// </summary>
    internal interface IDataCommands
    {
        void DataStatus(int code, string description);

        void DataScheduleAt(string name, int code, string value);

        void DataNote(int code, string description);

        void DataState(int code, string description);

        void DataPair(string name, string value);

        void DataTriple(int code, string name, string value);

        void DataFlags(string name, bool[] flags);

        void DataRecord(string name, string path, string type, string owner, string value, bool flag);

        void DataBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept);

        void DataRemove(string name);

        void DataRetry(int code);

        void DataCancel(int code);

        void DataLookup(string name, int code, string value);

        /// <summary>
        /// Follows the (buffer, offset, count) order after the code, unlike the shared chunk list
        /// with direction and percent.
        /// </summary>
        void DataChunk(int code, byte[] data, int offset, int count);
    }

    /// <summary>
    /// Accepts record names, text and keys one string at a time, and ClearRecords empties them.
    /// </summary>
    internal interface IRecordSink
    {
        void SinkRecordName(string name);

        void ClearRecords();

        void SinkRecordText(string text);

        void SinkRecordKey(string key);
    }

    /// <summary>
    /// Same SinkContext signature as IContextSink and IItemReceiver.
    /// </summary>
    internal interface IContextReceiver
    {
        void SinkContext(MIRORELContext context);
    }

    /// <summary>
    /// SinkJoinNamed adds a name string to the same TextBuilder2 argument that SinkJoin takes.
    /// </summary>
    internal interface IJoinSink
    {
        void SinkJoin(TextBuilder2 builder);

        void SinkJoinNamed(TextBuilder2 builder, string name);
    }

    /// <summary>
    /// flags is an array, so the implementation can set elements the caller then sees. state is an
    /// object, so value types are boxed.
    /// </summary>
    internal interface ILogWriter
    {
        void WriteLog(ILogger logger, byte[] data, object state, bool[] flags);

        bool IsLogOpen();
    }

    /// <summary>
    /// Identical in members to IContextSink.
    /// </summary>
    internal interface IItemReceiver
    {
        void SinkContext(MIRORELContext context);

        void SinkItems(ItemList<MIRORELItem> items);
    }

    /// <summary>
    /// Start and end both take an MIRORELContext; the contract itself does not pair them.
    /// </summary>
    internal interface IOperationSink
    {
        void StartOperation(MIRORELContext context);

        void EndOperation(MIRORELContext context);
    }

    /// <summary>
    /// WriteStreamBytes writes a whole array and WriteStreamRange a slice in Stream.Write order.
    /// ITextWriter has the same four-member layout over char arrays.
    /// </summary>
    internal interface IStreamWriter
    {
        void WriteStreamBytes(byte[] data);

        void WriteStreamRange(byte[] buffer, int offset, int count);

        void FlushStream();

        void CloseStream();
    }

    /// <summary>
    /// Single char-slice writer in (buffer, offset, count) order.
    /// </summary>
    internal interface ICharWriter
    {
        void WriteChars(char[] buffer, int offset, int count);
    }

    internal interface ITextSink
    {
        void SinkText(string text);
    }

    internal interface ITextWriter
    {
        void WriteCharBuffer(char[] buffer);

        void WriteCharRange(char[] buffer, int offset, int count);

        void FlushText();

        void CloseText();
    }

    /// <summary>
    /// Returns a string instead of a bool, so a match result comes back as text.
    /// </summary>
    internal interface ITextMatcher
    {
        string MatchText(string text, string pattern);
    }

    /// <summary>
    /// Single byte-slice writer in Stream.Write order.
    /// </summary>
    internal interface IRangeWriter
    {
        void WriteRange(byte[] buffer, int offset, int count);
    }

    /// <summary>
    /// IsJoinedNode and IsJoinedDone are the only members it adds to the row, value and item bases.
    /// </summary>
    internal interface IJoinedNode : IRowNode, IValueNode, IItem
    {
        bool IsJoinedNode();

        bool IsJoinedDone();
    }

    /// <summary>
    /// HandleConnection receives the context, connection and item together; ReleaseConnection takes
    /// no arguments.
    /// </summary>
    internal interface IConnectionHandler
    {
        void HandleConnection(MIRORELContext context, IDataConnection connection, MIRORELItem item);

        void ReleaseConnection();
    }

    /// <summary>
    /// SetPlanParent takes another IQueryPlan, so plans can be linked into parent chains.
    /// SetPlanOpen and IsPlanOpen form a flag pair.
    /// </summary>
    internal interface IQueryPlan : IQueryProvider
    {
        void PlanRange(int first, int second, int third, int fourth);

        IValueSource GetPlanSource();

        int GetPlanCount();

        void PlanColumns(DI source, int index, ColumnInfo[] columns);

        void SetPlanOpen(bool open);

        void SetPlanParent(IQueryPlan parent);

        /// <summary>
        /// PlanFlag and SetPlanFlag share the bool-in, bool-out signature, so only the name
        /// separates them.
        /// </summary>
        bool PlanFlag(bool flag);

        /// <summary>
        /// Takes and returns ItemList&lt;IValueList&gt;, so the result can be fed into the next
        /// call of the same kind.
        /// </summary>
        ItemList<IValueList> PlanRows(ItemList<IValueList> rows);

        ItemList<IValueList> GetPlanRows();

        int GetPlanLength();

        ColumnInfo[] GetPlanColumns();

        bool SetPlanFlag(bool flag);

        bool IsPlanOpen();

        bool IsPlanDone();

        void WatchNextPage(INextPageWatcher watcher);

        IValueList GetPlanValue(IValueList values);

        void SetPlanTable(SqlTable table);

        JoinType GetPlanJoinType();
    }

    /// <summary>
    /// Generic over result and key. The source is a De over the same TKey, so the type checker ties
    /// the key type to the source's type argument.
    /// </summary>
    internal interface IGenericFinder<TResult, TKey>
    {
        TResult FindGeneric(De<TKey> source, TKey key);
    }

    /// <summary>
    /// ClearRowValues, GetRowValues and AddRowValues work on IValueList, so rows here are lists of
    /// items.
    /// </summary>
    internal interface IRowValueList : IValueList, System.Collections.Generic.IList<IItem>, System.Collections.Generic.ICollection<IItem>, System.Collections.Generic.IEnumerable<IItem>, System.Collections.IEnumerable
    {
        void ClearRowValues();

        IValueList GetRowValues();

        void AddRowValues(IValueList values);

        /// <summary>
        /// Redeclares GetHashCode. Every class inherits a public GetHashCode from object, so any
        /// implementing class satisfies this member without writing one, and calls through the
        /// interface reach that class's override if it has one.
        /// </summary>
        int GetHashCode();

        int GetRowValueCount();
    }

    /// <summary>
    /// ReceiveErrorItem and ReceiveItemError both take a single MIRORELItem, so only the member
    /// name tells them apart.
    /// </summary>
    internal interface IErrorReceiver
    {
        void ReceiveError(MIRORELContext context);

        void ReceiveErrorItem(MIRORELItem item);

        void ReceiveItemError(MIRORELItem item);

        bool HasErrors();

        bool HasWarnings();

        bool HasNotices();

        void ClearErrorContext(MIRORELContext context);
    }

    internal interface IColumnReader
    {
        bool HasColumnValue();

        /// <summary>
        /// Returns object, so callers cast the value and value types arrive boxed.
        /// </summary>
        object ReadColumnValue(IResultSet resultSet, int index);

        string ReadColumnName(IResultSet resultSet);

        ColumnInfo GetColumnInfo();
    }

    /// <summary>
    /// Format, nullable and key queries sit alongside lookups that take SqlColumn and SqlCrossApply
    /// arguments.
    /// </summary>
    internal interface IColumnFormatter
    {
        void SetColumnFormat(bool format);

        bool IsColumnNullable();

        bool IsColumnKey();

        string FormatColumnName(string name);

        SqlColumnDefinition GetColumnDefinition(SqlColumn column);

        bool IsCrossApply(SqlCrossApply crossApply);
    }

    /// <summary>
    /// Binds an SqlCriteria to an XoI target and returns nothing.
    /// </summary>
    internal interface ICriteriaBinder
    {
        void BindCriteria(XoI target, SqlCriteria criteria);
    }

    /// <summary>
    /// CanResolveOperation takes a connection, while GetOperationA and GetOperationB take no
    /// arguments.
    /// </summary>
    internal interface IOperationResolver
    {
        bool CanResolveOperation(IDataConnection connection);

        MIRORELOperation GetOperationA();

        MIRORELOperation GetOperationB();
    }

    internal interface IOperationStarter
    {
        void StartOperationNow();
    }

    /// <summary>
    /// Four getter/setter pairs: name, kind, column and a list of names.
    /// </summary>
    internal interface IColumnSource
    {
        string GetSourceName();

        /// <summary>
        /// The kind type is nested in ProviderUtilities.
        /// </summary>
        ProviderUtilities.FieldKind GetSourceKind();

        ColumnInfo GetSourceColumn();

        ItemList<string> GetSourceNames();

        void SetSourceName(string name);

        void SetSourceKind(ProviderUtilities.FieldKind kind);

        void SetSourceColumn(ColumnInfo column);

        void SetSourceNames(ItemList<string> names);
    }

    /// <summary>
    /// Maps an SqlTable to a ColumnSet.
    /// </summary>
    internal interface ITableLookup
    {
        ColumnSet LookupTable(SqlTable table);
    }

    internal interface IQueryFactory
    {
        PooledConnection CreateQuery(string name);
    }

    internal interface IColumnList
    {
        ColumnInfo[] GetColumns();
    }

    /// <summary>
    /// Builds an SqlCollection&lt;SqlColumn&gt; from metadata and an AdoStatement together.
    /// </summary>
    internal interface IMetadataBuilder
    {
        SqlCollection<SqlColumn> BuildMetadata(IDataMetadata metadata, AdoStatement statement);
    }

    /// <summary>
    /// Extends IDataConnection and ConnectionContract with option getters, format and evaluation
    /// accessors, logging calls and session state.
    /// </summary>
    internal interface IDataSession : IDataConnection, ConnectionContract
    {
        IDataAccess GetDataAccess();

        IDataAccess GetDataAccessAlt();

        CacheConnectionManager GetSessionState();

        CacheConnection2 OpenSession(bool create);

        StatementFactory GetSessionOptions();

        string GetConnectionProperty(string name);

        /// <summary>
        /// Each typed option getter takes a default of the same type as its result.
        /// </summary>
        bool GetBoolOption(string name, bool defaultValue);

        int GetIntOption(string name, int defaultValue);

        /// <summary>
        /// Returns object, unlike the typed DbOptions getters beside it, so callers must cast its
        /// result.
        /// </summary>
        object GetDbOption2(DbOptions option);

        string GetDbOptionText(DbOptions option, string defaultValue);

        string[] GetDbOptionList(DbOptions option, string[] defaultValue);

        bool GetDbOptionFlag(DbOptions option, bool defaultValue);

        int GetDbOptionNumber(DbOptions option, int defaultValue);

        bool HasOption(string name);

        string GetDateFormat();

        SourceDataTimeFormats GetSourceDateFormats();

        SessionSettings GetTimeFormat();

        SessionSettings GetTimeFormatAlt();

        IFunctionResolver GetFunctionResolver(SqlStatement statement);

        IQueryEvaluation GetQueryEvaluation();

        QueryResultState GetEvaluationContext();

        FormulaEvaluationContext GetFormulaContext();

        NormalizationOption GetNormalizationOption();

        IFormulaBuilder GetFormulaBuilder();

        /// <summary>
        /// Returns object for a requested System.Type, so the caller casts to that type.
        /// </summary>
        object GetTypedValue(System.Type type);

        /// <summary>
        /// Marked Obsolete without a message, so calls through this interface raise an
        /// obsolete-member warning at build time.
        /// </summary>
        [Obsolete]
        void ExecuteLegacy(string message, int level, string category, string detail);

        /// <summary>
        /// args is a params array: a call with no trailing arguments passes an empty array, while
        /// passing a single null passes a null array.
        /// </summary>
        void ExecuteWithArgs(int level, LogCategory category, string format, params object[] args);

        void ResetSession();

        void SetSessionValue(string name, string value, string scope);

        VariableDictionary<string, ColumnInfoCollection> GetStatementPlan(SqlStatement statement);

        ConnectionOptions GetSessionCache();

        /// <summary>
        /// Returns a uint, giving ids from 0 to 4,294,967,295.
        /// </summary>
        uint GetSessionId();

        IConnection GetSessionLimits();

        void CloseSessionLimits();

        BulkRowsManager GetSessionTimer();

        ItemList<string> GetSessionNames(string name);
    }

    /// <summary>
    /// GetRowSourceItems returns an ItemList&lt;MIRORELItem&gt;.
    /// </summary>
    internal interface IRowSource
    {
        void GetRowSourceName();

        ItemList<MIRORELItem> GetRowSourceItems();
    }

    /// <summary>
    /// ApplyRowSource takes an ExecutionContext, and GetRowSourceLabel returns a string.
    /// </summary>
    internal interface IRowSourceNamed
    {
        string GetRowSourceLabel();

        void ApplyRowSource(ExecutionContext context);
    }
}
