/*
 * Sends item field values to a list through a SOAP list client. A single item can be built from
 * parallel name and value inputs, or several items when itemcount is given. Exec validates the
 * inputs, fills the client's item table slot by slot, and then sends it with itself as parent
 * request, so SinkContext receives the results. inputSet is the shared switch: it stays -1 for the
 * single-item form and holds the item count for the batch form, and SinkContext shapes its rows by
 * it.
 */
using System;

using MelmeTro;

namespace OAuthClient
{
	internal class UpdateListItems2: MelmeTro.MIRORELOperation,IContextReceiver
	{
    /// <summary>
    /// -1 marks the single-item form; a non-numeric itemcount also leaves it at -1, while 0 selects
    /// batch output.
    /// </summary>
    private int inputSet = -1;

    public void  Exec(MelmeTro.MIRORELContext oCtx) {
        ListItemsClient soapLib = new ListItemsClient(this);
        string operationName = oCtx.GetInputItem().GetAttr("operationname");
        // The move and rename operations need no itemid and are handled through the error path
        // below.
        bool isAttachmentOrDocumentOperation = StringUtil2.nullSafeEqualsIgnoreCase(operationName, "spsMoveAttachmentOrDocument") || StringUtil2.nullSafeEqualsIgnoreCase(operationName, "spsRenameAttachmentOrDocument");

        RequestDispatcher.setLibProperties(oCtx, soapLib);
        if(StringUtil2.UseNative())
        {
          StringUtil2.useWebRequest(oCtx, null);
          soapLib.GetSetting("UsePlatformHTTPClient=true");
        }
        RequestDispatcher.checkRequiredInputParameter("list", oCtx);
        if(!isAttachmentOrDocumentOperation)
        {
            RequestDispatcher.checkRequiredInputParameter("itemid", oCtx);
        }
        try
        {
            soapLib.SetListName(oCtx.GetInput("list"));

            if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("continueonerror")))
            {
                soapLib.GetSetting("ContinueOnError=" + oCtx.GetInput("continueonerror"));
            }
        }
        catch (SoapException wex)
        {
            // A SOAP fault while setting the list is recorded but does not stop Exec; the item
            // table is still built.
            RequestDispatcher.processWebServiceError(oCtx, soapLib, wex);
            RequestDispatcher.returnAffectedRows(oCtx, wex);
        }
        catch (MelmeTro.MIRORELException rex)
        {
            RequestDispatcher.processWebServiceError(oCtx, soapLib, rex);
            throw;
        }
        // Names and values are parallel inputs, so their counts must match before any item is
        // built.
        int iNames = oCtx.GetInputCount("name");
        int iValues = oCtx.GetInputCount("value");

        //Ensure the array lengths match
        if(iNames != iValues)
        {
            throw ResourceStrings.CreateException("SharePoint Exception","Your parameter names and values must contain the same number of entries.");
        }
        try
        {
          int idx = 0;
          string colName;
          if(!StringUtil2.nullOrEmptyString(oCtx.GetInput("itemcount")))
          {
              //we are updating many
              inputSet = StringUtil2.getNumberSafe(oCtx.GetInput("itemcount"),-1);
              for(idx = 0; idx < inputSet; idx++)
              {
                  soapLib.AddItem();
                  // Reserves one slot per fieldname input for this item.
                  soapLib.ReorderItem(idx, oCtx.GetInputCount("fieldname"));
                  int count = soapLib.GetItemKindCount( idx );
                  for (int i = 0; i < count; i++)
                  {
                      soapLib.SetItemCurrentIndex( idx, i );
                      colName = oCtx.GetInput("fieldname", i);
                      soapLib.SetItemName(idx, colName);
                      // If the input item carries an attribute named attr_ plus the column name,
                      // the value is read from that prefixed input instead.
                      if(oCtx.GetInputItem().ListAttrs("attr_" + colName).Length > 0)
                      {
                          colName = "attr_" + colName;
                      }
                      // Field i of item idx takes the idx-th value of that column's input, so item
                      // 2's Title comes from GetInput of Title at index 2.
                      string val = oCtx.GetInput(colName, idx);
                      if(!StringUtil2.nullOrEmptyString(val))
                          val = StringUtil2.xmlEncode(val);
                      else
                          val = "";
                      // format is indexed by field, not by item, and a missing one means String.
                      // Non-empty datetime values are normalized. boolean becomes 1 or 0, and an
                      // empty or unparseable value gives 0.
                      string cType = StringUtil2.nvl(oCtx.GetInput("format", i),"String");
                      if(!StringUtil2.nullOrEmptyString(cType))
                      {
                          cType = cType.ToLower();
                          if(cType.Equals("datetime") && !StringUtil2.nullOrEmptyString(val))
                          {
                              val = RequestDispatcher.normalizeDateTimeString(val);
                          }
                          else if(cType.Equals("boolean"))
                          {
                              val = StringUtil2.getBooleanSafe(val, false) ? "1" : "0";
                          }
                      }

                      soapLib.SetItemValue(idx, val);
                  }
              }
          }
          else
          {
              /*
              This is to support the batch calls to updatelistitems
              */
              soapLib.AddItem();
              // idx is one less than GetResultText's result, addressing the item just added.
              idx = soapLib.GetResultText()-1;
              // Slot 0 holds ID and slots 1 to n the name/value pairs, so two names need three
              // slots.
              soapLib.ReorderItem(idx, iValues + 1);
              soapLib.SetItemCurrentIndex(idx, 0);
              soapLib.SetItemName(idx, "ID");
              soapLib.SetItemValue(idx, oCtx.GetInput("itemid"));
              for(int i = 0; i < iValues; i++)
              {
                  // Each value is escaped according to its format, which defaults to String.
                  string val = RequestDispatcher.processEscapeChar(oCtx.GetInput("value", i),StringUtil2.nvl(oCtx.GetInput("format", i),"String"));
                  soapLib.SetItemCurrentIndex(idx, i+1);
                  soapLib.SetItemName(idx, oCtx.GetInput("name", i));
                  soapLib.SetItemValue(idx, val);
              }
          }
          // Registers this object so that results reach SinkContext.
          soapLib.SetParentRequest(this);
          if(isAttachmentOrDocumentOperation)
          {
              // caller expects only errors
              soapLib.GetSoapActionText();
              soapLib.HandleError(new MelmeTro.MIRORELException("500", "SuccessWithError"));
          }
          else
          {
              soapLib.GetAuthMode();
          }
        }
        catch (SoapException wex)
        {
            RequestDispatcher.processWebServiceError(oCtx, soapLib, wex);
            // Batch runs skip the affected-rows report only for error code 909; any other code, or
            // the single-item form, reports it.
            if(StringUtil2.nullOrEmptyString(oCtx.GetInput("itemcount")) || wex.GetErrorCode() != 909)
                RequestDispatcher.returnAffectedRows(oCtx, wex);
        }
        catch(MelmeTro.MIRORELException ex)
        {
          // An exception whose message equals this literal is swallowed; any other is recorded and
          // rethrown.
          if(!StringUtil2.nullSafeEquals(StringUtil2.getMessage(ex), "[0x00000000]", true))
          {
            RequestDispatcher.processWebServiceError(oCtx, soapLib, ex);
            throw;
          }
        }
        // Reached only on normal completion, after a SOAP fault or after a swallowed exception; a
        // rethrow skips the release.
        RequestDispatcher.releaseWebServiceObj(oCtx, soapLib);
    }

    public string Info() {
        return "";
    }

    public void  SinkContext(MelmeTro.MIRORELContext oCtx) {
        MelmeTro.MIRORELItem item = oCtx.GetOutputItem();
        // The item id is echoed on every row.
        oCtx.SetOutput("id", oCtx.GetOutputItem().GetAttr("ows_id")); 
        // Batch rows report per-item success from errortext; single-item rows report the title and
        // one affected row.
        if(inputSet > -1)
        {
            if(StringUtil2.nullOrEmptyString(item.GetAttr("errortext")))
                oCtx.SetOutput("Success", "true");
            else
            {
                oCtx.SetOutput("Success", "false");
                oCtx.SetOutput("ErrorMessage", item.GetAttr("errortext")); 
            }
        }
        else
        {
            oCtx.SetOutput("title", item.GetAttr("ows_title"));
            oCtx.SetOutput("@affectedrows", "1");
            oCtx.SetOutput("Success", "true");
        }
        oCtx.PushItem();
    }
  }
}
