/*
 * Finds the internal name of a list column by matching ColumnName against the context columns of
 * the list, then builds an UpdateList request naming that field. It reads the DeleteFields results
 * path and checks method.errorcode and method.errortext on the output item. A non-success code
 * with error text becomes an exception that names the column. Otherwise the item is marked Success
 * and pushed.
 */
namespace OAuthClient
{
    internal class DeleteListColumn : MelmeTro.MIRORELOperation
    {
        internal ListManagementClient client;

        private System.String columnName = "";

        private System.String internalColumnName = "";

        private System.String listName = "";

        /// <summary>
        /// Error code value that counts as success in the check after UpdateList.
        /// </summary>
        private readonly System.String successCode = "0x00000000";

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            MelmeTro.MIRORELItem item;
            System.String errorCode;
            System.String errorText;

            client = new ListManagementClient(this);
            RequestDispatcher.j(ctx, client);
            listName = ctx.GetInput("list");
            columnName = ctx.GetInput("ColumnName");
            // The first column whose name StringUtil2.kC matches ColumnName supplies its
            // internalcolumnname extra info, and the search stops there.
            foreach (EvdeFen.Sql.ColumnInfo column in ProviderUtilities.GetContextColumns(ctx, listName))
            {
                if (StringUtil2.kC(column.GetColumnName(), columnName))
                {
                    internalColumnName = column.GetExtraInfo("internalcolumnname");
                    break;
                }
            }

            client.GetEnvelope();
            // The field name sent is ColumnName when StringUtil2.Tk(internalColumnName) is true,
            // and the internal name found above otherwise.
            client.SetFieldName(0, StringUtil2.Tk(internalColumnName) ? columnName : internalColumnName);
            client.SetFieldChoice(0, 1);
            // Results are read from this path in the UpdateList response.
            client.AddPath("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/DeleteFields");
            try
            {
                client.SetVectorOutput(true);
                client.UpdateList(listName);
            }
            catch (SoapException soapError)
            {
                RequestDispatcher.a(ctx, client, soapError);
                RequestDispatcher.o(ctx, soapError);
            }
            catch (MelmeTro.MIRORELException error)
            {
                RequestDispatcher.a(ctx, client, error);
                throw;
            }

            // The error attributes are read from the output item before its key index is cleared.
            item = ctx.GetOutputItem();
            errorCode = item.GetAttr("method.errorcode");
            errorText = item.GetAttr("method.errortext");
            item.GetKeyIndex().Clear();
            // Throws only when StringUtil2.Tk is false for both errorCode and errorText and
            // errorCode does not kC-match successCode. Any other combination falls through to
            // Success.
            if (!StringUtil2.Tk(errorCode) && !StringUtil2.kC(errorCode, successCode) && !StringUtil2.Tk(errorText))
            {
                throw ResourceStrings.CreateException("500", errorText + ". Unable to delete the list column '{0}'.", new System.Object[]
				{
					columnName
				});
            }

            item.SetAttr("Success", "true");
            ctx.PushItem();
        }

        public System.String Info()
        {
            // Returns null here, where the sibling operations return an empty string.
            return null;
        }
	}
}
