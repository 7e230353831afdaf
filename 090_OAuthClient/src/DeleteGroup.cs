/*
 * Calls SharePointService.hN with the name input and records the outcome in @affectedrows: 1 when
 * the call returns, 0 after a handled SOAP fault. A MIRORELException is logged and rethrown.
 * Otherwise RequestDispatcher.k runs and one item is pushed.
 */
namespace OAuthClient
{
    internal class DeleteGroup : MelmeTro.MIRORELOperation
    {
        private SharePointService service;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            // Unlike the user and role operations, this service is built without a callback
            // argument.
            this.service = new SharePointService();
            var operation = this;
            RequestDispatcher.j(ctx, operation.service);
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(ctx, null);
                this.service.GetPropertyValue("UsePlatformHTTPClient=true");
            }

            RequestDispatcher.Y("name", ctx);
            try
            {
                this.service.hN(ctx.GetInput("name"));
                ctx.SetOutput("@affectedrows", "1");
            }
            catch (SoapException soapError)
            {
                RequestDispatcher.a(ctx, this.service, soapError);
                RequestDispatcher.o(ctx, soapError);
                // This output is written after RequestDispatcher.o, so the item pushed below
                // carries 0 in place of the 1 never set on this path.
                ctx.SetOutput("@affectedrows", "0");
            }
            catch (MelmeTro.MIRORELException error)
            {
                RequestDispatcher.a(ctx, this.service, error);
                // Rethrowing skips RequestDispatcher.k and PushItem.
                throw;
            }

            RequestDispatcher.k(ctx, this.service);
            ctx.PushItem();
        }

        public System.String Info()
        {
            return "";
        }
	}
}
