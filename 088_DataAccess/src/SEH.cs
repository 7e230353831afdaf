using System;
using EvdeFen.Sql;

namespace DataAccess {
  /// <summary>
  /// sys_identity (MetadataDataAccess.cs's system table lookup makes it as SEH): the rows the last insert, update, delete or upsert
  /// reported, one Id, Batch, Operation and Message each. It follows 087's IdentityTable (LocalInfoConnect.cs) in 088's
  /// names: 087's evaluator context is the connection's ResultSetState (GetEventHub: the table, parser, result name and
  /// results of the last statement), whose LoadLastResults reads the LastResultInfo table that 087 reads when it holds none.
  /// </summary>
  internal sealed class SEH : MetadataTable {
    public static readonly int IdColumn = 0;
    public static readonly int BatchColumn = 1;
    public static readonly int OperationColumn = 2;
    public static readonly int MessageColumn = 3;

    public SEH() : base("sys_identity") {
    }

    public override void InitializeColumns() {
      ColumnOffset = 4;
      ExtraColumns = new ColumnDefinition[0];
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[IdColumn] = CreateStringColumn(IdColumn, "Id", 255);
      Columns[BatchColumn] = CreateStringColumn(BatchColumn, "Batch", 255);
      Columns[OperationColumn] = CreateStringColumn(OperationColumn, "Operation", 255);
      Columns[MessageColumn] = CreateStringColumn(MessageColumn, "Message", 255);
      base.InitializeColumns();
    }

    // 087's IdentityTable.FetchRows
    public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters) {
      ProviderConnection connection = (ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection();
      ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
      ResultSetState state = connection.GetEventHub();
      if (state == null) {
        return rows;
      }
      string keyColumn = GetKeyColumnName(state.GetTable(), connection);
      ItemList2<ConnectionProperties2> results = state.GetLastResults() ?? state.LoadLastResults();
      string batch = state.GetResultName();
      SqlParser parser = state.GetParser();
      // Statement types other than insert, update, delete and upsert are reported as UNKNOWN.
      string operation = "UNKNOWN";
      if (parser != null) {
        if (parser.GetStatementType() == StatementType.INSERT) {
          operation = "INSERTED";
        } else if (parser.GetStatementType() == StatementType.UPDATE) {
          operation = "UPDATED";
        } else if (parser.GetStatementType() == StatementType.DELETE) {
          operation = "DELETED";
        } else if (parser.GetStatementType() == StatementType.UPSERT) {
          operation = "UPSERTED";
        }
      }
      if (results == null) {
        return rows;
      }
      foreach (ConnectionProperties2 result in results) {
        ObjectList values = new ObjectList(Columns.Length);
        values.D(Columns.Length);
        // With no key column found, the Id is read from a column literally named "Id".
        values.S(IdColumn, result.Get(StringUtil.IsNullOrEmpty(keyColumn) ? "Id" : keyColumn));
        values.S(BatchColumn, batch);
        values.S(OperationColumn, operation);
        if (!StringUtil.ToBool(result.Get("Success"), false)) {
          string errorMessage = result.Get("ErrorMessage");
          string errorCode = result.Get("ErrorStatusCode");
          if (!StringUtil.IsNullOrEmpty(errorMessage)) {
            values.S(MessageColumn, StringUtil.IsNullOrEmpty(errorCode) ? "FAILED" : string.Concat(errorCode, ":", errorMessage));
          }
        }
        rows.Add(new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, values, null)), true));
      }
      return rows;
    }

    // 087's IdentityTable.GetKeyColumnName: the first key column of the table, "" when there is none or the lookup fails
    public static string GetKeyColumnName(SqlTable table, ProviderConnection connection) {
      try {
        if (table != null) {
          ColumnInfo[] columns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
          if (columns != null) {
            for (int i = 0; i < columns.Length; i++) {
              if (columns[i].GetIsKey()) {
                return columns[i].GetColumnName();
              }
            }
          }
        }
      } catch (Exception) {
      }
      return "";
    }
  }
}
