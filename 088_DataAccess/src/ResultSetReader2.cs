using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Threading;

using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// Represents a SQL Statement processor.
  /// </summary>
  public abstract class ResultSetReader2 : DbDataReader
  {
    #region Fields

    /// <summary>
    /// The underlying result set; null when the reader is closed.
    /// </summary>
    private IResultSet resultSet;

    /// <summary>
    /// Determines whether the end of the current result has been reached.
    /// </summary>
    private bool endOfResult;

    /// <summary>
    /// The number of rows affected.
    /// </summary>
    private int rowsAffected;

    /// <summary>
    /// Determines whether the last reported row count was negative.
    /// </summary>
    private bool unknownRowCount;

    /// <summary>
    /// Determines whether the current result has rows.
    /// </summary>
    private bool hasRows;

    /// <summary>
    /// The name of the query, if any.
    /// </summary>
    private string queryName;

    /// <summary>
    /// The data types of the columns.
    /// </summary>
    private int[] columnTypes;

    /// <summary>
    /// Whether each column is unsigned.
    /// </summary>
    private bool[] unsignedColumns;

    /// <summary>
    /// Maps lower-case column names to ordinals.
    /// </summary>
    private Hashtable ordinals;

    /// <summary>
    /// The command behavior.
    /// </summary>
    private int behavior;

    /// <summary>
    /// The cancel state.
    /// </summary>
    private int cancelState;

    /// <summary>
    /// The handler invoked when the reader is closed.
    /// </summary>
    internal EventHandler CloseHandler;

    /// <summary>
    /// The data type extension.
    /// </summary>
    private IDataTypeExtension typeExtension;

    /// <summary>
    /// The stored procedure result this reader is tied to.
    /// </summary>
    private ISPResultSet storedProcedureResult;

    /// <summary>
    /// The stored procedure completed event handlers.
    /// </summary>
    private EventHandler storedProcedureCompleted;

    /// <summary>
    /// Determines whether the first row, already fetched, has yet to be returned.
    /// </summary>
    private bool firstRowPending = true;

    #endregion

    #region Events

    /// <summary>
    /// Adds a stored procedure completed event handler.
    /// </summary>
    /// <param name="handler">The handler to add.</param>
    internal void AddStoredProcedureCompleted(EventHandler handler)
    {
      // Subscribers are added lock-free: the loop retries the CompareExchange until no other
      // thread has changed the field in between.
      EventHandler current = this.storedProcedureCompleted;
      EventHandler previous;
      do
      {
        previous = current;
        EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
        current = Interlocked.CompareExchange(ref this.storedProcedureCompleted, combined, previous);
      }
      while (current != previous);
    }

    /// <summary>
    /// Removes a stored procedure completed event handler.
    /// </summary>
    /// <param name="handler">The handler to remove.</param>
    internal void RemoveStoredProcedureCompleted(EventHandler handler)
    {
      // This uses the same lock-free retry loop as AddStoredProcedureCompleted.
      EventHandler current = this.storedProcedureCompleted;
      EventHandler previous;
      do
      {
        previous = current;
        EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);
        current = Interlocked.CompareExchange(ref this.storedProcedureCompleted, remaining, previous);
      }
      while (current != previous);
    }
    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the ResultSetReader2 class.
    /// </summary>
    /// <param name="resultSet">The result set to process.</param>
    /// <param name="queryName">The name of the query, if any.</param>
    /// <param name="behavior">The command behavior to use.</param>
    internal ResultSetReader2(IResultSet resultSet, string queryName, int behavior)
    {
      this.resultSet = resultSet;
      this.queryName = queryName;
      this.behavior = behavior;
    }

    /// <summary>
    /// Finalizes the reader.
    /// </summary>
    ~ResultSetReader2()
    {
      try
      {
        this.Dispose(true);
      }
      catch
      {
      }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Disposes of all resources used by this instance.
    /// </summary>
    /// <param name="disposing">True if called from Dispose; false if called from the finalizer.</param>
    protected sealed override void Dispose(bool disposing)
    {
      try
      {
        this.Close();
      }
      catch
      {
      }

      // The base class always gets true here, and finalization is suppressed even when disposal
      // runs from the finalizer.
      base.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Closes the reader.
    /// </summary>
    public override void Close()
    {
      // The completed event fires at most once, because storedProcedureResult is set before the
      // event is raised, and this runs even on an already closed reader.
      if (this.resultSet is ISPResultSet && null == this.storedProcedureResult)
      {
        this.storedProcedureResult = (ISPResultSet)this.resultSet;
        if (null != this.storedProcedureCompleted)
        {
          this.storedProcedureCompleted(this.storedProcedureResult, new EventArgs());
        }
      }

      // A second Close call only repeats the stored procedure check above.
      if (!this.IsReaderClosed())
      {
        if (null != this.CloseHandler)
        {
          // The close handler is cleared after it runs so that it can fire only once.
          this.CloseHandler(this, EventArgs.Empty);
          this.CloseHandler = null;
        }

        try
        {
          if (null != this.resultSet)
          {
            this.resultSet.Close();
          }
        }
        finally
        {
          // Clearing resultSet marks the reader as closed even when resultSet.Close throws.
          this.resultSet = null;
        }
      }
    }

    /// <summary>
    /// Moves to the next result.
    /// </summary>
    /// <returns>True if there is another result.</returns>
    public override bool NextResult()
    {
      if (this.IsReaderClosed())
      {
        throw ExceptionFactory.b(500, "Invalid attempt to call NextResult when reader is closed.", new object[0]);
      }

      if (this.resultSet is IMultipleResultSet)
      {
        IMultipleResultSet multipleResultSet = this.resultSet as IMultipleResultSet;
        // AdvanceRow fetches the first row ahead of time, and Read then returns that row first.
        if (multipleResultSet.NextResult())
        {
          this.AdvanceRow();
          return true;
        }
        else if (multipleResultSet is ISPResultSet && null != this.storedProcedureCompleted)
        {
          // The completed event fires only when a stored procedure result runs out of results, and
          // storedProcedureResult is set so that Close does not raise it again.
          this.storedProcedureCompleted(this.resultSet, new EventArgs());
          this.storedProcedureResult = (ISPResultSet)multipleResultSet;
          return false;
        }
      }

      return false;
    }

    /// <summary>
    /// Reads the next result.
    /// </summary>
    /// <returns>True if a result is available.</returns>
    public override bool Read()
    {
      // A cancel state of 1 makes every Read throw until the state is changed.
      if (1 == this.cancelState)
      {
        throw ErrorFactory.Y("Cancel", "The operation is cancelled!");
      }
      if (this.resultSet == null)
      {
        throw ExceptionFactory.b(300, null, null);
      }

      // A source reporting a row count of zero or more is advanced to its next result before
      // reading.
      if (this.resultSet is IResultSetSource && 0 <= ((IResultSetSource)this.resultSet).Y().GetRowsAffected())
      {
        this.NextResult();
      }

      if (this.endOfResult)
      {
        return false;
      }

      // The row fetched by AdvanceRow is handed out once without calling Next again.
      if (this.hasRows && this.firstRowPending)
      {
        this.firstRowPending = false;
        this.endOfResult = false;
      }
      else
      {
        // Once the end is reached, later calls return false without touching the result set.
        this.endOfResult = !this.resultSet.Next();
      }

      return !this.endOfResult;
    }

    /// <summary>
    /// Retrieves an iterator.
    /// </summary>
    /// <returns>An enumerator over the rows.</returns>
    public override IEnumerator GetEnumerator()
    {
      return new DbEnumerator(this);
    }

    /// <summary>
    /// Gets the column name.
    /// </summary>
    /// <param name="i">The ordinal position.</param>
    /// <returns>The column name.</returns>
    public override string GetName(int i)
    {
      // With no metadata the name is empty, and an out-of-range index throws from the array.
      if (null == this.resultSet.GetMetadata())
      {
        return string.Empty;
      }
      return this.resultSet.GetMetadata()[i].GetColumnAlias();
    }

    /// <summary>
    /// Retrieves an ordinal for the given column name.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The ordinal value.</returns>
    public override int GetOrdinal(string name)
    {
      // The lookup is case-insensitive because the keys were lowered in AdvanceRow.
      string colName = name.ToLower();
      if (null == this.ordinals)
      {
        // A result with no columns returns -1 instead of throwing.
        return -1;
      }
      else if (this.ordinals.ContainsKey(colName))
      {
        return (int)this.ordinals[colName];
      }
      // Only a name that is missing from a known column set throws.
      throw ErrorFactory.Y("DataException", "The column [{0}] does not exist", new object[] { name });
    }

    /// <summary>
    /// Gets a 'best guess' schema table.
    /// </summary>
    /// <returns>The generated schema table.</returns>
    public override DataTable GetSchemaTable()
    {
      try
      {
        // Either behaviour flag being set is enough to change the schema output.
        return ColumnSizing.R(this.resultSet.GetMetadata(), this.queryName, FlagTests.HasFlag2(this.behavior) | FlagTests.HasFlag4(this.behavior));
      }
      catch (Exception exception)
      {
        throw ExceptionFactory.b(400, exception.Message, new object[] { exception });
      }
    }

    /// <summary>
    /// Retrieves an object value from the given ordinal.
    /// </summary>
    /// <param name="i">The ordinal to check.</param>
    /// <returns>The object in the given field..</returns>
    public override object GetValue(int i)
    {
      // GetValue checks that the reader is readable, but the typed getters do not.
      this.EnsureReadable();
      object value = this.resultSet.GetValue(i);
      // A null from the result set becomes DBNull, which keeps to the IDataRecord contract.
      if (null == value)
      {
        return DBNull.Value;
      }

      int column = this.columnTypes[i];
      // Types 5, 6, 9 and 17 are normalised before any type extension sees the value.
      switch (column)
      {
        case 5:
        case 6:
          value = ColumnSizing.S(value);
          break;
        case 9:
          value = ColumnSizing.T(value);
          break;
        case 17:
          value = ColumnSizing.V(value);
          break;
      }

      if (null != this.typeExtension)
      {
        ColumnInfo information = this.resultSet.GetMetadata()[i];
        // When an extension is present and accepts the column type, its result replaces the
        // built-in unsigned handling.
        if (this.typeExtension.CanConvertTo(information, column))
        {
          return this.typeExtension.ConvertTo(value, information, column);
        }
      }

      // Unsigned 16, 32 and 64-bit columns are read again through the unsigned getters, so the
      // value is fetched twice.
      if (this.unsignedColumns[i])
      {
        switch (column)
        {
          case 10:
            return this.GetUInt16(i);
          case 11:
            return this.GetUInt32(i);
          case 12:
            return this.GetUInt64(i);
        }
      }

      return value;
    }

    /// <summary>
    /// Gets the values of the current row, up to values.Length columns.
    /// </summary>
    /// <param name="values">The values to find, from the start.</param>
    /// <returns>The total values found.</returns>
    public override int GetValues(object[] values)
    {
      if (null == values)
      {
        throw new ArgumentNullException(ErrorFactory.a("DataReader values are null."));
      }

      this.EnsureReadable();
      // The count is capped at the buffer length, so a short array gets only the leading columns
      // and a long one leaves its trailing slots untouched.
      int count = Math.Min(values.Length, this.FieldCount);
      for (int i = 0; i < count; i++)
      {
        values[i] = this.GetValue(i);
      }

      return count;
    }

    /// <summary>
    /// Retrieves whether the value in the specified ordinal is a null type.
    /// </summary>
    /// <param name="i">The ordinal to check.</param>
    /// <returns>A boolean value indicating if it is a dbnull value.</returns>
    public override bool IsDBNull(int i)
    {
      // The full conversion runs just to test for null.
      return this.GetValue(i) is DBNull;
    }

    /// <summary>
    /// Retrieves the field type at the given ordinal.
    /// </summary>
    /// <param name="i">The ordinal to examine.</param>
    /// <returns>The value type.</returns>
    public override Type GetFieldType(int i)
    {
      bool signed = false;

      ColumnInfo[] columns = this.resultSet.GetMetadata();
      // The signed flag is false when there is no metadata or no entry for the column.
      if (null != columns && 0 != columns.Length && null != columns[i])
      {
        signed = StringUtil.Id(columns[i].GetExtraInfo("IsUnsigned"), false);
      }

      return ColumnSizing.M(this.columnTypes[i], signed);
    }

    /// <summary>
    /// Retrieves the field type name as a string.
    /// </summary>
    /// <param name="i">The field to check.</param>
    /// <returns>The type of the field as a string.</returns>
    public override string GetDataTypeName(int i)
    {
      Type type = this.GetFieldType(i);
      if (null == type)
      {
        return null;
      }

      // The assembly-qualified name of the CLR type is returned, not a database type name.
      return type.AssemblyQualifiedName;
    }

    /// <summary>
    /// Gets the boolean value of the given field.
    /// </summary>
    /// <param name="i">The ordinal to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override bool GetBoolean(int i)
    {
      // The second argument is the data type code passed to the result set, and the cast to T
      // throws when the stored value has a different type.
      return this.ReadValue<bool>(i, 3);
    }

    /// <summary>
    /// Retrieves the byte value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override byte GetByte(int i)
    {
      return this.ReadValue<byte>(i, 2);
    }

    /// <summary>
    /// Retrieves the character (2-byte Unicode char) value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override char GetChar(int i)
    {
      // The char is the first character of the field read as a string (type code 16).
      return this.ReadValue<string>(i, 16)[0];
    }

    /// <summary>
    /// Retrieves the DateTime value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override DateTime GetDateTime(int i)
    {
      return this.ReadValue<DateTime>(i, 6);
    }

    /// <summary>
    /// Retrieves the Decimal value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override decimal GetDecimal(int i)
    {
      return this.ReadValue<Decimal>(i, 7);
    }

    /// <summary>
    /// Retrieves the double value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override double GetDouble(int i)
    {
      return this.ReadValue<double>(i, 8);
    }

    public override float GetFloat(int i)
    {
      return this.ReadValue<float>(i, 15);
    }

    /// <summary>
    /// Retrieves the Guid value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override Guid GetGuid(int i)
    {
      // The Guid is read as a string (code 16) but offered to the extension with code 9.
      object value = this.resultSet.GetValue(i, 16);
      if (null == value)
        ThrowNullValue();

      if (null != this.typeExtension)
      {
        ColumnInfo information = this.resultSet.GetMetadata()[i];
        if (this.typeExtension.CanConvertTo(information, 9))
        {
          return (Guid)this.typeExtension.ConvertTo(value, information, 9);
        }
      }

      // An unparsable string is reported through the null-value error, so the Guid.Empty return
      // below is never reached.
      try
      {
        return new Guid((string)value);
      }
      catch (Exception)
      {
        ThrowNullValue();
      }

      return Guid.Empty;
    }

    /// <summary>
    /// Retrieves the Int16 value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override short GetInt16(int i)
    {
      return this.ReadValue<short>(i, 10);
    }

    /// <summary>
    /// Retrieves the UInt16 value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public ushort GetUInt16(int i)
    {
      // This reinterprets the signed bits, so a stored -1 reads as 65535.
      return (ushort)(0xffff & this.GetInt16(i));
    }

    /// <summary>
    /// Retrieves the Int32 value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override int GetInt32(int i)
    {
      return this.ReadValue<int>(i, 11);
    }

    /// <summary>
    /// Retrieves the UInt32 value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public uint GetUInt32(int i)
    {
      // A stored -1 reads as 4294967295, and the mask has no further effect once the value is cast
      // to uint.
      return (uint)0xffffffffL & (uint)this.GetInt32(i);
    }

    /// <summary>
    /// Retrieves the Int64 value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override long GetInt64(int i)
    {
      return this.ReadValue<long>(i, 12);
    }

    /// <summary>
    /// Retrieves the UInt64 value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public ulong GetUInt64(int i)
    {
      // This is an unchecked reinterpretation, so a stored -1 reads as 18446744073709551615.
      return (ulong)this.GetInt64(i);
    }

    /// <summary>
    /// Retrieves the String value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public override string GetString(int i)
    {
      return this.ReadValue<string>(i, 16);
    }

    /// <summary>
    /// Retrieves the bytes of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <param name="dataOffset">The offset to read from.</param>
    /// <param name="buffer">The buffer to read to.</param>
    /// <param name="bufferOffset">The place within the buffer to start copying.</param>
    /// <param name="length">The total length to read.</param>
    /// <returns>The number of bytes read.</returns>
    public override long GetBytes(int i, long dataOffset, byte[] buffer, int bufferOffset, int length)
    {
      byte[] value = (byte[])this.resultSet.GetValue(i, 1);
      if (null == value)
        ThrowNullValue();

      // A null buffer returns the total byte length, as the IDataRecord contract for sizing calls
      // requires.
      if (null == buffer)
      {
        return value.Length;
      }

      // The offset must fall inside the buffer even when the length is 0.
      if (bufferOffset >= buffer.Length || bufferOffset < 0)
      {
        throw new IndexOutOfRangeException("bufferOffset");
      }

      if (buffer.Length < bufferOffset + length)
      {
        throw new IndexOutOfRangeException("bufferOffset");
      }

      if (0 > dataOffset)
      {
        throw new IndexOutOfRangeException("dataOffset");
      }

      // The length is clipped to the data left: 10 bytes read from offset 8 with length 5 copies 2
      // bytes. An offset past the end gives a negative length and a return of 0.
      if (value.Length < dataOffset + length)
      {
        length = (int)(value.Length - dataOffset);
      }

      if (0 < length)
      {
        Buffer.BlockCopy(value, (int)dataOffset, buffer, bufferOffset, length);
        return length;
      }

      return 0;
    }

    /// <summary>
    /// Retrieves the chars of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <param name="dataOffset">The offset to read from.</param>
    /// <param name="buffer">The buffer to read to.</param>
    /// <param name="bufferOffset">The place within the buffer to start copying.</param>
    /// <param name="length">The total length to read.</param>
    /// <returns>The number of bytes read.</returns>
    public override long GetChars(int i, long dataOffset, char[] buffer, int bufferOffset, int length)
    {
      if (null == buffer)
      {
        return this.GetString(i).Length;
      }

      string value = this.GetString(i);
      // Empty and null strings both return 0 without reporting anything.
      if (string.IsNullOrEmpty(value))
      {
        return 0;
      }

      // The count is the smallest of the chars left in the value, the room left in the buffer and
      // the requested length. For example, value 10, offset 4, buffer 8, bufferOffset 2, length 5
      // gives 5.
      int count = Math.Min(value.Length - (int)dataOffset, buffer.Length - bufferOffset);
      count = Math.Min(count, length);

      for (int index = 0; index < count; index++)
      {
        buffer[index + bufferOffset] = value[index + (int)dataOffset];
      }

      return count;
    }

    /// <summary>
    /// Retrieves the decimal value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    public DecimalValue GetCustomValue(int i)
    {
      // Code 1002 asks the result set for its custom decimal representation.
      return this.ReadValue<DecimalValue>(i, 1002);
    }
    #endregion

    #region Internal methods

    /// <summary>
    /// Retrieves the time span value of the given field.
    /// </summary>
    /// <param name="i">The field to retrieve.</param>
    /// <returns>The value of the field.</returns>
    internal TimeSpan GetTimeSpan(int i)
    {
      return this.ReadValue<TimeSpan>(i, 17);
    }

    private T ReadValue<T>(int i, int dataType)
    {
      object value = this.resultSet.GetValue(i, dataType);
      // A null value throws the 401 error instead of returning default(T).
      if (null == value)
        ThrowNullValue();

      // The extension gets the first chance at conversion, before the built-in normalisation.
      if (null != this.typeExtension)
      {
        ColumnInfo information = this.resultSet.GetMetadata()[i];
        if (this.typeExtension.CanConvertTo(information, dataType))
        {
          return (T)this.typeExtension.ConvertTo(value, information, dataType);
        }
      }

      // Only codes 6 and 17 are normalised here, and code 5 and code 9 are not, unlike in
      // GetValue.
      if (6 == dataType)
      {
        value = ColumnSizing.S(value);
      }
      else if (17 == dataType)
      {
        value = ColumnSizing.V(value);
      }

      return (T)value;
    }

    /// <summary>
    /// Prepares the method for operation.
    /// </summary>
    private void EnsureReadable()
    {
      if (this.resultSet == null)
      {
        throw ExceptionFactory.b(300, null, null);
      }

      // Reading after Read has returned false throws error 302.
      if (this.endOfResult)
      {
        throw ExceptionFactory.b(302, null, null);
      }
    }

    /// <summary>
    /// Gets the number of columns in the current result set.
    /// </summary>
    /// <returns>The number of fields the result set.</returns>
    internal int GetColumnCount()
    {
      if (null == this.resultSet)
      {
        throw ErrorFactory.Y("DataException", "No result set is currently available.");
      }

      if (null == this.resultSet.GetMetadata())
      {
        return 0;
      }

      return this.resultSet.GetMetadata().Length;
    }

    /// <summary>
    /// Retrieves the number of rows affected by the processed statement.
    /// </summary>
    /// <returns>The number of rows affected.</returns>
    internal int GetRecordsAffected()
    {
      return this.rowsAffected;
    }

    /// <summary>
    /// Retrieves the nesting depth for this reader.
    /// </summary>
    /// <returns>The nesting depth.</returns>
    internal int GetNestingDepth()
    {
      return 0;
    }

    /// <summary>
    /// Determines whether the current result has rows.
    /// </summary>
    /// <returns>True if the current result has rows.</returns>
    internal bool HasCurrentRow()
    {
      return this.hasRows;
    }

    /// <summary>
    /// Determines whether the underlying reader is closed.
    /// </summary>
    /// <returns>True if the reader is closed.</returns>
    internal bool IsReaderClosed()
    {
      return null == this.resultSet;
    }

    /// <summary>
    /// Throws a null value exception.
    /// </summary>
    private void ThrowNullValue()
    {
      throw ExceptionFactory.b(401, null, null);
    }

    /// <summary>
    /// Moves to the next result.
    /// </summary>
    internal void AdvanceRow()
    {
      if (null == this.resultSet)
      {
        this.hasRows = false;
        return;
      }

      // If this is a cancelled read, we should not have a result.
      if (1 == this.cancelState)
      {
        this.hasRows = false;
        return;
      }

      // Check what the new state of hasRows is.
      if (this.resultSet.Next())
      {
        this.hasRows = true; 
        this.firstRowPending = true;
      }
      else
      {
        this.hasRows = false;
      }

      // An unknown count from the previous result is reset so that it does not carry over into the
      // sum.
      if (this.unknownRowCount)
      {
        this.rowsAffected = 0;
      }

      int ao = 0;
      if (null != this.resultSet)
      {
        ao = this.resultSet.GetRowsAffected();
      }

      // A negative count from the source means unknown. It is kept only when nothing positive has
      // been counted so far, and non-negative counts add up across results.
      this.unknownRowCount = 0 > ao;
      if (this.unknownRowCount && 0 >= this.rowsAffected)
      {
        this.rowsAffected = ao;
      }
      else if (!this.unknownRowCount)
      {
        this.rowsAffected += ao;
      }

      this.endOfResult = false;
      ColumnInfo[] metadata = this.resultSet.GetMetadata();
      // When a result has no metadata, the types and ordinals are cleared, but unsignedColumns
      // keeps its previous array.
      if (null == metadata)
      {
        this.columnTypes = null;
        this.ordinals = null;
        return;
      }

      this.columnTypes = new int[metadata.Length];
      this.unsignedColumns = new bool[metadata.Length];
      this.ordinals = new Hashtable();
      for (int i = 0; i < metadata.Length; i++)
      {
        this.columnTypes[i] = metadata[i].GetDataType();
        this.unsignedColumns[i] = StringUtil.Id(metadata[i].GetExtraInfo("IsUnsigned"), false);

        // Only the first column with a given lower-case alias is recorded, so GetOrdinal finds the
        // leftmost duplicate.
        string colName = metadata[i].GetColumnAlias().ToLower();
        if (!this.ordinals.ContainsKey(colName))
        {
          this.ordinals.Add(colName, i);
        }
      }
    }

    /// <summary>
    /// Sets the data type extension.
    /// </summary>
    /// <param name="extension">The extension to use.</param>
    internal void SetTypeExtension(IDataTypeExtension extension)
    {
      this.typeExtension = extension;
    }

    /// <summary>
    /// Sets the cancel state.
    /// </summary>
    /// <param name="state">The cancel state.</param>
    internal void SetCancelState(int state)
    {
      this.cancelState = state;
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Retrieves the warnings list.
    /// </summary>
    /// <returns>The warnings list.</returns>
    public virtual System.Collections.Generic.List<SQLWarning> GetWarnings()
    {
      // Readers whose result set does not support warnings return null, not an empty list.
      if (null != resultSet && this.resultSet is IWarningsSupport)
      {
        return ((IWarningsSupport)this.resultSet).GetWarnings();
      }

      return null;
    }

    /// <summary>
    /// Clears existing warnings.
    /// </summary>
    public virtual void ClearWarnings()
    {
      if (null != resultSet && this.resultSet is IWarningsSupport)
      {
        ((IWarningsSupport)this.resultSet).ClearWarnings();
      }
    }
    #endregion
  }
}
