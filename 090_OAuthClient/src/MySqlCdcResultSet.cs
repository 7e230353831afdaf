/*
 * Presents the MySQL binary-log changes for one table as a forward-only result set. The
 * constructor builds the column metadata. H sets the server id, binlog file and start position.
 * Next then runs a state machine: it has the connection download the binlog file through
 * SYS_COM_BINLOG_DUMP, reads its events with a BinlogReader, keeps only row events for the table
 * and steps through each event's rows. GetValue reads the current row and adds a log_pos column,
 * plus a deleted flag when a key column exists. Rotate events make Next download the next file and
 * carry on there.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;

namespace OAuthClient {

  internal class MySqlCdcResultSet : IResultSet {
    /// <summary>
    /// Start point set by H. Next passes all three values to SYS_COM_BINLOG_DUMP, and a rotate
    /// event replaces the file name and resets the position to 4.
    /// </summary>
    private int serverId;
    private string binlogFileName;
    private int binlogPosition;
    private BinlogReader reader;
    /// <summary>
    /// Rows of the current matched row event and the index of the current one among them; every row
    /// of a batch shares the same log position, event time and operation type.
    /// </summary>
    private ItemList<Object[]> rows;
    private int rowIndex;
    private DataAccessBase connection;
    private SqlTable table;
    private MetaInfo[] metadata;
    /// <summary>
    /// True when any key column given to the constructor reports GetIsKey; it adds the deleted
    /// column and lets delete events through.
    /// </summary>
    private bool hasKey;
    private String logPos;
    private bool deleted;
    /// <summary>
    /// Counts each row Next moves onto, and GetRowsAffected reports it.
    /// </summary>
    private int rowCount;
    /// <summary>
    /// For each result column, the index of the key column with the same name; columns with no
    /// match stay at 0.
    /// </summary>
    private int[] columnMap;
    private Object eventTime;
    private string operationType;
    /// <summary>
    /// Cursor state for Next: 1 means the binlog file must be downloaded and opened, 2 means events
    /// are being read, 3 means positioned on a row of a batch, and 4 means all events have been
    /// read.
    /// </summary>
    private int state = 1;
    private string downloadFolder = StringUtil2.c();
    private Dialect dialect = new MySQLDialect();
    private ValueConverter converter = new ValueConverter();

    /// <summary>
    /// Builds the value handed out in the log_pos column by joining a fixed prefix, the file name
    /// and the position with commas.
    /// </summary>
    public static string F(String fn, String p)
    {
      return "mysql_cdc" + "," + fn + "," + p;
    }

    /// <summary>
    /// Hands the string and a comma separator to StringHelper.H; F joins its parts with the same
    /// separator.
    /// </summary>
    public static string[] H(string src)
    {
      return StringHelper.H(src, ",");
    }

    /// <summary>
    /// Metadata holds the given columns in order, then log_pos, then _cdatasync_deleted only when
    /// hasKey. The added columns take ordinals after the largest given one, e.g. a largest ordinal
    /// of 7 gives 8 and 9. cols needs at least one element, because cols[0] seeds the ordinal and
    /// supplies the names.
    /// </summary>
    public MySqlCdcResultSet(DataAccessBase connection, SqlTable table, ColumnInfo[] cols, ColumnInfo[] keyCols) {
      foreach (ColumnInfo col in keyCols)
      {
        if (col.GetIsKey())
        {
          hasKey = true;
          break;
        }
      }
      MetaInfo[] md = new MetaInfo[(hasKey ? cols.Length + 2 : cols.Length + 1)];
      int maxOrdinal = cols[0].GetOrdinal();
      columnMap = new int[cols.Length];
      for (int i = 0; i < cols.Length; i++) {
        int type = cols[i].GetDataType();
        int size = cols[i].GetColumnSize();
        // Type 3 columns are reported as type 12 with their precision as size, so GetValue(column)
        // converts them in the type 12 branch.
        if (type == 3) {
          type = 12;
          size = cols[i].GetPrecision();
        }
        md[i] = new MetaInfo(cols[i].GetOrdinal(), cols[i].GetCatalogName(), cols[i].GetSchemaName(), cols[i].GetTableName(), cols[i].GetTableName(), cols[i].GetColumnName(), cols[i].GetColumnName(), type, cols[i].GetBinaryDataType(), size, cols[i].GetPrecision(), cols[i].GetScale(), false, false, false, true, false, false, false, cols[i].GetDescription(), cols[i].GetReference(), InfoUtilities.GetExtraInfo(cols[i]));
        maxOrdinal = (cols[i].GetOrdinal() > maxOrdinal ? cols[i].GetOrdinal() : maxOrdinal);
        // The match is kept by position in keyCols, and GetValue reads row values through this
        // index.
        for (int j = 0; j < keyCols.Length; j++)
        {
          if (StringUtil2.kC(keyCols[j].GetColumnName(), cols[i].GetColumnName()))
          {
            columnMap[i] = j;
            break;
          }
        }
      }
      md[cols.Length] = new MetaInfo(maxOrdinal + 1, cols[0].GetCatalogName(), cols[0].GetSchemaName(), cols[0].GetTableName(), cols[0].GetTableName(), "log_pos", "log_pos", 16, 0, 10, 0, 0, false, false, false, true, false, false, false, "", null, null);
      if (hasKey)
      {
        md[cols.Length + 1] = new MetaInfo(maxOrdinal + 2, cols[0].GetCatalogName(), cols[0].GetSchemaName(), cols[0].GetTableName(), cols[0].GetTableName(), "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
      }
      metadata = md;
      this.connection = connection;
      this.table = table;
    }

    /// <summary>
    /// Must be called before the first Next, because the download in state 1 uses these values.
    /// </summary>
    public void H(int s, String fn, int p)
    {
      serverId = s;
      binlogFileName = fn;
      binlogPosition = p;
    }

    //
    // 摘要:
    //     Moves the cursor to the previous row.
    //
    // 返回结果:
    //     true if the cursor is on a valid row; false if there are no further rows.
    public bool Previous() {
      return false; //not _support
    }

    //
    // 摘要:
    //     Moves the cursor to the next row.
    //
    // 返回结果:
    //     true if the cursor is on a valid row; false if there are no further rows.
    public bool Next() {
      if (state == 1)
      {
        // In a binlog file the first event follows the 4-byte magic header at position 4. Only a
        // later position makes the reader seek; otherwise the reader gets -1.
        bool performTimeLineFix = binlogPosition > 4;
        SQLQuery query = new SQLQuery(SqlParser.Parse("SYS_COM_BINLOG_DUMP"), QueryType.EXECUTE);
        IDataStatement statement = new DataStatement(null, query);
        QueryParameterCollection paras = new QueryParameterCollection();
        paras.Add(new QueryParameter("server_id", 11, serverId));
        paras.Add(new QueryParameter("binlog_filename", 16, binlogFileName));
        paras.Add(new QueryParameter("binlog_pos", 11, binlogPosition));
        paras.Add(new QueryParameter("download_folder", 16, downloadFolder));
        IResultSet result = null;
        // The query's own result is only closed, and the reader then opens the binlog file from
        // downloadFolder. Any failure is rethrown with every parameter in the message.
        try {
          result = connection.ExecuteQuery(statement, paras, 0);
        }
        catch (Exception e) {
          throw new MIRORELException("[MySQLCDCResultSet]", StringUtil2.ut("Failed to call SYS_COM_BINLOG_DUMP, error: {0}. Parameters: server_id={1}, binlog_filename={2}, binlog_pos={3}, download_folder={4}.", new string[] { StringUtil2.wZ(e), "" + serverId, binlogFileName, "" + binlogPosition, downloadFolder }), e);
        }
        finally {
          if (result != null) result.Close();
        }
        reader = new BinlogReader();
        reader.Open(StringUtil2.V(downloadFolder, binlogFileName), performTimeLineFix ? binlogPosition : -1);
        // Row bodies are skipped by default and parsed with ParseRowsBody only for events on the
        // target table; other events call SkipRemainder.
        reader.SetSkipRowBodies(true);
        state = 2;
      }
      if (state == 2) {
        BinlogEvent sevt;
        while ((sevt = reader.ReadNextEvent()) != null)
        {
          if (sevt is RowsEvent)
          {
            TableMapEvent te = reader.GetTableMap(((RowsEvent)sevt).TableId);
            // Table and schema names must match exactly through string Equals.
            if (!(te.TableName.Equals(table.GetName()) && te.Database.Equals(table.GetSchema()))) {
              reader.SkipRemainder();
              continue;
            }
            reader.ParseRowsBody();
            // array row event
            RowsEvent ae = (RowsEvent)sevt;
            // The event codes fall into inserts, updates and deletes, as operationType records.
            // Updates use only NewRows. Without a key, deletes are skipped, and continue there
            // goes on to the next event, not just out of the switch.
            switch (ae.EventType)
            {
              case 20:
              case 23:
              case 30:
                deleted = false;
                rows = ae.Rows;
                // Timestamp is in seconds and is scaled to milliseconds for the UNIXMILIS format,
                // e.g. 1000 becomes the string 1000000.
                eventTime = DateParser.u("" + (sevt.Timestamp * 1000L), "UNIXMILIS");
                operationType = "I";
                break;
              case 21:
              case 24:
              case 31:
                deleted = false;
                rows = ae.NewRows;
                eventTime = DateParser.u("" + (sevt.Timestamp * 1000L), "UNIXMILIS");
                operationType = "U";
                break;
              case 22:
              case 25:
              case 32:
                if (!hasKey) continue;
                deleted = true;
                rows = ae.Rows;
                eventTime = DateParser.u("" + (sevt.Timestamp * 1000L), "UNIXMILIS");
                operationType = "D";
                break;
              default:
                throw new MIRORELException("[MySQLCDCResultSet]", "The type of ROW_EVENT is unknown.");
            }
            // An event with no rows is passed over.
            if (rows == null || rows.yC() == 0) continue;
            // Points past this event, and all rows of the batch share this value.
            logPos = F(binlogFileName, StringUtil2.TE(reader.GetNextPosition()));
            rowIndex = 0;
            rowCount++;
            state = 3;
            return true;
          }
          else if (sevt is RotateEvent)
          {
            // The current file is closed and its local path is passed to StringUtil2.ch before
            // switching. The next file is read from position 4, and the recursive call downloads
            // it through state 1.
            reader.Close();
            StringUtil2.ch(StringUtil2.V(downloadFolder, binlogFileName));
            RotateEvent rte = (RotateEvent)sevt;
            binlogFileName = rte.FileName;
            binlogPosition = 4;
            state = 1;
            connection.Y("This is a ROTATE_EVENT, will download the next binlog file: " + rte.FileName, 1);
            return Next();
          }
        }
        // No state branch below matches 4, so control reaches the final log and false; later calls
        // end the same way.
        state = 4;
        connection.Y("All events have been read", 1);
      }
      if (state == 3) {
        // On the last row of a batch, reading resumes with the next event. A 3-row batch gives
        // true at rowIndex 0, 1 and 2, and the fourth call looks for a new event.
        if (rowIndex == rows.yC() - 1) {
          state = 2;
          return Next();
        }
        rowIndex++;
        rowCount++;
        return true;
      }
      connection.Y("Rows matched: [" + rowCount + "], binlog: " + binlogFileName, 1);
      return false;
    }

    //
    // 摘要:
    //     Moves the cursor to a specific position.
    public bool Absolute(int row) {
      return false; //not _support
    }

    //
    // 摘要:
    //     Closes the result set.
    public void Close() {
      // Only after Next has opened a file; the local path of the current binlog file goes to
      // StringUtil2.ch as on rotation.
      if (reader != null) {
        reader.Close();
        StringUtil2.ch(StringUtil2.V(downloadFolder, binlogFileName));
      }
    }

    //
    // 摘要:
    //     Retrieves metadata information about each column in the current row.This metadata
    //     info is cached on ResultSet creation and does not change inside any given ResultSet
    //     instance, so it is not necessary to call this method more than once.
    public ColumnInfo[] GetMetadata() {
      // Returns the array the constructor built, not a copy.
      var metadata = this.metadata;
      return metadata;
    }

    //
    // 摘要:
    //     The data value for a given column.
    public object GetValue(int column) {
      return GetValue(column, metadata[column].GetDataType());
    }

    //
    // 摘要:
    //     The data value for a given column.
    public object GetValue(int column, int type) {
      // The added columns sit at the end. With a key, the last is the deleted flag and the one
      // before it is log_pos; without one, the last is log_pos. These are answered before any row
      // is read.
      if (hasKey)
      {
        if (column == metadata.Length - 1)
        {
          return deleted;
        }
        else if (column == metadata.Length - 2)
        {
          return logPos;
        }
      }
      else if (column == metadata.Length - 1)
      {
        return logPos;
      }
      // The bound is checked with the unmapped index, and the value is then read at the key-column
      // position from columnMap.
      if (column >= rows.bf(rowIndex).Length) return null;
      column = columnMap[column];
      Object ret = rows.bf(rowIndex)[column];
      if (ret == null) return null;
      switch(type)
      {
        case 2:
          return converter.GetValueAsByte(ret, 0);
        case 10:
          return (short)converter.GetValueAsInt(ret, 0);
        case 11:
          return converter.GetValueAsInt(ret, 0);
        case 12:
          {
            // The bytes are read as a big-endian unsigned number, e.g. {0x01, 0x02} gives 0x0102 =
            // 258.
            if (ret is byte[])
            {
              byte[] b = (byte[])ret;
              long ret2 = 0;
              int i1 = b.Length - 1;
              int i2 = 0;
              while (i1 >= 0)
              {
                ret2 += ((long)b[i1]) << (i2++ * 8);
                i1--;
              }
              return ret2;
            }
            else
            {
              return converter.GetValueAsLong(ret, 0);
            }
          }
        case 7:
        case 21:
          return converter.GetValueAsDecimal(ret, Decimal.Zero);
        case 15:
          return converter.GetValueAsFloat(ret, 0);
        case 8:
          return converter.GetValueAsDouble(ret, 0);
        case 16:
        case 23:
          {
            if (ret is byte[])
            {
              Byte[] b=(Byte[])ret;
              return StringUtil2.wq(b);
            }
            else
            {
              return converter.GetValueAsString(ret, null);
            }
          }
        case 1:
          if (ret is byte[])
          {
            return ret;
          }
          else if (ret is string)
          {
            return StringUtil2.wk((String)ret);
          }
          else
          {
            return converter.l(ret, null);
          }
        case 17:
          {
            MysqlTimeValue de = (MysqlTimeValue) ret;
            // Microseconds become whole milliseconds, e.g. 123456 gives 123.
            return TimeValue.FromHourMinuteSecondMillis(de.Hours, de.Minutes, de.Seconds, de.Microseconds / 1000);
          }
        case 5:
          if (ret is MysqlDateTime)
          {
            MysqlDateTime ye = (MysqlDateTime)ret;
            DateParser de = new DateParser(ye.Year, ye.Month, ye.Day);
            de.LS(1);
            return de;
          }
          else if (ret is int)
          {
            // A bare int is taken as a year and becomes January 1 of that year.
            DateParser ye = new DateParser((int)ret, 1, 1);
            ye.LS(1);
            return ye;
          }
          return converter.GetValueAsMIRORELDateTime(ret, null);
        case 6:
          if (ret is MysqlDateTime)
          {
            MysqlDateTime ye = (MysqlDateTime)ret;
            // Microsecond is cut to whole milliseconds, as in the time branch.
            DateParser de = new DateParser(ye.Year, ye.Month, ye.Day, ye.Hour, ye.Minute, ye.Second, ye.Microsecond / 1000);
            de.x(de.EN());
            return de;
          }
          else if (ret is FractionalTimestamp)
          {
            FractionalTimestamp ye = (FractionalTimestamp)ret;
            long epochTicks = 621355968000000000L;
            long ticksPerMilli = 10000L;
            // 621355968000000000 is the .NET tick count of 1970-01-01 UTC, and 10000 ticks make a
            // millisecond. Fraction is in microseconds and is added as whole milliseconds, e.g.
            // Seconds=1, Fraction=500000 gives epoch + 15,000,000 ticks.
            return new DateParser(epochTicks + (ye.Seconds * 1000L) * ticksPerMilli + ye.Fraction / 1000 * ticksPerMilli);
          }
          return converter.GetValueAsMIRORELDateTime(ret, null);
        case 3:
          // A byte array becomes its first byte, or false when it is empty, before the boolean
          // conversion.
          if (ret is byte[])
          {
            byte[] b1=(byte[]) ret;
            if (b1.Length != 0)
            {
              ret = b1[0];
            }
            else
            {
              ret = false;
            }
          }
          return converter.GetValueAsBoolean(ret, false);
      }
      // Types the switch does not list are returned as read.
      return ret;
    }

    //
    // 摘要:
    //     The number of columns in this IDataReader.
    public int GetColumnCount() {
      // Includes the added log_pos column and, with a key, the deleted column.
      return metadata.Length;
    }

    //
    // 摘要:
    //     Returns the number of records currently in the ResultSet.
    public int GetRowsAffected() {
      // Counts rows moved onto so far, not a total for the whole binlog.
      return rowCount;
    }

    //
    // 摘要:
    //     Add handler to a callback function that is called when the WatcherMonitor needs
    //     a new page of data for this SqlWatcher.
    public void AddNextPageWatcher(INextPageWatcher handler) {
    }

    public object GetEventTime() {
      // Set from each row event Next takes, even one with no rows, and null until the first such
      // event.
      return eventTime;
    }

    public object GetOperationType() {
      // "I", "U" or "D" from the last row event Next took; null before any.
      return operationType;
    }
  }
}
