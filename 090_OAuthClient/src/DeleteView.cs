/*
 * Sets the list name and the viewid input on a ListViewRequest, then calls DeleteView and reports
 * result=true with a message item. Any exception is logged through RequestDispatcher.a and
 * reported through RequestDispatcher.o. The ServiceContext callbacks HandleViewRow and
 * HandleViewColumn have empty bodies here.
 */
namespace OAuthClient
{
    internal class DeleteView : MelmeTro.MIRORELOperation, ServiceContext
    {
        private MelmeTro.MIRORELContext context;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            context = ctx;
            var client = new ListViewRequest(this);
            RequestDispatcher.j(ctx, client);
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(ctx, null);
                client.GetPropertyValue("UsePlatformHTTPClient=true");
            }

            // Only viewid goes through RequestDispatcher.Y; list is passed to SetListName without
            // that check.
            RequestDispatcher.Y("viewid", ctx);
            client.SetListName(ctx.GetInput("list"));
            client.GetStringLength(ctx.GetInput("viewid"));
            try
            {
                client.DeleteView();
                // RequestDispatcher.k and the outputs are inside the try, so they are skipped
                // whenever DeleteView throws.
                RequestDispatcher.k(ctx, client);
                ctx.SetOutput("result", "true");
                ctx.PushItem("Successfully deleted the view.", null);
            }
            catch (System.Exception error)
            {
                RequestDispatcher.a(ctx, client, error);
                RequestDispatcher.o(ctx, error);
            }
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
		}
	}
}
