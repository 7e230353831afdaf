/*
 * Calls SharePointService.hk with the name input and reports the outcome through @affectedrows: 1
 * after the call returns, 0 after a SOAP fault has been logged and reported. A MIRORELException is
 * logged and rethrown. The other paths end with RequestDispatcher.k and one pushed item.
 */
namespace OAuthClient
{
    internal class DeleteRole : MelmeTro.MIRORELOperation
    {
        private SharePointService service;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            // The service is constructed without a callback, and this class implements no callback
            // interface.
            service = new SharePointService();
            var current = service;
            RequestDispatcher.j(ctx, current);
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(ctx, null);
                service.GetPropertyValue("UsePlatformHTTPClient=true");
            }

            RequestDispatcher.Y("name", ctx);
            try
            {
                service.hk(ctx.GetInput("name"));
                ctx.SetOutput("@affectedrows", "1");
            }
            catch (SoapException soapError)
            {
                RequestDispatcher.a(ctx, service, soapError);
                RequestDispatcher.o(ctx, soapError);
                // Set after RequestDispatcher.o, so the pushed item shows 0 on this path.
                ctx.SetOutput("@affectedrows", "0");
            }
            catch (MelmeTro.MIRORELException error)
            {
                RequestDispatcher.a(ctx, service, error);
                // Skips RequestDispatcher.k and PushItem.
                throw;
            }

            RequestDispatcher.k(ctx, service);
            ctx.PushItem();
        }

        public System.String Info()
        {
            return "";
        }
	}
}
