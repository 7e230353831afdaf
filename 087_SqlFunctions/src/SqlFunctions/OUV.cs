/*
 * Rewrites SQL syntax trees and turns logical-decoding change rows into a result set.
 * IndexOfRewriter passes table references through RealDbDataAccessBase.TruncateTable and replaces
 * INDEXOF calls with INSTR minus one. ChangeResultSet reads source rows that carry xid and data
 * columns, hands each data string to a ChangeDecoder, and serves the decoded column map under the
 * caller's column metadata plus added xid and deleted columns. A decoder is driven in the order
 * SetData, ReadOperation, ReadColumns for each row, because each step reads state that the
 * previous step left in its fields. TestDecodingDecoder parses the plain-text format character by
 * character, and Wal2JsonDecoder reads a JSON document.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Visitor over the statement tree. columnIndex is passed unchanged to every TruncateTable call,
  /// and the two flags go straight to the base modifier.
  /// </summary>
  internal class IndexOfRewriter : CatalogSchemaModifier {
    private int columnIndex = -1;

    public IndexOfRewriter(RealDbDataAccessBase dataAccess, int columnIndex, bool flag1, bool flag2) : base(dataAccess, flag1, flag2) {
      this.columnIndex = columnIndex;
    }

    protected override SqlColumn Visit(SqlColumn column) {
      // A general column bound to a table is rebuilt only when TruncateTable returns a different
      // table object; the rebuilt column keeps its alias and value expression and is then passed
      // to base.Visit.
      if ((column is SqlGeneralColumn) && column.GetTable() != null) {
        SqlTable table = RealDbDataAccessBase.TruncateTable(column.GetTable(), columnIndex);
        if (table != column.GetTable()) {
          // Tested before the alias cases so that a wildcard keeps its wildcard form instead of
          // becoming a named column.
          if (column is SqlWildcardColumn) {
            column = new SqlWildcardColumn(table);
          } else if (column.HasAlias()) {
            column = new SqlGeneralColumn(table, column.GetColumnName(), column.GetAlias(), column.GetValueExpr());
          } else {
            column = new SqlGeneralColumn(table, column.GetColumnName(), column.GetValueExpr());
          }
        }
      } else if (column is SqlFormulaColumn) {
        SqlFormulaColumn cr = (SqlFormulaColumn)(object)column;
        if (StringUtil2.ch(cr.GetColumnName(), "INDEXOF")) {
          SqlFormulaColumn f = new SqlFormulaColumn("INSTR", cr.GetAlias(), cr.GetParameters(), cr.HasAlias(), cr.GetOverClause());
          // The rewritten column is returned without calling base.Visit, so its parameters are not
          // visited again. INSTR counts positions from 1, so a match that INSTR reports at 3 comes
          // out as 2, and INSTR's 0 for no match becomes -1.
          return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, f, new SqlValueExpression(SqlValueType.NUMBER, "1")));
        }
      }
      return base.Visit(column);
    }

    protected override SqlTable Visit(SqlTable table) {
      // The base visitor descends into the truncated table when one is returned, and into the
      // original table otherwise.
      SqlTable updatedTable = RealDbDataAccessBase.TruncateTable(table, columnIndex);
      if (updatedTable != table) {
        return base.Visit(updatedTable);
      }
      return base.Visit(table);
    }

    protected override SqlExpression Visit(SqlExpression expression) {
      if (expression is SqlFormulaColumn) {
        SqlFormulaColumn cr = (SqlFormulaColumn)(object)expression;
        // Applies the same INDEXOF rewrite to formulas reached as expressions; here the result is
        // a bare operation expression rather than one wrapped in SqlOperationColumn.
        if (StringUtil2.ch(cr.GetColumnName(), "INDEXOF")) {
          SqlFormulaColumn f = new SqlFormulaColumn("INSTR", cr.GetAlias(), cr.GetParameters(), cr.HasAlias(), cr.GetOverClause());
          return new SqlOperationExpression(SqlOperationType.MINUS, f, new SqlValueExpression(SqlValueType.NUMBER, "1"));
        }
      }
      return base.Visit(expression);
    }
  }

  /**
   * A Result Set over decoded change entries.
   *
   * The schema is modified as follows:
   * - A xid column is added that lists the transaction ID of an entry
   * - If the table has key columns, a column is added that marks deleted entries.
   *
   * xid and the deleted column always appear at the end of the table.
   */
  internal class ChangeResultSet : IResultSet {
    private int rowsAffected = 0;
    private MetaInfo[] metadata;
    private IDataStatement statement;
    private IResultSet source;
    private ChangeDecoder decoder;
    private bool hasKeys;
    private string xid;
    private bool isDeleted;
    private TypedHashtable<string, string> values;
    private string nextXid;
    private bool pendingRow;
    private string date;
    private int xidIndex = -1;
    private int dataIndex = -1;
    private ValueConverter converter = new ValueConverter();

    /// <summary>
    /// A key column anywhere in tableColumns adds the deleted-flag column. The columns array must
    /// hold at least one entry, because the added columns copy their catalog, schema and table
    /// names from columns[0].
    /// </summary>
    public ChangeResultSet(ColumnInfo[] columns, ColumnInfo[] tableColumns, IDataStatement statement, IResultSet source, ChangeDecoder decoder) {
      foreach (ColumnInfo info in tableColumns) {
        if (info.GetIsKey()) {
          hasKeys = true;
          break;
        }
      }

      MetaInfo[] newMetaInfoArray = new MetaInfo[hasKeys ? columns.Length + 2 : columns.Length + 1];
      // The added columns get ordinals after the highest caller ordinal. For example, caller
      // ordinals 0 to 4 give xid ordinal 5 and the deleted flag ordinal 6.
      int maxOrdinal = columns[0].GetOrdinal();
      for (int i = 0; i < columns.Length; i++) {
        newMetaInfoArray[i] = new MetaInfo(columns[i].GetOrdinal(), columns[i].GetCatalogName(),
            columns[i].GetSchemaName(), columns[i].GetTableName(), columns[i].GetTableName(),
            columns[i].GetColumnName(), columns[i].GetColumnName(), columns[i].GetDataType(),
            columns[i].GetBinaryDataType(), columns[i].GetColumnSize(), columns[i].GetPrecision(),
            columns[i].GetScale(), false, false, false, true, false, false, false,
            columns[i].GetDescription(), columns[i].GetReference(), InfoUtilities.GetExtraInfo(columns[i]));
        maxOrdinal = (columns[i].GetOrdinal()) > maxOrdinal ? columns[i].GetOrdinal() : maxOrdinal;
      }
      // xid sits at index columns.Length and the deleted flag one place after it, so both are
      // always the last entries; GetValue relies on this layout.
      newMetaInfoArray[columns.Length] = new MetaInfo(maxOrdinal + 1, columns[0].GetCatalogName(),
          columns[0].GetSchemaName(), columns[0].GetTableName(), columns[0].GetTableName(), "xid",
          "xid", (int)DataType.STRING, 0, 10, 0, 0, false, false, false, true,
          false, false, false, "", null, null);

      if (hasKeys) {
        newMetaInfoArray[columns.Length + 1] = new MetaInfo(maxOrdinal + 2,
            columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName(),
            columns[0].GetTableName(), "_cdatasync_deleted", "_cdatasync_deleted",
            (int)DataType.BOOLEAN, 0, 5, 0, 0, false, false, false, true,
            false, false, false, "", null, null);
      }

      this.metadata = newMetaInfoArray;
      this.statement = statement;
      this.source = source;
      this.decoder = decoder;
    }

    public bool Previous() {
      return false;
    }

    /// <summary>
    /// Advances to the next source row that yields a change. It returns false when the source is
    /// exhausted or when no source was given. A row that LoadCommitTime read ahead but did not
    /// consume (pendingRow) is handled before another row is fetched.
    /// </summary>
    public bool Next() {
      if (source == null) {
        return false;
      }

      while (pendingRow || source.Next()) {
        pendingRow = false;
        // Source column positions are looked up by the names xid and data on the first row, then
        // reused.
        if (xidIndex < 0 || dataIndex < 0) {
          ColumnInfoCollection i = new ColumnInfoCollection(source.GetMetadata());
          xidIndex = i.IndexOfColumn("xid", null);
          dataIndex = i.IndexOfColumn("data", null);
        }

        xid = (string)source.GetValue(xidIndex);
        string data = (string)source.GetValue(dataIndex);
        this.decoder.SetData(data);

        int type = this.decoder.ReadOperation();
        // Without key columns there is no deleted column to report, so only inserts (0) and
        // updates (1) pass this test.
        if (!hasKeys && type != 0 && type != 1) {
          // Skipping continues the loop with the next source row.
          continue;
        }

        if (type == 3) {
          continue;
        }

        // Only a delete (2) sets the flag; inserts and updates clear it.
        this.isDeleted = type == 2;

        // One map is reused across rows and cleared before each decode, so no column from the
        // previous change carries over.
        if (values == null) {
          values = new TypedHashtable<string, string>();
        } else {
          values.Clear();
        }

        this.decoder.ReadColumns(values);

        // This is a transaction message, ignore it
        if (values.GetCount() == 0) {
          continue;
        }

        // Counts the rows returned by Next, not the source rows read.
        this.rowsAffected++;
        return true;
      }

      return false;
    }

    public bool Absolute(int position) {
      return false;
    }

    /// <summary>
    /// Each close swallows its own exception, so a failure closing the source still lets the
    /// statement close.
    /// </summary>
    public void Close() {
      if (source != null) {
        try {
          source.Close();
        } catch (Exception) {
          // Do nothing
        }
      }

      if (statement != null) {
        try {
          statement.Close();
        } catch (Exception) {
          // Do nothing
        }
      }
    }

    public ColumnInfo[] GetMetadata() {
      return this.metadata;
    }

    public object GetValue(int ordinal) {
      // Converts using the column's own declared type.
      return this.GetValue(ordinal, this.metadata[ordinal].GetDataType());
    }

    public object GetValue(int ordinal, int type) {
      // The last one or two ordinals are answered from the current xid and delete flag. Any other
      // ordinal is looked up in the decoded map by column name, so a column that is absent from
      // the change reads as null. This must follow a Next that returned true, because the map is
      // first created there.
      if (hasKeys) { // Has the deleted column
        if (ordinal == this.metadata.Length - 1) {
          return this.isDeleted;
        } else if (ordinal == this.metadata.Length - 2) {
          return xid;
        }
      } else if (ordinal == this.metadata.Length - 1) {
        return xid;
      }

      object val = values.Get(this.metadata[ordinal].GetColumnName());

      if (val == null) {
        return null;
      }

      switch (type) {
        case (int)DataType.SHORT:
          return (short)converter.GetValueAsInt(val, 0);
        case (int)DataType.INTEGER:
          return converter.GetValueAsInt(val, 0);
        case (int)DataType.LONG:
          return converter.GetValueAsLong(val, 0);
        case (int)DataType.CURRENCY:
        case (int)DataType.NUMERIC:
          // Numeric text is first trimmed of leading and trailing characters that cannot be part
          // of a number, such as a currency code.
          if (val is string) {
            val = removeTimezoneFromNumeric((string)val);
          }
          
          return converter.GetValueAsDecimal(val, 0);
        case (int)DataType.FLOAT:
          return converter.GetValueAsFloat(val, 0);
        case (int)DataType.DOUBLE:
          return converter.GetValueAsDouble(val, 0);
        case (int)DataType.STRING:
          return converter.GetValueAsString(val, null);
        case (int)DataType.BINARY:
          return converter.Y(val, null);
        case (int)DataType.DATE:
        case (int)DataType.DATETIME:
          return converter.GetValueAsMIRORELDateTime(val, null);
        case (int)DataType.BOOLEAN:
          return converter.GetValueAsBoolean(val, false);
        // Types not listed return the decoded string unchanged.
        default:
          return val;
      }
    }

    public int GetColumnCount() {
      if (this.metadata != null) {
        return this.metadata.Length;
      }
      return 0;
    }

    public int GetRowsAffected() {
      return this.rowsAffected;
    }

    public void AddNextPageWatcher(INextPageWatcher watcher) { } // Watcher is not used

    /**
     * Simply gets the date of the commit.
     */
    public object GetCommitTime() {
      // date is set only by LoadCommitTime, or by parseDataLine through it; before that it is
      // null.
      return converter.GetValueAsMIRORELDateTime(this.date, null);
    }

    /**
     * Reads the commit time of the current change.
     */
    public void LoadCommitTime() {
      if (decoder is Wal2JsonDecoder) {
        // Reads the timestamp from the rows parsed by the decoder's last ReadOperation call.
        this.date = ((Wal2JsonDecoder)decoder).GetTimestamp();
      }
      
      // For test_decoding, the commit time sits on the following COMMIT row. This looks at the
      // next source row and reads it when it is the COMMIT of the current xid; any other row is
      // kept for Next.
      if (decoder is TestDecodingDecoder) {
        // Must follow Next, which sets xidIndex and dataIndex. No read happens while a row is
        // already pending, so at most one row is held back.
        if (!pendingRow && source.Next()) {
          nextXid = (string)source.GetValue(xidIndex);
          string x = (string)source.GetValue(dataIndex);
          if (StringUtil2.ch(nextXid, this.xid) && x.StartsWith("COMMIT ")) {
            parseDataLine(x);
          } else {
            pendingRow = true;
          }
        }
      }
    }

    /**
     * Parses a test decoding data line for the date.
     * string: - "COMMIT <xid> ([user <user>])?( \([commit_time (<timestamp>)]+\)")? \(at <timestamp>\) \(lsn [0-9]+\/[0-9]+\)"
     * Doesn't parse the timestamps.
     */
    private void parseDataLine(string x) {
      string commit = "COMMIT ";
      bool inGroup = false;
      bool readingValue = false;
      bool groupClosed = false;
      TextBuilder builder = new TextBuilder();

      try {
        // The loop runs one position past the end and feeds a space there, so a group closed by
        // the final character still gets its value stored.
        for (int i = commit.Length; i < x.Length + 1; i++) {
          char t = i < x.Length ? x[i] : ' ';

          // '(' opens a group only when no group or value is already open.
          if (t == '(') {
            if (!inGroup && !readingValue) {
              inGroup = !inGroup;
            }
          } else if (t == ')') {
            // Each ')' flips all three flags. After the first ')' of a group, value reading stops,
            // the group is left and groupClosed turns on; the next ')' turns groupClosed off
            // again, so it is on after the first, third and later odd-numbered closings.
            readingValue = !readingValue;
            inGroup = !inGroup;
            groupClosed = !groupClosed;
          } else if ((t == ' ') & groupClosed) {
            // A space following an odd-numbered ')' stores the builder text as the date.
            this.date = builder.ToString();
          } else if (inGroup) {
            if (readingValue) {
              builder.oS(t);
            }

            // Inside a group, the first word is a key and is not collected; the space after it
            // switches to reading the value, whose characters, spaces included, go into the
            // builder until ')'. For "(at T)", '(' opens the group, "at" is skipped, the space
            // starts the value, T is collected, ')' ends it, and the following space stores T as
            // the date.
            if ((t == ' ') && !readingValue) { // Next key
              readingValue = !readingValue;
            }
          }
        }
      } catch (Exception e) {
        throw new ProviderException("[TestDecoding]", "Failed to parse change time, raw value: " + x, e);
      }
    }

    /// <summary>
    /// Trims characters other than digits, signs, commas and periods from both ends. For "USD
    /// 12.50", the forward scan stops at index 4 and the backward scan at index 8, so c is 4 and d
    /// is 9. Math.Max stops the end from falling before the start when nothing numeric is found.
    /// </summary>
    private string removeTimezoneFromNumeric(string a) {
      int b = 0;
      bool searching = true;
      while (searching && b < a.Length) {
        switch (a[b]) {
          case '+':
          case ',':
          case '-':
          case '.':
          case '0':
          case '1':
          case '2':
          case '3':
          case '4':
          case '5':
          case '6':
          case '7':
          case '8':
          case '9':
            searching = false;
            break;
          default:
            b++;
            break;
        }
      }
      int c = b;

      b = a.Length - 1;
      searching = true;
      while (searching && b > 0) {
        switch (a[b]) {
          case '+':
          case ',':
          case '-':
          case '.':
          case '0':
          case '1':
          case '2':
          case '3':
          case '4':
          case '5':
          case '6':
          case '7':
          case '8':
          case '9':
            searching = false;
            break;
          default:
            b--;
            break;
        }
      }
      int d = b + 1;

      return StringHelper.e(a, c, Math.Max(c, d));
    }
  }

  /// <summary>
  /// Decoders are stateful. SetData stores the raw text, ReadOperation reads the change kind and
  /// leaves parse state behind, and ReadColumns fills the map from that state.
  /// </summary>
  internal abstract class ChangeDecoder {
    protected internal string currentData;
    public abstract void SetData(string data);

    /**
     * Returns the change type as a code: 0 insert, 1 update, 2 delete, 3 other
     */
    public abstract int ReadOperation();
    /// <summary>
    /// Implementations only add entries to the map and never clear it; ChangeResultSet clears it
    /// before each call.
    /// </summary>
    public abstract void ReadColumns(TypedHashtable<string, string> b);
  }

  internal class TestDecodingDecoder : ChangeDecoder {
    private int prefixLength;
    private int offset;
    private int operation;

    public TestDecodingDecoder(int i) {
      prefixLength = i;
    }

    public override void SetData(String data) {
      this.currentData = StringHelper.Y(data, prefixLength);
      offset = 0;
    }

    /**
     * Outputs: "INSERT: <column_name_one>[<column_type_one>]:<column_data_one> ...(data points repeat)...",
     * "UPDATE", or "DELETE"
     */
    public override int ReadOperation() {
      string i = "INSERT: ";
      string u = "UPDATE: ";
      string d = "DELETE: ";

      // offset is set past the matched prefix, so ReadColumns starts at the first column pair.
      // Text with any other prefix throws.
      if (this.currentData.StartsWith(i)) {
        offset = i.Length;
        operation = 0;
      } else if (this.currentData.StartsWith(u)) {
        offset = u.Length;
        operation = 1;
      } else if (this.currentData.StartsWith(d)) {
        offset = u.Length;
        operation = 2;
      } else {
        throw new Exception("Unknown operation type, data: " + this.currentData);
      }

      return operation;
    }

    /// <summary>
    /// Parses name[type]:value pairs separated by spaces outside quotes and brackets. For
    /// "id[integer]:1 name[text]:'O''Brien' note[text]:null", the map receives id=1 and
    /// name=O'Brien; note is dropped because its bare null becomes a null value.
    /// </summary>
    public override void ReadColumns(TypedHashtable<string, string> b) {
      bool inSingleQuotes = false;
      bool inDoubleQuotes = false;
      bool inBrackets = false;
      TextBuilder keyBuilder = new TextBuilder();
      TextBuilder valueBuilder = new TextBuilder();
      bool readingKey = true;
      bool inOldKey = false;
      bool hasType = false;
      bool isQuotedValue = false;

      try {
          for (int i = offset; i < this.currentData.Length + 1; i++) {
          char t = i < this.currentData.Length ? this.currentData[i] : ' ';
          if (t == '\'') {
            if (!inDoubleQuotes) {
              // Inside a quoted value, two single quotes stand for one quote; i++ skips the second
              // quote.
              if (inSingleQuotes && i + 1 < this.currentData.Length && this.currentData[i + 1] == '\'') {
                append(readingKey, '\'', keyBuilder, valueBuilder);
                i++;
              } else {
                inSingleQuotes = !inSingleQuotes;
                // An opening quote in a value marks the value as quoted, so a quoted 'null' stays
                // as the text null while a bare null becomes a null value.
                if (!readingKey && inSingleQuotes) {
                  isQuotedValue = true;
                }
              }
            } else if (!inBrackets) {
              append(readingKey, '\'', keyBuilder, valueBuilder);
            }
          } else if (t == '\"') {
            if (!inSingleQuotes) {
              inDoubleQuotes = !inDoubleQuotes;
            } else if (!inBrackets) {
              append(readingKey, '\"', keyBuilder, valueBuilder);
            }
          } else if (t == '[') {
            if (!inDoubleQuotes && !inSingleQuotes) {
              inBrackets = true;
            } else {
              append(readingKey, '[', keyBuilder, valueBuilder);
            }
          } else if (t == ']') {
            if (!inDoubleQuotes && !inSingleQuotes) {
              inBrackets = false;
              if (readingKey) {
                hasType = true;
              }
            } else {
              append(readingKey, ']', keyBuilder, valueBuilder);
            }
          } else if (t == ' ') {
            // An unquoted space outside brackets ends a pair; the space fed after the last
            // character ends the final pair.
            if (!inDoubleQuotes && !inSingleQuotes && !inBrackets) {
              string key = keyBuilder.ToString();

              // Ends the whole parse, so a row without tuple data adds nothing.
              if (!hasType && key.Equals("(no-tuple-data)")) {
                return;
              }

              string value = valueBuilder.ToString();
              if (!isQuotedValue && value.Equals("null")) {
                value = null;
              }

              // Null values are dropped, and so is every pair inside the old-key section, so only
              // new values reach the map.
              if ((value != null) && !inOldKey) {
                b.Put(key, value);
              }

              keyBuilder.n(0);
              valueBuilder.n(0);
              readingKey = true;
              hasType = false;
              isQuotedValue = false;
            } else if (!inBrackets) {
              append(readingKey, ' ', keyBuilder, valueBuilder);
            }
          } else if (t == ':') {
            if (!inDoubleQuotes && !inSingleQuotes && !inBrackets) {
              // "old-key:" and "new-tuple:" are section labels, not columns; i++ skips the
              // character after the colon.
              if (!hasType && keyBuilder.ToString().Equals("old-key")) {
                inOldKey = true;
                keyBuilder.n(0);
                i++;
              } else if (inOldKey && !hasType && keyBuilder.ToString().Equals("new-tuple")) {
                inOldKey = false;
                keyBuilder.n(0);
                i++;
              } else {
                readingKey = false;
              }
            } else if (!inBrackets) {
              append(readingKey, ':', keyBuilder, valueBuilder);
            }
          } else if (readingKey) {
            if (!inBrackets) {
              keyBuilder.oS(t);
            }
          } else {
            valueBuilder.oS(t);
          }
        }
      } catch (Exception e) {
        throw new ProviderException("[TestDecoding]", "Failed to parse log data, raw value: " + this.currentData, e);
      }
    }

    private void append(bool readingKey, char c, TextBuilder keyBuilder, TextBuilder valueBuilder) {
      if (readingKey) {
        keyBuilder.oS(c);
      } else {
        valueBuilder.oS(c);
      }
    }
  }

  internal class Wal2JsonDecoder : ChangeDecoder {
    private ItemList<DataRow2> changes;
    private int type;

    public override void SetData(string data) {
      // Only stores the raw JSON; parsing is deferred to ReadOperation.
      this.currentData = data;
    }

    /**
     * Retrieves <update_type> value from json data: 0 insert, 1 update, 2 delete, 3 other
     */
    public override int ReadOperation() {
      // Parses the whole data string and keeps its rows in changes for ReadColumns and
      // GetTimestamp. The first row that carries a change kind decides the result, and 3 comes
      // back when no row carries one.
      JsonBase reader = new JsonBase(new AppConstants().G());
      reader.ReadDocument(this.currentData, "/json");
      changes = reader.GetResults();
      for (int i = 0; i < changes.CM(); i++) {
        string operation = changes.hx(i).UM("change_kind");
        if (StringUtil2.ge(operation)) {
          continue; // Transaction markers don't have the "kind" value
        }
        if (StringUtil2.ch(operation, "insert")) {
          type = 0;
        } else if (StringUtil2.ch(operation, "update")) {
          type = 1;
        } else if (StringUtil2.ch(operation, "delete")) {
          type = 2;
        } else {
          throw new Exception("Unknown operation type, data: " + this.currentData);
        }

        return type;
      }

      return 3;
    }

    /**
     * <table> - json values <column_type>: <column_value>.
     */
    public override void ReadColumns(TypedHashtable<string, string> b) {
      // type is the value left by the last ReadOperation; ChangeResultSet skips type 3 before
      // calling this method.
      if (changes == null || changes.CM() == 0) {
        return;
      }

      // Every parsed row adds its columns, not only the row whose kind set type.
      for (int i = 0; i < changes.CM(); i++) {
        DataRow2 changeData = changes.hx(i);

        if (type != 2) { // Not a delete
          int keyLen = changeData.Ux("change_columnnames");
          int valLen = changeData.Ux("change_columnvalues");

          // Name and value arrays of unequal length throw, with the raw data included in the
          // message.
          if (keyLen != valLen) {
            throw new Exception("Failed to parse wal2json result, data" + this.currentData);
          }

          for (int x = 0; x < keyLen; x++) {
            string key = changeData.pN("change_columnnames", x);
            string val = changeData.pN("change_columnvalues", x);

            if (val != null) {
              b.Put(key, val);
            }
          }
        } else { // Is a delete
          int keyLen = changeData.Ux("change_oldkeys_keynames");
          int valLen = changeData.Ux("change_oldkeys_keyvalues");

          if (keyLen != valLen) {
            throw new Exception("Failed to parse wal2json result, data" + this.currentData);
          }

          for (int x = 0; x < keyLen; x++) {
            string key = changeData.pN("change_oldkeys_keynames", x);
            string val = changeData.pN("change_oldkeys_keyvalues", x);

            b.Put(key, val); // Values may be null
          }
        }
      }
    }

    /**
     * <table> - json values timestamp.
     */
    public string GetTimestamp() {
      // Each row overwrites the result, so the last row's timestamp wins, and the empty string is
      // returned when there are no rows. ReadOperation must have run first, because changes is set
      // there.
      string returning = "";

      for (int i = 0; i < changes.CM(); i++) {
        returning = changes.hx(i).UM("timestamp");
      }

      return returning;
    }
  }
}
