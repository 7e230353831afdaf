/*
 * Updates one column of a list in three phases, driven by the searchingLists and searchingColumns
 * flags. Exec first fetches the list collection and lets SinkContext look for the named list. It
 * then looks for the named column, throwing if either one is missing. Only then does it send the
 * requested field changes. With both flags off, SinkContext turns each update result into a
 * Success row.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class UpdateListColumn: MelmeTro.MIRORELOperation,IContextReceiver
	{
    internal ListManagementClient listService;
    /// <summary>
    /// Set during the column search; in the final phase it is reused to mean that the update
    /// reported a failure.
    /// </summary>
    private bool columnFound;
    private bool listFound;
    private bool searchingColumns;
    /// <summary>
    /// Starts true so results arriving during GetListCollection are checked as list titles.
    /// </summary>
    private bool searchingLists = true;
    private string columnName = "";
    private string listName = "";

    public void  Exec(MelmeTro.MIRORELContext oCtx) {
        listService = new ListManagementClient(this);
        RequestDispatcher.setLibProperties(oCtx, listService);
        listService.SetParentRequest(this);
        listName = oCtx.GetInput("list");
        columnName = oCtx.GetInput("ColumnName");

        // Exec checks listFound right after this call, relying on SinkContext having seen the
        // returned lists by then.
        listService.GetListCollection();
        if(!listFound)
            throw ResourceStrings.CreateException("500", "The list {0} was not found.", listName);
        // The flags are switched before SetServerUrl so the results that follow go to the column
        // check.
        searchingLists = false;
        searchingColumns = true;
        listService.SetServerUrl(listName);
        if(!columnFound)
            throw ResourceStrings.CreateException("500", "The {0} column is not found.", columnName);
        searchingColumns = false;

        // Each field change is applied to field slot 0, and only when its input is non-empty.
        if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("DisplayName")))
            listService.SetFieldDisplayName(0, oCtx.GetInput("DisplayName"));
        if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("DefaultValue")))
            listService.SetFieldDefault(0, oCtx.GetInput("DefaultValue"));
        if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("ColumnType")))
            listService.SetFieldDescription(0, RequestDispatcher.toColumnType(oCtx.GetInput("ColumnType")));
        if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("MaxLength")))
        {
            // A MaxLength that does not parse as a number falls back to 2000.
            int maxLength = StringUtil2.getNumberSafe(oCtx.GetInput("MaxLength"), 2000);
            listService.SetFieldOrder(0, maxLength);
        }
        if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("PrimaryKey")))
        {
            bool primaryKey = StringUtil2.getBooleanSafe(oCtx.GetInput("PrimaryKey"), false);
            listService.SetFieldRequired(0, primaryKey);
        }
        if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("ReadOnly")))
        {
            bool readOnly = StringUtil2.getBooleanSafe(oCtx.GetInput("ReadOnly"), false);
            listService.SetFieldHidden(0, readOnly);
        }
        if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("Required")))
        {
            bool required = StringUtil2.getBooleanSafe(oCtx.GetInput("Required"), false);
            listService.SetFieldReadOnly(0, required);
        }
        listService.SetFieldChoice(0, 2);
        listService.AddPath("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/UpdateFields");
        try
        {
            listService.UpdateList(listName);
        }
        catch (SoapException wex)
        {
            // A SOAP fault is recorded and reported as affected rows, and execution still reaches
            // the Success row; other library exceptions are recorded and rethrown.
            RequestDispatcher.processWebServiceError(oCtx, listService, wex);
            RequestDispatcher.returnAffectedRows(oCtx, wex);
        }
        catch(MelmeTro.MIRORELException rex)
        {
            RequestDispatcher.processWebServiceError(oCtx, listService, rex);
            throw;
        }
        // Pushed after UpdateList returns, in addition to any row SinkContext pushed for the
        // update result.
        oCtx.SetOutput("Success", "true");
        oCtx.PushItem();
    }

    public string Info() {
        return null;
    }

    public void SinkContext(MelmeTro.MIRORELContext oCtx) {
        MelmeTro.MIRORELItem item = oCtx.GetOutputItem();
        if(searchingLists)
        {
            if(!listFound && StringUtil2.nullSafeEqualsIgnoreCase(listName, item.GetAttr("title")))
                listFound = true;
        }
        else if(searchingColumns)
        {
            // Matches the column's colname, or its displayname when colname is null.
            if(!columnFound && StringUtil2.nullSafeEquals(StringUtil2.nvl(item.GetAttr("colname"), item.GetAttr("displayname")), columnName, true))
                columnFound = true;
        }
        else
        {
            // Here columnFound means failed: it is true when method.errortext equals failed, which
            // gives Success false.
            columnFound = StringUtil2.nullSafeEquals(item.GetAttr("method.errortext"), "failed", true);
            // Attributes and the key index are cleared so the pushed row carries only Success.
            item.ClearAttrs("*");
            item.SetKeyIndex(new HeaderCollection());
            if(columnFound)
                oCtx.SetOutput("Success", "false");
            else
                oCtx.SetOutput("Success", "true");
            oCtx.PushItem();
        }
    }
  }
}
