/*
 * Runs a SQL INSERT into a SharePoint list. Exec tries the bulk path first. When there is no bulk
 * select, it builds one request whose name#, value# and format# attribute groups hold one entry
 * per writable column given in the INSERT, and then calls AddListItemsOperation. Results from bulk
 * batches arrive through FireItem and are written out as the bulk result set.
 */
using MelmeTro;
using System;
using System.Globalization;
using EvdeFen.Sql;

namespace OAuthClient
{
  internal class SharePointInsertOperation : SharePointOperationBase, MIRORELOperation, MIRORELCallback
  {
    private ItemQueue<MIRORELItem> results = new ItemQueue<MIRORELItem>();

    /* This operation inserts an item into the SharePoint data source. */
    public void Exec(MIRORELContext context)
    {
      this.Initialize(context);
      string s = "spsInsert";
      string id = context.GetInput("id");

      string list = Query.GetStatement().GetTable().GetName();
      if (list == null)
      {
        throw ResourceStrings.CreateException("Insert", "The list in which the item is to be inserted must be specified.");
      }

      Boolean success = this.ExecuteBulkOperation(s, this);

      if (!success)
      {
        string internalName = ProviderUtilities.GetContextTables(context, list, false).GetExtraInfo("internaltablename");

        Item.SetAttr("id", id);
        Item.SetAttr("list", internalName);

        try
        {
          // Removes any name, value and format entries carried over from the input item, so only
          // the columns gathered below are sent.
          Item.ClearAttrs("name");
          Item.ClearAttrs("value");
          Item.ClearAttrs("format");

          ColumnInfo[] colinfo = ProviderUtilities.GetConnectionColumns(Connection, list);
          SqlCollection<SqlColumn> colparams = Query.GetStatement().GetColumns();

          foreach (var ci in colinfo)
          {
            string cn = ci.GetColumnName();
            // Stays null when the INSERT does not name this column, so the column is skipped; an
            // explicit SQL NULL becomes an empty string and is still sent.
            string first = null;

            foreach (SqlColumn col in colparams)
            {
              if (col is SqlGeneralColumn)
              {
                if (StringUtil2.kC(cn, col.GetColumnName()) && col.GetValueExpr() != null)
                {
                  if (col.IsValueNull())
                  {
                    first = "";
                    break;
                  }
                  else
                  {
                    // Invariant culture keeps numbers and dates in culture-neutral text, so 1.5 is
                    // sent with a dot whatever the local decimal separator.
                    first = col.GetValueExpr().Evaluate().GetValueAsString("", CultureInfo.InvariantCulture);
                    break;
                  }
                }
              }
            }

            if (ci.GetIsReadonly() == false && first != null)
            {
              Item.SetAttr("name#", ci.GetExtraInfo("internalcolumnname"));
              Item.SetAttr("value#", first);
              Item.SetAttr("format#", ci.GetDataType() + "");
            }
          }
        }
        catch (System.Exception ex)
        {
          throw ResourceStrings.CreateException("SharePoint Exception", ErrorText.H(ex));
        }
        ((ScriptContext)context).Call(new AddListItemsOperation(), Item);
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
  }
}
