/*
 * Updates list items through a ListItemsClient in one of two modes. With an itemcount input it
 * builds that many items, each filled from the fieldname inputs with values picked by item index.
 * Without itemcount it builds one item holding ID from itemid and, when given, FileRef. The
 * itemCount field carries the mode to SinkContext: batch results get Success or ErrorMessage per
 * item, while single-item results throw on any error text.
 */
namespace OAuthClient
{
    internal class UpdateListItems : MelmeTro.MIRORELOperation, IContextReceiver
    {
        /// <summary>
        /// Stays -1 unless Exec reads itemcount; SinkContext treats -1 as single-item mode.
        /// </summary>
        private int itemCount = -1;

        private MelmeTro.MIRORELContext context;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            System.String continueOnError;
            System.Int32 itemIndex;
            System.Int32 fieldIndex;
            System.String fieldName;
            System.String fieldValue;

            context = ctx;
            var client = new ListItemsClient(this);
            RequestDispatcher.j(ctx, client);
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(ctx, null);
                client.GetSetting("UsePlatformHTTPClient=true");
            }

            RequestDispatcher.Y("list", ctx);
            RequestDispatcher.Y("itemid", ctx);
            try
            {
                client.SetListName(ctx.GetInput("list"));
                // ContinueOnError is passed to the client only when StringUtil2.Tk is false for
                // the continueonerror input.
                if (StringUtil2.Tk(continueOnError = ctx.GetInput("continueonerror")) == false)
                {
                    client.GetSetting("ContinueOnError=" + continueOnError);
                }

                if (StringUtil2.Tk(ctx.GetInput("itemcount")) == false)
                {
                    // Converted from the itemcount input through StringUtil2.nc; the loop below
                    // adds one item per count.
                    itemCount = StringUtil2.nc(ctx.GetInput("itemcount"));
                    itemIndex = 0;
                    while (itemIndex < itemCount)
                    {
                        client.AddItem();
                        // ReorderItem receives the number of fieldname inputs, and the inner loop
                        // runs up to GetItemKindCount for this item; if that returns 3, fields 0
                        // to 2 are filled.
                        client.ReorderItem(itemIndex, ctx.GetInputCount("fieldname"));
                        fieldIndex = 0;
                        while (fieldIndex < client.GetItemKindCount(itemIndex))
                        {
                            client.SetItemCurrentIndex(itemIndex, fieldIndex);
                            fieldName = ctx.GetInput("fieldname", fieldIndex);
                            client.SetItemName(itemIndex, fieldName);
                            // When the input item has attributes named attr_ plus the field name,
                            // the value comes from that prefixed name; for example, field Title
                            // with an attr_Title attribute reads attr_Title.
                            if (System.Linq.Enumerable.Count(ctx.GetInputItem().ListAttrs("attr_" + fieldName)) != 0)
                            {
                                fieldName = "attr_" + fieldName;
                            }

                            // Names are indexed by field and values by item: for item 1 and field
                            // Title, the value is the second value of Title.
                            fieldValue = ctx.GetInput(fieldName, itemIndex);
                            client.SetItemValue(itemIndex, fieldValue);
                            fieldIndex++;
                        }

                        itemIndex++;
                    }
                }
                else
                {
                    client.AddItem();
                    // itemIndex is GetResultText() less one, and that item gets field 0 named ID
                    // with the itemid value.
                    itemIndex = client.GetResultText() - 1;
                    client.ReorderItem(itemIndex, 1);
                    client.SetItemCurrentIndex(itemIndex, 0);
                    client.SetItemName(itemIndex, "ID");
                    client.SetItemValue(itemIndex, ctx.GetInput("itemid"));
                    // With a fileref input, the item is resized to two fields and FileRef becomes
                    // field 1.
                    if (StringUtil2.Tk(ctx.GetInput("fileref")) == false)
                    {
                        client.ReorderItem(itemIndex, 2);
                        client.SetItemCurrentIndex(itemIndex, 1);
                        client.SetItemName(itemIndex, "FileRef");
                        client.SetItemValue(itemIndex, ctx.GetInput("fileref"));
                    }
                }

                // This operation is registered as parent request just before the result path and
                // the RefreshCredentials call.
                client.SetParentRequest(this);
                client.AddPath("/soap:Envelope/soap:Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result");
                client.RefreshCredentials();
            }
            catch (SoapException soapError)
            {
                RequestDispatcher.a(ctx, client, soapError);
                // The fault is always logged, but reporting through RequestDispatcher.o is skipped
                // only in batch mode with error code 909; single-item mode reports every SOAP
                // fault.
                if (StringUtil2.Tk(ctx.GetInput("itemcount")) || soapError.GetErrorCode() != 909)
                {
                    RequestDispatcher.o(ctx, soapError);
                }
            }
            catch (MelmeTro.MIRORELException error)
            {
                RequestDispatcher.a(ctx, client, error);
                throw;
            }

            RequestDispatcher.k(ctx, client);
        }

        public System.String Info()
        {
            return "";
        }

		/// <summary>
		/// Called with each result item; itemCount decides whether a failure is recorded in the
		/// outputs or thrown.
		/// </summary>
		public void SinkContext(MelmeTro.MIRORELContext ctx)
		{
            MelmeTro.MIRORELItem item;
            System.String errorText;
            System.String failureText;
            item = ctx.GetOutputItem();
            if (this.itemCount > -1)
            {
                // In batch mode, a result with no error text gets Success=true; otherwise it gets
                // Success=false and ErrorMessage, and the item is still pushed.
                if (StringUtil2.Tk(errorText = item.GetAttr("errortext")))
                {
                    ctx.SetOutput("Success", "true");
                }
                else
                {
                    ctx.SetOutput("Success", "false");
                    ctx.SetOutput("ErrorMessage", errorText);
                }
            }
            else
            {
                // In single-item mode, any error text aborts with a MIRORELException coded 400.
                if (StringUtil2.Tk(failureText = item.GetAttr("errortext")) == false)
                {
                    throw new MelmeTro.MIRORELException("400", failureText);
                }

                ctx.SetOutput("@affectedrows", "1");
            }

            // The id output always echoes the itemid input, so in batch mode every result item
            // carries the same id.
            ctx.SetOutput("id", ctx.GetInput("itemid"));
            ctx.PushItem();
		}

        public UpdateListItems()
		{
		}
	}
}
