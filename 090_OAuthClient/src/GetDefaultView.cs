/*
 * Finds the default view of a list and outputs its columns. GetViewCollection runs first. The only
 * place defaultViewName is set is HandleViewColumn, which keeps the name of each view reported
 * with isDefault true. If a default view name was captured, that view is fetched and its
 * GetContentType text becomes ViewColumns. A missing result throws.
 */
namespace OAuthClient
{
    internal class GetDefaultView : MelmeTro.MIRORELOperation, ServiceContext
    {
        private MelmeTro.MIRORELContext context;

        private ListViewRequest client;

        /// <summary>
        /// Assigned only in HandleViewColumn; if several views are flagged default, the last one
        /// reported wins.
        /// </summary>
        private System.String defaultViewName;

        private System.String viewColumns;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            context = ctx;
            client = new ListViewRequest(this);
            RequestDispatcher.j(ctx, client);
            // Unlike the sibling operations, this Exec never checks StringUtil2.V() or sets the
            // platform HTTP client option.
            RequestDispatcher.Y("list", ctx);
            try
            {
                client.SetListName(ctx.GetInput("list"));
                client.GetViewCollection();
                // The view lookup is skipped when no default view name was captured.
                if (defaultViewName != null)
                {
                    client.GetStringLength(defaultViewName);
                    client.GetView();
                    viewColumns = client.GetContentType();
                }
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

            // This check also catches a handled SOAP fault, since viewColumns then stays unset and
            // Exec throws.
            if (viewColumns == null)
            {
                throw new MelmeTro.MIRORELException("SPDescriveDefaultView", "Could not get the default view of the list " + ctx.GetInput("list"));
            }

            ctx.SetOutput("ViewColumns", viewColumns);
            ctx.PushItem();
        }

        public System.String Info()
        {
            return "";
        }

		public void HandleViewRow(int index, System.String value)
		{
		}

		public void HandleViewColumn(System.String viewName, System.String title, System.String url, System.String type, bool isDefault)
		{
            if (isDefault)
            {
                defaultViewName = viewName;
            }
		}
	}
}
