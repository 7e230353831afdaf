/*
 * Copies rows from an IResultSet into a database table through ADO.NET commands, data adapters or
 * a bulk writer. A subclass's Transfer builds the insert command with CreateCommand2, which uses
 * BuildInsertSql in the base version. TransferRows then reads, converts and checks each row,
 * removes rows whose key repeats, and either queues it with AddRow and sends it with FlushBatch or
 * runs it at once with ExecuteRow. TempTableTransfer loads a temporary table and then merges it
 * into the target, with CdcTransfer always merging; UpsertTransfer writes straight to the target
 * with a command built by the provider. Transfers share the provider's connection, locked on
 * Provider.B(), and keep BulkWriter and SeenKeys as per-instance state.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using EvdeFen.Sql;

namespace ODataProvider {
  #region class ColumnMapping
  /// <summary>
  /// Pairs a source column with a target column and carries an integer of bit flags for that pair.
  /// </summary>
  internal sealed class ColumnMapping {
    public ColumnInfo SourceColumn, TargetColumn;
    public int Flags;

    public ColumnMapping(ColumnInfo source, ColumnInfo target, int flags) {
      SourceColumn = source;
      TargetColumn = target;
      Flags = flags;
    }

    /// <summary>
    /// True when any bit of flag is also set in Flags. Example: with Flags = 6, HasFlag(2) gives 6
    /// &amp; 2 = 2, so true; HasFlag(1) gives 0, so false.
    /// </summary>
    public bool HasFlag(int flag) {
      return (Flags & flag) > 0;
    }
  }
  #endregion
  #region class RowTransferBase
  /// <summary>
  /// Base for the row transfer strategies: subclasses supply Transfer and BuildInsertSql, while
  /// this class owns the row loop, the transaction handling and duplicate-key detection.
  /// </summary>
  internal abstract class RowTransferBase {
    #region fields
    /// <summary>
    /// Only when true does TransferRows set the adapter's UpdateBatchSize, so SetBatching(false)
    /// leaves the adapter's own default in place.
    /// </summary>
    protected bool UseBatching = true;
    protected internal ChangeCaptureAccess Provider;
    protected internal ILogger Logger;
    protected internal int LogLevel;
    protected internal MergeStrategyBase Settings;
    /// <summary>
    /// Keys of rows already written during the latest TransferRows call; it is replaced at the
    /// start of each call and can be read afterwards through GetSeenKeys.
    /// </summary>
    protected internal KeyValueMap<string, object> SeenKeys;
    /// <summary>
    /// Set by TempTableTransfer.Transfer before loading; when non-null, FlushBatch sends rows
    /// through it and ConvertValue adds ChangeCaptureAccess.anl to its conversion flags.
    /// </summary>
    protected internal BulkCopyWriter BulkWriter;
    #endregion
    #region constructors
    protected internal RowTransferBase(ChangeCaptureAccess provider, ILogger logger, int logLevel) {
      Provider = provider; Logger = logger; LogLevel = logLevel;
    }
    #endregion
    #region method
    public void ApplySettings(MergeStrategyBase settings) {
      Settings = settings;
    }

    public void SetBatching(bool enabled) {
      UseBatching = enabled;
    }

    public abstract ValueBuffer Transfer(IResultSet rs, SqlTable table, ColumnInfo[] columns, int[] indices, CacheOptions opt);

    protected internal abstract string BuildInsertSql(SqlTable table, ColumnInfo[] metadata, int[] indices, CacheOptions opt);

    /// <summary>
    /// Runs the main loop: it reads each row of rs, converts the mapped columns, checks sizes and
    /// skips repeated keys, then stores or executes the row. It flushes every batchSize rows and
    /// commits every commitInterval rows. Any failure rolls back the transaction, logs the error
    /// and is rethrown wrapped in result.Error. indices[k] is the position in columns for the k-th
    /// slot, or -1 when that slot is not written.
    /// </summary>
    protected internal ValueBuffer TransferRows(DbCommand cmd, DataTable table, IResultSet rs, ColumnInfo[] columns, int[] indices, CacheOptions opt) {
      ValueBuffer result = new ValueBuffer();
      int batchSize = opt.H;
      int commitInterval = opt.aqf;
      // A positive commit interval is never smaller than the batch size. Example: batchSize 100
      // with an interval of 50 becomes 100; an interval of 250 stays, so commits come at rows 250
      // and 500 while flushes come every 100 rows; zero or less turns off periodic commits.
      if (commitInterval > 0 && commitInterval < batchSize) {
        commitInterval = batchSize;
      }
      ColumnInfo[] sourceColumns = rs.GetMetadata();
      // String length checks run only when option 2 is on, at least one column is given, and the
      // provider's m().OVn() check passes.
      bool checkStringSize = opt.N(2) && columns != null && columns.Length != 0 && Provider.m().OVn();
      DbTransaction transaction = Provider.Mh();
      DbDataAdapter adapter = Provider.Mq();
      adapter.InsertCommand = cmd;

      Provider.rD(adapter.InsertCommand, opt.V);

      // With batching, the adapter sends queued rows in groups of batchSize when FlushBatch calls
      // Update.
      if (UseBatching) {
        adapter.UpdateBatchSize = batchSize;
      }

      // Counts the mapped slots; values and the type arrays hold one entry per slot whose index is
      // not -1, kept in slot order.
      int valueCount = 0;

      for (int x = 0; x < indices.Length; ++x) {
        if (indices[x] != -1) {
          valueCount++;
        }
      }

      object[] values = new object[valueCount];
      int[] sourceTypes = new int[valueCount], targetTypes = new int[valueCount];
      bool[] warned = null;

      // A fresh map for each call, so duplicate detection never reaches rows from an earlier
      // transfer.
      SeenKeys = new KeyValueMap<string, object>();

      int rowCount = 0;
      SqlStringBuilder keyBuilder = null;

      bool hasKeys = HasKeyColumn(columns);

      // Key text is built only when opt.x is set and at least one target column is a key column;
      // otherwise every row is written.
      if (opt.x & hasKeys) {
        keyBuilder = new SqlStringBuilder();
      }

      int[] sourceIndices = new int[columns.Length];

      // Matches each target column by name to its position in the result set metadata, using the
      // name-matching setting opt.m.
      for (int c = 0; c < indices.Length; ++c) {
        sourceIndices[c] = SqlTableHelper2.FindColumnIndex(rs.GetMetadata(), columns[c].GetColumnName(), opt.m);
      }

      // Each mapped slot gets a converter from ConverterFactory2 for its source and target column
      // pair; slots left null fall back to ConvertValue for every row.
      IValueConverter2[] converters = new IValueConverter2[indices.Length];

      for (int c = 0; c < indices.Length; ++c) {
        if (indices[c] != -1) {
          converters[c] = ConverterFactory2.GetConverter(sourceColumns[sourceIndices[indices[c]]], columns[indices[c]], opt);
        }
      }

      // Every source column of data type 2 is flagged, whatever its isUnsigned extra info says.
      // Other columns are flagged only when that info reads true, with false as the default.
      // Flagged columns are later read with the normalized type code.
      bool[] isUnsigned = new bool[sourceColumns.Length];
      for (int w = 0; w < sourceColumns.Length; w++) {
        if (sourceColumns[w].GetDataType() == 2 && !StringUtil.Tx(sourceColumns[w].GetExtraInfo("isUnsigned"), false)) {
          isUnsigned[w] = true;
        } else {
          isUnsigned[w] = StringUtil.Tx(sourceColumns[w].GetExtraInfo("isUnsigned"), false);
        }
      }

      try {
        long fetchTime = 0, processTime = 0, totalFetchTime = 0, totalProcessTime = 0, totalCommitTime = 0, commitTime = 0, now = 0;

        // fetchTime collects the time spent in rs.Next and processTime the rest of each row; last
        // is moved on after each step so the two never overlap.
        long last = Clock.t();

        while (rs.Next()) {
          now = Clock.t();

          fetchTime += (now - last);

          last = now;

          rowCount++;

          // Checks for cancellation on rows 1, 101, 201 and so on, and aborts with an exception
          // once CacheKeyStore.N reports false for the key opt.s.
          if (opt.s != null && ((rowCount - 1) % 100) == 0) {
            if (!CacheKeyStore.N(opt.s)) {
              throw new Exception("Operation interrupted.");
            }
          }

          // When opt.u is set, a transaction is started lazily on the first row and again after
          // each periodic commit. It is attached to the insert command before any parameters run.
          if (opt.u) {
            if (transaction == null) {
              transaction = StartTransaction();
              if (Logger != null && LogLevel >= ChangeCaptureAccess.ano) {
                Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()), ErrorMessages2.GetMessage("Started transaction", new object[0]));
              }
            }

            if (adapter.InsertCommand != null) {
              adapter.InsertCommand.Transaction = transaction;
            }
          }

          SqlStringBuilder paramLog = null;
          int valueIndex = 0;
          int keyCount = 0;

          // valueIndex advances only for mapped slots, so values[k] lines up with the k-th
          // parameter from CreateCommand2 and the k-th DataTable column.
          for (int col = 0; col < indices.Length; col++) {
            if (indices[col] != -1) {
              ColumnInfo sourceColumn = sourceColumns[sourceIndices[indices[col]]];

              object value = null;

              // Source and target type codes are captured from the first row only and reused for
              // all later rows.
              if (rowCount == 1) {
                sourceTypes[valueIndex] = sourceColumn.GetDataType();
                targetTypes[valueIndex] = columns[indices[col]].GetDataType();
              }

              if (isUnsigned[sourceIndices[indices[col]]]) {
                value = rs.GetValue(sourceIndices[indices[col]], SqlTableHelper2.NormalizeTypeCode(sourceTypes[valueIndex]));
              } else {
                value = rs.GetValue(sourceIndices[indices[col]], sourceTypes[valueIndex]);
              }

              // A converter failure propagates, while a fallback ConvertValue failure is logged,
              // if the level allows, and turns the value into DBNull.
              if (converters[col] != null) {
                value = converters[col].re(value, opt);
              } else {
                try {
                  value = ConvertValue(value, sourceColumn, opt);
                } catch (Exception) {
                  if (Logger != null && LogLevel >= ChangeCaptureAccess.anm) {
                    Logger.Log(ChangeCaptureAccess.anm, LogModules.w.H(Provider.MI()), ErrorMessages2.GetMessage("The value [{0}] for column [{1}] is not suitable for type: [{2}].", new object[] { (value == null ? "<NULL>" : value.ToString()), sourceColumn.GetColumnName(), sourceColumn.GetDataTypeName() }));
                  }
                  value = DBNull.Value;
                }
              }

              // Only non-null string values of type 16 or 23 are checked, and key columns are
              // skipped so key values are never shortened.
              if (checkStringSize && value != null && value != DBNull.Value) {
                if (sourceTypes[valueIndex] == 16 || sourceTypes[valueIndex] == 23) {
                  if (!sourceColumn.GetIsKey()) {
                    ColumnInfo targetColumn = columns[indices[col]];

                    string text = value.ToString();

                    bool[] truncated = new bool[] { false };

                    // The target size is divided by opt.aqh before it is passed to Provider.Os.
                    // Example: a column size of 100 with aqh 2 allows 50.
                    if (targetColumn.GetColumnSize() != -1 && opt.d(2)) {
                      value = Provider.Os(text, targetColumn.GetColumnSize() / opt.aqh, truncated);
                    }

                    // The warning is logged at most once per column for each call, tracked in
                    // warned, which is created only on first use. With opt.f(1) set, oversize data
                    // aborts the transfer.
                    if (truncated[0]) {
                      if (Logger != null) {
                        if (warned == null) {
                          warned = new bool[columns.Length];
                        }

                        if (!warned[col]) {
                          warned[col] = true;
                          if (LogLevel >= ChangeCaptureAccess.ann) {
                            Logger.Log(ChangeCaptureAccess.ann, LogModules.w.H(Provider.MI()), "Warning: The size of data for the column '" + targetColumn.GetColumnName() + "' with size '" + text.Length + "' is too large and " + (truncated[0] ? "is" : "may be") + " truncated to '" + targetColumn.GetColumnSize() + "'.");
                          }
                        }
                      }

                      if (opt.f(1)) {
                        throw new Exception("Warning: The size of string data for the column '" + targetColumn.GetColumnName() + "' with size '" + text.Length + "' is too large.");
                      }
                    }
                  }
                }
              }

              if (value != null && value != DBNull.Value) {
                if (sourceTypes[valueIndex] == 1 || sourceTypes[valueIndex] == 1 || sourceTypes[valueIndex] == 1) {
                  if (!sourceColumn.GetIsKey()) {
                    ColumnInfo targetColumn = columns[indices[col]];

                    // Binary values longer than a sized, non-key target column are warned about
                    // once per column, abort with opt.f(1), and are cut down when opt.d(8) is set.
                    if (targetColumn.GetColumnSize() != -1 && value is byte[]) {
                      byte[] bytes = (byte[]) value;

                      if (bytes.Length > targetColumn.GetColumnSize()) {
                        if (Logger != null) {
                          if (warned == null) {
                            warned = new bool[columns.Length];
                          }

                          if (!warned[col]) {
                            warned[col] = true;
                            if (LogLevel >= ChangeCaptureAccess.ann) {
                              Logger.Log(ChangeCaptureAccess.ann, LogModules.w.H(Provider.MI()), "Warning: The size of data for the column '" + targetColumn.GetColumnName() + "' with size '" + bytes.Length + "' is too large and may be truncated to '" + targetColumn.GetColumnSize() + "'.");
                            }
                          }
                        }

                        if (opt.f(1)) {
                          throw new Exception("Warning: The size of binary data for the column '" + targetColumn.GetColumnName() + "' with size '" + bytes.Length + "' is too large.");
                        }

                        // Keeps the leading bytes. Example: 15 bytes for a column of size 10 keeps
                        // the first 10.
                        if (opt.d(8)) {
                          byte[] shortened = new byte[Math.Min(bytes.Length, targetColumn.GetColumnSize())];
                          Array.Copy(bytes, shortened, shortened.Length);
                          value = shortened;
                        }
                      }
                    }
                  }
                }
              }

              // Each non-null key value goes into the key text followed by a '\0' separator, with
              // DateTime values written as ticks. Example: key values 5 and "A" give "5\0A\0".
              // keyCount counts key columns even when a value is null.
              if (sourceColumn.GetIsKey() && keyBuilder != null) {
                if (value != null && value != DBNull.Value) {
                  if (value is DateTime) {
                    keyBuilder.OGI(((DateTime) value).Ticks).OGI('\0');
                  } else {
                    keyBuilder.OGI(value.ToString()).OGI('\0');
                  }
                }

                keyCount++;
              }

              // The parameter summary is built only at the ano log level and is written once the
              // row has been stored or executed.
              if (Logger != null && LogLevel >= ChangeCaptureAccess.ano) {
                if (paramLog == null) {
                  paramLog = new SqlStringBuilder();
                } else {
                  paramLog.OGI(", ");
                }

                paramLog.OGI(ErrorMessages2.GetMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { sourceColumn.GetColumnAlias(), sourceTypes[valueIndex], (value == null ? "<NULL>" : SqlTableHelper2.FormatValue(value, CultureInfo.InvariantCulture, StringUtil.Q)) }));
              }

              values[valueIndex] = value;
              valueIndex++;
            }
          }

          // Rows with no non-null key value produce empty key text and are never treated as
          // duplicates. The builder is reset after each row.
          if (keyBuilder != null && keyBuilder.W() > 0) {
            string key = keyBuilder.ToString();

            keyBuilder.C(0);

            if (SeenKeys.ContainsKey(key)) {
              // A duplicate is not counted, so batch, commit and cancellation intervals count only
              // rows that are actually written.
              --rowCount;
              // When the row has non-key values, a copy of them is passed to SeenKeys.N under the
              // key. The copy is needed because values is reused for the next row. A first-seen
              // key is passed with null instead.
              if (values.Length > keyCount) {
                SeenKeys.N(key, values.Clone());
              }

              if (Logger != null && LogLevel >= ChangeCaptureAccess.ann) {
                Logger.Log(ChangeCaptureAccess.ann, LogModules.w.H(Provider.MI()), "The current row with key = '" + key + "' is a duplicate.");
              }

              continue;
            } else {
              SeenKeys.N(key, null);
            }
          }

          // Store mode queues the row in the DataTable for FlushBatch; otherwise the row is
          // executed at once and its count appended to the result.
          if (opt.aqg) {	// Store
            AddRow(table, values);
          } else {
            result.Append(ExecuteRow(cmd, values));
          }

          // Reports one more written row to CacheKeyStore.f under the opt.s key.
          if (opt.s != null) {
            CacheKeyStore.f(opt.s, 1);
          }

          if (Logger != null && LogLevel >= ChangeCaptureAccess.ano) {
            Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()), ErrorMessages2.GetMessage("Prepared Parameters: {0}.", new object[] { paramLog.ToString() }));
          }

          // Flushes the queued rows every batchSize rows in store mode, logs the fetch, process
          // and commit times for that batch, then adds them to the totals.
          if (opt.aqg && batchSize > 0 && (rowCount % batchSize) == 0) {
            long commitStart = Clock.t();

            if (Logger != null) {
              Logger.Log(2, LogModules.w.H(Provider.MI()).H(Provider.MI()), rowCount + " rows are being committed.");
            }

            result.Append(FlushBatch(adapter, transaction, table));

            now = Clock.t();

            commitTime = (now - commitStart);

            // Moving last to the end of the commit keeps commit time out of the next processTime.
            last = now;

            if (Logger != null) {
              Logger.Log(2, LogModules.w.H(Provider.MI()), rowCount + " rows are committed. Elapsed time: " + (fetchTime + processTime + commitTime) + "ms, Next time: " + fetchTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms");
            }

            totalFetchTime += fetchTime;
            totalProcessTime += processTime;
            totalCommitTime += commitTime;

            fetchTime = 0;
            processTime = 0;
          }

          // A commit sets transaction to whatever Provider.Mh() then returns, and a null there
          // makes the next row start a new one.
          if (opt.u && commitInterval > 0 && (rowCount % commitInterval) == 0) {
            CommitTransaction(ref transaction);
            if (Logger != null && LogLevel >= ChangeCaptureAccess.ano) {
              Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()), ErrorMessages2.GetMessage("Ended transaction", new object[0]));
            }
          }

          now = Clock.t();

          processTime += (now - last);

          last = now;
        }

        // Sends whatever remains queued after the last full batch, even when nothing remains.
        if (opt.aqg) {	// Store
          long commitStart = Clock.t();

          if (Logger != null) {
            Logger.Log(2, LogModules.w.H(Provider.MI()), rowCount + " rows are being committed.");
          }

          result.Append(FlushBatch(adapter, transaction, table));

          now = Clock.t();

          commitTime = (now - commitStart);

          if (Logger != null) {
            Logger.Log(2, LogModules.w.H(Provider.MI()), rowCount + " rows are committed. Elapsed time: " + (fetchTime + processTime + commitTime) + "ms, Next time: " + fetchTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms");
          }

          totalFetchTime += fetchTime;
          totalProcessTime += processTime;
          totalCommitTime += commitTime;
        }

        // Commits the final open transaction when transactions are in use.
        if (opt.u) {
          CommitTransaction(ref transaction);
        }

        if (Logger != null) {
          Logger.Log(2, LogModules.w.H(Provider.MI()), "The transfer is finished. " + "Elapsed time: " + (totalFetchTime + totalProcessTime + totalCommitTime) + "ms, Next time: " + totalFetchTime + "ms, Process time: " + totalProcessTime + "ms, Commit time: " + totalCommitTime + "ms");
        }
      } catch (Exception ex) {
        SqlStringBuilder details = new SqlStringBuilder(), message = new SqlStringBuilder();

        if (!StringUtil.Nm(Provider.u())) {
          details.OGI(Provider.u()).OGI(Environment.NewLine);
          message.OGI(Provider.u());
        } else {
          details.OGI("Failed to cache row [").OGI(rowCount).OGI("] ").OGI(StringUtil.CJ(ex)).OGI(Environment.NewLine);
          message.OGI("Failed to cache row [").OGI(rowCount).OGI("] ").OGI(ex.Message);
        }

        details.OGI("StackTrace:\r\n").OGI(StringUtil.CT(ex));

        result.Error = new Exception(message.ToString(), ex);

        if (opt.u) {
          try {
            RollbackTransaction(ref transaction);
          } catch (Exception rollbackEx) {
            details.OGI("Failed to rollback transaction ").OGI(StringUtil.CJ(rollbackEx)).OGI(Environment.NewLine);
          }
        }

        if (Logger != null) {
          Logger.Log(0, LogModules.w.H(Provider.MI()), details.ToString());
        }

        throw result.Error;
      } finally {
        // The DataTable is disposed and the adapter handed to Provider.Of whether or not the loop
        // succeeded, so a DataTable cannot be reused after one call.
        table.Dispose();

        Provider.Of(adapter);
      }

      return result;
    }

    /// <summary>
    /// Builds the insert command and a matching untyped DataTable, with one parameter and one
    /// column per mapped slot in slot order. The DataTable is what AddRow fills and FlushBatch
    /// sends.
    /// </summary>
    protected internal virtual DbCommand CreateCommand2(SqlTable table, ColumnInfo[] columns, int[] indices, out DataTable dataTable, CacheOptions opt) {
      string sql = BuildInsertSql(table, columns, indices, opt);

      if (Logger != null) {
        Logger.Log(4, LogModules.K.H(Provider.MI()), "Preparing statement: [{0}].", new object[] { sql });
      }

      RebuildOptions rebuildOptions = Provider.Mr();

      DbCommand command = Provider.B().CreateCommand();

      command.CommandText = sql;

      // With UpdateRowSource.None the adapter does not copy command results back into the
      // DataTable rows after each insert.
      command.UpdatedRowSource = UpdateRowSource.None;

      dataTable = new DataTable();

      bool plainNames = Provider.Ma().R;

      for (int index = 0; index < columns.Length; ++index) {
        if (indices[index] != -1) {
          ColumnInfo column = columns[indices[index]];

          DbParameter parameter = command.CreateParameter();

          parameter.SourceColumn = column.GetColumnName();

          parameter.DbType = (DbType) column.GetDataType();

          // Names come from the slot's position plus one, not from the mapped count, matching
          // BuildInsertSql. Example: indices {0, -1, 2} give p1 and p3. With Provider.Ma().R set,
          // the plain "p" form is used; otherwise "@pN" is turned into the provider's named form.
          parameter.ParameterName = ((plainNames) ? "p" + (index + 1) : (new SqlValueExpression("@p" + (index + 1))).GetValueAsNamedParameter(rebuildOptions));

          command.Parameters.Add(parameter);

          // Object-typed columns accept any converted value, including DBNull, without type checks
          // by the DataTable.
          dataTable.Columns.Add(new DataColumn(column.GetColumnName(), typeof(Object)));
        }
      }

      // The command is prepared only in the same mode that gives plain parameter names.
      if (Provider.Ma().R) {
        command.Prepare();
      }

      return command;
    }

    protected internal virtual void AddRow(DataTable table, object[] values) {
      table.Rows.Add(values);
    }

    /// <summary>
    /// Sends all queued rows with the adapter and returns the count Update reports. The rows are
    /// cleared even when Update throws, so the next batch starts empty.
    /// </summary>
    protected internal virtual ValueBuffer FlushBatch(DbDataAdapter adapter, DbTransaction transaction, DataTable table) {
      ValueBuffer result = new ValueBuffer();

      try {
        result.Count = adapter.Update(table);
      } catch (Exception) {
        throw;
      } finally {
        table.Rows.Clear();
      }

      return result;
    }
    #endregion
    #region api method
    /// <summary>
    /// Starts a transaction on the provider and returns the one Provider.Mh() then exposes.
    /// </summary>
    protected internal DbTransaction StartTransaction() {
      Provider.BeginTransaction();

      return Provider.Mh();
    }
    #endregion

    #region technical method
    /// <summary>
    /// The ref parameter lets TransferRows pick up whatever Provider.Mh() returns after the commit,
    /// which decides whether the next row starts a new transaction.
    /// </summary>
    protected internal void CommitTransaction(ref DbTransaction transaction) {
      Provider.CommitTransaction();

      transaction = Provider.Mh();
    }
    #endregion

    #region protected method
    protected internal void RollbackTransaction(ref DbTransaction transaction) {
      Provider.RollbackTransaction();

      transaction = Provider.Mh();
    }

    /// <summary>
    /// Builds the conversion flags: ChangeCaptureAccess.ank when opt.d(4) is set, plus anl whenever
    /// a bulk writer is active. It then converts through Provider.OF with the source column's data
    /// type.
    /// </summary>
    protected internal object ConvertValue(object value, ColumnInfo column, CacheOptions opt) {
      int flags = 0;

      if (opt.d(4)) {
        flags = ChangeCaptureAccess.ank;
      }

      if (BulkWriter != null) {
        flags |= ChangeCaptureAccess.anl;
      }

      return Provider.OF(value, column.GetDataType(), flags);
    }

    /// <summary>
    /// Assigns values by position, so values must have exactly the parameter order created by
    /// CreateCommand2; it returns the affected-row count from ExecuteNonQuery.
    /// </summary>
    protected internal ValueBuffer ExecuteRow(DbCommand cmd, object[] values) {
      ValueBuffer result = new ValueBuffer();

      for (int index = 0; index < values.Length; index++) {
        cmd.Parameters[index].Value = values[index];
      }

      result.Count = cmd.ExecuteNonQuery();

      return result;
    }

    protected internal KeyValueMap<string, object> GetSeenKeys() {
      return SeenKeys;
    }
    #endregion

    #region private method
    /// <summary>
    /// A null array counts as having no key column.
    /// </summary>
    private bool HasKeyColumn(ColumnInfo[] columns) {
      if (columns != null) {
        for (int index = 0; index < columns.Length; index++) {
          if (columns[index].GetIsKey()) {
            return true;
          }
        }
      }

      return false;
    }
    #endregion
  }
  #endregion
  #region temporary table transfers

  #region class TempTableTransfer
  /// <summary>
  /// Loads rows into a temporary table next to the target, merges them into the target, and drops
  /// the temporary table afterwards, even after a failure.
  /// </summary>
  internal class TempTableTransfer : RowTransferBase {
    #region constructors
    public TempTableTransfer(ChangeCaptureAccess provider, ILogger logger, int logLevel) : base(provider, logger, logLevel) { }
    #endregion

    #region implemented method
    /// <summary>
    /// Runs three phases while holding the lock on Provider.B(): create the temporary table, load
    /// it with TransferRows, then merge. Each phase runs in its own transaction scope and releases
    /// the connection afterwards. A failure is logged and rethrown; the temporary table is still
    /// dropped.
    /// </summary>
    public override ValueBuffer Transfer(IResultSet rs, SqlTable table, ColumnInfo[] columns, int[] indices, CacheOptions opt) {
      ValueBuffer result = null;
      DbCommand cmd = null;
      SqlTable tempTable = null;

      try {
        if (Logger != null) {
          Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", new object[] { table.GetFullName('[', ']') });
        }

        lock (Provider.B()) {
          string suffix = opt.i;

          // An empty opt.i falls back to the fixed suffix.
          if (StringUtil.Nm(suffix)) {
            suffix = "evdefen_d_temp";
          }

          string tempName;

          // Example: schema "dbo" and table "Orders" give "dbo_Orders_evdefen_d_temp"; with no
          // schema the name is "Orders_evdefen_d_temp".
          if (StringUtil.Nm(table.GetSchema())) {
            tempName = table.GetName() + "_" + suffix;
          } else {
            tempName = table.GetSchema() + "_" + table.GetName() + "_" + suffix;
          }

          tempTable = (SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), tempName)).Build();

          tempTable = Provider.Va(tempTable, true);

          // With opt.aqn the temporary table takes its columns from the source metadata and every
          // source column is loaded; otherwise it is built from the target table and only the
          // mapped columns are loaded.
          if (opt.aqn) {
            ColumnInfo[] sourceColumns = SqlTableHelper2.ConvertColumns(rs.GetMetadata(), Provider);

            bool releaseConnection = true;

            try {
              try {
                SqlTableHelper2.BeginTransactionScope(Provider, true, opt.u, Logger);
                tempTable = CreateTempTable(tempTable, sourceColumns, opt);
                SqlTableHelper2.EndTransactionScope(Provider, true, opt.u, Logger);
              } catch (Exception ex) {
                SqlTableHelper2.RollbackTransactionScope(Provider, true, opt.u, Logger, ex);
                throw;
              }
            } finally {
              SqlTableHelper2.ReleaseConnection(Provider, releaseConnection);
            }

            if (Logger != null) {
              Logger.Log(ChangeCaptureAccess.ann, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "The temporary table {0} was created by source metadata. ", new object[] { tempTable.GetFullName('[', ']') });
            }

            DataTable dataTable;

            cmd = CreateCommand2(tempTable, sourceColumns, AllIndices(sourceColumns), out dataTable, opt);

            CacheOptions transferOptions = opt.N();

            // A negative commit interval is replaced by 500 times the batch size. Example: a batch
            // size of 1000 gives a commit every 500000 rows.
            if (transferOptions.aqf < 0) {
              transferOptions.aqf = transferOptions.H * 500;
            }

            // When the provider supplies a bulk writer, it is pointed at the temporary table and
            // given the same columns the DataTable holds. FlushBatch then uses it instead of the
            // adapter.
            BulkWriter = Provider.FO(opt);

            if (BulkWriter != null) {
              BulkWriter.FJ(tempTable);
              BulkWriter.Fq(sourceColumns);

              if (Logger != null) {
                Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", new object[] { BulkWriter.qa() });
              }
            }

            releaseConnection = true;

            try {
              try {
                SqlTableHelper2.BeginTransactionScope(Provider, false, opt.u, Logger);
                try {
                  // Provider.rY and Provider.rI bracket the load, and rI runs even when the load
                  // throws.
                  Provider.rY(tempTable, opt);

                  result = TransferRows(cmd, dataTable, rs, sourceColumns, AllIndices(sourceColumns), transferOptions);
                } finally {
                  Provider.rI(tempTable, opt);
                }
                SqlTableHelper2.EndTransactionScope(Provider, false, opt.u, Logger);
              } catch (Exception ex) {
                SqlTableHelper2.RollbackTransactionScope(Provider, false, opt.u, Logger, ex);
                throw;
              }
            } finally {
              SqlTableHelper2.ReleaseConnection(Provider, releaseConnection);
            }
          } else {
            bool releaseConnection = true;
            try {
              try {
                SqlTableHelper2.BeginTransactionScope(Provider, true, opt.u, Logger);
                tempTable = Provider.e(table, tempTable, true, opt);
                SqlTableHelper2.EndTransactionScope(Provider, true, opt.u, Logger);
              } catch (Exception ex) {
                SqlTableHelper2.RollbackTransactionScope(Provider, true, opt.u, Logger, ex);
                throw;
              }
            } finally {
              SqlTableHelper2.ReleaseConnection(Provider, releaseConnection);
            }

            if (Logger != null) {
              Logger.Log(ChangeCaptureAccess.ann, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "The temporary table {0} was created by destination metadata. ", new object[] { tempTable.GetFullName('[', ']') });
            }

            DataTable dataTable;

            cmd = CreateCommand2(tempTable, columns, indices, out dataTable, opt);

            CacheOptions transferOptions = opt.N();

            if (transferOptions.aqf < 0) {
              transferOptions.aqf = transferOptions.H * 500;
            }

            BulkWriter = Provider.FO(opt);

            if (BulkWriter != null) {
              BulkWriter.FJ(tempTable);
              BulkWriter.Fq(SqlTableHelper2.SelectColumns(columns, indices));

              if (Logger != null) {
                Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", new object[] { BulkWriter.qa() });
              }
            }

            releaseConnection = true;

            try {
              try {
                SqlTableHelper2.BeginTransactionScope(Provider, false, opt.u, Logger);
                try {
                  Provider.rY(tempTable, opt);
                  result = TransferRows(cmd, dataTable, rs, columns, indices, transferOptions);
                } finally {
                  Provider.rI(tempTable, opt);
                }

                SqlTableHelper2.EndTransactionScope(Provider, false, opt.u, Logger);
              } catch (Exception ex) {
                SqlTableHelper2.RollbackTransactionScope(Provider, false, opt.u, Logger, ex);
                throw;
              }
            } finally {
              SqlTableHelper2.ReleaseConnection(Provider, releaseConnection);
            }
          }

          if (Logger != null) {
            Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", new object[] { ((result == null) ? "0" : result.Count + ""), tempTable.GetFullName('[', ']') });
          }

          // The merge is skipped when no rows were loaded. ShouldMerge decides the first argument
          // given to each transaction scope call for the merge.
          if (result != null && result.Count > 0) {
            bool merge = ShouldMerge(opt);

            bool releaseConnection = true;

            try {
              try {
                SqlTableHelper2.BeginTransactionScope(Provider, merge, opt.u, Logger);
                this.MergeRows(tempTable, table, opt);
                SqlTableHelper2.EndTransactionScope(Provider, merge, opt.u, Logger);
              } catch (Exception ex) {
                SqlTableHelper2.RollbackTransactionScope(Provider, merge, opt.u, Logger, ex);
                throw;
              }
            } finally {
              SqlTableHelper2.ReleaseConnection(Provider, releaseConnection);
            }

            if (Logger != null) {
              Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "Merge rows from table {0} to {1}", new object[] { tempTable.GetFullName('[', ']'), table.GetFullName('[', ']') });
            }
          } else {
            if (Logger != null) {
              Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "No changes found in source table. Skip merging rows.");
            }
          }
        }

        if (Logger != null) {
          Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "{0} row(s) is inserted/updated into the table {1}.", new object[] { ((result == null) ? "0" : result.Count + ""), table.GetFullName('[', ']') });
        }
      } catch (Exception ex) {
        if (Logger != null) {
          Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "Unable to transfer rows. " + StringUtil.CJ(ex));
        }

        throw;
      } finally {
        // Dropping the temporary table runs in its own scope; a failure here is only logged, so it
        // never hides the original error or the result.
        if (tempTable != null) {
          try {
            bool releaseConnection = true;
            try {
              try {
                SqlTableHelper2.BeginTransactionScope(Provider, true, opt.u, Logger);
                SqlTableHelper2.DropTable(Provider, tempTable);
                SqlTableHelper2.EndTransactionScope(Provider, true, opt.u, Logger);
              } catch (Exception ex) {
                SqlTableHelper2.RollbackTransactionScope(Provider, true, opt.u, Logger, ex);
                throw;
              }
            } finally {
              SqlTableHelper2.ReleaseConnection(Provider, releaseConnection);
            }

            if (Logger != null) {
              Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "The temporary table {0} is deleted.", new object[] { tempTable.GetFullName('[', ']') });
            }
          } catch (Exception deleteEx) {
            if (Logger != null) {
              Logger.Log(ChangeCaptureAccess.ann, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", new object[] { tempTable.GetFullName('[', ']'), StringUtil.CJ(deleteEx) });
            }
          }
        }

        if (cmd != null) {
          cmd.Dispose();
        }
      }

      // Callers always get a ValueBuffer, even when nothing was loaded.
      if (result == null) {
        result = new ValueBuffer();
      }

      return result;
    }

    protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] indices, CacheOptions opt) {
      SqlCollection<SqlColumn> insertColumns = new SqlCollection<SqlColumn>();

      for (int index = 0; index < columns.Length; index++) {
        if (indices[index] != -1) {
          insertColumns.Add(new SqlGeneralColumn(columns[indices[index]].GetColumnName(), new SqlValueExpression("@p" + (index + 1))));
        }
      }

      SqlInsertStatement insert = new SqlInsertStatement(null);

      insert.SetTable(table);

      insert.SetColumns(insertColumns);

      return Provider.bq(insert);
    }

    /// <summary>
    /// With a bulk writer, the queued rows are written through it under the given transaction, and
    /// the count is the number of queued rows rather than a database result. The rows are cleared
    /// either way.
    /// </summary>
    protected internal override ValueBuffer FlushBatch(DbDataAdapter adapter, DbTransaction transaction, DataTable table) {
      if (BulkWriter == null) {
        return base.FlushBatch(adapter, transaction, table);
      }

      try {
        ValueBuffer result = new ValueBuffer();
        BulkWriter.Fe(transaction);
        BulkWriter.Fc(table);

        result.Count = table.Rows.Count;

        return result;
      } finally {
        table.Rows.Clear();
      }
    }

    protected internal override void AddRow(DataTable table, object[] values) {
      table.Rows.Add(values);
    }
    #endregion

    #region virtual method
    /// <summary>
    /// Base temporary-table transfers pass false for the merge scope; CdcTransfer overrides this.
    /// </summary>
    protected internal virtual bool ShouldMerge(CacheOptions opt) {
      return false;
    }

    /// <summary>
    /// Chooses between two provider merge routines by opt.T.
    /// </summary>
    protected internal virtual void MergeRows(SqlTable tempTable, SqlTable target, CacheOptions opt) {
      if (opt.T) {
        Provider.OG(tempTable, target, opt);
      } else {
        Provider.Ob(tempTable, target, opt);
      }
    }
    #endregion

    #region private method
    /// <summary>
    /// Any leftover table of the same name is dropped first. A failed drop is only logged, so
    /// creation still runs and reports its own error.
    /// </summary>
    private SqlTable CreateTempTable(SqlTable tempTable, ColumnInfo[] columns, CacheOptions opt) {
      try {
        if (SqlTableHelper2.TableExists(Provider, tempTable)) {
          SqlTableHelper2.DropTable(Provider, tempTable);
        }

        if (Logger != null) {
          Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "The temporary table {0} was dropped.", new object[] { tempTable.GetFullName('[', ']') });
        }
      } catch (Exception) {
        if (Logger != null) {
          Logger.Log(ChangeCaptureAccess.ann, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "Unable to drop the temporary table {0}.", new object[] { tempTable.GetFullName('[', ']') });
        }
      }

      // opt.aqp decides whether Provider.bL(false) or an empty string is passed to the create
      // call.
      SqlTableHelper2.CreateTableFromColumns(Provider, tempTable, columns, ((opt.aqp) ? Provider.bL(false) : ""), null, opt);

      if (Logger != null) {
        Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Temporary Table Mode]"), "The temporary table {0} was created.", new object[] { tempTable.GetFullName('[', ']') });
      }

      return tempTable;
    }

    /// <summary>
    /// Builds the identity mapping, where slot k reads column k, so every column is loaded.
    /// </summary>
    private int[] AllIndices(ColumnInfo[] columns) {
      int[] indices = new int[columns.Length];

      for (int index = 0; index < columns.Length; ++index) {
        indices[index] = index;
      }

      return indices;
    }
    #endregion
  }
  #endregion
  #region class CdcTransfer
  /// <summary>
  /// Temporary-table transfer whose merge step applies change-capture rows to the target, with the
  /// merge scope flag always true.
  /// </summary>
  internal sealed class CdcTransfer : TempTableTransfer {
    #region constructors
    public CdcTransfer(ChangeCaptureAccess provider, ILogger logger, int logLevel) : base(provider, logger, logLevel) { }
    #endregion
    #region override method
    /// <summary>
    /// With opt.aqq the merge is keyed on a named temporary-table column; otherwise table-level
    /// provider routines are used. In both cases opt.aqr selects one call, and its absence selects
    /// a pair of calls run in order.
    /// </summary>
    protected internal override void MergeRows(SqlTable tempTable, SqlTable target, CacheOptions opt) {
      if (opt.aqq) {
        ColumnInfo[] tempColumns = Provider.GetColumns(tempTable.GetCatalog(), tempTable.GetSchema(), tempTable.GetName(), null);

        string keyColumn = null;

        // Takes the first column whose name matches opt.U through StringUtil.TL. Only key columns
        // are considered unless Provider.any.b is set.
        foreach (ColumnInfo column in tempColumns) {
          if (column.GetIsKey() || Provider.any.b) {
            if (StringUtil.TL(column.GetColumnName(), opt.U)) {
              keyColumn = column.GetColumnName();
              break;
            }
          }
        }

        // A configured key name that matches no column stops the merge before any rows are
        // changed.
        if (keyColumn == null) {
          throw new ConnectorException("[CDC Destination]", "Cannot find the column: " + opt.U);
        }

        if (opt.aqr) {
          Provider.n(tempTable, tempColumns, keyColumn, target, opt);
        } else {
          Provider.q(tempTable, tempColumns, keyColumn, target, opt);
          Provider.d(tempTable, tempColumns, keyColumn, target, opt);
        }
      } else {
        if (opt.aqr) {
          Provider.Ob(tempTable, target, opt);
        } else {
          Provider.f(tempTable, target, opt);
          Provider.g(tempTable, target, opt);
        }
      }
    }

    protected internal override bool ShouldMerge(CacheOptions opt) {
      return true;
    }
    #endregion
  }
  #endregion
  #endregion

  #region class UpsertTransfer
  /// <summary>
  /// Writes rows straight into the target table with a command and DataTable supplied by the
  /// provider, with no temporary table and no merge.
  /// </summary>
  internal sealed class UpsertTransfer : RowTransferBase {
    #region constructors
    public UpsertTransfer(ChangeCaptureAccess provider, ILogger logger, int logLevel) : base(provider, logger, logLevel) { }
    #endregion

    #region override method
    public override ValueBuffer Transfer(IResultSet rs, SqlTable table, ColumnInfo[] columns, int[] indices, CacheOptions opt) {
      ValueBuffer result;
      DbCommand cmd = null;

      try {
        lock (Provider.B()) {
          DataTable dataTable;
          cmd = CreateCommand2(table, columns, indices, out dataTable, opt);
          CacheOptions transferOptions = opt.N();
          // A negative commit interval becomes 0, which turns off periodic commits, so one commit
          // runs at the end when transactions are on.
          if (transferOptions.aqf < 0) {
            transferOptions.aqf = 0;
          }
          bool releaseConnection = true;
          try {
            SqlTableHelper2.BeginTransactionScope(Provider, false, opt.u, Logger);
            try {
              Provider.rY(table, opt);
              result = TransferRows(cmd, dataTable, rs, columns, indices, transferOptions);
            } finally {
              Provider.rI(table, opt);
            }

            SqlTableHelper2.EndTransactionScope(Provider, false, opt.u, Logger);
          } catch (Exception ex) {
            SqlTableHelper2.RollbackTransactionScope(Provider, false, opt.u, Logger, ex);
            throw;
          } finally {
            SqlTableHelper2.ReleaseConnection(Provider, releaseConnection);
          }
        }
      } finally {
        if (cmd != null) {
          cmd.Dispose();
        }
      }

      if (result == null) {
        result = new ValueBuffer();
      }

      return result;
    }

    /// <summary>
    /// Never used here, because the overridden CreateCommand2 obtains its command from the provider
    /// without building SQL.
    /// </summary>
    protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] indices, CacheOptions opt) {
      return null;
    }

    /// <summary>
    /// Provider.L builds both the command and the DataTable, so the slot order must match what
    /// AddRow and FlushBatch expect.
    /// </summary>
    protected internal override DbCommand CreateCommand2(SqlTable table, ColumnInfo[] columns, int[] indices, out DataTable dataTable, CacheOptions opt) {
      if (Logger != null) {
        Logger.Log(4, LogModules.vA.H(Provider.MI()), "Preparing upsert statement.");
      }

      return Provider.L(table, columns, indices, out dataTable);
    }

    /// <summary>
    /// Rows are handed to Provider.rL rather than added to the DataTable directly.
    /// </summary>
    protected internal override void AddRow(DataTable table, object[] values) {
      Provider.rL(table, values);
    }
    #endregion
  }
  #endregion
}
