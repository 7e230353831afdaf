/*
 * Wraps an IResultSet as a DbDataReader. AdvanceRow prepares each result: it pre-reads the first
 * row, adds to the records-affected total, and rebuilds per-column type codes, unsigned flags and
 * a lower-case name-to-ordinal table from the metadata. Read hands out that pre-read row before
 * asking the result set for more. Value getters fetch from the result set with a type code and let
 * an optional IDataTypeExtension convert first; otherwise some codes pass through DataTypeSizing
 * helpers. Close raises the procedure-completed event for procedure results, calls closeHandler
 * once, and drops the result set, whose null value is what IsClosed checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions
{
    public abstract class ResultSetReader : System.Data.Common.DbDataReader
    {
        private IResultSet resultSet;

        /// <summary>
        /// Set once Read finds no more rows; EnsureReadable then rejects value access until
        /// AdvanceRow clears it again.
        /// </summary>
        private bool endOfData;

        /// <summary>
        /// Sum of the row counts of the results seen by AdvanceRow, or a negative value while the
        /// counts so far are unknown.
        /// </summary>
        private int recordsAffected;

        /// <summary>
        /// True when the last result reported a negative row count; the next AdvanceRow resets the
        /// total to 0 before adding to it.
        /// </summary>
        private bool rowsAffectedUnknown;

        /// <summary>
        /// True when AdvanceRow already moved the result set onto a first row.
        /// </summary>
        private bool hasPrefetchedRow;

        /// <summary>
        /// Whether that pre-read row still has to be returned; Read clears the flag so the row is
        /// handed out once.
        /// </summary>
        private bool prefetchPending = true;

        private string tableName;

        private int[] columnTypes;

        private bool[] unsignedColumns;

        /// <summary>
        /// Lower-cased column alias mapped to its ordinal, where the first occurrence wins; null
        /// until AdvanceRow sees metadata.
        /// </summary>
        private Hashtable ordinals;

        /// <summary>
        /// Flag set passed to FlagHelpers when the schema table is built.
        /// </summary>
        private int options = 0;

        /// <summary>
        /// A value of 1 means cancelled: Read throws and AdvanceRow stops pre-reading.
        /// </summary>
        private int cancelStatus;

        /// <summary>
        /// Invoked on the first Close that finds the reader open, then cleared.
        /// </summary>
        internal EventHandler closeHandler;

        private IDataTypeExtension typeExtension = null;

        /// <summary>
        /// Set once the procedure-completed event has been raised for this result set, so Close
        /// does not raise it a second time.
        /// </summary>
        private ISPResultSet procedureResultSet = null;

        private EventHandler procedureCompleted;

        /// <summary>
        /// Stores the result set without reading from it; AdvanceRow must run before column types,
        /// ordinals and values are usable.
        /// </summary>
        internal ResultSetReader(IResultSet resultSet, string tableName, int options)
        {
            this.resultSet = resultSet;
            this.tableName = tableName;
            this.options = options;
        }

        /// <summary>
        /// Finalizer disposes with true and swallows any exception, so Close also runs from the
        /// finalizer.
        /// </summary>
        ~ResultSetReader()
        {
            try
            {
                Dispose(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Errors from Close are swallowed, so the base dispose and the finalizer suppression still
        /// run; the base always receives true.
        /// </summary>
        protected sealed override void Dispose(bool disposing)
        {
            try
            {
                Close();
            }
            catch
            {
            }
            base.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override void Close()
        {
            // Raises the procedure completed event at most once, when the result set is a
            // procedure result and no completion was seen yet. It is skipped when no handler is
            // attached.
            if (resultSet is ISPResultSet && procedureResultSet == null)
            {
                procedureResultSet = (ISPResultSet)resultSet;
                this.procedureCompleted?.Invoke(procedureResultSet, new EventArgs());
            }
            // Once resultSet is null, a repeated Close does nothing here.
            if (!IsClosed())
            {
                if (closeHandler != null)
                {
                    closeHandler(this, EventArgs.Empty);
                    closeHandler = null;
                }
                try
                {
                    if (resultSet != null)
                    {
                        resultSet.Close();
                    }
                }
                finally
                {
                    // Cleared in finally, so the reader counts as closed even if the result set's
                    // Close throws.
                    resultSet = null;
                }
            }
        }

        public override bool NextResult()
        {
            IMultipleResultSet multipleResultSet = resultSet as IMultipleResultSet;
            if (IsClosed())
            {
                throw ErrorFactory.X(500, "Invalid attempt to call NextResult when reader is closed.");
            }
            if (resultSet is IMultipleResultSet)
            {
                // Moving to another result calls AdvanceRow, which pre-reads its first row and
                // rebuilds the column tables.
                if (multipleResultSet.NextResult())
                {
                    AdvanceRow();
                    return true;
                }
                // When a procedure result set with listeners has no result left, the completed
                // event is raised and recorded so Close will not raise it again.
                if (multipleResultSet is ISPResultSet && this.procedureCompleted != null)
                {
                    this.procedureCompleted.Invoke(resultSet, new EventArgs());
                    procedureResultSet = (ISPResultSet)multipleResultSet;
                    return false;
                }
                return false; 
            }
            return false;
        }

        public override bool Read()
        {
            if (cancelStatus == 1)
            {
                throw ErrorFactory2.d("Cancel", "The operation is cancelled!");
            }
            if (resultSet == null)
            {
                throw ErrorFactory.X(300, null, null);
            }
            // When the current inner result of a MultipleResultSet reports a non-negative row
            // count, the reader first moves on to the next result.
            if (resultSet is MultipleResultSet && (resultSet as MultipleResultSet).GetCurrentResultSet().GetRowsAffected() >= 0)
            {
                NextResult();
            }

            // After the end is reached, Read keeps returning false without touching the result set
            // until AdvanceRow resets the flag.
            if (this.endOfData)
            {
                return false;
            }
            // Example: after AdvanceRow pre-read a row, the first Read returns true without
            // moving, and the second Read calls Next. If no row was pre-read, Read calls Next
            // straight away.
            if (hasPrefetchedRow && prefetchPending)
            {
                prefetchPending = false;
                this.endOfData = false;
            }
            else
            {
                endOfData = !resultSet.Next();
            }
            return !endOfData;
        }
         
        public override IEnumerator GetEnumerator()
        {
            return new System.Data.Common.DbEnumerator(this);
        }

        public override string GetName(int ordinal)
        {
            // A result without metadata reports an empty name.
            if (resultSet.GetMetadata() == null)
            {
                return string.Empty;
            }
            return resultSet.GetMetadata()[ordinal].GetColumnAlias();
        }

        public override int GetOrdinal(string name)
        {
            // Lookup is case-insensitive through lower-casing. It returns -1 before any metadata
            // has been seen, and throws for a name that is not in the table.
            string key = name.ToLower();
            if (ordinals == null)
            {
                return -1;
            }
            else if (ordinals.ContainsKey(key))
            {
                return (int)ordinals[key];
            }
            else
            {
                throw ErrorFactory2.d("DataException", "The column [{0}] does not exist", name);
            }
        }

        public override DataTable GetSchemaTable()
        {
            try
            {
                // Any failure while building the table is rethrown as error 400, with the original
                // as its inner exception.
                return DataTypeSizing.j(resultSet.GetMetadata(), tableName, FlagHelpers.HasOption2(options) | FlagHelpers.HasOption4(options));
            }
            catch (Exception ex)
            {
                throw ErrorFactory.X(400, ex.Message, ex);
            }
        }

        public override object GetValue(int ordinal)
        {
            EnsureReadable();
            object value = resultSet.GetValue(ordinal);
            // A null raw value is reported as DBNull before any conversion.
            if (value == null)
            {
                return DBNull.Value;
            }
            int dataType = columnTypes[ordinal];
            // Codes 5 and 6 pass through DataTypeSizing.gM, 17 through gx and 9 through gK; other
            // values stay as fetched unless the steps below apply.
            switch (dataType)
            {
                case 5:
                case 6:
                    value = DataTypeSizing.gM(value);
                    break;
                case 17:
                    value = DataTypeSizing.gx(value);
                    break;
                case 9:
                    value = DataTypeSizing.gK(value);
                    break;
            }
            // An extension that accepts the column and code returns its own conversion, and the
            // unsigned handling below is skipped.
            if (typeExtension != null)
            {
                ColumnInfo columnInfo = resultSet.GetMetadata()[ordinal];
                if (typeExtension.CanConvertTo(columnInfo, dataType))
                {
                    return typeExtension.ConvertTo(value, columnInfo, dataType);
                }
            }
            // Columns flagged IsUnsigned that carry the Int16, Int32 or Int64 getter codes are
            // fetched again through the unsigned getters; for example, a stored Int16 of -1 comes
            // back as 65535.
            if (unsignedColumns[ordinal])
            {
                if (dataType == 10)
                {
                    return GetUInt16(ordinal);
                }
                if (dataType == 11)
                {
                    return GetUInt32(ordinal);
                }
                if (dataType == 12)
                {
                    return GetUInt64(ordinal);
                }
            }
            return value;
        }

        public override int GetValues(object[] values)
        {
            if (values == null)
            {
                throw new ArgumentNullException(ErrorFactory2.b("DataReader values are null."));
            }
            EnsureReadable();
            // Fills the smaller of the array length and FieldCount and returns it; for example, 3
            // slots for a 5-column row give 3.
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public override bool IsDBNull(int ordinal)
        {
            // Goes through GetValue, so it throws the same way when no row is available.
            return GetValue(ordinal) is DBNull;
        }

        public override Type GetFieldType(int ordinal)
        {
            return DataTypeSizing.gh(columnTypes[ordinal]);
        }

        public override string GetDataTypeName(int ordinal)
        {
            Type fieldType = GetFieldType(ordinal);
            if (fieldType != null)
            {
                // Returns the assembly-qualified name of the mapped CLR type, not a database type
                // name.
                return fieldType.AssemblyQualifiedName;
            }
            return null;
        }

        public override bool GetBoolean(int ordinal)
        {
            return GetTypedValue<bool>(ordinal, 3);
        }

        public override byte GetByte(int ordinal)
        {
            return GetTypedValue<byte>(ordinal, 2);
        }

        public override char GetChar(int ordinal)
        {
            // Fetched as text with the string code, and the first character is returned.
            return GetTypedValue<string>(ordinal, 16)[0];
        }

        public override DateTime GetDateTime(int ordinal)
        {
            return GetTypedValue<DateTime>(ordinal, 6);
        }

        public override decimal GetDecimal(int ordinal)
        {
            return GetTypedValue<decimal>(ordinal, 7);
        }

        public override double GetDouble(int ordinal)
        {
            return GetTypedValue<double>(ordinal, 8);
        }

        public override float GetFloat(int ordinal)
        {
            return GetTypedValue<float>(ordinal, 15);
        }

        public override Guid GetGuid(int ordinal)
        {
            // Fetches with the string code and parses the text. The extension is asked with code
            // 9, the same code that GetValue passes through gK.
            object value = resultSet.GetValue(ordinal, 16);
            if (value == null)
            {
                ThrowInvalidValue();
            }
            if (typeExtension != null)
            {
                ColumnInfo columnInfo = resultSet.GetMetadata()[ordinal];
                if (typeExtension.CanConvertTo(columnInfo, 9))
                {
                    return (Guid)typeExtension.ConvertTo(value, columnInfo, 9);
                }
            }
            try
            {
                return new Guid((string)value);
            }
            catch(Exception) 
            {
                // Any parse or cast failure becomes the invalid-value error; the return below is
                // never reached because ThrowInvalidValue always throws.
                ThrowInvalidValue();
                return Guid.Empty;
            }
        }

        public override short GetInt16(int ordinal)
        {
            return GetTypedValue<short>(ordinal, 10);
        }

        public ushort GetUInt16(int ordinal)
        {
            // Reinterprets the signed bits, so -2 becomes 65534.
            return (ushort)((ushort.MaxValue) & GetInt16(ordinal));
        }

        public override int GetInt32(int ordinal)
        {
            return GetTypedValue<int>(ordinal, 11);
        }

        public uint GetUInt32(int ordinal)
        {
            // Masks to 32 bits after widening, so -1 becomes 4294967295.
            return (uint)(0xFFFFFFFFu & GetInt32(ordinal));
        }

        public override long GetInt64(int ordinal)
        {
            return GetTypedValue<long>(ordinal, 12);
        }

        public ulong GetUInt64(int ordinal)
        {
            // Plain cast in an unchecked context, so -1 becomes 18446744073709551615.
            return (ulong)GetInt64(ordinal);
        }

        public override string GetString(int ordinal)
        {
            return GetTypedValue<string>(ordinal, 16);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            // The whole value is fetched as a byte array on every call; a null buffer only gets
            // its total length back.
            byte[] data = (byte[])resultSet.GetValue(ordinal, 1);
            if (data == null)
            {
                ThrowInvalidValue();
            }
            if (buffer == null)
            {
                return data.Length;
            }
            // bufferOffset must lie inside the buffer and bufferOffset plus length must fit in it;
            // otherwise IndexOutOfRangeException is thrown.
            if (bufferOffset >= buffer.Length || bufferOffset < 0)
            {
                throw new IndexOutOfRangeException("bufferOffset");
            }
            if (buffer.Length < bufferOffset + length)
            {
                throw new IndexOutOfRangeException("bufferOffset");
            }
            if (dataOffset < 0L)
            {
                throw new IndexOutOfRangeException("dataOffset");
            }
            // A request past the end is shortened. For 10 bytes, dataOffset 6 and length 8, 4
            // bytes are copied and 4 is returned; an offset at or beyond the end returns 0.
            if (data.Length < dataOffset + length)
            {
                length = (int)((long)data.Length - dataOffset);
            }
            if (length > 0)
            {
                Buffer.BlockCopy(data, (int)dataOffset, buffer, bufferOffset, length);
                return length;
            }
            return 0L;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            // A null buffer asks only for the total length of the text.
            if (buffer == null)
            {
                return GetString(ordinal).Length;
            }
            string text = GetString(ordinal);
            if (string.IsNullOrEmpty(text))
            {
                return 0L;
            }
            // Copies the smallest of the text left after dataOffset, the buffer room after
            // bufferOffset, and length. For example, text "hello", dataOffset 1, a 10-char buffer
            // at offset 0 and length 3 copy "ell" and return 3.
            int count = Math.Min(text.Length - (int)dataOffset, buffer.Length - bufferOffset);
            count = Math.Min(count, length);
            for (int i = 0; i < count; i++)
            {
                buffer[i + bufferOffset] = text[i + (int)dataOffset];
            }
            return count;
        }

        public ScaledNumber GetDataValue(int ordinal)
        {
            return GetTypedValue<ScaledNumber>(ordinal, 1002);
        }

        internal TimeSpan GetTimeSpan(int ordinal)
        {
            return GetTypedValue<TimeSpan>(ordinal, 17);
        }

        /// <summary>
        /// Shared path of the typed getters: fetch with the requested code and let a matching
        /// extension convert. Otherwise apply gM for code 6 or gx for code 17, then cast to T. A
        /// null value throws the invalid-value error, so typed getters do not return database
        /// nulls.
        /// </summary>
        private T GetTypedValue<T>(int ordinal, int dataType)
        {
            object value = this.resultSet.GetValue(ordinal, dataType);
            if (value == null)
            {
                ThrowInvalidValue();
            }
            if (typeExtension != null)
            {
                ColumnInfo columnInfo = this.resultSet.GetMetadata()[ordinal];
                if (typeExtension.CanConvertTo(columnInfo, dataType))
                {
                    return (T)typeExtension.ConvertTo(value, columnInfo, dataType);
                }
            }
            if (dataType != 6)
            {
                if (dataType == 17)
                {
                    value = DataTypeSizing.gx(value);
                }
            }
            else
            {
                value = DataTypeSizing.gM(value);
            }
            return (T)value;
        }

        /// <summary>
        /// Value access needs an open reader (error 300) and a row that is not past the end (error
        /// 302).
        /// </summary>
        private void EnsureReadable()
        {
            if (resultSet == null)
            {
                throw ErrorFactory.X(300, null, null);
            }
            if (endOfData)
            {
                throw ErrorFactory.X(302, null, null);
            }
        }

        internal int GetFieldCount()
        {
            if (resultSet.GetMetadata() == null)
            {
                return 0;
            }
            return resultSet.GetMetadata().Length;
        }

        internal int GetRecordsAffected()
        {
            return recordsAffected;
        }

        internal int GetDepth()
        {
            return 0;
        }

        /// <summary>
        /// Reports whether the current result had a first row when AdvanceRow ran; Read consuming
        /// that row does not change it.
        /// </summary>
        internal bool IsOnRow()
        {
            return hasPrefetchedRow;
        }

        internal bool IsClosed()
        {
            return resultSet == null;
        }

        private void ThrowInvalidValue()
        {
            throw ErrorFactory.X(401, null, null);
        }

        /// <summary>
        /// Called for each new result: pre-reads its first row unless the reader is closed or
        /// cancelled, folds the row count into recordsAffected, and rebuilds the per-column tables
        /// from metadata.
        /// </summary>
        internal void AdvanceRow()
        {
            if (resultSet == null)
            {
                hasPrefetchedRow = false;
                return;
            }
            if (cancelStatus == 1)
            {
                hasPrefetchedRow = false;
                return;
            }
            if (resultSet.Next())
            {
                hasPrefetchedRow = true;
                prefetchPending = true;
            }
            else
            {
                hasPrefetchedRow = false;
            }
            // Example: counts 3 then 2 give 5. An unknown -1 after that leaves 5, while from a
            // total of 0 it would give -1. A following known count of 4 restarts from 0 and gives
            // 4.
            if (rowsAffectedUnknown)
            {
                recordsAffected = 0;
            }
            int rowsAffected = 0;
            if (resultSet != null)
            {
                rowsAffected = resultSet.GetRowsAffected();
            }
            rowsAffectedUnknown = rowsAffected < 0;
            if (rowsAffectedUnknown && recordsAffected <= 0)
            {
                recordsAffected = rowsAffected;
            }
            else if (!rowsAffectedUnknown)
            {
                recordsAffected += rowsAffected;
            }
            // A new result starts readable even when no row was pre-read, because Read then calls
            // Next itself.
            endOfData = false;
            ColumnInfo[] metadata = resultSet.GetMetadata();
            if (metadata == null)
            {
                columnTypes = null;
                ordinals = null;
                return;
            }
            columnTypes = new int[metadata.Length];
            unsignedColumns = new bool[metadata.Length];
            ordinals = new Hashtable();
            for (int i = 0; i < metadata.Length; i++)
            {
                columnTypes[i] = metadata[i].GetDataType();
                unsignedColumns[i] = StringUtil2.cS(metadata[i].GetExtraInfo("IsUnsigned"), false);
                string key = metadata[i].GetColumnAlias().ToLower();
                // Duplicate aliases keep the first ordinal; for example, columns Id and ID both
                // map "id" to the first one's index.
                if (!ordinals.ContainsKey(key))
                {
                    ordinals.Add(key, i);
                }
            }
        }

        internal void SetTypeExtension(IDataTypeExtension extension)
        {
            typeExtension = extension;
        }

        internal void SetCancelStatus(int status)
        {
            cancelStatus = status;
        }
        public virtual List<SQLWarning> GetWarnings()
		{
            // Returns null, not an empty list, when the reader is closed or the result set has no
            // warning support.
            if (resultSet != null && resultSet is IWarningsSupport)
            {
                return ((IWarningsSupport)resultSet).GetWarnings();
            }
            return null;
		}

        public virtual void ClearWarnings()
		{
            if (resultSet != null && resultSet is IWarningsSupport)
            {
                ((IWarningsSupport)resultSet).ClearWarnings();
            }
        }

        /// <summary>
        /// Lock-free add: combines the handler with the current delegate and retries the
        /// compare-exchange until no other thread replaced the field in between.
        /// </summary>
        internal void AddProcedureCompleted(EventHandler handler)
        {
            EventHandler current = procedureCompleted;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref procedureCompleted, combined, previous);
            }
            while ((object)current != previous);
        }

        internal void RemoveProcedureCompleted(EventHandler handler)
        {
            // Same retry loop as AddProcedureCompleted, but removes the handler instead of adding
            // it.
            EventHandler current = procedureCompleted;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref procedureCompleted, remaining, previous);
            }
            while ((object)current != previous);
        }

    }
}
