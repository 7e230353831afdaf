/*
 * Calls SharePointService.hr with the loginname input after checking it through
 * RequestDispatcher.Y, then writes @affectedrows, echoes the login and pushes one item. A SOAP
 * fault is logged and reported, and Exec then continues to those outputs. A MIRORELException is
 * logged and rethrown. The IUserCallback members have empty bodies.
 */
namespace OAuthClient
{
    internal class RemoveUser : MelmeTro.MIRORELOperation, IUserCallback
    {
        private SharePointService service;

        private MelmeTro.MIRORELContext context;

        public void Exec(MelmeTro.MIRORELContext ctx)
        {
            context = ctx;
            service = new SharePointService(this);
            RequestDispatcher.j(ctx, service);
            if (StringUtil2.V() != false)
            {
                StringUtil2.Eh(ctx, null);
                service.GetPropertyValue("UsePlatformHTTPClient=true");
            }

            RequestDispatcher.Y("loginname", ctx);
            try
            {
                // The only service call; its result is not inspected.
                service.hr(ctx.GetInput("loginname"));
            }
            catch (SoapException soapError)
            {
                RequestDispatcher.a(ctx, service, soapError);
                // The catch does not return, so the outputs below follow a handled SOAP fault as
                // well.
                RequestDispatcher.o(ctx, soapError);
            }
            catch (MelmeTro.MIRORELException error)
            {
                RequestDispatcher.a(ctx, service, error);
                throw;
            }

            // Reached after hr returns or after a SOAP fault is handled above, and written as 1 in
            // both cases.
            ctx.SetOutput("@affectedrows", "1");
            ctx.SetOutput("loginname", ctx.GetInput("loginname"));
            ctx.PushItem();
            // RequestDispatcher.k runs after the item is pushed.
            RequestDispatcher.k(ctx, service);
        }

        public System.String Info()
        {
            return "";
        }

		public void NotifyStatusChanged(int code, System.String message)
		{
		}

		public void NotifyUserDetails(System.String value1, System.String value2, System.String value3, System.String value4, System.String value5)
		{
		}

		public void NotifyPropertyChanged(System.String name, bool flag, System.String value1, System.String value2, long id, System.String value3)
		{
		}

		public void NotifyAttributeChanged(System.String value1, System.String value2, bool flag1, bool flag2, System.String value3, System.String value4, System.String value5, System.String value6)
		{
		}
	}
}
