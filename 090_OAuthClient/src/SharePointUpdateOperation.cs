/*
 * Runs a SQL UPDATE against a SharePoint list. Exec tries the bulk path first, then checks that
 * the statement is an UPDATE whose SET columns are plain columns with evaluatable values, and
 * raises an error carrying the original query text otherwise. Without a bulk select it builds one
 * request: writable columns named in SET become name#/value#/format# entries, and columns listed
 * by ColumnsBuilder are sent with empty values. The read-only key column supplies itemid, and
 * UpdateListItems2 then performs the change.
 */
using MelmeTro;
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
  internal class SharePointUpdateOperation : SharePointOperationBase, MIRORELOperation, MIRORELCallback
  {
    private ItemQueue<MIRORELItem> results = new ItemQueue<MIRORELItem>();

    /// <summary>
    /// Holds the message set by ValidateUpdate, which Exec includes in the exception it throws for
    /// an invalid statement.
    /// </summary>
    private string error;

    /**
     * This operation updates a list item stored in the SharePoint data source.
     */
    public void Exec(MIRORELContext context)
    {
      Initialize(context);
      SqlTable table = Query.GetStatement().GetTable();
      string s = "spsUpdate";
      string id = "";

      string list = table.GetName();

      if (list == null)
      {
        throw ResourceStrings.CreateException("Update", "The list must be specified.");
      }

      Boolean success = ExecuteBulkOperation(s, this);

      // Validation runs after ExecuteBulkOperation and applies on both the bulk and single-item
      // paths.
      if (!ValidateUpdate(Query.GetStatement()))
      {
        throw ResourceStrings.CreateException("SharePointException", "The {0} query is invalid. Error: {1}", Query.GetOriginal(), error);
      }

      if (!success)
      {
        string internalTableName = ProviderUtilities.GetContextTables(context, list, false).GetExtraInfo("internaltablename");

        //Identify client-side attrs
        Item.SetAttr("list", internalTableName);

        // Takes the comma-separated column list that ColumnsBuilder.r returns for this statement,
        // lower-cased and split into a queue for the membership test below.
        ItemQueue<string> computedColumns = StringUtil2.UY(StringHelper.H(ColumnsBuilder.r(Query.GetStatement()).ToLower(), ","));

        try
        {
          ColumnInfo[] colinfo = ProviderUtilities.FetchColumns(Connection, table.GetCatalog(), table.GetSchema(), table.GetName());
          Item.ClearAttrs("name");
          Item.ClearAttrs("value");
          Item.ClearAttrs("format");

          SqlCollection<SqlColumn> colparams = Query.GetStatement().GetColumns();
          foreach (var ci in colinfo)
          {
            string cn = ci.GetColumnName();

            if (ci.GetIsReadonly() == false) // For readonly columns, we need not send any attributes.
            {
              string first = ProviderUtilities.FindColumnValue(colparams, cn);

              // A column in that list is sent with an empty value even when SET gives it one; SET
              // Title = 'x' sends Title with "" if Title is listed.
              if (computedColumns.IndexOf(cn.ToLower()) != -1)
              {  //sending empty array elements to reset to defaults
                Item.SetAttr("name#", ci.GetExtraInfo("internalcolumnname"));
                Item.SetAttr("value#", "");
                Item.SetAttr("format#", ci.GetDataType() + "");
              }
              else if (first != null)
              {
                Item.SetAttr("name#", ci.GetExtraInfo("internalcolumnname"));
                Item.SetAttr("value#", first);
                Item.SetAttr("format#", ci.GetDataType() + "");
              }
            }
            else
            {
              // Read-only key columns other than FileRef must already have a value on Item, for
              // example from WHERE ID = 7. The loop does not stop early, so the last such key in
              // column order becomes itemid.
              if (ci.GetIsKey() && !cn.Equals("FileRef"))
              {//FileRef is a readonly pseudocolumn that does not exists server-side
                if (Item.GetAttr(cn) != null)
                {
                  id = Item.GetAttr(cn);
                }
                else
                {
                  throw ResourceStrings.CreateException("Update", "Specify the {0} column  to update data in the {1} table.", cn, list);
                }
              }
            }
          }
        }
        catch (System.Exception ex)
        {
          throw ResourceStrings.CreateException("SharePoint Exception", ErrorText.H(ex));
        }

        Item.SetAttr("itemid", id);

        ((ScriptContext)context).Call(new UpdateListItems2(), Item);
      }
      else
      {
        ProviderUtilities.WriteRows(null, Connection.Tb(), this.results);
      }
    }

    public string Info()
    {
      return "";
    }

    public void FireItem(MIRORELItem item)
    {
      this.results.Add(item);
    }

    private bool ValidateUpdate(SqlStatement statement)
    {
      error = null;
      SqlExpression val;

      // Every SET column must be a general column whose value expression, if any, can be
      // evaluated. The first failure records its message in error and returns false.
      if (statement is SqlUpdateStatement)
      {
        foreach (SqlColumn sqlCol in statement.GetColumns())
        {
          if (sqlCol is SqlGeneralColumn)
          {
            val = sqlCol.GetValueExpr();
            if (val != null)
            {
              if (!val.IsEvaluatable())
              {
                this.error = Messages.GetMessage(ResourceStrings.Instance, "The value in set clause could not be evaluated.", new object[0]);
                return false;
              }
            }
          }
          else
          {
            this.error = Messages.GetMessage(ResourceStrings.Instance, "The column in set clause MUST be the general column.", new object[0]);
            return false;
          }
        }
      }
      else
      {
        this.error = Messages.GetMessage(ResourceStrings.Instance, "The statement is not an UPDATE statement.", new object[0]);
        return false;
      }

      return true;
    }
  }
}
