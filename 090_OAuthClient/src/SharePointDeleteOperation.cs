/*
 * Runs a SQL DELETE against a SharePoint list. Exec tries the bulk path first, which sends staged
 * rows in batches, collects each result row through FireItem and writes them back as the bulk
 * result set. When the statement has no bulk select, it takes the item id from the key column's
 * value on Item and issues one UpdateListItems call.
 */
using MelmeTro;
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
  internal class SharePointDeleteOperation : SharePointOperationBase, MIRORELOperation, MIRORELCallback
  {
    private ItemQueue<MIRORELItem> results = new ItemQueue<MIRORELItem>();

    /* This operation deletes an item from the SharePoint data source. */
    public void Exec(MIRORELContext context)
    {
      this.Initialize(context);
      string s = "spsDelete";
      string id = "";

      string list = Query.GetStatement().GetTable().GetName();

      if (list == null)
      {
        throw ResourceStrings.CreateException("Delete", "The list must be specified.");
      }

      // Returns false when the DELETE has no bulk select, which sends control to the single-item
      // path below.
      Boolean success = this.ExecuteBulkOperation(s, this);

      if (!success)
      {

        string internalTableName = ProviderUtilities.GetContextTables(context, list, false).GetExtraInfo("internaltablename");

        try
        {
          foreach (var colinfo in ProviderUtilities.GetConnectionColumns(Connection, list))
          {
            string colName = colinfo.GetColumnName();
            if (colinfo.GetIsKey())
            {
              // Key values come from WHERE equality criteria that Initialize copied onto Item. The
              // first key column in the column list decides, and a missing value on it fails the
              // delete.
              if (Item.GetAttr(colName) != null)
              {
                id = Item.GetAttr(colName);
                break;
              }
              else
              {
                throw ResourceStrings.CreateException("SharePoint Exception", "Specify the {0} to delete data from {1}.", colName, list);
              }
            }
          }
        }
        catch (System.Exception ex)
        {
          throw ResourceStrings.CreateException("SharePoint Exception", ErrorText.H(ex));
        }

        Item.SetAttr("itemid", id);


        if (!StringUtil2.Tk(context.GetInput("fileref")))
        {
          Item.SetAttr("fileref", context.GetInput("fileref"));
        }

        Item.SetAttr("list", internalTableName);
        ((ScriptContext)context).Call(new UpdateListItems(), Item);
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
