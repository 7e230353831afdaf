/*
 * Calls ListManagementClient.SetDataLimitText with the list input, after checking that input with
 * RequestDispatcher.Y, then writes Success and pushes one item. A SOAP fault is logged and
 * reported, and Exec then still reaches the outputs. A MIRORELException is logged and rethrown,
 * skipping them.
 */
namespace OAuthClient
{
    internal class DeleteList : MelmeTro.MIRORELOperation
    {
        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            var client = new ListManagementClient(this);
            RequestDispatcher.j(ctx, client);
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(ctx, null);
                client.GetPropertyValue("UsePlatformHTTPClient=true");
            }

            // Only the list input is read by this operation.
            RequestDispatcher.Y("list", ctx);
            try
            {
                client.SetDataLimitText(ctx.GetInput("list"));
            }
            catch (SoapException soapError)
            {
                RequestDispatcher.a(ctx, client, soapError);
                // The catch does not return, so RequestDispatcher.k and the Success output follow
                // a handled SOAP fault too.
                RequestDispatcher.o(ctx, soapError);
            }
            catch (MelmeTro.MIRORELException error)
            {
                RequestDispatcher.a(ctx, client, error);
                throw;
            }

            RequestDispatcher.k(ctx, client);
            ctx.SetOutput("Success", "true");
            ctx.PushItem();
        }

        public System.String Info()
        {
            return "";
        }
	}
}
