/*
 * Creates roles through SharePointService. B runs once, then each name entry fills row i with
 * name, description and permissions. F then sends them, and affectedrows reflects whether a
 * SoapException was handled.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class CreateRoleOperation : MIRORELOperation
	{
		SharePointService service;
		MIRORELContext context;
		public void Exec(MelmeTro.MIRORELContext mirorelContext)
		{
			context = mirorelContext;
			service = new SharePointService();
			RequestDispatcher.j(mirorelContext, service);

			if (StringUtil2.V())
			{
				StringUtil2.Eh(mirorelContext, null);
				service.GetPropertyValue("UsePlatformHTTPClient=true");
			}

			//Retrieve the query arguments
			RequestDispatcher.N("name", mirorelContext);

			try
			{
				// B runs once before the loop, so all rows share it.
				service.B();
				for (int i = 0; i < mirorelContext.GetInputCount("name"); i++)
				{
					if (mirorelContext.GetInputCount("name") > i)
					{
						service.P(i, mirorelContext.GetInput("name", i));
					}
					if (mirorelContext.GetInputCount("description") > i)
					{

						service.W(i, mirorelContext.GetInput("description", i));
					}
					if (mirorelContext.GetInputCount("permissions") > i)
					{

						// The permissions text at index i goes through StringUtil2.nc before q
						// receives it.
						service.q(i, StringUtil2.nc(mirorelContext.GetInput("permissions", i)));
					}
				}
				service.F();
				mirorelContext.SetOutput("@affectedrows", "1");
			}
			catch (SoapException e)
			{
				RequestDispatcher.a(mirorelContext, service, e);
				RequestDispatcher.o(mirorelContext, e);
				// After a handled SoapException, affectedrows becomes "0", overwriting "1" only if
				// F had succeeded.
				mirorelContext.SetOutput("@affectedrows", "0");
			}
			catch (MIRORELException e)
			{
				RequestDispatcher.a(mirorelContext, service, e);
				throw;
			}
			RequestDispatcher.k(mirorelContext, service);
			mirorelContext.PushItem();
		}
		public string Info()
		{
			return "";
		}
	}
}
