/*
 * Shared state and bulk-write logic for the SharePoint insert, update and delete operations.
 * Initialize must run first: it pulls the connection, parsed query and parameters from the
 * context, applies connection settings and WHERE equality values to Item, and fixes BatchSize.
 * ExecuteBulkOperation then reads the staged rows for the statement's bulk select and maps each
 * column to its internal name and type. It packs rows into indexed attributes on one request item
 * and sends a call each time BatchSize rows are packed, plus one for any remainder, with the
 * operation as the callback for result rows.
 */
using System;
using System.Collections.Generic;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
  internal class SharePointOperationBase
  {
    protected internal MIRORELContext Context;
    protected internal MIRORELItem Item;
    protected internal IConnection Connection;
    protected internal QueryParameterCollection QueryParameters;
    protected internal SqlParser Query;
    protected internal CamlQueryTemplates ColumnsBuilder;

    protected internal int BatchSize = 0;

    protected internal void Initialize(MIRORELContext context)
    {
      this.Context = context;
      this.Item = context.CreateItem();
      StringUtil2.Ji(context.GetInputItem(), Item, false);

      Connection = (IConnection)context.GetObject("connection");
      Query = (SqlParser)context.GetObject("query");
      QueryParameters = (QueryParameterCollection)context.GetObject("parameters");

      this.ColumnsBuilder = new CamlQueryTemplates();
      SharePointConnectionSetup.ApplyConnectionSettings(context, Item, Connection);
      SharePointOperationBase.ApplyCriteriaValues(Query, Item);

      Item.SetAttr("preauthenticate", "true");

      // Defaults to 4000 when the property is absent, and any value outside 1..4999 is also reset
      // to 4000, so 0 and 6000 both become 4000.
      this.BatchSize = StringUtil2.kW(Connection.GetConnectionProperty("batchsize"), 4000);

      if (this.BatchSize <= 0 || this.BatchSize > 4999)
      {
        this.BatchSize = 4000;
      }
    }

    protected internal bool ExecuteBulkOperation(string operation, MIRORELCallback callback)
    {
      bool handled = false;
      SqlQueryStatement select = null;
      string operationType = "";

      //Set attrs specific to the operation
      if (operation.Equals("spsUpdate"))
      {
        operationType = "update";
        if (!StringUtil2.Tk(((SharePointUpdateOperation)callback).Item.GetAttr("continueonerror")))
          Item.SetAttr("continueonerror", ((SharePointUpdateOperation)callback).Item.GetAttr("continueonerror"));
        select = Query.GetUpdate().GetSelect();
      }
      else if (operation.Equals("spsDelete"))
      {
        operationType = "delete";
        if (!StringUtil2.Tk(((SharePointDeleteOperation)callback).Item.GetAttr("continueonerror")))
          Item.SetAttr("continueonerror", ((SharePointDeleteOperation)callback).Item.GetAttr("continueonerror"));
        select = Query.GetDelete().GetSelect();
      }
      else if (operation.Equals("spsInsert"))
      {
        operationType = "insert";
        if (!StringUtil2.Tk(((SharePointInsertOperation)callback).Item.GetAttr("continueonerror")))
          Item.SetAttr("continueonerror", ((SharePointInsertOperation)callback).Item.GetAttr("continueonerror"));
        select = Query.GetInsert().GetSelect();
      }

      if (select != null)
      {
        handled = true;

        bool usedisplaynames = StringUtil2.kd(Connection.GetConnectionProperty("UseDisplayNames"), false);

        string tempTableName = "";
        tempTableName = select.GetTableName();

        if (tempTableName.Equals(""))
          throw new TimeParseException("Unable to determine the name of the temporary table used to perform the bulk operation!");

        string dataToTable = Query.GetStatement().GetTableName();
        SqlTable tableFromQuery = Query.GetStatement().GetTable();
        var listOfColumns = this.BuildColumnMap(tableFromQuery);

        BulkRowsManager bulkOperations = Connection.Tb();

        MIRORELItem[] items;
        try
        {
          items = bulkOperations.GetBulkRows(tempTableName);
        }
        catch (System.Exception e1)
        {
          throw new MIRORELException("", ErrorText.H(e1));
        }

        try
        {
          // Replaces the SQL table name with its internal list name when the connection's table
          // metadata knows it.
          InternalTableResolver tables = new InternalTableResolver(Connection.GetTables(null, null, null));
          if (tables.x(dataToTable))
            dataToTable = tables.fQ(dataToTable, "internaltablename");
        }
        catch (System.Exception ex)
        {
          throw ResourceStrings.CreateException("SharePoint Exception", ErrorText.H(ex));
        }

        Item.SetAttr("List", dataToTable);

        ItemQueue<string> colset = new ItemQueue<string>();
        // The bi item accumulates one batch: it starts with Item's attributes and is reset to them
        // after each batch is sent.
        MIRORELItem bi = Context.CreateItem();
        StringUtil2.Ji(Item, bi, false);
        int num = 0;

        for (int i = 0; i < items.Length; i++)
        {
          MIRORELItem row = items[i];

          // Columns are matched case-insensitively through the lower-cased map from
          // BuildColumnMap, and an unknown column aborts the whole bulk operation.
          foreach (String col in row.ListAttrs("*"))
          {
            string col2 = col.ToString().ToLower();
            ColumnMapping matchingColumn = (ColumnMapping)listOfColumns.k(col2);

            if (matchingColumn == null)
              throw new TimeParseException("The '" + col2 + "' column is not found in table.");

            // We want to remove any duplicate columns that may have been inserted due to the bulk operation
            // having been executed multiple times.
            if (!colset.Contains(matchingColumn.InternalName.ToLower()))
            {
              // The fieldname and format entries are appended once per distinct internal name
              // within a batch. The colset queue is replaced with each new batch, so every request
              // repeats its own column list.
              bi.SetAttr("fieldname", matchingColumn.InternalName, colset.H());
              bi.SetAttr("format", matchingColumn.DataType + "", colset.H());
              colset.Add(matchingColumn.InternalName.ToLower());
            }

            // Row values go in attr_<internalname> at index num, the row's position in the batch,
            // and null is stored as an empty string. With UseDisplayNames the row is read by the
            // query's column name, otherwise by the internal name.
            String name = "attr_" + matchingColumn.InternalName.ToLower();
            string cval = row.GetAttr(usedisplaynames ? col2 : matchingColumn.InternalName);
            if (null == cval)
            {
              bi.SetAttr(name, "", num);
            }
            else
            {
              bi.SetAttr(name, cval, num);
            }
          }

          num++;

          // With BatchSize 4000 and 9000 rows, calls go out with itemcount 4000, then 4000, then
          // 1000 from the remainder check below.
          if (num == this.BatchSize)
          {
            bi.SetAttr("itemcount", "" + num);
            CallOperation(operationType, bi, callback);

            num = 0;
            colset = new ItemQueue<string>();
            bi.ClearAttrs("*");
            StringUtil2.Ji(Item, bi, false);
          }
        }

        if (num > 0)
        {
          bi.SetAttr("itemcount", "" + num);
          CallOperation(operationType, bi, callback);
        }

        PendingResults.Clear();
      }
      return handled;
    }

    private void CallOperation(string operationType, MIRORELItem item, MIRORELCallback callback)
    {
      if (operationType.Equals("insert"))
      {
        ((ScriptContext)Context).Call(new AddListItemsOperation(), item, callback);
      }
      else if (operationType.Equals("update"))
      {
        // Update and delete batches set a fixed itemid before calling the list operation; insert
        // batches send none.
        item.SetAttr("itemid", "placeholder");
        ((ScriptContext)Context).Call(new UpdateListItems2(), item, callback);
      }
      else if (operationType.Equals("delete"))
      {
        item.SetAttr("itemid", "placeholder");
        ((ScriptContext)Context).Call(new UpdateListItems(), item, callback);
      }
    }

    /// <summary>
    /// Maps each lower-cased column name to its internal name and data type, taken from the
    /// connection's column metadata, and rethrows any failure as a SharePoint exception.
    /// </summary>
    protected internal HeaderCollection BuildColumnMap(SqlTable table)
    {
      var listOfColumns = new HeaderCollection();

      string tableNameFromQuery = table.GetName();
      string catalogName = table.GetCatalog();
      string schemaName = table.GetSchema();

      try
      {
        ColumnInfo[] colInfo = ProviderUtilities.FetchColumns(Connection, catalogName, schemaName, tableNameFromQuery);

        foreach (var colinfo in colInfo)
        {
          string nameInTable = colinfo.GetColumnName();
          ColumnMapping objWithColumnProps = new ColumnMapping(colinfo.GetExtraInfo("internalcolumnname"), (int)colinfo.GetDataType());

          listOfColumns.t(nameInTable.ToLower(), objWithColumnProps);
        }
      }
      catch (System.Exception ex)
      {
        throw ResourceStrings.CreateException("SharePoint Exception", ErrorText.H(ex));
      }

      return listOfColumns;
    }

    internal sealed class ColumnMapping
    {
      public string InternalName;
      public int DataType;

      public ColumnMapping(string internalName, int dataType)
      {
        InternalName = internalName;
        DataType = dataType;
      }
    }

    public static void ApplyCriteriaValues(SqlParser parser, MIRORELItem item)
    {
      if (parser == null)
        return;

      SqlStatement statement = parser.GetStatement();

      if (statement != null)
        CollectCriteriaValues(statement.GetCriteria(), item);
    }
    /// <summary>
    /// Walks the WHERE tree and copies each column = value comparison onto the item, descending
    /// only through AND nodes. WHERE ID = 5 AND Title = 'x' sets both ID and Title, while WHERE ID
    /// = 5 OR ID = 6 sets nothing.
    /// </summary>
    private static void CollectCriteriaValues(SqlConditionNode criteria, MIRORELItem attrs)  // Recursivity ...
    {
      if (criteria is SqlCriteria)
      {
        SqlCriteria eq = (SqlCriteria)criteria;

        if (eq.GetOperator() == ComparisonType.EQUAL && eq.GetLeft() is SqlGeneralColumn && eq.GetRight() is SqlValueExpression)
        {
          SqlGeneralColumn column = (SqlGeneralColumn)eq.GetLeft();
          string value = ((SqlValueExpression)eq.GetRight()).Evaluate().GetValueAsString("");
          attrs.SetAttr(column.GetColumnName(), value);
        }
      }
      else if (criteria is SqlCondition)
      {
        SqlCondition condition = (SqlCondition)criteria;
        if (condition.GetLogicOp() == SqlLogicalOperator.And)
        {
          if (condition.GetLeft() is SqlConditionNode)
            CollectCriteriaValues((SqlConditionNode)condition.GetLeft(), attrs);
          if (condition.GetRight() is SqlConditionNode)
            CollectCriteriaValues((SqlConditionNode)condition.GetRight(), attrs);
        }
      }
    }

    /// <summary>
    /// Cleared at the end of every bulk operation that finds a select.
    /// </summary>
    protected internal ItemList2 PendingResults = new ItemList2();
  }

}
